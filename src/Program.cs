/*
 * Starts the uploader. It sets the shared application path to the current working directory, where
 * every INI file is then looked up, and runs Form1.
 */
using System;
using System.Windows.Forms;

namespace HX_Load
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);


            ClsPub.AppPath = Environment.CurrentDirectory;

            Application.Run(new Form1 ());
        }
    }
}
