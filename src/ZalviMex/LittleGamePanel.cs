/*
 * Runs a timed mini-game inside a UI panel and provides the screen effects the mini-game uses
 * while it plays. PlayGame resets the panel and creates a copy of the prefab that LittleGames
 * holds for the requested type. It gives that copy its play time, parameters and an end callback,
 * then starts the LetsPlayGame coroutine. The coroutine runs a ready/countdown sequence and starts
 * the game. It then polls eStatus each frame until the game's callback sets ENDING, runs the
 * ending sequence, and finally ProcessReturn hides the panel. While the game runs it drives the
 * time bar, score pop-ups, the tap image and touch effects through public helpers, using DOTween
 * for most animation.
 */
namespace ZalviMex
{
    using DG.Tweening;
    using System.Collections;
    using System.Collections.Generic;
    using UGui;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Derives from BaseUiPanel and overrides only back-button handling and sort-order assignment
    /// from it.
    /// </summary>
    public class LittleGamePanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/LittleGameUI/LittleGamePanel";
        // Public
        public bool IsPlaying;
        /// <summary>
        /// Moves through PREPARE, PLAYING, ENDING, RETURN and WAITING via SetStatus; LetsPlayGame
        /// waits on it reaching ENDING.
        /// </summary>
        public eLittleGameStatus eStatus;
        public GameObject ClickEffect;

        // LittleGame Tips
        public GameObject TipPanelObject;
        public Image TipReadyImage;
        public Image TipGoImage;
        public UITweener TipReadyTween;
        public UITweener TipGoTween;
        public Image ScoreGoodImage;
        public Image ScoreGreatImage;
        public Image ScorePerfectImage;

        public LittleGameBase BaseGame;

        // Time Controller
        public Canvas TipsCanvas;
        public Image TimeFrameImage;
        public Image TimeBarImage;
        public Image TimeClockImage;
        public Text HintText;
        /// <summary>
        /// PlayTimeBar kills and replaces TimeBarTween on each call, while HintTextTween and
        /// ClockBlinkTween are created once and then only paused and resumed.
        /// </summary>
        private Tween TimeBarTween;
        private Tween HintTextTween;
        private Tween ClockMoveTween;
        private Tween ClockBlinkTween;

        // CountDown
        public GameObject CountDownAudio;
        /// <summary>
        /// ProcessPrepare lights entries 0, 1 and 2 one by one during the countdown.
        /// </summary>
        public Image[] DotImage;
        public Image NumberImage;
        public Sprite ThreeSprite;
        public Sprite TwoSprite;
        public Sprite OneSprite;

        // BlackBackGround
        public Image BlackBGImage;
        public Canvas BlackBGCanvas;

        private RectTransform CanvasTran;
        private Camera UguiCamera;

        // Tap
        public Image TapImage;
        public Image TapGhostImage;
        public UITweener TapTween;
        public TweenScale TapScaleTween;
        public Sprite TapSprite;

        public Tween TapFadeTween { get; set; }
        public Tween GhostScaleTween { get; set; }
        public Tween GhostFadeTweenl { get; set; }

        // GamePlay
        public GameObject GameRoot;
        public List<LittleGameBase> LittleGames;
        private Canvas MyCanvas;
        /// <summary>
        /// PlayGame overwrites this with its inTime argument, so 10 applies only before the first
        /// game.
        /// </summary>
        public float GamePlayTime = 10f;
        /// <summary>
        /// Seconds waited after the black background starts fading out and before the panel reports
        /// RETURN.
        /// </summary>
        public float GameEndingTime = 3f;

        /// <summary>
        /// PlayGame assigns these three events with '=' rather than '+=', so each game keeps only
        /// the callbacks passed to its own call.
        /// </summary>
        private event DelegateLittleGameAction GameStartEvent;

        private event DelegateLittleGameEnd GameEndEvent;

        private event DelegateLittleGameAction GameReturnEvent;


        /// <summary>
        /// Left empty, so the back button does nothing while this panel is shown.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            
        }

        /// <summary>
        /// Builds the parameter object {"Values":[Value1,Value2,Value3]} from the skill's AddFunc
        /// and plays the skill's LittleGameType, using its SkillCDTime as the play duration.
        /// </summary>
        public void PlayGame(baseSkill inGame,
                             DelegateLittleGameAction inStart = null,
                             DelegateLittleGameEnd inEnding = null,
                             DelegateLittleGameAction inReturn = null)
        {
            JSONObject eParam = new JSONObject();

            JSONObject eValues = new JSONObject(JSONObject.Type.ARRAY);
            eValues.Add(inGame.AddFunc.Value1);
            eValues.Add(inGame.AddFunc.Value2);
            eValues.Add(inGame.AddFunc.Value3);

            eParam.AddField("Values", eValues);
            PlayGame(inGame.LittleGameType, eParam, (float)inGame.SkillCDTime, inStart, inEnding, inReturn);
        }

        /// <summary>
        /// Gives the panel the next order and the tips canvas two above it on the same layer, so
        /// tips draw over the panel. Example: inLastOrder 10 sets the panel to 11 and the tips to
        /// 13, and 13 is returned for the next panel.
        /// </summary>
        public override int AddSortOrder(int inLastOrder)
        {
            inLastOrder++;

            PanelCanvas.sortingOrder = inLastOrder;

            inLastOrder += 2;

            TipsCanvas.sortingLayerID = PanelCanvas.sortingLayerID;
            TipsCanvas.sortingOrder = inLastOrder;

            return inLastOrder;
        }

        /// <summary>
        /// A call made while a game is playing is ignored. Otherwise the callbacks are stored, the
        /// game instance is created under GameRoot, and the prepare sequence starts.
        /// </summary>
        public void PlayGame(E_AddFuncType eType,
                             JSONObject inParam,
                             float inTime,
                             DelegateLittleGameAction inStart = null,
                             DelegateLittleGameEnd inEnding = null,
                             DelegateLittleGameAction inReturn = null)
        {
            if (IsPlaying)
            {
                return;
            }

            // Runs before IsPlaying is set, destroying any instance left by the previous game.
            // ProcessReturn does not destroy that instance.
            Reset();

            IsPlaying = true;
            GamePlayTime = inTime;
            GameStartEvent = inStart;
            GameEndEvent = inEnding;
            GameReturnEvent = inReturn;

            // The enum value is used directly as a list index, so LittleGames must be ordered to
            // match E_AddFuncType.
            BaseGame = (LittleGameBase)Instantiate(LittleGames[(int)eType]);

            // If no instance results, ProcessReturn clears IsPlaying, fires the return callback
            // and hides the panel.
            if (BaseGame == null)
            {
                ProcessReturn();

                return;
            }

            // Passing false keeps the prefab's local layout under GameRoot instead of its world
            // position.
            BaseGame.transform.SetParent(GameRoot.transform, false);
            BaseGame.gameObject.SetActive(true);

            // ReceiveGameEndEvent is the only shown path that sets ENDING. LetsPlayGame keeps
            // polling until the game invokes it.
            BaseGame.SetData(GamePlayTime, inParam, ReceiveGameEndEvent);

            // Enables the dim background and fades it to half alpha over 0.5 seconds.
            ShowBlackBG(true);
            BlackBGActive(true);
            SetStatus(eLittleGameStatus.PREPARE);

            StartCoroutine(LetsPlayGame());
        }

        /// <summary>
        /// Drops the cached tweens, camera, canvas and callbacks so the destroyed panel keeps no
        /// references to them.
        /// </summary>
        private void OnDestroy()
        {
            TimeBarTween = null;
            HintTextTween = null;
            ClockMoveTween = null;
            ClockBlinkTween = null;
            CanvasTran = null;
            UguiCamera = null;

            TapFadeTween = null;
            GhostScaleTween = null;
            GhostFadeTweenl = null;

            GameStartEvent = null;
            GameEndEvent = null;
            GameReturnEvent = null;
        }

        /// <summary>
        /// Caches the root canvas rect and its UI camera. The touch overload of PlayVfx returns
        /// null until both are set.
        /// </summary>
        protected virtual void Start()
        {
            CanvasTran = CanvasControl.Instance.CanvasRect;
            UguiCamera = CanvasControl.Instance.gameObject.GetComponent<Canvas>().worldCamera;
        }

        /// <summary>
        /// Hides the tips, score images and countdown, fades the time bar out, and destroys the
        /// previous game instance.
        /// </summary>
        private void Reset()
        {

            SetTipGoActive(false);
            SetTipReadyActive(false);
            SetScoreImageActive(false);

            ShowTimeBar(false, eLittleHintType.None);

            SetDotActive(false);
            SetNumberActive(false);

            if (BaseGame != null)
            {
                GameObject.Destroy(BaseGame.gameObject);
            }

            BaseGame = null;
            HintText.text = string.Empty;
        }


        /// <summary>
        /// The steps must run in this order: prepare, start the game, wait for ENDING, end, return.
        /// Without the wait loop the ending would begin as soon as the game started.
        /// </summary>
        private IEnumerator LetsPlayGame()
        {
            yield return StartCoroutine(ProcessPrepare());

            ProcessPlaying();

            while (eStatus != eLittleGameStatus.ENDING)
            {
                // Checks once per frame; status is only changed by the game's end callback.
                yield return new WaitForEndOfFrame();
            }

            yield return StartCoroutine(ProcessEnding());

            ProcessReturn();
        }

        private void SetStatus(eLittleGameStatus inType)
        {
            eStatus = inType;
        }


        /// <summary>
        /// Takes about 4.6 seconds: a 0.5 s pause, three dots at 0.2 s each (0.6 s), numbers 3, 2,
        /// 1 at one second each (3 s), then Go and a 0.5 s delay. Status becomes PLAYING when Go
        /// appears, but GameStart runs only after the final delay.
        /// </summary>
        private IEnumerator ProcessPrepare()
        {
            SetTipReadyActive(true);
            PlayTipReady(true);

            // Hands this panel to the game so it can call helpers such as PlayTimeBar, PlayScore
            // and SetTapImage.
            BaseGame.GameInit(this);

            yield return new WaitForSeconds(0.5f);

            for (int i = 0; i < 3; i++)
            {
                SetDotActive(i, true);
                yield return new WaitForSeconds(0.2f);
            }

            SetNumberActive(true);

            for (int i = 3; i > 0; i--)
            {
                SetNumberImage(i);
                // The same countdown clip plays once for each number and once more for Go.
                Obrivel.AudioSingleton.Instance.PlayPool(CountDownAudio);
                yield return new WaitForSeconds(1.0f);
            }

            SetNumberActive(false);
            SetDotActive(false);

            SetTipGoActive(true);
            PlayTipGo(true);

            Obrivel.AudioSingleton.Instance.PlayPool(CountDownAudio);
            

            SetStatus(eLittleGameStatus.PLAYING);

            // Delay
            yield return new WaitForSeconds(0.5f);

            SetTipGoActive(false);
            SetTipReadyActive(false);
        }

        /// <summary>
        /// The game is started before the caller's start callback fires.
        /// </summary>
        private void ProcessPlaying()
        {
            // Call the callback function when the game is start to playing
            BaseGame.GameStart();
            if (GameStartEvent != null)
            {
                GameStartEvent(); // multi event process            
            }

        }

        private void ReceiveGameEndEvent()
        {
            SetStatus(eLittleGameStatus.ENDING);
        }

        /// <summary>
        /// Reads the result and value once and passes them to the end callback. It then waits each
        /// frame until the game reports AutoReturn before fading out the background and ending the
        /// tap effects.
        /// </summary>
        private IEnumerator ProcessEnding()
        {
            eLittleGameResult eResult = BaseGame.GetResult();

            if (GameEndEvent != null)
            {
                GameEndEvent(eResult, BaseGame.GetValue());

                // multi event process
            }

            while (!BaseGame.AutoReturn)
            {
                yield return new WaitForEndOfFrame();
            }

            // Only fades the alpha to zero; the background image stays enabled.
            ShowBlackBG(false);

            EndTap();

            yield return new WaitForSeconds(GameEndingTime);

            // Score images are disabled after GameEndingTime so that a pop-up still fading is not
            // cut short.
            SetScoreImageActive(false);

            SetStatus(eLittleGameStatus.RETURN);
        }

        /// <summary>
        /// Disables the tap tween and fades the tap image to transparent over one second. The scale
        /// tween is only disabled, so its from and duration arguments are ignored here.
        /// </summary>
        public void EndTap()
        {
            TapTweenPlay(false);
            TapFadePlay(false);

            TapScalePlay(false, Vector3.one, 0);
        }

        /// <summary>
        /// Forwards the request to the running game and does nothing when there is none.
        /// </summary>
        public void DoManualReturn()
        {
            if (BaseGame != null)
            {
                BaseGame.DoManualReturn();
            }
        }

        /// <summary>
        /// Clears IsPlaying first, then closes the game's own panel, fires the return callback,
        /// hides this panel and sets WAITING.
        /// </summary>
        private void ProcessReturn()
        {
            IsPlaying = false;

            if (BaseGame != null)
            {
                BaseGame.ClosePanel();
            }

            if (GameReturnEvent != null)
            {
                GameReturnEvent();
            }

            CanvasControl.Instance.HidePanel<LittleGamePanel>();

            SetStatus(eLittleGameStatus.WAITING);
        }

        /// <summary>
        /// Rewinds before playing so the tip animates from its start in every game. A missing tween
        /// is skipped.
        /// </summary>
        private void PlayTipReady(bool bPlay)
        {
            if (TipReadyTween != null)
            {
                TipReadyTween.ResetToBeginning();
                TipReadyTween.Play(bPlay);
            }
        }

        private void PlayTipGo(bool bPlay)
        {
            if (TipGoTween != null)
            {
                TipGoTween.ResetToBeginning();
                TipGoTween.Play(bPlay);
            }
        }

        /// <summary>
        /// Pop-up effect: the image is centred, moves up 150 units, scales from (0.95, 0.3) to full
        /// size, and fades from white to transparent, all over 1.5 seconds. The image stays enabled
        /// until SetScoreImageActive(false).
        /// </summary>
        private void PlayScore(bool bPlay, Image inImage)
        {
            if (inImage == null) return;

            RectTransform IMG_RectTransform = inImage.rectTransform;

            float eTime = 1.5f;

            //After Effect Setting
            inImage.enabled = true;
            IMG_RectTransform.localPosition = Vector3.zero;
            IMG_RectTransform.DOLocalMoveY(150, eTime).SetRelative(true).SetEase(Ease.OutSine);
            IMG_RectTransform.localScale = new Vector3(0.95f, 0.3f, 1);
            IMG_RectTransform.DOScale(Vector3.one, eTime).SetEase(Ease.OutQuart);
            inImage.color = Color.white;
            inImage.DOFade(0, eTime).SetAutoKill(true).SetEase(Ease.InQuad);
        }

        private void SetTipReadyActive(bool bActive)
        {
            TipReadyImage.enabled = bActive;
        }

        private void SetTipGoActive(bool bActive)
        {
            TipGoImage.enabled = bActive;
        }

        private void SetDotActive(bool bActive)
        {
            for (int i = 0; i < DotImage.Length; i++)
            {
                DotImage[i].enabled = bActive;
            }
        }

        /// <summary>
        /// Indices at or beyond the array length are ignored, so an array shorter than three is
        /// tolerated.
        /// </summary>
        private void SetDotActive(int idx, bool bActive)
        {
            if (idx < DotImage.Length)
            {
                DotImage[idx].enabled = bActive;
            }
        }

        private void SetNumberActive(bool bActive)
        {
            NumberImage.enabled = bActive;
        }

        /// <summary>
        /// Only 1, 2 and 3 change the sprite; any other number leaves the current one.
        /// </summary>
        private void SetNumberImage(int number)
        {
            switch (number)
            {
                case 1:
                    {
                        NumberImage.sprite = OneSprite;
                    }
                    break;

                case 2:
                    {
                        NumberImage.sprite = TwoSprite;
                    }
                    break;

                case 3:
                    {
                        NumberImage.sprite = ThreeSprite;
                    }
                    break;

                default:
                    break;
            }

        }

        /// <summary>
        /// Score images that are not assigned are skipped.
        /// </summary>
        public void SetScoreImageActive(bool bActive)
        {
            if (ScoreGoodImage != null)
            {
                ScoreGoodImage.enabled = bActive;
            }
            if (ScoreGreatImage != null)
            {
                ScoreGreatImage.enabled = bActive;
            }
            if (ScorePerfectImage != null)
            {
                ScorePerfectImage.enabled = bActive;
            }
        }

        /// <summary>
        /// Bad and Good both show the Good image. Results not listed show nothing.
        /// </summary>
        public void PlayScore(eLittleGameResult eResult)
        {

            switch (eResult)
            {
                case eLittleGameResult.Bad:
                    PlayScore(true, ScoreGoodImage);
                    break;

                case eLittleGameResult.Good:
                    PlayScore(true, ScoreGoodImage);
                    break;

                case eLittleGameResult.Great:
                    PlayScore(true, ScoreGreatImage);
                    break;

                case eLittleGameResult.Perfect:
                    PlayScore(true, ScorePerfectImage);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Uses the same result-to-image mapping as PlayScore and returns null for results not
        /// listed.
        /// </summary>
        public Sprite GetScoreSprite(eLittleGameResult eResult)
        {
            Sprite eSprite = null;

            switch (eResult)
            {
                case eLittleGameResult.Bad:
                    eSprite = ScoreGoodImage.sprite;
                    break;

                case eLittleGameResult.Good:
                    eSprite = ScoreGoodImage.sprite;
                    break;

                case eLittleGameResult.Great:
                    eSprite = ScoreGreatImage.sprite;
                    break;

                case eLittleGameResult.Perfect:
                    eSprite = ScorePerfectImage.sprite;
                    break;

                default:
                    break;
            }
            return eSprite;
        }

        /// <summary>
        /// The key is "LittleGame_" plus the enum name, for example "LittleGame_None" for None.
        /// </summary>
        public static string GetGameHintMessage(eLittleHintType inType)
        {
            return LocalizeManager.Instance.GetMessage("LittleGame_" + inType.ToString());
        }

        /// <summary>
        /// Showing refills the bar, moves the clock back to local zero and sets the hint text. Both
        /// showing and hiding fade the frame, bar, clock and text over 0.2 seconds. Hiding leaves
        /// the fill and text as they are.
        /// </summary>
        public void ShowTimeBar(bool bShow, eLittleHintType inType = eLittleHintType.None)
        {
            if (bShow)
            {
                SetGameHintMessage(inType);
                TimeBarImage.fillAmount = 1.0f;
                TimeClockImage.transform.localPosition = Vector3.zero;
            }

            float eAlpha = bShow ? 1 : 0;

            float eTime = 0.2f;

            TimeFrameImage.DOFade(eAlpha, eTime);
            TimeBarImage.DOFade(eAlpha, eTime);
            TimeClockImage.DOFade(eAlpha, eTime);
            HintText.DOFade(eAlpha, eTime);
        }

        public void SetGameHintMessage(eLittleHintType inType)
        {
            HintText.text = GetGameHintMessage(inType);
        }

        /// <summary>
        /// Any earlier bar tween is killed. The fill then drains linearly from its current value to
        /// 0.001 over inTime, and inCallback runs on completion. The hint text pulses and the clock
        /// slides across the bar. Example: inTime 10 empties the bar in 10 s and starts the clock
        /// blinking at 7 s.
        /// </summary>
        public void PlayTimeBar(float inTime, TweenCallback inCallback = null)
        {
            if (TimeBarTween != null)
            {
                TimeBarTween.Pause();
                DOTween.Kill(TimeBarTween);
            }

            TimeBarTween = DOTween.To(() => TimeBarImage.fillAmount,
                                       x => TimeBarImage.fillAmount = x,
                                       0.001f,
                                       inTime)
                                       .OnComplete(inCallback)
                                       .SetEase(Ease.Linear);
            if (HintTextTween != null)
            {
                HintTextTween.Play();
            }
            else
            {
                HintTextTween = HintText.transform.DOScale(1.1f, 0.2f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutSine);
            }

            // Moves the clock's local X to the bar's width over the same duration as the fill, so
            // both reach the end together when the clock starts at zero.
            ClockMoveTween = TimeClockImage.transform.DOLocalMoveX(TimeBarImage.rectTransform.GetWidth(), inTime)
                                .SetEase(Ease.Linear);

            // Called by method name. StopTimeBar's CancelInvoke cancels it if the bar is stopped
            // before 70% of inTime has passed.
            Invoke("InvokeClockBlink", inTime * 0.7f);
        }

        /// <summary>
        /// The first call creates an endless yoyo between the current alpha and 0.5 every 0.3 s;
        /// later calls resume that paused tween.
        /// </summary>
        private void InvokeClockBlink()
        {
            if (ClockBlinkTween == null)
            {
                ClockBlinkTween = TimeClockImage.DOFade(0.5f, 0.3f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutSine);
            }
            else
            {
                ClockBlinkTween.Play();
            }
        }

        /// <summary>
        /// Kills the fill and clock-move tweens. It only pauses the pulse and blink, so the next
        /// PlayTimeBar and blink can resume them. CancelInvoke cancels every pending Invoke on this
        /// component.
        /// </summary>
        public void StopTimeBar()
        {
            if (TimeBarTween != null)
            {
                TimeBarTween.Pause();
                DOTween.Kill(TimeBarTween);
            }

            if (HintTextTween != null)
            {
                HintTextTween.Pause();
            }

            if (ClockMoveTween != null)
            {
                ClockMoveTween.Pause();
                ClockMoveTween.Kill();
            }

            if (ClockBlinkTween != null)
            {
                ClockBlinkTween.Pause();
            }

            CancelInvoke();
        }

        public void PlayClickVfx()
        {
            PlayVfx(ClickEffect);
        }

        /// <summary>
        /// Returns null when the camera, canvas or effect is missing. Otherwise it converts each
        /// touch position through the UI camera, moves it one unit further along z, and plays the
        /// effect there. The first effect created is parented to the canvas keeping its world
        /// position, and the loop stops. With no touches, nothing plays and null is returned.
        /// </summary>
        public GameObject PlayVfx(GameObject inVfx)
        {
            if (UguiCamera == null || CanvasTran == null || inVfx == null)
            {
                return null;
            }

            Vector3 ePos;
            GameObject eGameObject = null;

            
            foreach (Touch touch in Input.touches)
            {
                ePos = UguiCamera.ScreenToWorldPoint(touch.position);
                ePos.z += 1;
                eGameObject = Obrivel.VisualEffectSingleton.Instance.Play(inVfx, ePos, Vector3.zero, true);
                if (eGameObject != null)
                {
                    eGameObject.transform.SetParent(CanvasTran, true);
                    break;
                }
            }
            
 

            return eGameObject;
        }

        /// <summary>
        /// Unlike the touch overload, the effect is parented to this panel with worldPositionStays
        /// false.
        /// </summary>
        public void PlayVfx(GameObject inVfx, Vector3 screenPos)
        {
            if (inVfx == null)
            {
                return;
            }
            Vector3 ePos = UguiCamera.ScreenToWorldPoint(screenPos);
            ePos.z += 1;
            GameObject eGameObject = Obrivel.VisualEffectSingleton.Instance.Play(inVfx, ePos, Vector3.zero, true);
            if (eGameObject != null)
            {
                eGameObject.transform.SetParent(transform, false);
            }
        }

        public void BlackBGActive(bool bActive)
        {
            BlackBGImage.enabled = bActive;
        }

        /// <summary>
        /// Fades to 0.5 alpha when shown or 0 when hidden, over 0.5 seconds. It does not change
        /// whether the image is enabled.
        /// </summary>
        public void ShowBlackBG(bool bShow)
        {
            BlackBGImage.DOFade(bShow ? 0.5f : 0.0f, 0.5f).SetEase(Ease.OutSine);
        }

        #region Tap

        /// <summary>
        /// Enables or disables the tap tween component, and plays it forward only when enabling.
        /// </summary>
        public void TapTweenPlay(bool bPlay)
        {
            if (TapTween != null) TapTween.enabled = bPlay;
            if (bPlay && TapTween != null)
            {
                TapTween.Play(bPlay);
            }
        }

        /// <summary>
        /// Rotates the tap image to 14 degrees around Z over 0.2 seconds.
        /// </summary>
        public void TapRecoverRotation()
        {
            TapImage.rectTransform.DOLocalRotate(new Vector3(0, 0, 14), 0.2f, RotateMode.Fast);
        }

        /// <summary>
        /// Completes any running ghost tweens so they snap to their end state before restarting.
        /// The ghost is reset to white at scale 1, then grows to 3 and fades out over one second.
        /// </summary>
        public void ScoreImageFade()
        {
            if (GhostScaleTween != null)
            {
                GhostScaleTween.Complete();
            }

            if (GhostFadeTweenl != null)
            {
                GhostFadeTweenl.Complete();
            }           

            TapGhostImage.color = Color.white;
            TapGhostImage.rectTransform.localScale = Vector3.one;

            GhostScaleTween = TapGhostImage.rectTransform.DOScale(3, 1).SetEase(Ease.OutQuad);
            GhostFadeTweenl = TapGhostImage.DOFade(0, 1).SetEase(Ease.OutQuart);
        }

        /// <summary>
        /// Scales from inFrom to inFrom plus 0.1 on every axis; for example, (1,1,1) goes to
        /// (1.1,1.1,1.1) over inDuration. Passing false only disables the component.
        /// </summary>
        public void TapScalePlay(bool bPlay, Vector3 inFrom, float inDuration)
        {
            if (TapScaleTween != null) TapScaleTween.enabled = bPlay;
            if (bPlay && TapScaleTween != null)
            {
                TapScaleTween.from = inFrom;
                TapScaleTween.to = inFrom + Vector3.one * 0.1f;
                TapScaleTween.duration = inDuration;
                TapScaleTween.ResetToBeginning();
                TapScaleTween.Play(bPlay);
            }
        }

        /// <summary>
        /// Completes the previous fade before starting a one-second fade to fully opaque or fully
        /// transparent.
        /// </summary>
        public void TapFadePlay(bool bPlay)
        {
            if (TapFadeTween != null)
            {
                TapFadeTween.Complete();
            }
            TapFadeTween = TapImage.DOFade(bPlay ? 1.0f : 0.0f, 1.0f).SetEase(Ease.OutQuad).SetAutoKill();
        }


        /// <summary>
        /// With bInit the default tap sprite is shown and inResult is ignored. Otherwise the tap
        /// and ghost images both take the result's score sprite, which is null for results
        /// GetScoreSprite does not map.
        /// </summary>
        public void SetTapImage(eLittleGameResult inResult, bool bInit = false)
        {
            SetTapImageActive(true);

            if (bInit)
            {
                TapImage.sprite = TapSprite;
                return;
            }

            var eGhostImage = TapGhostImage;
            var eSprite = GetScoreSprite(inResult);

            TapImage.sprite = eSprite;
            eGhostImage.sprite = eSprite;
        }


        public void SetTapImageActive(bool bActive)
        {
            TapImage.enabled = bActive;
        }

        #endregion
    }
}
