/*
 * Drives the cosplay detail panel for one character. Refresh hands the character id and the
 * pending focus id to the icon list, whose focus callback updates the ability display, skin name,
 * Spine preview and action button. RefreshButton derives a MakeUpType from the character,
 * skin-ownership and wearing flags, and that state gates both the wear request and the preview
 * panel. A successful wear request updates the saved character skin, refreshes status and plays a
 * win animation that returns to idle.
 */
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;
using ZalviMex.NetworkData;
using Athena.Commands;
using Athena.Logging;
using DG.Tweening;

namespace UGui
{
    public class CharacterCosplayInfo : MonoBehaviour
    {
        [Header("Icon")]
        public CosplayShopIconList IconList;
        public CosplayAbilityUI AbilityUI;
        public Text SkinName;
        public Button CosplayButton;
        public EnumText CosplayText;

        [Header("Spine")]
        public SkeletonAnimation SkeleAnim;
        public MeshRenderer SkeleMesh;
        /// <summary>
        /// Holds the icon that was focused when a wear request was sent; the response callback
        /// reads this instead of FocusIcon.
        /// </summary>
        private CosplayShopIcon RequestCosplayUI;

        private MakeUpType ButtonType;
        public int FocusCosplayId { get; protected set; }
        public CosplayShopIcon FocusIcon { get; protected set; }
        public unitCosplay FocusCosplayData { get; protected set; }

        private void Awake()
        {
            if(IconList != null)
            {
                IconList.OnFocusNotify = OnFocusNotify;
            }
        }

        public void AddSortingLayer(int inLayer)
        {
            if(SkeleMesh != null)
            {
                SkeleMesh.sortingOrder = inLayer;
            }
        }
        public void Refresh(int inCharacterId, int inFocusId = 0)
        {
            if(IconList != null)
            {
                IconList.SetFocusTemp(inFocusId);
                IconList.Refresh(inCharacterId);
            }
        }
        public void RefreshStatus()
        {
            if(IconList != null)
            {
                IconList.RefreshStatus();
            }
            RefreshButton();
        }
        public void OnFocusNotify(CosplayShopIcon inIcon)
        {
            FocusIcon = inIcon;
            // Assumes a non-null icon. A cosplay ID of 0 is the default skin, which hides the
            // ability panel and shows the localized default-skin name.
            FocusCosplayData = FocusIcon.CosplayData;
            FocusCosplayId = FocusCosplayData.ID;
            if(AbilityUI != null)
            {
                AbilityUI.Refresh(FocusCosplayData.Ability);
            }
            UIHelper.SetActive(AbilityUI, FocusCosplayData.ID != 0);
            UIHelper.SetText(SkinName, FocusCosplayData.ID == 0 ? LocalizeManager.Instance.GetMessage("CosplayUI_DefaultSkin") : FocusCosplayData.Name);
            RefreshButton();

            // SkeletonAnim
            UIHelper.SetActive(SkeleAnim, false);
            if (SkeleAnim == null)
            {
                Debug.LogWarning("ShopCosplayPanel Skeleton Animation not found.");
            }
            else
            {
                if(SkeleAnim.skeletonDataAsset != null)
                {
                    // The previous skeleton is cleared before the new skin is initialized.
                    SkeleAnim.Clear();
                }

                ArtSources artSource = unitCharacterHelper.CosplayArtSource(FocusIcon.Character);
                SkeletonDataAsset asset = artSource.Module.SData;
                if(asset != null)
                {
                    UIHelper.SetActive(SkeleAnim, true);
                    SkeleAnim.Init(artSource.Module.SData, artSource.Module.SkinName, "Idle", true);
                }
            }
        }
        private void RefreshButton()
        {
            bool haveCharacter = FocusIcon.HaveCharacter;
            bool owned = FocusIcon.PlayerHaveSkin;
            bool wearing = FocusIcon.IsWearing;
            // An owned character with an owned skin that is not worn gives HaveCosplay, and a skin
            // not owned gives NoCosplay. No character gives NotHaveCharacter, whatever the skin
            // flags are.
            ButtonType = haveCharacter ? (owned ? (wearing ? MakeUpType.NowHaveCosplay : MakeUpType.HaveCosplay) : MakeUpType.NoCosplay) : MakeUpType.NotHaveCharacter;
            // Only HaveCosplay (wear) and NoCosplay (preview) make the button interactive; the
            // enum value also selects the button text.
            UIHelper.SetInteractable(CosplayButton, ButtonType == MakeUpType.HaveCosplay || ButtonType == MakeUpType.NoCosplay);
            UIHelper.SetEnum(CosplayText, (int)ButtonType);
        }
        public void OnButtonWearClicked()
        {
            // The icon is captured before the check, so the callback refers to the icon focused at
            // click time even if focus changes while the request is pending.
            RequestCosplayUI = FocusIcon;
            if(RequestCosplayUI == null || ButtonType != MakeUpType.HaveCosplay)
            {
                return;
            }

            UIAudioHelper.Play(eAudioType.Enter);
            var request = new RequestMakeUpData()
            {
                character_id = RequestCosplayUI.CharacterId,
                cosplay_id = RequestCosplayUI.CosplayId,
            };
            ManagerConnect.Cosplay.RequestChangeSkin(request, (ret) =>
            {
                // A failed request leaves local data, status and animation untouched.
                if (ret == false)
                {
                    return;
                }
                if(RequestCosplayUI != null)
                {
                    // Update CharacterData SkinId
                    var requestLocal = new RequestMakeUpData()
                    {
                        character_id = RequestCosplayUI.CharacterId,
                        cosplay_id = RequestCosplayUI.CosplayId,
                    };
                    ManagerSave.Player.CharacterChangeSkin(requestLocal);
                }
                RefreshStatus();
                PlayAnimation(E_Anim.Win);
            }, true);
        }
        public void OnButtonPreviewClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            // The sound plays before the check, so it also plays on clicks that do nothing.
            if(ButtonType != MakeUpType.NoCosplay)
            {
                return;
            }

            var panel = CanvasControl.Instance.ShowPanel<ShopCosplayPanel>("UGuiPrefabs/ShopCosplayPanel");
            if(panel != null)
            {
                // The shop panel's callback refreshes status whatever value it returns.
                panel.Refresh(FocusIcon.CosplayId, (ret) =>
                {
                    RefreshStatus();
                });
            }
        }

        void PlayAnimation(E_Anim inAnim)
        {
            if (SkeleAnim == null) return;
            // AnimToIdle is passed along so the character goes back to the Idle animation
            // afterwards.
            SkeleAnim.PlayAnim(ManagerInfo.Animation(inAnim), 1, AnimToIdle);
        }
        void AnimToIdle()
        {
            if (SkeleAnim == null) return;
            SkeleAnim.PlayAnim(ManagerInfo.Animation(E_Anim.Idle), 1, true);
        }
    }
}
