using System;
using System.IO;
using System.Linq;
using Xunit;

namespace HX_Load.Tests
{
    public class ClsFileTests
    {
        [Fact]
        public void FileStoredByIdComesBackWhole()
        {
            using (WorkDir dir = new WorkDir())
            {
                new ClsSqlHelper().RunProc("create table FileById (HInterID bigint, HEntryID int, FFile image, FPath nvarchar(255))");
                // Larger than one packet, so it goes in several.
                byte[] bytes = Enumerable.Range(0, 20000).Select(n => (byte)(n * 7)).ToArray();
                string source = Path.Combine(dir.Folder, "source.bin"), copy = Path.Combine(dir.Folder, "copy.bin");
                File.WriteAllBytes(source, bytes);
                ClsFile file = new ClsFile(WorkDir.Server, "HXErp", WorkDir.User, WorkDir.Password);
                string sErr = "";

                Assert.True(file.Insert_File("FileById", "HInterID,HEntryID,FFile,FPath", 7, 1, source, ref sErr), sErr);
                // An older, longer file of the same name is replaced whole.
                File.WriteAllBytes(copy, new byte[30000]);
                file.Get_File("select FFile from FileById", "FFile", copy);
                Assert.Equal(bytes, File.ReadAllBytes(copy));
                // No stored row is an error, and the file on disk stays as it was.
                Assert.Equal("没有找到！", Assert.Throws<Exception>(() => file.Get_File("select FFile from FileById where HEntryID = 9", "FFile", copy)).Message);
                Assert.Equal(bytes, File.ReadAllBytes(copy));
                Assert.Equal(source, new ClsSqlHelper().RunProcReturn("select FPath from FileById", "t").Tables[0].Rows[0]["FPath"]);

                Assert.False(file.Insert_File("FileById", "HInterID,HEntryID,FFile,FPath", 7, 2, dir.Folder + "/none.bin", ref sErr));
                Assert.Contains("none.bin", sErr);
            }
        }
    }
}
