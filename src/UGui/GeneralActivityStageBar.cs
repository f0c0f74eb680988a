/*
 * Fills an activity stage row. It shows the stage cost from the event's Easy-difficulty battle
 * info when a cost widget is assigned, loads the background sprite, sets the stage name, and
 * registers itself as its data.
 */
using UnityEngine;
using UnityEngine.UI;
using enums;
using Util;

namespace UGui
{
    public class GeneralActivityStageBar : BaseChildComponent
    {
        public Image StageBgImage;
        public Button ButtonStage;
        public Text StageName;
        public Text StageTitle;
        public baseEvent StageEvent;
        public BattleCostUI CostUi;

        public void RefreshStageBar(baseEvent inEvent)
        {
            var inInfo = ManagerData.GameData.GetNewBattleInfo(inEvent.BattleID, eBattleDifficulty.Easy);

            if (CostUi != null)
            {
                CostUi.Refresh(inInfo);
            }

            ManagerBundle.GameBundle.GetSpriteAsync(inEvent.ChapterBackGround, E_BundleKind.Chapters, StageBgImage);
            StageName.text = inInfo.Description;
            StageEvent = inEvent;

            Data = this;
        }

    }
}
