/*
 * Wraps the Windows profile functions in kernel32 to read and write key=value entries under
 * [section] headers in INI files. WriteIni always returns true and ignores the API result. ReadIni
 * returns the stored value, or the fixed default text when the section or key is absent, cut to
 * fit a 255-character buffer.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace HX_Load
{
    public class ClsIni
    {
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string Key, string Val, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key,
            string def, StringBuilder retVal, int size, string filePath);
        /// <summary>
        /// 写ini文件
        /// </summary>
        /// <param name="section">段</param>
        /// <param name="key">键</param>
        /// <param name="keyvalue">新值</param>
        /// <param name="FileName">文件路径及名称</param>
        public static bool WriteIni(string section, string key, string keyvalue, string FileName)
        {

            // When keyvalue is null, the Windows API deletes the key instead of writing it.
            WritePrivateProfileString(section, key, keyvalue, FileName);
            return true;
        }
        /// <summary>
        /// 读ini文件
        /// </summary>
        /// <param name="section">段</param>
        /// <param name="key">键</param>
        /// <param name="FileName">文件路径及名称</param>
        public static string ReadIni(string section, string key, string FileName)
        {
            StringBuilder temp = new StringBuilder(255);
            // Callers detect a missing key by comparing the result with this exact default text,
            // as ClsSqlHelper and Form1 do, so the literals must match.
            GetPrivateProfileString(section, key, "没有找到！", temp, 255, FileName);
            return temp.ToString();
        }
    }
}
