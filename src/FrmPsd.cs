using System;
using System.Windows.Forms;

namespace HX_Load
{
    public partial class FrmPsd : Form
    {
        public FrmPsd()
        {
            InitializeComponent();
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            // The entry is trimmed before the comparison. On a wrong entry isOK keeps its value
            // and the form stays open.
            if (txtHPsd.Text.Trim() == "<UPLOAD_PASSWORD>")
            {
                isOK = 1;
                // Closing a form shown by ShowDialog ends the dialog without disposing it, so the
                // caller can still read isOK. (Mono leaves the caller disabled when it is hidden.)
                this.Close();
            }
            else
            {
                MessageBox.Show("密码错误！");
            }
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            isOK = 0;
            this.Close();
        }
    }
}
