/*
 * Main window of an uploader that stores files from the application folder in a database table,
 * tagged with a version number. On load it reads the item count and the last version from
 * UpDatePrj.ini. The button asks for a password through FrmPsd, empties the target table and
 * inserts each listed file through ClsFile. Only when every file is stored does it write the
 * entered version back to the ini and close. Login settings come from HXErp.ini, but the database
 * is fixed to master.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace HX_Load
{
    public partial class Form1 : Form
    {
        public string sServer = "";
        public string sDataBase = "";
        public string sUser = "";
        public string sPassword = "";
        ClsCNmaster oCn = new ClsCNmaster();
        /// <summary>
        /// Number of ItemID keys to upload. Form1_Load sets it; until then it is 0 and no files
        /// would be sent.
        /// </summary>
        long lCounts = 0;
        public Form1()
        {
            InitializeComponent();
            sServer = ClsIni.ReadIni("Erp", "Server", ClsPub.AppPath + "\\HXErp.ini");
            // The ini DataBase value is not used here, so unqualified table names resolve in
            // master.
            sDataBase = "master";
            sUser = ClsIni.ReadIni("Erp", "UserName", ClsPub.AppPath + "\\HXErp.ini");
            sPassword = ClsIni.ReadIni("Erp", "PassWord", ClsPub.AppPath + "\\HXErp.ini");
            oFile = new ClsFile(sServer, sDataBase, sUser, sPassword);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            FrmPsd oPsd = new FrmPsd();
            oPsd.ShowDialog();
            // isOK is a plain field, so it can still be read after Dispose.
            oPsd.Dispose();
            if (oPsd.isOK == 1)
            {
                string sName = "", sTablename = "";

                
                // A missing or empty sTableName falls back to HX_UPdate.
                sTablename = ClsIni.ReadIni("UpDateCounts", "sTableName", ClsPub.AppPath + "\\UpDatePrj.ini");
                if (sTablename == "没有找到！" || sTablename == "")
                {
                    sTablename = "HX_UPdate";
                }
                // The table is emptied before any insert. If a file fails partway, the table holds
                // only the files stored before that failure.
                oCn.RunProc("delete from " + sTablename + "");
                // Keys run from ItemID1 to ItemID{lCounts}; e.g. Counts=3 reads ItemID1, ItemID2
                // and ItemID3.
                for (int f = 1; f <= lCounts; f++)
                {
                    sName = ClsIni.ReadIni("UpDateItems", "ItemID" + f.ToString(), ClsPub.AppPath + "\\UpDatePrj.ini");
                    // A file that is not stored ends the upload before the version is saved.
                    if (!LoadData(sName, sTablename)) return;
                }

                MessageBox.Show("上传成功！");
                ClsIni.WriteIni("UpDateCounts", "LastUpdateID", txtNo.Text.Trim(), ClsPub.AppPath + "\\UpDatePrj.ini");
                this.Close();

            }
            else
            {
                MessageBox.Show("取消上传！");
            }

        }
        private bool LoadData(string sName, string sTablename)
        {
            string sAPath = "";
            long HmID = 0;
            long lSize = 0;
            string sErr = "";
            // sName is relative to the application folder, e.g. "a.dll" gives AppPath\a.dll. The
            // relative name is what ends up in FName.
            sAPath = ClsPub.AppPath + "\\" + sName;

            // Every row of one upload gets the same FNumber, taken from the version typed in
            // txtNo.
            HmID = ClsPub.isLong(txtNo.Text);
            FileInfo fileInfo = new FileInfo(sAPath);
            // A missing file is left to Insert_File, which reports it in sErr.
            lSize = fileInfo.Exists ? fileInfo.Length : 0;
            if (!oFile.Insert_File(sTablename, "FName,FNumber,FFile,FFileSize", sName, HmID, lSize, sAPath, ref sErr))
            {
                MessageBox.Show("上传失败！" + sErr);
                return false;
            }
            return true;
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            lCounts = ClsPub.isLong(ClsIni.ReadIni("UpDateCounts", "Counts", ClsPub.AppPath + "\\UpDatePrj.ini"));
            txtNo.Text = ClsIni.ReadIni("UpDateCounts", "LastUpdateID", ClsPub.AppPath + "\\UpDatePrj.ini");

        }
    }
}
