/*
 * Popup of options for a placed toy. Refresh records the source placeholder and moves the options
 * to its icon. It clones the toy and its status onto this panel's canvas, hides the originals, and
 * sets the buttons and cost by whether the toy is idle. Each button sets CloseType and closes the
 * panel. AfterClose destroys the clone, shows and refreshes the originals, and reports the
 * placeholder and CloseType to ToyPlaceManager. Refresh must run before closing, because
 * AfterClose uses SourcePlaceHolder.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using ZalviMex.NetworkData;
using ZalviMex.Resource;
using Util;

namespace UGui
{
    public class ToyOptionPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/ToyOptionPanel";

        public enum ECloseType
        {
            None = 0, Remove = 1, Replace = 2,Recharge=3,FinishNow=4
        }

        public ECloseType CloseType { get; protected set; }

        public GameObject OptionRoot;
        public GameObject CloneRoot;
        public ToyInBase ToyClone;
        public ToyStatusUI ToyStatusClone;
        public Button ButtonRemove;
        public Button ButtonReplace;
        public Button ButtonOption;
        public Text TextRemove;
        public Text TextReplace;
        public Text TextOption;
        public Text TextCost;
        public EnumIcon EnumCost;
        public Image ImageRemoveCover;
        public Image ImageReplaceCover;


        public ToyPlaceHolder SourcePlaceHolder { get; protected set; }


        public override void AfterClose()
        {
            if (ToyClone != null)
            {
                Destroy(ToyClone.gameObject);
            }
            ToyClone = null;
            ToyStatusClone = null;
            // The originals were hidden by CloneToy and are shown again here.
            SourcePlaceHolder.Toy.gameObject.SetActive(true);
            SourcePlaceHolder.ToyStatus.gameObject.SetActive(true);
            SourcePlaceHolder.Refresh();
            MainGameBasePanel.Instance.ToyPlaceManager.OnToyOptionPanelClose(SourcePlaceHolder,CloseType);
            // Cleared, so the panel needs a new Refresh before its next close.
            SourcePlaceHolder = null;
        }


        public void Refresh(ToyPlaceHolder inPlaceHolder)
        {
            SourcePlaceHolder = inPlaceHolder;
            OptionRoot.transform.position = SourcePlaceHolder.ImageIcon.transform.position;
            CloneToy(inPlaceHolder);
            // Reset so that closing with the plain close button reports None.
            CloseType = ECloseType.None;
            bool idle = IsIdle();
            UIHelper.SetInteractable(ButtonRemove, idle);
            UIHelper.SetInteractable(ButtonReplace, idle);
            UIHelper.SetActive(ImageRemoveCover, !idle);
            UIHelper.SetActive(ImageReplaceCover, !idle);
            // Idle toys show enum state 0 with the shop item's recharge coin cost. Busy toys show
            // state 1 with the crystal cost for this placeholder's index.
            UIHelper.SetEnum(EnumCost, idle ? 0 : 1);
            UIHelper.SetText(TextOption, LocalizeManager.Instance.GetMessage(idle ? "Label_Recharge" : "Label_FinishNow"));
            UIHelper.SetText(TextCost, (idle ? SourcePlaceHolder.ShopItem.Info.RechargeCoin: ToyPlaceManager.CrystalCost(SourcePlaceHolder.Index)).ToString());
        }


        void CloneToy(ToyPlaceHolder inPlaceHolder)
        {
            // Calling Refresh again replaces the earlier clone.
            if (ToyClone!=null)
            {
                Destroy(ToyClone.gameObject);
            }
            ToyClone = GameObject.Instantiate(inPlaceHolder.Toy.gameObject).GetComponent<ToyInBase>();
            // Parented without keeping world position, then moved to the original's world position
            // so it overlaps exactly.
            ToyClone.transform.SetParent(CloneRoot.transform, false);
            ToyClone.transform.position = inPlaceHolder.Toy.transform.position;
            ToyClone.ButtonToy.interactable = false;
            ToyClone.ImageToy.raycastTarget = false;
            // Uses the panel's sorting layer and order so the clone draws inside the panel.
            ToyClone.ToyCanvas.sortingLayerID = PanelCanvas.sortingLayerID;
            ToyClone.ToyCanvas.sortingOrder = PanelCanvas.sortingOrder;
            ToyStatusClone = ToyClone.GetComponentInChildren<ToyStatusUI>();
            ToyStatusClone.Refresh(inPlaceHolder.ToyStatus.ShopItem, inPlaceHolder.ToyStatus.Buff);
            ToyStatusClone.ButtonStatus.interactable = false;
            ToyStatusClone.transform.localScale = new Vector3(1, 1, 1);
            ToyStatusClone.transform.position = inPlaceHolder.ToyStatus.transform.position;
            // Pauses the clone's collect animation so it stays still.
            ToyStatusClone.AniCollect.DOPause();
            Image[] images = ToyStatusClone.GetComponentsInChildren<Image>();
            foreach (Image img in images)
            {
                // Raycasts are turned off so the clone's images take no clicks.
                img.raycastTarget = false;
            }

            // The originals are hidden so that only the clone shows while the panel is open.
            inPlaceHolder.Toy.gameObject.SetActive(false);
            inPlaceHolder.ToyStatus.gameObject.SetActive(false);
            
        }
        
        
        
        public bool IsIdle()
        {
            // A toy counts as idle when it has no buff or its buff status is Idle.
            BuffData buff = ManagerSave.Player.Buffs.GetToyBuff(SourcePlaceHolder.Index);
            return buff == null || buff.ToyStatus == E_ToyStatus.Idle;
        }
        
        
        
        public void OnButtonCloseClicked()
        {
            ClosePanel(null);
        }
        public void OnButtonRemoveClicked()
        {
			UIAudioHelper.Play(eAudioType.Select, 0f, 1f);
            // Idle state is checked again at click time; a busy toy reports None.
            CloseType = IsIdle() ? ECloseType.Remove : ECloseType.None;
            OnButtonCloseClicked();
        }
        
        public void OnButtonReplaceClicked()
        {
			UIAudioHelper.Play(eAudioType.Select, 0f, 1f);
            CloseType = IsIdle() ? ECloseType.Replace : ECloseType.None ;
            OnButtonCloseClicked();
        }

        public void OnButtonOptionClicked()
        {
			UIAudioHelper.Play(eAudioType.Select, 0f, 1f);
			BuffData buff = ManagerSave.Player.Buffs.GetToyBuff(SourcePlaceHolder.Index);
            // A Working toy reports FinishNow, an idle toy reports Recharge, and any other status
            // reports None.
            if(buff!=null && buff.ToyStatus == E_ToyStatus.Working)
            {
                CloseType =  ECloseType.FinishNow;
            }
            else if(IsIdle())
            {
                CloseType = ECloseType.Recharge;
            }
            else
            {
                CloseType = ECloseType.None;
            }
            OnButtonCloseClicked();

        }
    }
}
