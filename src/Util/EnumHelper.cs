/*
 * Returns all values of enum type T as a typed array.
 */
using System;

namespace Util
{
    public class EnumHelper
    {
        public static T[] GetValues<T>()
        {
            return (T[])Enum.GetValues(typeof(T));
        }
    }
}
