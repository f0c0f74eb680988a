/*
 * Static helpers shared by UI code: rounding a float to a number of decimals, building a sprite
 * from a texture, mapping a world transform into UI camera space, finding a child component by
 * object name, and keeping a UIGrid's child count in step with a wanted count. PrepareGridChildren
 * drives AddGridChild and DelGridChild, and each of those calls Reposition on the grid after its
 * change, so the layout stays current after every single add or removal.
 */
using UnityEngine;


/// <summary>
/// 一般処理Class
/// 先にライブラリ化した関数を管理する。
/// </summary>
/// <remarks>どんなclassにも継承ができるように共有化できるような関数以外作らない。</remarks>
public class GeneralUtility : MonoBehaviour
{
    /// <summary>
    /// Floatの小数を四捨五入
    /// </summary>
    /// <returns>The float.</returns>
    /// <param name="f">F.</param>
    /// <param name="d">小数点桁数</param>
    public static float LimitFloat(float f, int d)
    {
        // Rounds by scaling with 10^d, rounding to a whole number and scaling back, e.g. f =
        // 3.14159 and d = 2 gives 314.159, then 314, then 3.14.
        float baseFloat = Mathf.Pow(10.0f, d);
        f = Mathf.Round(f * baseFloat) / baseFloat;
        return f;
    }

    /// <summary>
    /// Create Sprite
    /// </summary>
    /// <param name="_tex">tex</param>
    /// <param name="_offV2">_offV2</param>
    /// <returns>Sprite</returns>
    public static Sprite CreateSprite(Texture2D _tex, Vector2 _offV2 = default(Vector2))
    {
        Sprite retSprite = null;

        if (_tex)
        {
            Rect rec = new Rect(0, 0, _tex.width, _tex.height);
            // A zero offset, which is also the default, gives a centred pivot; any other offset
            // gives pivot (1,1), the top-right corner, and its actual value is otherwise not used.
            if (_offV2 == Vector2.zero)
            {
                retSprite = Sprite.Create(_tex, rec, new Vector2(0.5f, 0.5f));
            }
            else
            {
                retSprite = Sprite.Create(_tex, rec, new Vector2(1, 1));
            }
        }
        else
        {
            retSprite = null;
        }

        return retSprite;
    }

    /// <summary>
    /// Worlds to NGU ip oint.
    /// </summary>
    /// <returns>The to NGU ip oint.</returns>
    /// <param name="_trans">Transformation.</param>
    public static Vector3 WorldToNGUIPoint(Transform _trans)
    {
        Vector3 result;
        // Projects through Camera.main into screen coordinates, then back into world space through
        // the current UI camera, falling back to Camera.main when there is none; the result's z is
        // fixed at 1.
        Vector3 wordLocation = Camera.main.WorldToScreenPoint(_trans.position);
        Camera cam = UICamera.currentCamera != null ? UICamera.currentCamera : Camera.main;
        Vector3 ori = cam.ScreenToWorldPoint(wordLocation);
        result = new Vector3(ori.x, ori.y, 1);

        return result;
    }
    
    /// <summary>
    /// Get T In Children
    /// </summary>
    /// <param name="_parent">_parent</param>
    /// <param name="_name">_name</param>
    /// <returns></returns>
    public static T GetTypeInChildren<T>(Transform _parent, string _name)
    {
        T retValue = default(T);

        T[] childScripts = _parent.GetComponentsInChildren<T>();
        foreach (T childScript in childScripts)
        {
            // Compares the text before " (" in the component's ToString(), which for Unity
            // components is the object name followed by the type in brackets; default(T) is
            // returned when no child matches.
            string str = childScript.ToString();
            str = str.Substring(0, str.IndexOf(" ("));
            if (str.Equals(_name))
            {
                retValue = childScript;
                break;
            }
        }

        return retValue;
    }

    /// <summary>
    /// Grid Children Management
    /// </summary>
    /// <param name="_childCount">_childCount</param>
    /// <param name="_targetGrid">_targetGrid</param>
    /// <param name="_obj">_obj</param>
    public static void PrepareGridChildren(int _childCount, UIGrid _targetGrid, GameObject _obj)
    {
        // dif is the wanted count minus the current count: a positive dif adds that many copies of
        // _obj, a negative one removes index 0 each time, e.g. want 3 and have 5 gives two
        // removals. When the counts already match and are above zero, the first child is
        // re-activated, because DelGridChild hides rather than destroys the last child.
        int dif = (_childCount - _targetGrid.GetChildList().Count);
        if (dif > 0)
        {
            for (int i = 0; i < dif; i++)
            {
                AddGridChild(_targetGrid, _obj);
            }
        }
        else if (dif < 0)
        {
            dif = Mathf.Abs(dif);
            for (int i = 0; i < dif; i++)
            {
                DelGridChild(_targetGrid, 0);
            }
        }
        else if (_childCount > 0)
        {
            _targetGrid.GetChildList()[0].gameObject.SetActive(true);
        }
    }
    
    /// <summary>
    /// Addition Grid Child
    /// </summary>
    /// <param name="_grid">_grid</param>
    /// <param name="_obj">_obj</param>
    public static GameObject AddGridChild(UIGrid _grid, GameObject _obj)
    {
        GameObject go = NGUITools.AddChild(_grid.gameObject, _obj);
        // Copies the prefab's local scale onto the new child after NGUITools.AddChild parents it.
        go.transform.localScale = _obj.transform.localScale;
        _grid.Reposition();
        return go;
    }
    
    /// <summary>
    /// Delete Grid Child
    /// </summary>
    /// <param name="_grid">_grid</param>
    /// <param name="_idx">_idx</param>
    public static void DelGridChild(UIGrid _grid, int _idx)
    {
        Transform[] child = _grid.GetChildList().ToArray();
        var obj = child[_idx].gameObject;
        // The last remaining child is only deactivated, so the grid always keeps one child that
        // PrepareGridChildren can show again later.
        if (child.Length == 1)
        {
            obj.SetActive(false);
        }
        else
        {
            NGUITools.Destroy(obj);
        }
        _grid.Reposition();
    }

    /// <summary>
    /// Find sub object in parent
    /// </summary>
    /// <param name="targetObj"></param>
    /// <param name="childName"></param>
    /// <returns> GameObject</returns>
    public static GameObject FindGameObjectChild(GameObject targetObj,string childName)
    {
        GameObject ret = null;
    
        Transform childTrans = targetObj.transform.FindChild(childName);
        if (childTrans != null)
        {
            ret = childTrans.gameObject;
        }
        else
        {
            // Logs a warning and returns null when the name matches no child.
            ManagerInfo.BuhoLog("GeneralUtility","No matched object 「" + childName + "」 in the children.",
                    ManagerInfo.LogType.Warning);

        }
        
        return ret;
    }

}
