/*
 * PvP round counter that shows the rounds remaining rather than the round number, switching to the
 * warning colour near the end.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace UGui
{
    public class RoundHUD : MonoBehaviour
    {
        public Image TimerImage;
        public DOTweenAnimation TimerTween;

        public Text NumberText;
        public EnumColor TextColor;

        public Text PlayerText;
        public Text EnemyText;

        public int LowRange = 3;
        public int MaxRound = 10;

        private void Start()
        {
            MaxRound = ManagerData.GameData.GetParameterInt("PvpRoundMax", MaxRound);

            UIHelper.SetText(PlayerText, ManagerSave.Player.PlayerName);
            UIHelper.SetText(EnemyText, ManagerTempInfo.Temp.NewBattleCache.PvpData.EnemyName);
        }

        public void SetRound(int inRound)
        {
            // With MaxRound 10, round 1 shows 10. Round 8 shows 3, which equals LowRange, so it
            // switches to colour 1 and starts the timer tween. Round 12 would give -1 and is held
            // at 1.
            int round = (1 + MaxRound) - inRound;
            if (round < 1) round = 1;
            UIHelper.SetText(NumberText, round.ToString());
            UIHelper.SetEnum(TextColor, (round > LowRange) ? 0 : 1);

            if (LowRange == round && null != TimerTween)
            {
                TimerTween.DOPlay();
            }
        }
    }
}
