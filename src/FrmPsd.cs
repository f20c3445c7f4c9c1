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
                // Hiding the form ends ShowDialog, and the caller can still read isOK.
                this.Visible = false;
            }
            else
            {
                MessageBox.Show("密码错误！");
            }
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            isOK = 0;
            this.Visible = false;
        }
    }
}
