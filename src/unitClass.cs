/*
 * Describes growth tables: each baseClass pairs an E_GrowClass value with one baseClassList row
 * per level, read from JSON. MakeExpList pulls the Exp column of those rows, in list order, for
 * experience bars.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using ZalviMex;

[Serializable]
public struct baseClassList
{
    public int Level;
    public int Exp;
    public int HP;
    public int Atk;
    public int Def;
    public int Recover;

    public void Init()
    {
        Level = 0;
        Exp = 0;
        HP = 0;
        Atk = 0;
        Def = 0;
        Recover = 0;
    }

    public void Init(JSONObject inJson)
    {
        Init();

        Level = inJson.GetIntValue("Level");
        Exp = inJson.GetIntValue("Exp");
        HP = inJson.GetIntValue("HP");
        Atk = inJson.GetIntValue("Atk");
        Def = inJson.GetIntValue("Def");
        Recover = inJson.GetIntValue("Recover");
    }

    /// <summary>
    /// Tests the enum member's name, case-sensitively, for "Equip"; a value with no named member
    /// prints as a number and so returns false.
    /// </summary>
    public static bool IsEquipClass(E_GrowClass inType)
    {
        return inType.ToString().Contains("Equip");
    }
}

[Serializable]
public class ClassDatas
{
    public List<baseClass> Datas = null;
}

[Serializable]
public struct baseClass
{
    public E_GrowClass Class;
    public List<baseClassList> ClassList;

    /// <summary>
    /// 做初使化類型並把 list 初使化，但並沒有做以下款項宣告
    /// Class E_GrowClass
    /// ClassList List<baseClassList>
    /// </summary>
    public void Init()
    {
        ClassList = new List<baseClassList>();
    }

    /// <summary>
    /// 設定完 Json 資料之後的實際動作
    /// </summary>
    /// <returns>The exp list.</returns>
    public List<int> MakeExpList()
    {
        // ClassList must have been set, for example by Init(); on a default struct it is null and
        // the foreach throws.
        List<int> barList = new List<int>();

        foreach (var item in ClassList)
        {
            barList.Add(item.Exp);
        }

        return barList;
    }
}

public class unitClass {}
