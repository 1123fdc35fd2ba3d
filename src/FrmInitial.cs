/*
 * Borderless loading window; callers swap its stretched background picture and status-bar text
 * while it is shown.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PlutoManager
{
    public partial class FrmInitial : Form
    {
        public FrmInitial()
        {
            InitializeComponent();
        }

        public void SetImage(Image backImage) {
            pictureBox_InitImage.BackgroundImage = backImage;
        }
        /// <summary>
        /// Overwrites the designer's default loading message.
        /// </summary>
        public void SetInfo(string msg) {
            toolStripStatusLabel_status.Text = msg;
        }
    }
}
