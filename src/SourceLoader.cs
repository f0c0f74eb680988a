/*
 * Puts a visual on its GameObject, loaded from a Resources path, as a sprite, a Spine skeleton or
 * a particle prefab. Before loading, it adds or removes renderer components to fit the chosen
 * type. Start loads once if a path is set and no load is pending or done. SetLoader sets the type,
 * path and skin and reloads at once. IsReady is false from SetLoader until LoadSource finishes.
 * For Spine assets, a file name containing "(R)" mirrors the object's x scale, and IsReverse
 * tracks that flip.
 */
using UnityEngine;

/// <summary> 必須是LayerParent的孩子，執行載入(原本放在Avatar身上) </summary>
[AddComponentMenu("buho/SourceLoader")]
[System.Serializable]
public class SourceLoader : MonoBehaviour
{
    [HideInInspector]
    public int _skinIndex = 0;          // test for OnGUI

    public enum E_SourceType
    {
        None,
        Sprite,
        SpineData,
        VFX
    }

    /// <summary> 決定Not inited正在載入 ready代表已經順利裝上 </summary>
    public bool IsInited { get; private set; }
    /// <summary> 必須ready可以做其他動作 </summary>
    public bool IsReady { get; private set; }

    /// <summary>
    /// True from SetLoader until the end of LoadSource, so Start does not start a second load.
    /// </summary>
    private bool _setting = false;

    public int OrderInLayer = 0;
    public E_SourceType SourceType = E_SourceType.Sprite;
    public string SourcePath = string.Empty;
    public string SortingLayer = "Default";
    [HideInInspector]
    public string SkinName = string.Empty;
    [HideInInspector]
    public bool IsReverse { get; private set; }
    public bool AutoResetLayer = true;
    public bool AutoResetTransfrom = true;

    #region for Editor

    [HideInInspector]
    public string _tempSKPath = string.Empty;
    [HideInInspector]
    /// <summary> SkeletonData都擁有的服裝名稱陣列 </summary>
    public string[] _skinNames = new string[0];

    #endregion

    /// <summary> Moudle data folder name </summary>
    public string MoudleData
    {
        get
        {
            // Takes the last path segment: "character/Andy(R)" gives "Andy(R)", and an empty path
            // gives an empty string.
            string[] _parse = SourcePath.Split('/');
            return _parse.Length <= 0 ? string.Empty : _parse[_parse.Length - 1];
        }
    }

    private void Start()
    {
        IsReverse = false;   // init for operator
        if (string.IsNullOrEmpty(SourcePath))
            return;
        // Skips loading if SetLoader already ran before Start.
        if (_setting || IsReady)
            return;
        LoadSource();
    }

    /// <summary> 執行檔案讀取 </summary>
    public void LoadSource()
    {
        switch (SourceType)
        {
            case E_SourceType.Sprite:
                PrepareComponent(E_SourceType.Sprite);

                var spriteRenderer = GetComponent<SpriteRenderer>();
                // Resources.Load returns null for a missing asset. The naming below is wrapped so
                // that a failure there is logged with the renderer's name and the load still marks
                // itself ready.
                Texture2D tex2d = Resources.Load<Texture2D>(SourcePath);
                spriteRenderer.sprite = GeneralUtility.CreateSprite(tex2d, new Vector2());
                try
                {
                    spriteRenderer.sprite.name = tex2d.name;
                }
                catch (System.Exception e)
                {
                    Debug.Log(spriteRenderer.name + "____" + e);
                }
                break;
            case E_SourceType.SpineData:
                PrepareComponent(E_SourceType.SpineData);
                // physical data
                var skeletonAnim = GetComponent<SkeletonAnimation>();
                SkeletonDataAsset skelAsset = Resources.Load<SkeletonDataAsset>(SourcePath);
                // An empty skin name falls back to the asset's first skin.
                if (string.IsNullOrEmpty(SkinName))
                    SkinName = PickDefaultSkin(skelAsset);
                skeletonAnim.Clear();
                skeletonAnim.Init(skelAsset, SkinName, "Idle", true);
                if (AutoResetTransfrom)
                {
                    // Only the first load, while IsInited is false, lowers the object by 0.5; for
                    // example y 0 becomes -0.5. Later reloads keep y.
                    transform.position = new Vector3(transform.position.x, transform.position.y - ((!IsInited) ? 0.5f : 0f), transform.position.z);
                }
                // Only the file name after the last '/' is checked. Switching between "(R)" and
                // plain assets negates the x scale once per change.
                bool _reverse = SourcePath.Substring(SourcePath.LastIndexOf('/') + 1).Contains("(R)");
                if (_reverse != IsReverse)
                {
                    IsReverse = _reverse;
                    transform.localScale = new Vector3(transform.localScale.x * -1f, transform.localScale.y, transform.localScale.z);
                }
                break;
            case E_SourceType.VFX:
                PrepareComponent(E_SourceType.VFX);
                var effect = Resources.Load<GameObject>(SourcePath);
                // Each VFX load instantiates another copy of the prefab as a child. The prefab
                // root must carry both a VFXSorter and a ParticleSystem.
                GameObject effectPlayEvent = (GameObject)Instantiate(effect, transform.position, Quaternion.identity);
                VFXSorter VFXMeshSorter = effectPlayEvent.GetComponent<VFXSorter>();
                VFXMeshSorter.sortingLayer = SortingLayer;
                VFXMeshSorter.sortingOrder = OrderInLayer;
                effectPlayEvent.transform.SetParent(transform);
                effectPlayEvent.GetComponent<ParticleSystem>().Play();
                break;
            default:
                break;
        }
        // Both flags are set after any branch, including None.
        IsInited = true;
        IsReady = true;
        if (_setting)
        {
            _setting = false;
        }
    }

    /// <summary> 當切換來源類型時需要處理相關Component的真正實現與移除 </summary>
    private void PrepareComponent(E_SourceType _type)
    {
        switch (_type)
        {
            case E_SourceType.Sprite:
                if (GetComponent<SkeletonAnimation>())
                {
                    // Destroy is deferred to the end of the frame, unlike the immediate removal in
                    // the Spine branch.
                    Destroy(GetComponent<SkeletonAnimation>());
                }

                if (!GetComponent<SpriteRenderer>())
                {
                    // Sorting layer and order are applied only when the renderer is newly added;
                    // an existing renderer keeps its settings.
                    SpriteRenderer spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
                    spriteRenderer.sortingLayerName = SortingLayer;
                    spriteRenderer.sortingOrder = OrderInLayer;
                }
                break;
            case E_SourceType.SpineData:
                if (GetComponent<SpriteRenderer>())
                {
                    // Removed immediately so the sprite renderer is gone before the Spine
                    // component is added below in the same call.
                    DestroyImmediate(GetComponent<SpriteRenderer>());
                }
                if (!GetComponent<SkeletonAnimation>())
                {
                    gameObject.AddComponent<SkeletonAnimation>();
                    Renderer _render = GetComponent<Renderer>();
                    // The sorting settings apply only on this first add, and only when
                    // AutoResetLayer is set.
                    if (AutoResetLayer)
                    {
                        _render.sortingLayerName = SortingLayer;
                        _render.sortingOrder = OrderInLayer;
                    }
                }
                break;
            case E_SourceType.VFX:
                break;
            default:
                break;
        }
    }

    /// <summary> 開放連線 </summary>
    /// <param name="_type"></param>
    /// <param name="_path"></param>
    /// <param name="_skin"></param>
    public void SetLoader(E_SourceType _type, string _path, string _skin = "")
    {
        _setting = true;
        IsReady = false;
        SourceType = _type;
        // SetLoader(SpineData, "Andy") loads from "character/Andy"; other types use the path as
        // given.
        SourcePath = _type == E_SourceType.SpineData ? "character/" + _path : _path;
        if (!string.IsNullOrEmpty(_skin))
        {
            SkinName = _skin;
        }
        else
        {
            // Clearing the skin makes LoadSource pick the default skin again.
            SkinName = string.Empty;
        }
        // Loads synchronously, so IsReady is true again when SetLoader returns.
        ReLoad();
    }

    /// <summary> 播放指定動作 </summary>
    /// <param name="_anim">動作名稱</param>
    public void SetLoaderAnim(E_Anim _anim = E_Anim.Idle)
    {
        // Requires a SkeletonAnimation on this object, so it is only meaningful after a SpineData
        // load.
        var skeletonAnim = GetComponent<SkeletonAnimation>();
        skeletonAnim.PlayAnim(_anim.ToString(), 1f, true);
    }

    /// <summary> Reload </summary>
    public void ReLoad()
    {
        LoadSource();
    }

    /// <summary> Resources's SkeletonData with no skin name has first index of name array as default </summary>
    private string PickDefaultSkin(SkeletonDataAsset _skData)
    {
        // LoadSource calls this only when SkinName is empty, so the skin lookup below is reached.
        if (!string.IsNullOrEmpty(SkinName))
        {
            return null;
        }

        return _skData.GetSkeletonData(false).skins.Items[0].ToString();
    }
}
