/*
 * Shows a shop item placed in the base. Refresh stores the item and its buff and hides the object
 * when there is no item. It then loads the placement sprite asynchronously and swaps in the
 * working and collect particle effects the item names. RefreshFx shows the working effect while
 * the buff runs and the collect effect once it has timed out. ToyStatusUI calls RefreshFx on every
 * status refresh. Setting PanelCanvas puts this toy's canvas on the panel's sorting layer.
 */
using Util;
using UnityEngine;
using DG.Tweening;
using ZalviMex.NetworkData;
using UGui;
using UnityEngine.UI;

public class ToyInBase : MonoBehaviour
{
    public Image ImageToy;
    public Canvas ToyCanvas;

    private Canvas _panelCanvas;
    public Button ButtonToy;
    protected ParticleSystem WorkingFx, CollectFx;

    public BuffData Buff { get; protected set; }
    public BuffEffect Effect { get; protected set; }
    public unitShopItem ShopItem { get; protected set; }

    public Canvas PanelCanvas
    {
        get { return _panelCanvas; }
        set
        {
            _panelCanvas = value;
            // Assigning null leaves ToyCanvas's sorting unchanged.
            if (_panelCanvas == null)
            {
                return;
            }

            ToyCanvas.sortingLayerID = _panelCanvas.sortingLayerID;
            // The order is fixed at 1 on the panel's layer, whatever order the panel itself uses.
            ToyCanvas.sortingOrder = 1; ;
        }
    }

    public void Refresh(unitShopItem inShopItem, BuffData inData)
    {
        ShopItem = inShopItem;
        Buff = inData;

        UIHelper.SetActive(this, ShopItem != null);

        if (ShopItem == null)
        {
            return;
        }

        ManagerBundle.GameBundle.GetSpriteAsync(ShopItem.Info.PlacePictureId, E_BundleKind.ShopItems, delegate(Sprite inSprite)
        {
            if (ImageToy != null)
            {
                ImageToy.sprite = inSprite;
                ImageToy.SetNativeSize();
            }
        });

        // ImageToy's name records the last requested picture id and is renamed right after the
        // request.
        if (ImageToy.name != ShopItem.Info.PlacePictureId)
        {
            ManagerBundle.GameBundle.GetSpriteAsync(ShopItem.Info.PlacePictureId, E_BundleKind.ShopItems, delegate(Sprite inSprite)
            {
                if (ImageToy != null)
                {
                    ImageToy.sprite = inSprite;
                    ImageToy.SetNativeSize();
                }
            });

            ImageToy.name = ShopItem.Info.PlacePictureId;
        }

        // An effect whose name already matches is kept as is, and a new one starts inactive until
        // RefreshFx runs.
        ResetFx(ref WorkingFx, ShopItem.Info.ObjectWorkingFx);
        ResetFx(ref CollectFx, ShopItem.Info.ObjectCollectFx);
        RefreshFx();
    }

    public void RefreshFx()
    {
        UIHelper.SetActive(WorkingFx, Buff != null && !Buff.IsTimeOut);
        // The collect effect needs a timed-out buff and an item whose effect kind is not ExpRate.
        // ShopItem is read only in that case.
        UIHelper.SetActive(CollectFx, Buff != null && Buff.IsTimeOut && ShopItem.Info.EffectKind != E_ShopItemEffect.ExpRate);
    }

    public void OnButtonClicked()
    {
        if (ShopItem == null)
        {
            return;
        }

        MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Infomation, ShopItem.Description);
    }

    /// <summary>
    /// Keeps the current effect if its name matches. Otherwise it destroys it and loads the named
    /// one from the new UI effects path. An empty name leaves no effect.
    /// </summary>
    private void ResetFx(ref ParticleSystem refPartical, string inName)
    {
        if (refPartical != null)
        {
            if (refPartical.name == inName)
            {
                return;
            }

            Destroy(refPartical.gameObject);
            refPartical = null;
        }

        if (string.IsNullOrEmpty(inName))
        {
            return;
        }

        refPartical = ResourceHelper.Load<ParticleSystem>(ManagerInfo.NewUiFxPath + inName);

        if (refPartical != null)
        {
            refPartical.gameObject.SetActive(false);
            refPartical.transform.SetParent(transform, false);
            // The effect is shifted by minus the toy's own local y and by −0.01 on z.
            refPartical.transform.localPosition = new Vector3(0, -transform.localPosition.y, -0.01f);
            refPartical.gameObject.layer = this.gameObject.layer;
        }
    }

    /// <summary>
    /// Adds ToyCanvas.sortingOrder to each renderer's own order, keeping their relative order. For
    /// example, a canvas at 1 and a renderer at 2 give 3. Calling it again adds the offset again.
    /// </summary>
    private void ResortParticle(ParticleSystem inTarget)
    {
        if (ToyCanvas == null || inTarget == null)
        {
            return;
        }

        Renderer[] _fxRenders = inTarget.GetComponentsInChildren<Renderer>(true);
        inTarget.gameObject.layer = gameObject.layer;

        foreach (Renderer render in _fxRenders)
        {
            render.sortingOrder = ToyCanvas.sortingOrder + render.sortingOrder;
            render.sortingLayerName = ToyCanvas.sortingLayerName;
        }
    }
}
