using System.Linq;
using NDolls.Data;
using qualevex.Model;

namespace qualevex.Service
{
    public class SettingService
    {
        /// <summary>
        /// The setting with this key, or null when there is none.
        /// </summary>
        public Setting GetSetting(string key)
        {
            return RepositoryBase<Setting>.QueryList("select SKey, SValue from Setting where SKey=@p0", key).FirstOrDefault();
        }

        public void AddorUpdate(Setting setting)
        {
            RepositoryBase<Setting>.Excute("insert or replace into Setting (SKey, SValue) values (@p0, @p1)", setting.SKey, setting.SValue);
        }
    }
}
