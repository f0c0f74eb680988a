/*
 * Shows a localized text panel whose title and body are chosen by a message type: 0 for terms and
 * privacy, 1 for customer service. Closing plays a sound and closes the panel.
 */
using UnityEngine; 
using UnityEngine.UI;
using ZalviMex.NetworkData;


namespace UGui
{
    public class TermsOfServicePanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/TermsOfServicePanel";
		public Text ContentText;
		public Text TitleText;
		private void OnClosePanel()
		{
            ClosePanel(null);
        }
		//OnButtonClosedClicked
		 public void OnButtonClosedClicked()
        {
			UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            OnClosePanel();
        }

		//OnRefresh
		public void OnRefresh(int  messagetype)
        {
            // Any other value leaves the current texts unchanged.
            if(messagetype == 0) //使用者條款&隱私條款
            {
                UIHelper.SetText(ContentText, LocalizeManager.Instance.GetMessage("TermsOfServicePanel_Content"));
                UIHelper.SetText(TitleText, LocalizeManager.Instance.GetMessage("TermsOfServicePanel_Title"));

            }
            else if(messagetype == 1)  //客服中心
            {
                UIHelper.SetText(ContentText, LocalizeManager.Instance.GetMessage("TermsOfServicePanel_CustomerService"));
                UIHelper.SetText(TitleText, LocalizeManager.Instance.GetMessage("TermsOfServicePanel_CSTitle"));
            }
        }

    }
}
