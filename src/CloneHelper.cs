/*
 * Deep-copies a value by serializing it with BinaryFormatter into a MemoryStream and reading it
 * back. Because of that round trip, T must be marked serializable.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using System.IO;

public static class CloneHelper
{
    public static T Clone<T>(T source)
    {
        if (!typeof(T).IsSerializable)
        {
            throw new ArgumentException("The type must be serializable.", "source");
        }

        // Don't serialize a null object, simply return the default for that object
        if (Object.ReferenceEquals(source, null))
        {
            return default(T);
        }

        IFormatter formatter = new BinaryFormatter();
        Stream stream = new MemoryStream();

        using (stream)
        {
            formatter.Serialize(stream, source);
            // Rewinds to the start so Deserialize reads the bytes just written; after Serialize
            // the position sits at the end.
            stream.Seek(0, SeekOrigin.Begin);
            return (T)formatter.Deserialize(stream);
        }

    }
}
