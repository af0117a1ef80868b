namespace NordeMex.ElementExtentions.StorageClasses.CNC.DataClasses.Connections
{
    /// <summary>
    /// Connection Types
    /// 
    /// E = Endcap      (Anvil Truss Only)
    /// S = Swage       (For studwalls only)
    /// P = Punch       (For brace wall only)
    /// B = Brace holes for braced wall panel only
    /// M = Eaveslot    (For the main roof panel use ML for left hand and MR for right hand)
    /// Y = Eaveslot    (For the hang off truss)
    /// </summary>
    public enum CncConnectionType
    {
        /// <summary>
        /// Default value as none
        /// </summary>
        INVALID,

        /// <summary>
        /// Swage, Bottom, End 
        /// </summary>
        SBE_PEL,

        /// <summary>
        /// Swage, Bottom, End 
        /// </summary>
        SBE_PEN,

        /// <summary>
        /// Swage, Top, End 
        /// </summary>
        STE_PEL,

        /// <summary>
        /// Swage, Top, End 
        /// </summary>
        STE_PEN,

        /// <summary>
        /// Swage, Bottom, End 
        /// </summary>
        SBE_PML,

        /// <summary>
        /// Swage, Bottom, End 
        /// </summary>
        SBE_PMN,

        /// <summary>
        /// Swage, Top, End 
        /// </summary>
        STE_PML,

        /// <summary>
        /// Swage, Top, End 
        /// </summary>
        STE_PMN,

        /// <summary>
        /// Swage, Middle, Single, End Bottom
        /// </summary>
        SM_PSEL,

        /// <summary>
        /// Swage, Middle, Single, End Bottom
        /// </summary>
        SM_PSEN,

        /// <summary>
        /// Swage, Middle, End, End Bottom
        /// </summary>
        SM_PEEL,

        /// <summary>
        /// Swage, Middle, End, End Bottom
        /// </summary>
        SM_PEEN,

        /// <summary>
        /// These values carry no description; their meaning is set by the code that reads them.
        /// </summary>
        SM_SSEL,

        SM_SSEN,

        SM_SEEL,

        SM_SEEN,

        SM_PML,

        SM_PMN,

        SM_SML,

        SM_SMN,

        /// <summary>
        /// Same line so no offset will be required
        /// </summary>
        LOG_HCT,

        /// <summary>
        /// Same line so no offset will be required
        /// </summary>
        LOG_HCB,

        /// <summary>
        /// Unlike the two values above, these carry no description of the offset.
        /// </summary>
        LOG_FCT,

        LOG_FCB,

        /// <summary>
        /// Echo end, start
        /// </summary>
        EESS,

        /// <summary>
        /// Echo end, end
        /// </summary>
        EEPP,

        /// <summary>
        /// No description is given here; the meaning comes from the code that uses this value.
        /// </summary>
        PE_PE,

        /// <summary>
        /// No description is given here; the meaning comes from the code that uses these values.
        /// </summary>
        LOG_CTS,
        LOG_CTE,

        NONE = INVALID
    }
}
