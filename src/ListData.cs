/*
 * JsonUtility cannot read a bare array, so a list sits under the Datas field.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ListData<T>
{
    public List<T> Datas;

    public ListData() { }

    public ListData(List<T> inDatas)
    {
        Datas = inDatas;
    }
}
