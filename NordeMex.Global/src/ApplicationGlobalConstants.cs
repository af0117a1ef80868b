namespace NordeMex.Global
{
    /// <summary>
    /// List with Forms Control Types (For MultiWindow)
    /// </summary>
    public enum FormDialogType
    {
        Modal,
        Modeless,
        /// <summary>
        /// The spelling that most callers use; the same value as Modeless.
        /// </summary>
        Modless = Modeless,
    }
    /// <summary>
    /// Enum of Different Exit Codes that form can return
    /// </summary>
    public enum FormExitCodes
    {
        /// <summary>
        /// Undefined is 0 and Action1 is 1, since they have no explicit numbers.
        /// </summary>
        Undefined,
        Action1,
        /// <summary>
        /// Explicit numbers let callers compare stored or returned codes; keep existing values when
        /// adding members.
        /// </summary>
        RefreshData = 10,
        AdjustView = 99,
        /// <summary>
        /// Members are not listed in numeric order; check for duplicate values before adding one.
        /// </summary>
        MaleConnection = 11,
        FemaleConnection = 12,
        AllowJoinCustom = 20, // Allow
        DisallowJoinCustom = 21, // DisallowJoin
        ChangeGapDistance = 22,
        DecomposeWall = 30,
        PickElement = 40,
        InsertSpatialElement = 41,
        SelectElement = 42,
        GoToView = 43, // GoToView
        Ok = 44, // Ok
        Fail = 45,
        None = 46,
        NoRoomSelected = 47,
        ReselectXmlFile = 60, // Xml file selection
        DeleteFrame = 70,
        ShowElements = 71,
        NonSaved = 48,
        OK_Exit = 49,
        Retry = 50,
        Grow = 51,
        SwitchPoints = 52,
        OptimizeView = 53,
        ConfigurationWasChanged = 54,
        AnotherElementGroping = 55,
    }

    public enum ElementsExtractResult
    {
        OK,
        Canceled,
        NoElements,
        ExtractSucceded,
        ExtractFailed,
        NoData,
        TaskIsCanceled,
        UserCanceledCategorySelection,
    }

    public enum RevitProduct
    {
        /// <summary>
        /// Numbered from 0, so a default value means Architecture.
        /// </summary>
        Architecture = 0,
        Structure = 1,
        MEP = 2,
    }

    public enum ArrayDirection
    {
        /// <summary>
        /// Zero keeps a default value as Undefined rather than a real direction.
        /// </summary>
        Undefined = 0,
        HorizontalRight = 1,
        VerticalDown = 2,
    }

}
