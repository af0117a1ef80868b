namespace FenveRex.Extentions.Common.Controls.SwingDirection.Config
{
    /// <summary>
    /// How SwingDirectionAnalizer labels a door: the texts written for a left and a right door,
    /// and whether the user's swap reverses the side found.
    /// </summary>
    public class SDConfig
    {
        public string MarkLeft;
        public string MarkRight;
        public bool InversedSwingDirection;
    }
}
