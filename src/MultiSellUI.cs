/*
 * Tracks which equipment icons are picked for a bulk sale and mirrors the count and total price on
 * screen. Reset must run with the icon list before any selection. Each selection goes through
 * MultiSelect and then RefreshCount. GetUUIDs turns the final selection into equipment UUIDs for
 * the sale.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UGui;

public class MultiSellUI : MonoBehaviour
{
    [HideInInspector] public MultiSelectData MultiSelect = new MultiSelectData();

    public List<GeneralIcon> Icons { get; protected set; }

    #region Unity Editor
    public Button ButtonCancel;
    public Button ButtonSell;
    public Text TextTotalPrice;
    public Text TextCount;

    public TextColor TextColorCount;
    public FloatTextCache FloatText;
    #endregion

    /// <summary>
    /// Clears the selection and deselects every icon; favourite or equipped items are hidden so
    /// they cannot be picked. A null list is treated as empty.
    /// </summary>
    public void Reset(List<GeneralIcon> inIcons)
    {
        MultiSelect.Clear();
        Icons = inIcons ?? new List<GeneralIcon>();

        for (int i = 0; i < Icons.Count; i++)
        {
            GeneralIcon gIcon = Icons[i];
            gIcon.Selected = false;

            unitEquip gEquip = gIcon.EquipData;

            if (gEquip.Favorite || gEquip.IsEquiped)
                UIHelper.SetActive(gIcon, false);
        }
        RefreshCount();
    }

    public void OnIconSelected(GeneralIcon inIcon)
    {
        // A true result shows the localized max message; the count refreshes either way.
        if (MultiSelect.OnIconSelect(inIcon))
        {
            FloatText.ShowText(LocalizeManager.Instance.GetMessage("Message_MultiSellMax"));
        }
        RefreshCount();
    }

    public void RefreshCount()
    {
        // Selling stays disabled at zero, and the counter colour is forced once the count reaches
        // SellMax. The price uses group separators, e.g. 12500 as "12,500" in cultures with comma
        // grouping.
        UIHelper.SetInteractable(ButtonSell, MultiSelect.SelectCount > 0);

        UIHelper.SetText(TextCount, string.Format("{0}/{1}", MultiSelect.SelectCount, MultiSelect.SellMax));
        UIHelper.SetForceColor(TextColorCount, MultiSelect.SelectCount >= MultiSelect.SellMax);
        UIHelper.SetText(TextTotalPrice, string.Format("{0:N0}", MultiSelect.GetTotalPrice()));
    }

    public int GetTotalPrice()
    {
        return MultiSelect.GetTotalPrice();
    }

    public int GetSelectCount()
    {
        return MultiSelect.SelectCount;
    }

    public List<string> GetUUIDs()
    {
        List<string> gRet = new List<string>();
        foreach (GeneralIcon gIcon in MultiSelect.SelectList)
        {
            gRet.Add(gIcon.EquipData.UUID);
        }
        return gRet;
    }

}
