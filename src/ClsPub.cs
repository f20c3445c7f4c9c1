namespace HX_Load
{
    public static class ClsPub
    {
        /// <summary>
        /// The folder that HXErp.ini and UpDatePrj.ini are read from.
        /// </summary>
        public static string AppPath = "";

        /// <summary>
        /// The number in the text, or 0 when the text is no number.
        /// </summary>
        public static long isLong(string sValue)
        {
            long lValue;
            return long.TryParse(sValue, out lValue) ? lValue : 0;
        }
    }
}
