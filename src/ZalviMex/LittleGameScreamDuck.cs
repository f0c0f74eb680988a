/*
 * Runs a slot-style mini game in which a column of emoji cells scrolls endlessly until a click
 * stops it on one cell. GameInit sets one sprite per EmojiSetting entry, places the grid half its
 * height down, starts or resumes an endless upward loop, resets the line group, sad background,
 * AAAA image and duck, and loads the duck sprite if none is set. GameStart enables the button and
 * starts the time bar with OnClick as its callback. OnClick pauses the loop and snaps the grid to
 * a cell boundary. OnGridMoveComplete turns the snapped position into an EmojiSetting index for
 * MyResult and plays the feedback, and ProcessEnding hides everything and calls GameEnd after
 * EndingDuration.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UGui;
using Obrivel;
using DG.Tweening;

namespace ZalviMex
{
    public class LittleGameScreamDuck : LittleGameBase
    {
        public static string Name = "UGuiPrefabs/LittleGameUI/LittleGameScreamDuck";
        /// <summary>
        /// The bundle loader uses this only when DuckImage has no sprite yet.
        /// </summary>
        public string DuckAssetName = "31999";
        public float EndingDuration = 2f;// 結束前時間
        /// <summary>
        /// This is the seconds one pass of the scrolling loop takes, so a larger value scrolls
        /// slower.
        /// </summary>
        public float GridSpeed = 1f; // 結束動畫時間

        public Image Emoji;
        /// <summary>
        /// Each entry is one cell's result. Its index is the one OnGridMoveComplete computes from
        /// the grid position.
        /// </summary>
        public eLittleGameResult[] EmojiSetting;
        public List<Image> EmojiList;
        public Image DuckImage;
        public UITweener DuckPositionTween; // 與位置有關的動畫
        public TweenScale DuckScaleTween; // 與大小有關的動畫
        public Image AAAAImage;
        public UITweener AAAATween;
        public GameObject Linegroup;
        public RectTransform GridTran;
        public GridLayoutGroup GridGroup;
        public Button ClickButton;

        public Image SadBackgroundImage;
        public RectTransform SadBackgroundTran;

        public GameObject ExpressionObject;

        public Sprite GoodImage;
        public Sprite GreadImage;
        public Sprite PerfectImage;

        public GameObject DuckAudio;

        private Tween GridLoopTween;

        void OnDestroy()
        {
            GridLoopTween = null;
        }

        public override void ClosePanel()
        {
            gameObject.SetActive(false);
        }

        public override void GameInit(LittleGamePanel inPanel)
        {
            base.GameInit(inPanel);
            SetClickButtonInteractive(false);

            EmojiList = GridGroup.gameObject.GetComponentsInChildren<Image>(Emoji, EmojiSetting.Length);
            // EmojiSetting is indexed with EmojiList's index, so EmojiList must not hold more
            // entries than EmojiSetting.
            for (int i = 0; i < EmojiList.Count; i++)
            {
                EmojiList[i].sprite = GetEmojiSprite(EmojiSetting[i]);
            }

            // Length / 2 is integer division done before the multiply. For example, 7 entries with
            // 100-unit cells give 3 × 100 = 300, not 350.
            float gridHeight = EmojiSetting.Length / 2 * GridGroup.cellSize.y;
            GridTran.localPosition = new Vector3(0, -gridHeight, 0);

            // Later rounds resume the tween built in the first round instead of adding a second
            // loop on the same transform.
            if (GridLoopTween != null)
            {
                GridLoopTween.Play();
            }
            else
            {
                // Each Restart loop jumps back to the start value of -gridHeight and moves
                // linearly up to +gridHeight.
                GridLoopTween = GridTran.DOLocalMoveY(gridHeight, GridSpeed, false).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);
            }

            PlayDuckPositionTween();
            SetAAAAActive(false);
            SetLineGroupActive(false);
            PlaySadBackGround(false);
            PlayLineGroup(false);
            SetExpressionActive(true);
            SetDuckActive(true);

            LoadDuckImage();

            RootPanel.ShowTimeBar(true, eLittleHintType.SimpleClick);
        }

        public override void GameStart()
        {
            RootPanel.PlayTimeBar(Duration, OnClick);
            SetClickButtonInteractive(true);
        }

        public override int GetValue()
        {
            int result = 0;

            // Values must hold at least three entries: [0] covers Good, Bad and anything else, [1]
            // covers Great, and [2] covers Perfect.
            switch(MyResult)
            {
                case eLittleGameResult.Great:
                    result = Values[1];
                    break;
                case eLittleGameResult.Perfect:
                    result = Values[2];
                    break;
                case eLittleGameResult.Good:
                case eLittleGameResult.Bad:
                default:
                    result = Values[0];
                    break;
            }

            return result;
        }

        public void OnClick()
        {
            SetClickButtonInteractive(false);
            RootPanel.PlayClickVfx();
            RootPanel.StopTimeBar();
            RootPanel.ShowTimeBar(false, eLittleHintType.None);
           
            if(GridLoopTween != null)
            {
                GridLoopTween.Pause();
            }

            float gridHeight = EmojiSetting.Length / 2 * GridGroup.cellSize.y;
            // The grid ranges from -gridHeight to +gridHeight, so locationY is the non-negative
            // distance from the bottom of the scroll range.
            float locationY = GridTran.localPosition.y + gridHeight;
            float remain = locationY % GridGroup.cellSize.y;

            bool bFloor = (remain < GridGroup.cellSize.y / 2f);

            // Snaps to the nearer cell edge. With 100-unit cells and gridHeight 300, y = -137
            // gives locationY 163 and remain 63, which rounds up to 200, so the final y is -100. y
            // = -180 gives locationY 120 and remain 20, which rounds down to 100, so the final y
            // is -200.
            float locationFinal = bFloor ? locationY - remain : locationY + GridGroup.cellSize.y - remain;
            locationFinal -= gridHeight;

            // OutBack overshoots briefly before settling, so the result is read only in
            // OnComplete.
            GridTran.DOLocalMoveY(locationFinal, 0.5f, false).SetEase(Ease.OutBack).OnComplete(OnGridMoveComplete);
        }

        private void OnGridMoveComplete()
        {
            Singleton<AudioSingleton>.Instance.PlayPool(DuckAudio);

            float gridHeight = EmojiSetting.Length / 2 * GridGroup.cellSize.y;
            // Rounding to an int before the integer division absorbs float drift. In the -100
            // example, location is 200 and the index is 2.
            int location = Mathf.RoundToInt(GridTran.localPosition.y + gridHeight);
            int resultIndex = location / (int)GridGroup.cellSize.y;

            // An index past the array's end becomes Bad. For example, 6 entries with 100-unit
            // cells snapped to the top edge give 600 / 100 = 6.
            if (resultIndex < EmojiSetting.Length)
            {
                MyResult = EmojiSetting[resultIndex];
            }
            else
            {
                MyResult = eLittleGameResult.Bad;
            }

            // Great and Perfect share the line-group and duck-scale feedback; every other result
            // raises the sad background instead.
            switch (MyResult)
            {
                case eLittleGameResult.Great:
                    {
                        PlayLineGroup(true);
                        PlayDuckScaleTween();
                    }
                    break;
                case eLittleGameResult.Perfect:
                    {
                        PlayLineGroup(true);
                        PlayDuckScaleTween();
                    }
                    break;
                case eLittleGameResult.Good:
                case eLittleGameResult.Bad:
                default:
                    PlaySadBackGround(true);
                    break;
            }

            PlayDuckShake(MyResult);
            PlayAAAATween();
            ScoreHint(MyResult);
            StartCoroutine(ProcessEnding());
           
        }

        private IEnumerator ProcessEnding()
        {
            // EndingDuration is also the duck shake's length, so the pieces hide as the shake
            // ends.
            yield return new WaitForSeconds(EndingDuration);
            SetLineGroupActive(false);
            SetDuckActive(false);
            SetAAAAActive(false);
            SetExpressionActive(false);
            GameEnd();
        }

        private void PlayDuckPositionTween()
        {
            DuckPositionTween.ResetToBeginning();
            DuckPositionTween.PlayForward();
        }

        private void PlayDuckScaleTween()
        {
            DuckScaleTween.ResetToBeginning();
            DuckScaleTween.PlayForward();
        }

        private void PlayDuckShake(eLittleGameResult inResult)
        {
            // The shake strength is 20 times the result's underlying enum value.
            DuckImage.transform.DOShakePosition(EndingDuration, 20 * (int)inResult);
        }

        #region 顯示與失敗有關的內容

        private void SetDuckActive(bool bActive)
        {
            DuckImage.enabled = bActive;
        }
        
        /// <summary>
        /// 顯示AAAA
        /// </summary>
        private void SetAAAAActive(bool bActive)
        {
            AAAAImage.enabled = bActive;
        }

        private void PlayAAAATween()
        {
            SetAAAAActive(true);
            AAAATween.ResetToBeginning();
            AAAATween.PlayForward();
        }

        private void SetLineGroupActive(bool bActive)
        {
            Linegroup.SetActive(bActive);
        }

        private void PlayLineGroup(bool bPlay)
        {
            Image[] objectList = Linegroup.GetComponentsInChildren<Image>();

            if (bPlay)
            {
                SetLineGroupActive(true);

                for (int i = 0; i < objectList.Length; i++)
                {
                    objectList[i].DOFade(1f, 0.5f).SetEase(Ease.OutSine);
                    objectList[i].transform.DOScaleY(1f, 0.5f).SetEase(Ease.OutSine);
                }
            }
            else
            {
                for (int i = 0; i < objectList.Length; i++)
                {
                    // Zero-duration tweens set alpha and Y scale to 0 at once, so the show branch
                    // grows the lines from nothing.
                    objectList[i].DOFade(0f, 0);
                    objectList[i].transform.DOScaleY(0, 0);
                }
            }
        }

        private void SetClickButtonInteractive(bool bActive)
        {
            ClickButton.interactable = bActive;
        }

        private void PlaySadBackGround(bool bPlay)
        {
            if (bPlay)
            {
                // Grows only the height to 640 over 0.5 s and keeps the current width; the hide
                // branch drops the height to 0 immediately.
                DOTween.To(() => SadBackgroundTran.sizeDelta, x => SadBackgroundTran.sizeDelta = x, new Vector2(SadBackgroundTran.sizeDelta.x, 640f), 0.5f);
            }
            else
            {
                SadBackgroundTran.SetHeight(0);
            }

            SetSadBackgroundActive(bPlay);
        }

        private void SetSadBackgroundActive(bool bActive)
        {
            SadBackgroundImage.enabled = true; //用Enable關掉有種之後會突然冒出來的感覺，所以改用調整高度
        }

        #endregion

        private void SetExpressionActive(bool bActive)
        {
            ExpressionObject.SetActive(bActive);
        }

        private Sprite GetEmojiSprite(eLittleGameResult inType)
        {
            Sprite sprite = null;

            switch(inType)
            {
                case eLittleGameResult.Great:
                    sprite = GreadImage;
                    break;
                case eLittleGameResult.Perfect:
                    sprite = PerfectImage;
                    break;
                case eLittleGameResult.Good:
                case eLittleGameResult.Bad:
                default:
                    sprite = GoodImage;
                    break;
            }

            return sprite;
        }

        /// <summary>
        /// 根據遊戲結果顯示文字與動畫
        /// </summary>
        private void ScoreHint(eLittleGameResult inType)
        {
            RootPanel.TapFadePlay(true);
            RootPanel.TapRecoverRotation();
            RootPanel.SetTapImage(inType);
            RootPanel.ScoreImageFade();
        }

        private void LoadDuckImage()
        {
            // The asynchronous bundle load is skipped once a sprite is already assigned.
            if (DuckImage != null && DuckImage.sprite != null)
            {
                return;
            }

            ManagerBundle.GameBundle.GetSpriteAsync(DuckAssetName, E_BundleKind.Items, DuckImage);
        }
    }
}
