/*
 * Shows a support-item popup that slides in, then flies the supplied item's icon into the battle
 * item bar and hides itself. Refresh looks up the item and character data, resets the panel's
 * position and opacity, and starts the slide. It schedules the trail and, when a UIItemController
 * is present, the icon flight. When the flight completes, the item is handed to that controller's
 * support slot, the panel fades out, and LateHideUI closes it. Every animation time is divided by
 * BattleHelper.GetNowSpeed, so a faster battle speed shortens the whole sequence.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;
using Obrivel;

namespace UGui 
{
	public class SupportUI : BaseUiPanel 
    {
        public const string Name = "UGuiPrefabs/SupportUI";

        public Image Background;
        public Text SupportName;
        public Text HintText;
        public Text SupportText;
        public Image SuportIcon;
        public Image MailImage;
        public Image SupportBgImage;
        public EnumIcon SupportBg;
        public Image ItemIcon;
        public GameObject TrailObject;
        private Transform MyTransform;
        /// <summary>
        /// Captured once in Awake because MoveTween moves relative to the current position; Refresh
        /// restores this point first, otherwise each call would start a further 900 units to the
        /// left.
        /// </summary>
        private Vector3 OrigiTweenPos;
        private Vector3 OrigiItemPos;

        /// <summary>
        /// Durations in seconds at battle speed 1; each use divides by BattleHelper.GetNowSpeed,
        /// e.g. MoveDuration 0.7 becomes 0.35 s at speed 2.
        /// </summary>
        public float StayDuration = 3.0f;
        public float ItemStayDuration = 0.5f;
        public float ItemFadeDuration = 1.0f;
        public float MoveDuration = 0.7f;
        public float UiFadeDuration = 0.3f;

        private void Awake()
        {
            MyTransform = transform;
            OrigiTweenPos = MyTransform.localPosition;
            OrigiItemPos = ItemIcon.transform.localPosition;
        }

        public void Refresh(SupportItem inItem)
        {
            baseItem data_item = ManagerData.GameData.GetItem(inItem.item_id);
            baseCharacter data_character = ManagerData.GameData.GetCharacter(inItem.character_id);
            // If either the item or the character is disabled, nothing is shown and the panel is
            // closed straight away.
            if (!data_item.Enable || !data_character.Enable)
            {
                CanvasControl.Instance.HidePanel<SupportUI>();
                return;
            }
            MyTransform.localPosition = OrigiTweenPos;
            MoveTween();

            // A zero duration makes every panel graphic fully opaque at once, undoing the fade-out
            // from a previous showing.
            DoFade(true, 0);

            // The icon is put back at its start point and made opaque, since the previous flight
            // left it at the item bar with alpha 0.
            ItemIcon.transform.localPosition = OrigiItemPos;
            ItemIcon.DOFade(1.0f, 00);

            UIHelper.SetText(SupportName, inItem.player_name);
            // Unity's integer Random.Range excludes the maximum, so the background enum is set to
            // a value from 1 to 5.
            UIHelper.SetEnum(SupportBg, UnityEngine.Random.Range(1, 6));

            // The trail is switched on for the sorting update and then switched off again; Invoke
            // turns it back on once the slide has finished.
            UIHelper.SetActive(TrailObject, true);
            VFXSortHelper cSort = TrailObject.GetComponent<VFXSortHelper>();
            if (cSort == null)
            {
                cSort = TrailObject.AddComponent<VFXSortHelper>();
            }
            cSort.UpdateSortingLayer(GetSortName(), GetSortOrder(), gameObject.layer);
            UIHelper.SetActive(TrailObject, false);
            // With the defaults at speed 1, the trail appears after 0.7 s, when the slide ends.
            Invoke("ShowTrail", MoveDuration / BattleHelper.GetNowSpeed);

            ManagerBundle.GameBundle.GetSpriteAsync(data_item.IconID, E_BundleKind.Icon_Items, ItemIcon, true);
            ManagerBundle.GameBundle.GetSpriteAsync(data_character.IconID, E_BundleKind.Icon_Characters, SuportIcon, true);

            // Found by a scene search; if no controller exists, there is no icon flight and
            // Refresh never schedules LateHideUI.
            UIItemController UIController = GameObject.FindObjectOfType<UIItemController>();
            if (UIController != null)
            {
                UIController.ActiveSupportItem(true);
                // The support slot is activated but kept hidden until the flying icon reaches it.
                UIController.ShowSupportItem(false);

                Transform itemT = UIController.GetSupportIconTransform();
                if (itemT != null)
                {
                    // The flight waits for the slide plus the stay time, e.g. (0.7 + 0.5) / 1 =
                    // 1.2 s at speed 1, then travels for 1.0 s with an InBack ease.
                    ItemIcon.transform.DOMove(itemT.position, ItemFadeDuration / BattleHelper.GetNowSpeed).SetDelay((MoveDuration + ItemStayDuration) / BattleHelper.GetNowSpeed).SetEase(Ease.InBack).OnComplete(() =>
                    {
                        DoFade(false, UiFadeDuration / BattleHelper.GetNowSpeed);
                        ItemIcon.DOFade(0.0f, 00);

                        // Only after the icon arrives is the item stored in the controller's
                        // support slot and made visible.
                        UIController.SetSupportItem(inItem.item_id, inItem.count);
                        UIController.ShowSupportItem(true);

                        UIHelper.SetActive(TrailObject, false);

                        
                        // The close is delayed by UiFadeDuration, so the fade-out started just
                        // above runs before the panel is hidden.
                        Invoke("LateHideUI", UiFadeDuration);
                    });
                }
            }

		}

        /// <summary>
        /// Overwrites SupportName, which Refresh also sets, so the text from whichever of the two
        /// is called last is what stays shown.
        /// </summary>
        public void RefreshPvpDescription(int count, int total)
        {
            UIHelper.SetText(SupportName, string.Format(LocalizeManager.Instance.GetMessage("SupportUI_PvpCount"), count, total));
            UIHelper.SetText(HintText, LocalizeManager.Instance.GetMessage("SupportUI_PvpDesc"));
        }

        private void ShowTrail()
        {
            UIHelper.SetActive(TrailObject, true);
        }

        private void LateHideUI()
        {
            CanvasControl.Instance.HidePanel<SupportUI>();
        }

        private void MoveTween()
        {
            // Slides the panel 900 units left relative to where it is, easing out with OutCubic.
            MyTransform.DOLocalMoveX(-900, MoveDuration / BattleHelper.GetNowSpeed).SetEase(Ease.OutCubic).SetRelative();
        }

        private void DoFade(bool bShow, float inDuration)
        {
            // All seven graphics fade to the same end alpha over the same time; a duration of 0
            // applies it at once.
            float end = bShow ? 1.0f : 0.0f;
            Background.DOFade(end, inDuration).SetEase(Ease.OutSine);
            SupportName.DOFade(end, inDuration).SetEase(Ease.OutSine);
            HintText.DOFade(end, inDuration).SetEase(Ease.OutSine);
            SupportBgImage.DOFade(end, inDuration).SetEase(Ease.OutSine);
            MailImage.DOFade(end, inDuration).SetEase(Ease.OutSine);
            ItemIcon.DOFade(end, inDuration).SetEase(Ease.OutSine);
            SupportText.DOFade(end, inDuration).SetEase(Ease.OutSine);
        }


        protected override void ParticleRendererResort()
        {

        }

        public override void OnBackButtonClicked()
        {
           
        }

	}
}
