/*
 * Turns serializable objects into Base64 text through BinaryFormatter and back, and cuts strings
 * at a key. The static constructor sets the runtime switch BinaryFormatter needs before either
 * conversion runs. The global alias makes the class usable everywhere as buhoCryptography.
 */
global using buhoCryptography = valvatecCryptography;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public static class valvatecCryptography
{
    // .NET 5以後BinaryFormatter預設停用，在此開啟
    static valvatecCryptography()
    {
        // A static constructor runs before any static member is first used, so both conversions
        // see this switch.
        AppContext.SetSwitch("System.Runtime.Serialization.EnableUnsafeBinaryFormatterSerialization", true);
    }

    public static string ObjectToBinary(object inObject)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            new BinaryFormatter().Serialize(stream, inObject);
            return Convert.ToBase64String(stream.ToArray());
        }
    }

    public static object BinaryToObject(string inBase64)
    {
        // Convert.FromBase64String throws FormatException on text that is not valid Base64.
        using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(inBase64)))
            return new BinaryFormatter().Deserialize(stream);
    }

    // 取出key之前的字串，並從原字串中連同key一起移除；找不到key時取出整串
    public static string CutStrBeforeKey(ref string ioLine, string inKey)
    {
        // Ordinal matching keeps the current culture out of the search.
        int index = ioLine.IndexOf(inKey, StringComparison.Ordinal);
        string result = index < 0 ? ioLine : ioLine.Substring(0, index);
        // For example, "a,b,c" with "," returns "a" and leaves "b,c".
        ioLine = index < 0 ? string.Empty : ioLine.Substring(index + inKey.Length);
        return result;
    }
}
