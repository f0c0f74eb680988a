/*
 * Splits a list into consecutive chunks of inSplitCount items, the last possibly shorter: five
 * items in chunks of two give [a, b], [c, d], [e]. Counts below 1 act as 1, and an empty source
 * gives an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Util
{
    public static class ListExtensions
    {
        public static List<List<T>> Split<T>(this List<T> inSource, int inSplitCount)
        {
            int minSplitCount = Mathf.Clamp(inSplitCount, 1, int.MaxValue);
            List<List<T>> list = new List<List<T>>();
            if (inSource.Count == 0)
            {
                return list;
            }
            List<T> current = new List<T>();
            for (int i = 0; i < inSource.Count; i++)
            {
                if (i % minSplitCount == 0)
                {
                    current = new List<T>();
                    list.Add(current);
                }
                current.Add(inSource[i]);
            }
            return list;
        }
       
    }
   
}
