/*
 * Serializes a list to JSON text with Json.NET's default settings.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NDolls.Core.Util
{
    public class JsonUtil
    {
        public static string ListToJson<T>(List<T> list)
        {
            return JsonConvert.SerializeObject(list);
        }
    }
}
