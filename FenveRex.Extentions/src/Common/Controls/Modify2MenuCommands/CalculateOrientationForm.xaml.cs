using System.Windows;

namespace FenveRex.Extentions.Common.Controls.Modify2MenuCommands
{
    /// <summary>
    /// Defines window logic and behaviour for calculate orientation form in user interface.
    /// </summary>
    public partial class CalculateOrientationForm
    {
        /// <summary>
        /// Constructs a new instance of the <see cref="CalculateOrientationForm"/> window.
        /// </summary>
        public CalculateOrientationForm()
        {
            InitializeComponent();
        }


        private void button2_Click(object sender, RoutedEventArgs e)
        {
            // The OK button also runs SaveCommand, so settings are saved before the window closes;
            // Cancel saves nothing.
            DialogResult = true;
            Close();

        }
    }//CalculateOrientationForm
}//namespace
