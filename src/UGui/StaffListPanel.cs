/*
 * Shows staff characters as mesh renderers drawn among UI canvases, with chat bubbles and a staff
 * list layered above them. Start gives each renderer a sorting order taken from its vertical
 * position and records the highest order. Chats are placed one above that, the staff list two
 * above and the thank-you box three above. Clicking a character shows its chat image for
 * ShowChatTime seconds, with only one chat shown at a time. Clicked names are tracked so that a
 * thank-you message appears once enough characters have been clicked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class StaffListPanel : BaseUiPanel
    {
        public const string Name = @"UGuiPrefabs/StaffListPanel";

        public GameObject StaffList;

        public GameObject ParentPanel;

        public float ShowChatTime = 2.0f;

        public List<MeshRenderer> TotalCharactors;

        public List<Canvas> TotalChats;

        /// <summary>
        /// Names of character objects clicked at least once, excluding CharPet; a name is never
        /// added twice.
        /// </summary>
        private List<string> CharactorsChicked = new List<string>();

        private Image CurChat;

        private Coroutine CurCoroutine;

        /// <summary>
        /// Highest sortingOrder given to any character in Start; the other layers are placed
        /// relative to it.
        /// </summary>
        private int MaxOrderLayer;

        private string SamSkinName = "50004";

        // Use this for initialization
        void Start()
        {
            Canvas ParentCanvas = ParentPanel.GetComponent<Canvas>();
            if (TotalCharactors == null)
            {
                return;
            } 
            foreach (MeshRenderer Charactor in TotalCharactors)
            {
                Charactor.gameObject.layer = this.gameObject.layer;
                if (ParentCanvas != null){
                    Charactor.sortingLayerID = ParentCanvas.sortingLayerID;
                }
                // The order comes from the absolute local y, truncated to int: y = -120.7 gives
                // 120, so characters farther from y = 0 draw over those nearer to it.
                Charactor.sortingOrder = Mathf.Abs((int)Charactor.transform.localPosition.y);
                if (MaxOrderLayer < Charactor.sortingOrder)
                {
                    MaxOrderLayer = Charactor.sortingOrder;
                }
                Charactor.transform.SetAsLastSibling();
            }
            foreach (Canvas TotalChatter in TotalChats){
                TotalChatter.sortingOrder = MaxOrderLayer + 1;
            }
            StaffList.GetComponent<Canvas>().sortingOrder = MaxOrderLayer + 2;
            Canvas.ForceUpdateCanvases();
        }

        public void Refresh()
        {
            // The list's order is reapplied before showing it, because the thank-you handling also
            // writes this order.
            StaffList.GetComponent<Canvas>().sortingOrder = MaxOrderLayer + 2;
            Canvas.ForceUpdateCanvases();
            UIHelper.SetActive(StaffList, true);
        }

        public void OnCharactorButtonClicked(Image inImageChat)
        {
            // The previous timer is stopped first; otherwise it would later clear CurCoroutine
            // while the new chat's timer was running.
            if (CurCoroutine != null)
            {
                StopCoroutine(CurCoroutine);
                CurCoroutine = null;
            }
            if (CurChat != null)
            {
                UIHelper.SetActive(CurChat, false);
            }
            CurChat = inImageChat; 
            CurCoroutine = StartCoroutine(ShowChat(inImageChat));
            Transform CharObject = inImageChat.transform.parent;
            // Only the object named CharSam has its skin switched to SamSkinName, and only when
            // its initialSkinName differs.
            if (inImageChat.transform.parent.name == "CharSam")
            {
                SkeletonAnimation SkeletonAni = inImageChat.transform.parent.GetComponent<SkeletonAnimation>();
                if (SkeletonAni.initialSkinName != SamSkinName)
                {
                    ChangeSkin(SkeletonAni, SamSkinName);
                }
            }

            if (!CharactorsChicked.Contains(CharObject.name) && CharObject.name != "CharPet")
            {
                CharactorsChicked.Add(CharObject.name);
                // Each click adds at most one name, so the count equals TotalCharactors.Count - 1
                // at most once, and the thank-you box opens only once per panel. The box goes on
                // the "UGui" sorting layer, above the staff list.
                if (CharactorsChicked.Count == TotalCharactors.Count - 1)
                {
                    MessageBox ThankYouBox = MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("StaffListPanel_Title"), LocalizeManager.Instance.GetMessage("StaffListPanel_Thankyou"), null);
                    Canvas WindowCanvas = ThankYouBox.GetComponent<Canvas>();
                    WindowCanvas.sortingLayerID = SortingLayer.NameToID("UGui");
                    WindowCanvas.sortingOrder = MaxOrderLayer + 3;
                    StaffList.GetComponent<Canvas>().sortingOrder = MaxOrderLayer + 2;
                    Canvas.ForceUpdateCanvases();
                }
            }

        }

        public void OnChocoButtonClicked()
        {
            UIHelper.SetActive(StaffList, true);
        }

        public void OnCloseButtonClicked()
        {
            ClosePanel(null);
        }

        public void OnStaffListButtonClicked()
        {
            UIHelper.SetActive(StaffList, false);
        }

        IEnumerator ShowChat(Image inImageChat)
        {
            UIHelper.SetActive(inImageChat,true);
            yield return new WaitForSeconds(ShowChatTime);
            UIHelper.SetActive(inImageChat, false);
            // Clears the handle when the chat hides itself, so the next click has no timer to
            // stop.
            CurCoroutine = null;
        }

        public void ChangeSkin(SkeletonAnimation inSkeletonAnimation, string inSkinName)
        {
            inSkeletonAnimation.ChangeSkin(inSkinName);
        }
    }
}
