// Stand-in for MiniJSON, the small JSON reader and writer the scripts use: Serialize and Deserialize,
// handed on to System.Text.Json. Objects read back as Dictionary<string, object>, numbers as
// long or double.
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj)
        {
            return JsonSerializer.Serialize(obj);
        }

        public static object Deserialize(string json)
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                return ToObject(document.RootElement);
            }
        }

        private static object ToObject(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        dict[property.Name] = ToObject(property.Value);
                    }
                    return dict;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    long number;
                    if (element.TryGetInt64(out number))
                    {
                        return number;
                    }
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                // Arrays also land here and read back as null in this stub, whereas MiniJSON turns
                // a JSON array into a List<object>.
                default:
                    return null;
            }
        }
    }
}
