using System.Configuration;

namespace qualevex.Param
{
    public class Server
    {
        /// <summary>
        /// The head-office server's address, ending with "/".
        /// </summary>
        public static string ServerURL = ConfigurationManager.AppSettings["ServerURL"];
    }
}
