/*
 * Status badge for a toy. Refresh stores the item and its buff, hides the badge when there is no
 * item, swaps the icon's particle effects and calls RefreshStatus. RefreshStatus works out Idle,
 * Working or Collect and updates the collect animation, the material swap, the idle text, the
 * countdown timers, the icon sprite and the effects. It then refreshes the linked ToyInBase and
 * the player's buff finish count. The countdown calls RefreshStatus again when it ends, so the
 * badge updates itself when the buff expires.
 */
using UnityEngine;
using DG.Tweening;
using ZalviMex;
using ZalviMex.NetworkData;
using UGui;
using Util;
using UnityEngine.UI;

public class ToyStatusUI : MonoBehaviour
{
    public Image ImageIcon;
    protected Sprite SpriteIdle;
    protected Sprite SpriteWorking;
    protected Sprite SpriteCollect;

    public ToyInBase Toy;
    public DOTweenAnimation AniCollect;
    public ImageMaterialSwapRecursive BwCollect;
    public Button ButtonStatus;
    protected ParticleSystem WorkingFx, CollectFx;
    public Image ImageProgress;
    public Text TextIdle;
    public TimerUI TimerUi;
    public TimerProgressUI TimerProgress;

    public Canvas PanelCanvas { get; set; }
    public unitShopItem ShopItem { get; protected set; }
    public BuffData Buff { get; protected set; }

    /// <summary>
    /// Missing item or buff counts as Idle. Otherwise the buff's own ToyStatus decides.
    /// </summary>
    public E_ToyStatus GetStatus()
    {
        if (ShopItem == null || Buff == null)
        {
            return E_ToyStatus.Idle;
        }

        return Buff.ToyStatus;
    }

    public void Refresh(unitShopItem inShopItem, BuffData inBuff)
    {
        ShopItem = inShopItem;
        Buff = inBuff;

        if (ShopItem == null)
        {
            gameObject.SetActive(false);
            return;
        }

        ResetFx(ref WorkingFx, ShopItem.Info.IconWorkingFx);
        ResetFx(ref CollectFx, ShopItem.Info.IconCollectFx);

        RefreshStatus();

        gameObject.SetActive(true);
    }

    private void ResortParticle()
    {
    }

    public void RefreshFx()
    {
        UIHelper.SetActive(WorkingFx, Buff != null && !Buff.IsTimeOut);
        // The collect effect appears only for collectable items whose buff has timed out.
        UIHelper.SetActive(CollectFx, Buff != null && Buff.IsTimeOut && ShopItem.Info.IsCollectable);
    }

    /// <summary>
    /// With no buff the idle icon is shown. A timed-out collectable buff shows the collect icon.
    /// Every other buff, including a timed-out non-collectable one, shows the working icon.
    /// ShopItem must be set.
    /// </summary>
    public void RefreshIcon()
    {
        if (Buff == null)
        {
            ManagerBundle.GameBundle.GetSpriteAsync(ShopItem.Info.IdleIcon, E_BundleKind.Icon_Others, ImageIcon, true);
        }
        else
        {
            if (Buff.IsTimeOut && ShopItem.Info.IsCollectable)
            {
                ManagerBundle.GameBundle.GetSpriteAsync(ShopItem.Info.CollectIcon, E_BundleKind.Icon_Others, ImageIcon, true);
            }
            else
            {
                ManagerBundle.GameBundle.GetSpriteAsync(ShopItem.Info.WorkingIcon, E_BundleKind.Icon_Others, ImageIcon, true);
            }
        }

    }

    public void RefreshStatus()
    {
        if (ShopItem == null)
        {
            gameObject.SetActive(false);
            return;
        }

        // The collect animation object is reset to its origin before each play or pause, so
        // pausing leaves it at zero.
        AniCollect.gameObject.transform.localPosition = Vector3.zero;
        var _status = GetStatus();

        if (_status == E_ToyStatus.Collect)
        {
            AniCollect.DOPlay();
        }
        else
        {
            AniCollect.DOPause();
        }

        // The material swap is active only in the Idle state.
        BwCollect.Active = (_status == E_ToyStatus.Idle);

        UIHelper.SetActive(TextIdle, _status == E_ToyStatus.Idle);

        // Timers appear only when the item is working, has an effect end time and has a positive
        // ShopTime. ShopTime serves as the full span of the progress bar.
        if (_status == E_ToyStatus.Working && Buff != null && Buff.buff_effect != null && ShopItem.Info.ShopTime > 0)
        {
            // Passing RefreshStatus as the finish callback re-runs this method when the countdown
            // ends.
            TimerUi.SetCountdownDateTime((Buff.buff_effect).EndTime, RefreshStatus);
            TimerProgress.SetCountdownDateTime((Buff.buff_effect).EndTime, ShopItem.Info.ShopTime);
            UIHelper.SetActive(TimerUi, true);
            UIHelper.SetActive(TimerProgress, true);
        }
        else
        {
            UIHelper.SetActive(TimerUi, false);
            UIHelper.SetActive(TimerProgress, false);
        }

        RefreshIcon();
        RefreshFx();
        Toy.RefreshFx();
        ManagerSave.Player.Buffs.RefreshBuffsFinishCount();
    }

    private void ResetIcon(ref Sprite refSprite, string inName)
    {
        if (refSprite != null)
        {
            if (refSprite.name == inName)
            {
                return;
            }

            refSprite = null;
        }

        // Loads the sprite from Resources under icons/others unless the current sprite already has
        // that name.
        refSprite = Resources.Load<Sprite>("icons/others/" + inName);
    }

    /// <summary>
    /// Same keep-or-replace rule as the toy's effects, but the effect is parented to ImageIcon at
    /// its local origin, −0.01 on z.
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
            refPartical.transform.SetParent(ImageIcon.transform, false);
            refPartical.transform.localPosition = new Vector3(0, 0, -0.01f);
            refPartical.gameObject.layer = this.gameObject.layer;
        }
    }
}
