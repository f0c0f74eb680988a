/*
 * Displays one character-fragment entry in a list. Refresh stores the fragment data, and OnRefresh
 * fills the icon, both frames, the name, the count and the usable marker from it. A focus
 * highlight is instantiated lazily from a prefab under the icon and toggled through the Focus
 * property. Every refresh clears the highlight, so the owning list has to reapply focus
 * afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using ZalviMex.NetworkData;
using UGui;

public class CharacterFragmentIcon : BaseChildComponent
{
    public GameObject FocusPrefab;
    [HideInInspector]
    public GameObject ObjectFocus;
    public EnumIcon FrameIcon;
    public EnumIcon FragmentFrameIcon;
    public Image ImageIcon;
    public Button ButtonIcon;
    public Image ImageUseable;
    public Text TextName;
    public Text TextCount;

    public CharacterFragmentData FragmentData
    {
        get { return (CharacterFragmentData)Data; }
    }
    public bool Focus
    {
        get { return UIHelper.GetActive(ObjectFocus); }
        set { UIHelper.SetActive(ObjectFocus, value); }
    }
    public bool Useable
    {
        get { return ImageUseable.GetActive(); }
        set { ImageUseable.SetActive(value); }
    }

    public void Refresh(CharacterFragmentData inData)
    {
        Data = inData;
        OnRefresh();
    }

    public override void OnRefresh()
    {
        // The highlight is created once, before the null-data check, so even an icon without data
        // owns a highlight object. Later refreshes reuse it.
        if(ObjectFocus == null && FocusPrefab != null)
        {
            ObjectFocus = Instantiate(FocusPrefab);
            ObjectFocus.transform.SetParent(transform, false);
            ObjectFocus.transform.localPosition = new Vector3(0, 0, -1);
        }

        if (Data == null)
        {
            return;
        }

        ManagerBundle.GameBundle.GetSpriteAsync(FragmentData.Info.IconID, E_BundleKind.Icon_Characters, ImageIcon);
        UIHelper.SetEnum(FrameIcon, (int)FragmentData.Info.JoinType);
        UIHelper.SetEnum(FragmentFrameIcon, (int)FragmentData.Info.JoinType);
        UIHelper.SetText(TextName, FragmentData.Info.Name);
        // A FragmentCount of 3 shows as "x3".
        UIHelper.SetText(TextCount, "x" + FragmentData.FragmentCount);
        Useable = FragmentData.Useable;

        Focus = false;
    }

    public void SetFocus(bool inValue)
    {
        Focus = inValue;
    }
}
