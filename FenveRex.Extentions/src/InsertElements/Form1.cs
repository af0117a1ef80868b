/*
 * Windows Forms window that only builds its designer-defined layout.
 */
using System.Windows.Forms;

namespace FenveRex.Extentions.InsertElements
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }
    }
}
