namespace NordeMex.ElementExtentions.StorageClasses.CNC.DataClasses
{
    /// <summary>
    /// Operations that can be sent to a steel-framing machine; NONE is last, so it is not the
    /// default value of a new variable.
    /// </summary>
    public enum CncCommand
    {
        Dimple,

        Swage,

        End_Truss,

        Lip_Cut,

        Notch,

        Straight_Cut,

        K,

        V,
        A,
        P,
        NONE
    }

    /// <summary>
    /// Which machine format is produced; the combined values turn on more than one export at once.
    /// </summary>
    public enum CncType
    {
        Metroll,

        Howick,

        SimpleLog,

        /// <summary>
        /// Allow both type of export functionality enabled 
        /// </summary>
        HowickMetroll,

        /// <summary>
        /// Allow both type of export functionality enabled 
        /// </summary>
        HowickMetrollLog,

        /// <summary>
        /// Plain text json file
        /// </summary>
        None
    }
}
