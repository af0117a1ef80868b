namespace FenveRex.Extentions.Common
{
    public enum TreeViewNodeCommandType
    {
        Filter = 1,
        GetChildChild = 2,
        GetChildFields = 3,
        GetChildRoomNumbers = 4,
        ShowChildFieldsData = 5,
        NodeDataObject = 6,
        /// <summary>
        /// Every command value of 10 and above is handled as a data source command.
        /// </summary>
        DataSource = 10,//Applies this to all Commands from 10 and up

        Other = 999
    }
}
