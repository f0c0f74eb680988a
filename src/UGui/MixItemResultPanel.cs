/*
 * Shows the result panel after a mix. Refresh looks up a skill tree, then its mix, then the
 * resulting item. It fills in the icon, stars, name, attribute, point cost and the player's
 * current creative points, then plays a tween and closes the panel after the given delay.
 * BeforeOpen hides and stops the particle effect, and AfterOpen shows and plays it. AddSortOrder
 * stacks an inner canvas above the panel canvas and re-sorts the particle renderers against that
 * inner canvas.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UGui
{
    public class MixItemResultPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/MixItemResultPanel";

        public Image MixItemIconImage;
        public StarUI StarUi;
        public Text MixItemNameText;
        public EnumIcon MixItemAttrIcon;

        public Text CostPointNumberText;
        public Text NowPointNumberText;

        public DOTweenAnimation tweencontrol;
        public Canvas MainPanelCanvas;

        public ParticleSystem VFX;

        private float delaytime = 0.1f;

        /// <summary>
        /// The body is left empty so the base re-sort does not run when this is called. Particle
        /// ordering is handled in AddSortOrder against MainPanelCanvas instead.
        /// </summary>
        protected override void ParticleRendererResort()
        {
        }

        /// <summary>
        /// Uses two sorting slots. For example, inLastOrder 10 gives the panel canvas order 11 and
        /// gives MainPanelCanvas and the VFX order 12. It returns 12 so the next panel stacks
        /// above.
        /// </summary>
        public override int AddSortOrder(int inLastOrder)
        {
            inLastOrder++;

            PanelCanvas.sortingOrder = inLastOrder;
            inLastOrder++;

            // The inner canvas copies the outer canvas's layer and sorting layer, so only the
            // order differs between them.
            MainPanelCanvas.gameObject.layer = PanelCanvas.gameObject.layer;
            MainPanelCanvas.sortingLayerID = PanelCanvas.sortingLayerID;
            MainPanelCanvas.sortingOrder = inLastOrder;

            CanvasControl.ParticleRendererResort(VFX.gameObject, MainPanelCanvas.gameObject.layer, MainPanelCanvas.sortingLayerName, MainPanelCanvas.sortingOrder);
            return inLastOrder;
        }

        public override void BeforeOpen()
        {
            UIHelper.SetActive(VFX, false);
            VFX.Stop();
        }

        public override void AfterOpen()
        {
            UIHelper.SetActive(VFX, true);
            VFX.Play();
        }

        public void Refresh(int skilltreeid, float fshowtimecount)
        {
            baseSkilltree skilltreedata = ManagerData.GameData.GetSkillTree(skilltreeid);
            // An ID of 0 marks a missing record. In that case the panel keeps its old contents and
            // no auto-close is scheduled.
            if (skilltreedata.ID == 0)
            {
                return;
            }
            baseMix mixdata = ManagerData.GameData.GetMix(skilltreedata.MixId);
            if (mixdata.ID == 0)
            {
                return;
            }
            baseItem itemdata = ManagerData.GameData.GetItem(mixdata.ItemId);

            ManagerBundle.GameBundle.GetSpriteAsync(itemdata.IconID, E_BundleKind.Icon_Items, MixItemIconImage, true);
            StarUi.SetStar(itemdata.Star);
            UIHelper.SetText(MixItemNameText, itemdata.Name);
            UIHelper.SetEnum(MixItemAttrIcon, (int)itemdata.Property);

            UIHelper.SetText(CostPointNumberText, skilltreedata.Cp.ToString());
            UIHelper.SetText(NowPointNumberText, ManagerSave.Player.PlayerCreative.ToString());

            // DelayClosePanel reads delaytime after restarting the tween, so the value must be set
            // before the coroutine starts.
            delaytime = fshowtimecount;

            StartCoroutine(DelayClosePanel());
        }

        private System.Collections.IEnumerator DelayClosePanel()
        {
            // Restarting the tween replays the show animation from its beginning on every Refresh.
            tweencontrol.DORestart();

            yield return new WaitForSeconds(delaytime);

            OnClosePanel();
        }

        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0F, 1F);

            OnClosePanel();
        }

        private void OnClosePanel()
        {
            ClosePanel();
        }
    }
}
