/*
 * Fills one gacha machine card from a lottery record: picture, name, slogans, end date and the
 * label of the multi-shot button. Two cost displays are built from the record, one from its
 * single-shot price and ticket count and one from its multi-shot values; both share the cost type
 * and ticket id. RefreshCost lets the cost displays update after the player's holdings change.
 */
using UnityEngine;
using UnityEngine.UI;
using ZalviMex.NetworkData;
using Util;

namespace UGui
{
    public class GashaponUI : MonoBehaviour
    {
        public Image ImagePicture;
        public Text TextName;
        public Text TextSlogan1;
        public Text TextSlogan2;
        public Button ButtonSingleShot;
        public Button ButtonMultiShot;
        public Button ButtonDetail;
        public GameObject EndDateRoot;
        public Text TextEndDate;
        public Text LabelMultiTrade;

        public CostUI SingleShotCostUi;
        public CostUI MultiShotCostUi;
        public TicketUI TicketUi;
        
        public baseLottery Data { get; protected set; }

        public void Refresh(baseLottery inLottery, int inIndex)
        {
            Data = inLottery;

            ManagerBundle.GameBundle.GetSpriteAsync(Data.PictureId, E_BundleKind.Gacha, ImagePicture);
            UIHelper.SetText(TextName, Data.Name);
            UIHelper.SetText(TextSlogan1, Data.GachaSlogan1);
            UIHelper.SetText(TextSlogan2, Data.GachaSlogan2);
            
            // The end date box is shown only when the record says so, but its text is set either
            // way.
            UIHelper.SetActive(EndDateRoot, Data.IsShowDateEnd());
            UIHelper.SetText(TextEndDate, Data.GetEndDateString());

            // The multi-shot count is put in front of the localized button text, for example 10
            // followed by that text.
            UIHelper.SetText(LabelMultiTrade, Data.MutiShotCount + LocalizeManager.Instance.GetMessage("GachaPanel_MutiShotButtonText"));
            
            var singleparams = new CostParam
            {
                OriginCostKind = Data.CostType,
                OriginPrice = Data.OnShotCostValue,
                Price = Data.OnShotCostValue,
                TicketId = Data.TicketId,
                OriginTicketCount = Data.OneShotTicketCount,
                TicketCount = Data.OneShotTicketCount,
                CheckTutorial = false,
            };
            SingleShotCostUi.Refresh(singleparams);

            var multiparams = new CostParam
            {
                OriginCostKind = Data.CostType,
                OriginPrice = Data.MutiShotCostVale,
                Price = Data.MutiShotCostVale,
                TicketId = Data.TicketId,
                OriginTicketCount = Data.MultiShotTicketCount,
                TicketCount = Data.MultiShotTicketCount,
                CheckTutorial = false,
            };
            MultiShotCostUi.Refresh(multiparams);       

            // The ticket display appears only for a positive TicketId, though it is refreshed in
            // every case.
            UIHelper.SetActive(TicketUi, Data.TicketId > 0);
            TicketUi.Refresh(Data.TicketId, 0);
        }

        public void RefreshCost()
        {
            SingleShotCostUi.OnDataRenew();
            MultiShotCostUi.OnDataRenew();
        }
    }
}
