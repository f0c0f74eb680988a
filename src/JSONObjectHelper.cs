/*
 * Adds lenient readers to JSONObject. FindPath follows a chain of field names, and the Get methods
 * return a default (empty string, 0, false or a given value) when a step is missing or the node is
 * JSON null. Numbers may arrive as numbers, numeric strings or booleans; LongNum folds all three
 * into a long.
 */
using System.Globalization;

// 專案自訂的JSONObject取值：數字可寫成字串，找不到欄位時回傳預設值
public static class JSONObjectHelper
{
    static JSONObject FindPath(JSONObject j, string[] inKeys)
    {
        for (int k = 0; k < inKeys.Length && j != null; k++)
            j = j.GetField(inKeys[k]);
        return j != null && !j.IsNull ? j : null;
    }

    extension(JSONObject j)
    {
        public long LongNum
        {
            get
            {
                if (j.IsNumber)
                    return j.useInt ? j.i : (long)j.n;
                long value;
                if (j.type == JSONObject.Type.STRING && long.TryParse(j.str, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                    return value;
                return j.b ? 1 : 0;
            }
        }

        // Narrowing cast: a long beyond int range wraps, e.g. 4294967297 becomes 1.
        public int IntNum { get { return (int)j.LongNum; } }

        public string GetStrValue(params string[] inKeys)
        {
            JSONObject node = FindPath(j, inKeys);
            if (node == null)
                return string.Empty;
            return node.type == JSONObject.Type.STRING ? node.str : node.ToString();
        }

        public int GetIntValue(params string[] inKeys) { return j.GetIntValue(0, inKeys); }

        public int GetIntValue(int inDefault, params string[] inKeys)
        {
            JSONObject node = FindPath(j, inKeys);
            return node == null ? inDefault : node.IntNum;
        }

        public bool GetBoolValue(params string[] inKeys) { return j.GetBoolValue(false, inKeys); }

        public bool GetBoolValue(bool inDefault, params string[] inKeys)
        {
            JSONObject node = FindPath(j, inKeys);
            if (node == null)
                return inDefault;
            // A string is true only for "1" or any casing of "true", so "yes" is false; other
            // types are true when LongNum is non-zero.
            return node.type == JSONObject.Type.STRING ? node.str == "1" || node.str.ToLower() == "true" : node.LongNum != 0;
        }

        public T JSONObjectToObject<T>() { return Util.JsonHelper.JSONObjectToObject<T>(j); }
    }
}
