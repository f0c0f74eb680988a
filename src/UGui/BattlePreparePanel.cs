/*
 * Pre-battle preparation panel. ShowPage refreshes its mission page, closing plays the cancel
 * sound before the base close, and AfterOpen starts the MainPart2 tutorial.
 */
using UnityEngine;

namespace UGui
{
    public class BattlePreparePanel : BaseUiPanel  
    {
        public const string Name = "UGuiPrefabs/BattlePreparePanel";

        public PrepareMissionPage MissionPage;

        public void ShowPage()
        {
            this.MissionPage.Refresh();
        }

		public void OnPanelClose()
		{
			this.ClosePanel( null );
		}

        public override void ClosePanel(System.Action inCallback = null)
        {
            UIAudioHelper.Play(eAudioType.Cancel);

            base.ClosePanel(inCallback);
        }

        public override void AfterOpen()
        {
            // Until the MainPart2 tutorial is finished, the player's five item slots are reset to
            // empty strings before the tutorial starts.
            if(!Util.FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.MainPart2))
            {
                ManagerSave.Player.UsingItems = new string[]{ string.Empty,string.Empty,string.Empty,string.Empty,string.Empty };
            }
            Util.FrameworkManager.GetFramework<TutorialManager>().StartTutorial(E_TutorialFlag.MainPart2);
        }
    }
}
