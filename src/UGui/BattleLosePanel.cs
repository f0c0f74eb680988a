/*
 * Replays the defeat panel's intro animations each time it opens: the claw grows horizontally, the
 * lose image fades and every splash tween restarts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace UGui
{
    public class BattleLosePanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/BattleLosePanel";

        public RectTransform ClawTran;
        public Image LoseImage;
        public DOTweenAnimation LoseFadeTween;
        public List<DOTweenAnimation> Splash;
        public float ClawScaleDuration = 0.2f;

        public override void OnBackButtonClicked()
        {
            //Disable back button
        }

        public override void BeforeOpen()
        {
            if (ClawTran != null)
            {
                // ScaleX starts at 0 and reaches 1 in ClawScaleDuration seconds (0.2 by default).
                ClawTran.DOScaleX(1f, ClawScaleDuration)
                    .SetEase(Ease.OutSine)
                    .ChangeStartValue(new Vector3(0, 1f, 1f));
            }

            if (LoseFadeTween != null)
            {
                LoseFadeTween.DORestart();
            }

            // Splash itself must be assigned; null entries in it are skipped.
            for(int i = 0;i < Splash.Count; i++)
            {
                if (Splash[i] != null)
                {
                    Splash[i].DORestart();
                }
            }
        }
    }
}
