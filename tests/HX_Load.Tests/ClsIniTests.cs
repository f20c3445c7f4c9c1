/*
 * Writes values into a fresh INI file with ClsIni and reads them back; a missing key, a missing
 * section and a missing file each give the same not-found text instead of an exception.
 */
using Xunit;

namespace HX_Load.Tests
{
    public class ClsIniTests
    {
        [Fact]
        public void WrittenValuesReadBackAndMissingOnesReadAsNotFound()
        {
            using (WorkDir dir = new WorkDir())
            {
                string file = dir.Folder + "\\Settings.ini";
                Assert.True(ClsIni.WriteIni("Erp", "Server", "db1", file));
                Assert.True(ClsIni.WriteIni("Erp", "DataBase", "HXErp", file));
                Assert.True(ClsIni.WriteIni("Erp", "Server", "db2", file));
                // Section and key match regardless of case, and the later write of Server has
                // replaced db1.
                Assert.Equal("db2", ClsIni.ReadIni("erp", "SERVER", file));
                Assert.Equal("HXErp", ClsIni.ReadIni("Erp", "DataBase", file));
                Assert.Equal("没有找到！", ClsIni.ReadIni("Erp", "UserName", file));
                Assert.Equal("没有找到！", ClsIni.ReadIni("Other", "Server", file));
                Assert.Equal("没有找到！", ClsIni.ReadIni("Erp", "Server", dir.Folder + "\\Missing.ini"));
            }
        }
    }
}
