using System.Configuration;

namespace NShop.Funs
{
    public class Constant
    {
        /// <summary>
        /// The key shared with the head-office server; its first 24 characters are the 3DES key.
        /// </summary>
        public const string EncodePaswd = "Qv7xNshoPsaleUp2026Kd9Lm3";

        public static string UserType = ConfigurationManager.AppSettings["UserType"];

        public static string UserAccount = ConfigurationManager.AppSettings["UserAccount"];
    }
}
