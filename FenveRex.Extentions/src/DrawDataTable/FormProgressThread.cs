using Tallenex.Gui.Forms;

namespace FenveRex.Extentions.Common
{
    /// <summary>
    /// The progress window of long drawing and creating jobs (the maker's progress window, shown
    /// with a caption, a status line, a comment line and a step count).
    /// </summary>
    public static class FormProgressThread
    {
        public static void Start(string caption)
        {
            Progress.Show(caption, true);
        }

        public static void ProgressStatus(string text)
        {
            Progress.SetStatus(text);
        }

        public static void ProgressComment(string text)
        {
            Progress.SetComment(text);
        }

        public static void ProgressInit(int maximum)
        {
            Progress.ProgressInit(maximum);
        }

        public static void ProgressNext()
        {
            Progress.ProgressNext();
        }

        public static void Finish()
        {
            Progress.Hide(true);
        }
    }
}
