// Stand-in for JsonFx 1.x's JsonFx.Json.JsonReader: the static Deserialize calls, parsed by Newtonsoft.Json and typed as JsonFx gives them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json
{
    public class JsonReader
    {
        /// <summary>
        /// Objects come back as Dictionary&lt;string, object&gt;; arrays as typed arrays when all items share a type
        /// (int[], int[][], Dictionary&lt;string, object&gt;[]...), else object[]; integers as int when they fit, else long;
        /// decimals as double; strings stay strings (no date parsing).
        /// </summary>
        public static object Deserialize(string value)
        {
            using (var reader = new JsonTextReader(new StringReader(value)))
            {
                reader.DateParseHandling = DateParseHandling.None;
                reader.FloatParseHandling = FloatParseHandling.Double;
                var token = JToken.ReadFrom(reader);
                return Convert(token);
            }
        }

        /// <summary>
        /// The typed form: fills the public fields of the given type (e.g. BundleData[]).
        /// </summary>
        public static object Deserialize(string value, Type type)
        {
            if (type == null || type == typeof(object))
            {
                return Deserialize(value);
            }
            var settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
            return JsonConvert.DeserializeObject(value, type, settings);
        }

        private static object Convert(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (var p in ((JObject)token).Properties())
                    {
                        dict[p.Name] = Convert(p.Value);
                    }
                    return dict;
                case JTokenType.Array:
                    var items = token.Select(Convert).ToArray();
                    var itemType = ItemType(items);
                    if (itemType == null || itemType == typeof(object))
                    {
                        return items;
                    }
                    var array = Array.CreateInstance(itemType, items.Length);
                    Array.Copy(items, array, items.Length);
                    return array;
                case JTokenType.Integer:
                    var number = ((JValue)token).Value;
                    if (number is long l)
                    {
                        if (l >= int.MinValue && l <= int.MaxValue) return (int)l;
                        return l;
                    }
                    return number;
                case JTokenType.Float:
                    return System.Convert.ToDouble(((JValue)token).Value);
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return ((JValue)token).Value;
            }
        }

        /// <summary>
        /// The one type shared by all items, or null (object[]) when they differ or the array is empty.
        /// Null items fit a reference type.
        /// </summary>
        private static Type ItemType(object[] items)
        {
            Type type = null;
            var hasNull = false;
            foreach (var item in items)
            {
                if (item == null)
                {
                    hasNull = true;
                    continue;
                }
                if (type == null)
                {
                    type = item.GetType();
                }
                else if (type != item.GetType())
                {
                    return null;
                }
            }
            if (hasNull && type != null && type.IsValueType)
            {
                return null;
            }
            return type;
        }
    }
}
