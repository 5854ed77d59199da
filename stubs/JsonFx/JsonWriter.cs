// Stand-in for JsonFx 1.x's JsonFx.Json.JsonWriter: the static Serialize call, written by Newtonsoft.Json.
using Newtonsoft.Json;

namespace JsonFx.Json
{
    public class JsonWriter
    {
        /// <summary>
        /// Compact JSON of the value, e.g. an int[][] as [[1,3,8],[9,13,16]].
        /// </summary>
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, Formatting.None);
        }
    }
}
