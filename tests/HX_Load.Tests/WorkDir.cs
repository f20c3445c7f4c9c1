using System;
using System.IO;

namespace HX_Load.Tests
{
    /// <summary>
    /// A temporary working directory with its own HXErp.ini, made ClsPub.AppPath as Program.Main
    /// does. tests/run starts the SQL Server stand-in and names it in HX_TEST_SERVER.
    /// </summary>
    sealed class WorkDir : IDisposable
    {
        public const string User = "sa", Password = "Test#2026";
        public static readonly string Server = Environment.GetEnvironmentVariable("HX_TEST_SERVER");
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "hx_load_" + Guid.NewGuid().ToString("N"));

        public WorkDir()
        {
            Directory.CreateDirectory(Folder);
            Erp(Server, "HXErp", Password);
            ClsPub.AppPath = Folder;
        }

        public void Erp(string server, string database, string password)
        {
            Write("HXErp.ini", "[Erp]\nServer=" + server + "\nDataBase=" + database + "\nUserName=" + User + "\nPassWord=" + password + "\n");
        }

        public string Write(string name, string text)
        {
            string file = Path.Combine(Folder, name);
            File.WriteAllText(file, text);
            return file;
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
