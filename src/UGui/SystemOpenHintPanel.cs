/*
 * A popup announcing that a game system has opened. Refresh picks the icon and the localized text
 * from the system type number and replays the panel's tween. One button clears the event cache and
 * returns to the main game scene; the other just closes the panel.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using ZalviMex;
using OrbCreationExtensions;

namespace UGui
{
    public class SystemOpenHintPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/SystemOpenHintPanel";

        public Text SystemOpenInfoText;
        public Image SystemIconImage;
        public EnumIcon SystemEnumIcon;


        public DOTweenAnimation tweencontrol;


        public void Refresh(int systemopentype)
        {


            // The icon index is the type minus one, so type 1 uses icon 0 together with the
            // message key SystemOpenHintInfo_1.
            UIHelper.SetEnum(SystemEnumIcon, systemopentype - 1);

            string systemtype = "SystemOpenHintInfo_" + systemopentype;

            UIHelper.SetText(SystemOpenInfoText, LocalizeManager.Instance.GetMessage(systemtype));

            SystemIconImage.SetNativeSize();


            // Restarting the tween replays the animation from its start on every Refresh, even
            // while the panel is already showing.
            tweencontrol.DORestart();


        }

        public void OnGoSystemTutorialClicked()
        {
            ManagerTempInfo.Temp.EventCache.Init();
            ManagerMain.GameMain.ChangeScene(E_Scene.MainGame, string.Empty);
        }

        public void OnButtonCloseClicked()
        {
            OnClosePanel();
        }



        void OnClosePanel()
        {
            ClosePanel();
        }



    }
}
