/*
 * Drives the upload window Form1 end to end against the master database. Prepared writes an
 * UpDatePrj.ini and its files and leaves one earlier row in HX_UPdate; each test then shows the
 * form, enters a version in txtNo and clicks button1. That click opens modal dialogs that block
 * the test thread, so Dialogs answers them from a Windows Forms timer, whose ticks still fire
 * inside a modal loop. The tests then check the message texts, the form's state, the rows in
 * HX_UPdate and LastUpdateID in the ini.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace HX_Load.Tests
{
    public class FormTests
    {
        /// <summary>
        /// Sorted by FName, so rows compare in a fixed order, with a.txt before sub\b.bin.
        /// </summary>
        const string Table = "select FName, FNumber, FFile, FFileSize from HX_UPdate order by FName";

        /// <summary>
        /// Answers the windows that the tool opens while it waits: each password dialog with the
        /// next answer, each message box by noting its text and closing it.
        /// </summary>
        sealed class Dialogs : IDisposable
        {
            public readonly List<string> Messages = new List<string>();
            /// <summary>
            /// One answer per password dialog, used in the order the dialogs appear.
            /// </summary>
            readonly Queue<Action<Form>> answers;
            readonly Timer timer = new Timer { Interval = 50 };
            /// <summary>
            /// Set from the moment an answer is queued until it has run, so a dialog that is still
            /// open on later ticks is not answered twice.
            /// </summary>
            bool answering;

            public Dialogs(params Action<Form>[] answers)
            {
                this.answers = new Queue<Action<Form>>(answers);
                timer.Tick += Tick;
                timer.Start();
            }

            public bool AllAnswered { get { return answers.Count == 0; } }

            void Tick(object sender, EventArgs e)
            {
                // Copied to a list because closing a form removes it from Application.OpenForms
                // during the loop.
                List<Form> forms = Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList();
                foreach (Form box in forms)
                {
                    // Mono's message box keeps its text in this field.
                    FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (text == null) continue;
                    Messages.Add((string)text.GetValue(box));
                    box.Close();
                    // One message box is closed per tick, and the password dialog waits until none
                    // is showing, so a box raised from the dialog is closed before the dialog gets
                    // its next answer.
                    return;
                }
                Form dialog = forms.OfType<FrmPsd>().FirstOrDefault();
                if (dialog == null || answering) return;
                // With no answers left, the dialog is just closed.
                Action<Form> answer = answers.Count > 0 ? answers.Dequeue() : f => f.Close();
                answering = true;
                // Clicked after this tick, so that the timer goes on while a message box waits.
                dialog.BeginInvoke(new Action(() => { answer(dialog); answering = false; }));
            }

            public void Dispose()
            {
                timer.Dispose();
            }
        }

        static Action<Form> Password(string password)
        {
            return dialog =>
            {
                // The test relies on txtHPsd and cmdOK being direct children of the dialog,
                // because Controls[name] does not search nested containers.
                dialog.Controls["txtHPsd"].Text = password;
                ((Button)dialog.Controls["cmdOK"]).PerformClick();
            };
        }

        static WorkDir Prepared()
        {
            WorkDir dir = new WorkDir();
            // Counts=2 while three items are listed; the upload test expects only the first two,
            // so c.txt is never uploaded.
            dir.Write("UpDatePrj.ini", "[UpDateCounts]\nCounts=2\nLastUpdateID=41\n[UpDateItems]\nItemID1=a.txt\nItemID2=sub\\b.bin\nItemID3=c.txt\n");
            dir.Write("a.txt", "alpha");
            Directory.CreateDirectory(Path.Combine(dir.Folder, "sub"));
            File.WriteAllBytes(Path.Combine(dir.Folder, "sub", "b.bin"), new byte[] { 0, 1, 2, 255 });
            // c.txt holds the 3 bytes of "old", which matches the FFileSize 3 stored for it below
            // under version 40.
            string old = dir.Write("c.txt", "old");
            string sErr = "";
            // One row from before, stored as the tool stores one.
            new ClsCNmaster().RunProc("delete from HX_UPdate");
            Assert.True(new ClsFile(WorkDir.Server, "master", WorkDir.User, WorkDir.Password)
                .Insert_File("HX_UPdate", "FName,FNumber,FFile,FFileSize", "c.txt", 40, 3, old, ref sErr), sErr);
            return dir;
        }

        [Fact]
        public void StartShowsTheLastVersion()
        {
            using (Prepared())
            using (Form1 form = new Form1())
            {
                // Showing the form fills txtNo from LastUpdateID.
                form.Show();
                Assert.Equal("上传程序", form.Text);
                Assert.Equal("41", form.Controls["txtNo"].Text);
            }
        }

        [Fact]
        public void UploadReplacesTheTableWithTheListedFiles()
        {
            using (WorkDir dir = Prepared())
            using (Form1 form = new Form1())
            using (Dialogs dialogs = new Dialogs(Password("<UPLOAD_PASSWORD>")))
            {
                form.Show();
                form.Controls["txtNo"].Text = "42";
                ((Button)form.Controls["button1"]).PerformClick();

                Assert.Equal(new[] { "上传成功！" }, dialogs.Messages);
                // A successful upload closes and disposes the form.
                Assert.True(form.IsDisposed);
                DataRow[] rows = new ClsCNmaster().RunProcReturn(Table, "HX_UPdate").Tables[0].Select();
                // The earlier c.txt row is gone, and the third listed item was not stored.
                Assert.Equal(new[] { "a.txt", "sub\\b.bin" }, rows.Select(r => (string)r["FName"]));
                Assert.All(rows, r => Assert.Equal(42L, r["FNumber"]));
                // FFile holds each file's bytes as written, and FFileSize holds their lengths, 5
                // and 4.
                Assert.Equal(new byte[] { 97, 108, 112, 104, 97 }, rows[0]["FFile"]);
                Assert.Equal(new byte[] { 0, 1, 2, 255 }, rows[1]["FFile"]);
                Assert.Equal(new[] { 5L, 4L }, rows.Select(r => (long)r["FFileSize"]));
                Assert.Equal("42", ClsIni.ReadIni("UpDateCounts", "LastUpdateID", dir.Folder + "\\UpDatePrj.ini"));
            }
        }

        [Fact]
        public void FailedUploadIsReportedAndTheVersionKept()
        {
            using (WorkDir dir = Prepared())
            using (Form1 form = new Form1())
            using (Dialogs dialogs = new Dialogs(Password("<UPLOAD_PASSWORD>")))
            {
                // The second listed file does not exist, so the upload fails on it.
                dir.Write("UpDatePrj.ini", "[UpDateCounts]\nCounts=2\nLastUpdateID=41\n[UpDateItems]\nItemID1=a.txt\nItemID2=none.txt\n");
                form.Show();
                form.Controls["txtNo"].Text = "42";
                ((Button)form.Controls["button1"]).PerformClick();

                Assert.StartsWith("上传失败！", Assert.Single(dialogs.Messages));
                Assert.Contains("none.txt", dialogs.Messages[0]);
                // After a failure the form stays open and LastUpdateID stays 41.
                Assert.False(form.IsDisposed);
                Assert.Equal("41", ClsIni.ReadIni("UpDateCounts", "LastUpdateID", dir.Folder + "\\UpDatePrj.ini"));
            }
        }

        [Fact]
        public void WrongPasswordAndCancelChangeNothing()
        {
            using (WorkDir dir = Prepared())
            using (Form1 form = new Form1())
            using (Dialogs dialogs = new Dialogs(Password("wrong"), d => ((Button)d.Controls["cmdCancel"]).PerformClick()))
            {
                // The ini text is kept to show afterwards that nothing in it changed.
                string ini = File.ReadAllText(Path.Combine(dir.Folder, "UpDatePrj.ini"));
                form.Show();
                form.Controls["txtNo"].Text = "42";
                ((Button)form.Controls["button1"]).PerformClick();

                // The cancel answer is taken only from a dialog still open after the wrong password.
                Assert.True(dialogs.AllAnswered);
                // The wrong password raises one box and the cancel raises another, in that order.
                Assert.Equal(new[] { "密码错误！", "取消上传！" }, dialogs.Messages);
                Assert.True(form.Enabled && !form.IsDisposed);
                // Only the row left by Prepared remains.
                DataRow row = new ClsCNmaster().RunProcReturn(Table, "HX_UPdate").Tables[0].Rows.Cast<DataRow>().Single();
                Assert.Equal("c.txt", row["FName"]);
                Assert.Equal(ini, File.ReadAllText(Path.Combine(dir.Folder, "UpDatePrj.ini")));
            }
        }
    }
}
