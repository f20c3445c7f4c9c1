namespace HX_Load
{
    /// <summary>
    /// ClsSqlHelper on the server's master database, where the update table is kept.
    /// </summary>
    public class ClsCNmaster : ClsSqlHelper
    {
        public ClsCNmaster()
        {
            sDataBase = "master";
        }
    }
}
