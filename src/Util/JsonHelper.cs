/*
 * Converts between JSONObject and SimpleJson types by passing through JSON text: values are
 * serialized to a string and parsed again. A null JSONObject becomes a null JsonObject.
 */
using SimpleJson;

namespace Util
{
    public static class JsonHelper
    {
        public static JsonObject JSONObjectToJsonObject(JSONObject inJson)
        {
            return inJson == null ? null : (JsonObject)SimpleJson.SimpleJson.DeserializeObject(inJson.ToString());
        }

        public static T JSONObjectToObject<T>(JSONObject inJson)
        {
            return JsonSerializer.s_JsonSerializer.Deserialize<T>(JSONObjectToJsonObject(inJson));
        }

        public static JSONObject ObjectToJSONObject(object inObject)
        {
            return new JSONObject(JsonSerializer.s_JsonSerializer.SerializeToJson(inObject).ToString());
        }
    }
}
