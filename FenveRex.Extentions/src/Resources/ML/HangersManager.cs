namespace FenveRex.Extentions.Resources.ML
{
    /// <summary>
    /// Message keys of the smart hangers (MEP/Common/HangersManager).
    /// </summary>
    public static class HangersManager
    {
        public const string message001 = "message001";
        public const string messageSelectWall = "messageSelectWall";
        public const string messageESC2Finish = "messageESC2Finish";
        public const string messageSelectHanger = "messageSelectHanger";
    }
}
