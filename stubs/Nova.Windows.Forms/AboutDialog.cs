// Stand-in for the shared dialog library's About box (AboutDialog). Written from PlutoManager's
// calls.
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Nova.Windows.Forms
{
    /// <summary>
    /// Shows the product, company, web address, copyright and a picture; without a picture file
    /// the picture stays empty.
    /// </summary>
    public class AboutDialog : Form
    {
        private readonly PictureBox _picture = new PictureBox { Name = "pictureBox_About", Location = new Point(12, 12), Size = new Size(128, 128), SizeMode = PictureBoxSizeMode.Zoom };
        private readonly Label _product = NewLabel("label_ProductName", 12);
        private readonly Label _company = NewLabel("label_CompanyName", 44);
        private readonly Label _url = NewLabel("label_CompanyURL", 76);
        private readonly Label _copyRight = NewLabel("label_CopyRight", 108);
        private readonly Button _ok = new Button { Name = "button_OK", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(356, 150), Size = new Size(80, 26) };

        /// <summary>Builds the dialog.</summary>
        public AboutDialog()
        {
            Name = "AboutDialog";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(448, 188);
            Controls.AddRange(new System.Windows.Forms.Control[] { _picture, _product, _company, _url, _copyRight, _ok });
            AcceptButton = _ok;
        }

        /// <summary>Product name.</summary>
        public new string ProductName { get { return _product.Text; } set { _product.Text = value; } }

        /// <summary>Company name.</summary>
        public new string CompanyName { get { return _company.Text; } set { _company.Text = value; } }

        /// <summary>Web address of the company.</summary>
        public string CompanyURLAddress { get { return _url.Text; } set { _url.Text = value; } }

        /// <summary>Copyright line.</summary>
        public string CopyRight { get { return _copyRight.Text; } set { _copyRight.Text = value; } }

        /// <summary>Title of the window.</summary>
        public string FormTextTitle { get { return Text; } set { Text = value; } }

        /// <summary>Text of the OK button.</summary>
        public string OkButtonText { get { return _ok.Text; } set { _ok.Text = value; } }

        /// <summary>Picture file; a missing file leaves the picture empty.</summary>
        public string AboutPicturePath
        {
            set
            {
                _picture.Image = null;
                if (File.Exists(value))
                {
                    using (FileStream stream = File.OpenRead(value))
                    using (Image image = Image.FromStream(stream))
                    {
                        _picture.Image = new Bitmap(image);
                    }
                }
            }
        }

        private static Label NewLabel(string name, int top)
        {
            return new Label { Name = name, Location = new Point(152, top), Size = new Size(284, 28) };
        }
    }
}
