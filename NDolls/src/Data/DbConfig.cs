using System.Configuration;

namespace NDolls.Data
{
    /// <summary>
    /// The connection string that RepositoryBase&lt;T&gt; uses for every T, read from the config's
    /// "NShop" connection string.
    /// </summary>
    public class DbConfig
    {
        public static string ConnectionString = ConfigurationManager.ConnectionStrings["NShop"]?.ConnectionString;
    }
}
