/*
 * Shows one toy slot, chosen by Index, as either a place button or a toy with its status. Refresh
 * stores the shop item, reads the player's toy buff for Index and passes both to the Toy and
 * ToyStatus views; Interactable and the image properties expose its parts to callers.
 */
using ZalviMex;
using ZalviMex.NetworkData;
using ZalviMex.StaticData_;
using Store;
using System;
using System.Collections;
using System.Collections.Generic;
using UGui;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Util;

public class ToyPlaceHolder : MonoBehaviour
{
    public ToyInBase Toy;
    public ToyStatusUI ToyStatus;
    public SpriteRenderer ToyRenderer { get; set; }
    public Button ButtonPlace;
    public Button ButtonToy;
    public ParticleSystem PlaceFx;
    public FloatTextCache FloatText;
    BuffData _Buff;
    public BuffData Buff { get { return _Buff; } protected set { _Buff = value; } }
    BuffEffect _Effect;
    public BuffEffect Effect { get { return _Effect; } protected set { _Effect = value; } }
    public int Index;
    public unitShopItem ShopItem { get; protected set; }

    public void RefreshCanvas(Canvas inPanelCanvas)
    {

    }
    public void Refresh()
    {
        Refresh(ShopItem);
    }
    public void Refresh(unitShopItem inShopItem)
    {
        ShopItem = inShopItem;
        Buff = ManagerSave.Player.Buffs.GetToyBuff(Index);

        // With no item only the place button is visible, the toy and status views are hidden and
        // Effect is left as it was.
        UIHelper.SetActive(ButtonPlace, ShopItem == null);
        if (ShopItem == null)
        {
            UIHelper.SetActive(Toy, false);
            UIHelper.SetActive(ToyStatus, false);
            return;
        }
        

        
            Effect = Buff == null ? null : Buff.buff_effect;
            Toy.Refresh(ShopItem, Buff);
            ToyStatus.Refresh(ShopItem, Buff);
        
    }
    public void PlayCollect(Action inCallback)
    {
        if (Buff == null || Toy == null)
            return;
        // Marks the slot's buff as collected; without a buff or a toy view nothing happens.
        Buff.IsCollected = true;
    }
    /// <summary>
    /// Shares ButtonPlace's active state with Refresh, so whichever runs last decides it.
    /// </summary>
    public bool Interactable
    {
        get { return ButtonPlace.gameObject.activeSelf; }
        set { ButtonPlace.gameObject.SetActive(value); }
    }

    bool RefreshTime()
    {
        return false;
    }
    IEnumerator ProcessTimer()
    {
        while (RefreshTime())
            yield return new WaitForSeconds(1f);
        RefreshTime();
    }
    public Image ImageIcon { get { return ToyStatus.ImageIcon; } }

    public Image ImageToy { get { return Toy.ImageToy; } }
}
