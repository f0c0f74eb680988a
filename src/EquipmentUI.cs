/*
 * Shows one equip's icon, level, name, description and property icon, and hides all five widgets
 * when there is no equip to show.
 */
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;
using ZalviMex.NetworkData;

public class EquipmentUI : MonoBehaviour
{
    public EnumIcon PropertyIcon;
    public Image ImageEquip;
    public Text TextLevel;
    public Text TextName;
    public Text TextDesc;
    
    public unitEquip Data { get; protected set; }

    public void Refresh(unitEquip inEquip)
    {
        Data = inEquip;

        // A DataID of 0 counts as empty, the same as null: everything is hidden and the method
        // returns before any text is set, so old texts stay on the hidden objects.
        bool _active = Data != null && Data.DataID != 0;

        PropertyIcon.gameObject.SetActive(_active);
        ImageEquip.gameObject.SetActive(_active);
        TextLevel.gameObject.SetActive(_active);
        TextName.gameObject.SetActive(_active);
        TextDesc.gameObject.SetActive(_active);

        if (!_active)
            return;

        // The sprite loads asynchronously from the equip icon bundle into ImageEquip.
        ManagerBundle.GameBundle.GetSpriteAsync(Data.Icon, E_BundleKind.Icon_Equips, ImageEquip, true);
        TextLevel.text = "Lv." + Data.Level;
        TextName.text = "[" + Data.Name + "]";
        TextDesc.text = Data.Description;
        PropertyIcon.SetImage((int)Data.Property);
    }
}
