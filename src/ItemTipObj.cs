/*
 * Pops up an item info tip above one of up to five item slots and moves a highlight over a hovered
 * icon. Slot positions are registered with SetItemPos. Show then looks one up by index, fills the
 * labels and activates the tip, while Hide and HideHighlight deactivate them. Init starts both
 * hidden.
 */
using UnityEngine;

public class ItemTipObj : MonoBehaviour
{
    Transform mTrans;

    [SerializeField] UILabel ItemName;
    [SerializeField] UILabel TipTex;
    [SerializeField] UILabel AmountTex;

    [SerializeField] Transform Highlight;

    /// <summary>
    /// Indexed by slot; SetItemPos and Show throw for any index outside 0 to 4.
    /// </summary>
    private Vector3[] _itemPos = new Vector3[5];

    #region Unity Basics -----------------------------------------------

    void Awake()
    {
        mTrans = transform;
    }

    void Start()
    {
        Init();//after items initialized
    }

    #endregion

    #region Main Methods -----------------------------------------------

    void Init()
    {
        mTrans.gameObject.SetActive(false);
        Highlight.gameObject.SetActive(false);
    }

    /// <summary>
    /// Set each items position for tips initialized
    /// </summary>
    public void SetItemPos(Vector3 _localPos, int _index)
    {
        _itemPos[_index] = _localPos;
    }

    /// <summary>
    /// Popout item infomation tips
    /// </summary>
    public void Show(unitItem _item, int _index)
    {
        // If Awake has not run yet, as for an object that was never active, the transform is
        // cached and Init runs here before the tip is activated below.
        if (mTrans == null)
        {
            mTrans = transform;
            Init();
        }

        Vector3 localPos = _itemPos[_index];
        // Raises the tip 10 units above the slot's stored local position.
        mTrans.localPosition = new Vector3(localPos.x, localPos.y + 10.0f, localPos.z);
        ItemName.text = _item.ItemInfo.Name;
        // Reads the first skill's description, so the item needs at least one SkillInfo entry.
        TipTex.text = _item.SkillInfo[0].ShowDescription;
        // Produces text such as "Amount: 3 / 5".
        AmountTex.text = "Amount: " + _item.UseCount.ToString() + " / " + _item.ItemInfo.MaxCounts.ToString();

        mTrans.gameObject.SetActive(true);
    }

    public void Hide()
    {
        mTrans.gameObject.SetActive(false);
    }
    #endregion

    #region Highlight Methods -----------------------------------------
    /// <summary>
    /// Used on each item icon moveout
    /// </summary>
    public void PopHighlight(Transform _trans)
    {
        // The highlight sits 27.5 units above the icon's local position.
        Highlight.localPosition = new Vector3(_trans.localPosition.x,
                                              _trans.localPosition.y + 27.5f,
                                              _trans.localPosition.z);

        Highlight.gameObject.SetActive(true);
    }

    public void HideHighlight()
    {
        Highlight.gameObject.SetActive(false);
    }
    #endregion
}
