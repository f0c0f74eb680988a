/*
 * Runs a dialogue scene on a Unity canvas. Play resets all state, stores a conversation and a
 * callback, and starts StartPlayDialogue, which handles the opening background change, preloads
 * sprites and font glyphs, then hands off to ProcessNextTalk. ProcessNextTalk and PlayNextTalk
 * walk the conversation's Talks list by the MyStep index, staging avatars, emojis, interludes,
 * audio and effects before a DOTween typing tween writes the text. When that tween completes,
 * OnPlayTextComplete advances MyStep and either waits for a click or schedules the next talk on a
 * timer. The IsPlayStory and IsPlayText flags gate input, and EndDialogue fades out, restores BGM
 * and background, and runs the caller's callback.
 */
using Obrivel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    /// <summary>
    /// One instance plays one conversation at a time; every state field below is rewritten by Reset
    /// at the start of each Play, so running two conversations at once would mix their state.
    /// </summary>
    public class TalkNormalUI : MonoBehaviour
    {
        //DoTween Complete Key ID Name
        private const string MyDoTextID = "PlayTextComplete";
        // Talk/Dialogue UI Objects
        public GameObject TalkRoot;
        /// <summary>
        /// Its current sprite's name is compared with a talk's BackGround string to decide whether
        /// a background change, and so a transition, is needed.
        /// </summary>
        public Image BackGroundImage;
        /// <summary>
        /// Turned on whenever no background is shown: for an empty background string, for the
        /// default stage, and when the dialogue ends with no background sprite.
        /// </summary>
        public Image BackGroundBlack;
        public Button SkipButton;
        public Button NextButton;
        public Text TextBoxName;
        public Text TextTalk;
        /// <summary>
        /// A hidden text holding every line and speaker name of the conversation, so the font
        /// builds all needed glyphs before typing starts.
        /// </summary>
        public Text TalkCache;
        public GameObject BoxNameObject;
        public GameObject HintSpriteObject;
        public GameObject ContinueHint;
        public Image BoxSpriteLeft;
        public Image BoxSpriteRight;
        public Image AvatarSpriteLeft;
        public Image AvatarSpriteRight;
        public Image AvatarSpriteMid;
        public Image FaceOffLeft;
        public Image FaceOffRight;
        public Image FaceOffMid;
        public Image EmojiLeft;
        public Image EmojiRight;
        public Image EmojiMid;
        public Image TalkBoxImage;

        public DOTweenAnimation TalkBoxTween;
        /// <summary>
        /// Slide tweens: played forward they bring an avatar on screen, played backward they take
        /// it off; their duration is what the staging coroutine waits on.
        /// </summary>
        public DOTweenAnimation AvatarLeftPosTween;
        public DOTweenAnimation AvatarRightPosTween;
        /// <summary>
        /// Only its null state and its duration are read; the mid avatar fade itself is made by
        /// DOFade calls in SetAvatarAlpha.
        /// </summary>
        public DOTweenAnimation AvatarMidFadeTween;
        /// <summary>
        /// Highlight tweens: the seat that speaks gets its tween played backward and the other
        /// seats get theirs played forward, through SetAvatarColor.
        /// </summary>
        public DOTweenAnimation AvatarLeftColorTween;
        public DOTweenAnimation AvatarRightColorTween;
        public DOTweenAnimation AvatarMidColorTween;
        public DOTweenAnimation FaceOffLeftColorTween;
        public DOTweenAnimation FaceOffRightColorTween;
        public DOTweenAnimation FaceOffMidColorTween;

        /// <summary>
        /// Optional; when null, the toilet effect only hides the skip button and hint and then
        /// carries on.
        /// </summary>
        public TalkToiletUI MyToiletManager;
        /// <summary>
        /// Faded to 1 at start and to 0 at the end of a dialogue, taking mTextAlphaSpeed seconds
        /// each way.
        /// </summary>
        public CanvasGroup StoryCanvasGroup;
        /// <summary>
        /// Faded to 1 over 0.2 seconds when a talk has text, and set to 0 at once by HideTalkBox
        /// while a talk has no text or an interlude runs.
        /// </summary>
        public CanvasGroup TalkBoxCanvasGroup;

        // Text Play Alpha Speed  Default 0.2;
        public float mTextAlphaSpeed = 0.2f;
        // Text Play Speed  Default 0.05;
        public float mTextPlaySpeed = 0.05f;
        // Wait Text Sec
        public float WaitTextSec = 1.5f;
        // Talking Wait Time After ChangeBg
        public float WaitTimeAfterChangeBg = 2f;

        /// <summary>
        /// Index into tempConversation.Talks of the talk being staged or typed; it only grows, by
        /// one in OnPlayTextComplete and by one per skipped talk in OnClickSkip, and once it
        /// reaches Talks.Count the next advance ends the dialogue.
        /// </summary>
        private int MyStep;

        // record talk/dialogue status
        private bool IsPlayText;
        /// <summary>
        /// True from the start of PlayNextTalk until all its staging and effects are done; while
        /// set, ProcessNextTalk ignores clicks.
        /// </summary>
        private bool IsPlayStory;
        /// <summary>
        /// Set per talk when its background differs from the one shown; it makes the interlude swap
        /// the background and makes PlayNextTalk wait WaitTimeAfterChangeBg seconds.
        /// </summary>
        private bool IsChangeBG;
        /// <summary>
        /// Set when the talk asks for an interlude and cleared by the interlude's completion
        /// callback; PlayNextTalk polls it once per frame until then.
        /// </summary>
        private bool IsWaitInterlude;
        /// <summary>
        /// Set by PlayTalkBGM whenever it starts any track, so EndDialogue knows to switch back to
        /// the default BGM.
        /// </summary>
        private bool EverChangeBgm;

        // current speaker seat
        private E_Seat curSeat;
        // previous speaker seat
        private E_Seat preSeat;

        // current dialogue content
        private baseConversation tempConversation;
        // current dialogue step
        private baseTalk tempTalk;
        // String Builder
        private StringBuilder MyBuilder;
        // after dialogue complete ,whether should invoke action
        private Action OnPlayComplete;

        // Record the derived Coroutine
        private Coroutine TempCoroutine;

        #region Obrivel Define Function

        /// <summary>
        /// Drops the builder, callback and coroutine references; it does not stop running tweens or
        /// coroutines.
        /// </summary>
        private void Destroy()
        {
            MyBuilder = null;
            OnPlayComplete = null;
            TempCoroutine = null;
        }

        /// <summary>
        /// Returns the panel to its idle state before each Play: flags cleared, step 0, no seat,
        /// avatars slid off or faded out and dimmed, emojis and hints hidden, and the talk box
        /// image forced on.
        /// </summary>
        private void Reset()
        {
            OnPlayComplete = null;
            TempCoroutine = null;
            // Reset speaker seats
            curSeat = preSeat = E_Seat.None;
            MyStep = 0;
            IsPlayText = false;
            IsPlayStory = false;
            IsChangeBG = false;
            IsWaitInterlude = false;
            EverChangeBgm = false;
            // reset  String Builder
            if (MyBuilder == null)
            {
                MyBuilder = new StringBuilder();
            }
            Obrivel.StringHelper.Clear(MyBuilder);
            // reset Image State
            SetHintSpriteObject(false);
            SetContinueObject(false);
            ResetTalkText();
            ShowTalkBoxImage(true);
            UIHelper.SetText(TalkCache, string.Empty);
            SetAvatarSpriteLeft(string.Empty, string.Empty);
            SetAvatarSpriteRight(string.Empty, string.Empty);
            SetAvatarSpriteMid(string.Empty, string.Empty);
            SetEmoji(EmojiLeft, E_Mood.None, E_Seat.None);
            SetEmoji(EmojiRight, E_Mood.None, E_Seat.None);
            SetEmoji(EmojiMid, E_Mood.None, E_Seat.None);
            // Playing the slide tweens backward here moves any avatar left over from an earlier
            // conversation off screen before the new one starts.
            SetAvatarPos(AvatarLeftPosTween, false);
            SetAvatarPos(AvatarRightPosTween, false);
            SetAvatarAlpha(AvatarMidFadeTween, false);
            SetAvatarColorLeft(false);
            SetAvatarColorRight(false);
            SetAvatarColorMid(false);
        }

        // play dialogue api
        public void Play(baseConversation inTalk, Action inCallback)
        {
            // reset
            Reset();
            // Order matters: Reset clears OnPlayComplete, so the callback can only be stored after
            // it.
            tempConversation = inTalk;
            OnPlayComplete = inCallback;
            // hide canvas
            UIHelper.SetActive(TalkRoot, false);
            StartCoroutine(StartPlayDialogue());
        }

        // end dialogue
        private IEnumerator EndDialogue()
        {
            // fade out text
            PlayTextAlpha(0f);
            // restore default BGM if it was changed
            if (EverChangeBgm)
            {
                // A null or empty DefaultSymbol would make PlayTalkBGM return without doing
                // anything.
                PlayTalkBGM(AudioSingleton.DefaultSymbol);
            }
            // wait Interlude
            if (IsBackgroundEmpty())
            {
                // breakaway story ,use alpha black
                UIHelper.SetActive(BackGroundBlack, true);
                // With no background there is no transition to run, so the black overlay is shown
                // and the callback fires in the same frame.
                if (OnPlayComplete != null)
                {
                    OnPlayComplete();
                }
            }
            else
            {
                // black transition, reset background, then callback
                yield return StartCoroutine(PlayInterlude(() =>
                {
                    // Runs inside the screen transition, so the swap to the default stage happens
                    // while the screen is covered, and the callback fires at that point rather
                    // than after the fade back.
                    SetBackgroundSprite(ZalviMex.InfoSP.DefaultStage);
                    if (OnPlayComplete != null)
                    {
                        OnPlayComplete();
                    }
                }));
            }
        }
        #endregion

        #region TalkPanel Control Function

        // Play Function
        private IEnumerator StartPlayDialogue()
        {
            // MyStep is 0 after Reset, so this is always the first talk, even for random
            // conversations; its settings (buttons, BGM, background) are used to set up the scene
            // before any talk is staged.
            tempTalk = tempConversation.Talks[MyStep];
            // pre handle button state
            ShowSkipBtn(!tempConversation.IsForcePerform);
            NextStepInteractive(!tempConversation.IsForcePerform);
            CheckButtonActive();
            // set dialogue box
            ShowTalkBoxImage();
            // Passing None turns off both box edge sprites until PlayNextTalk chooses the
            // speaker's side.
            SetBoxEdgeSprite(E_Seat.None);
            // initial Text Alpha
            PlayTextAlpha(1f);
            // initial BGM different from Story BGM
            PlayTalkBGM(tempTalk.BGM);
            // determine  BG  if changed
            if (!IsTheSameBackground(tempTalk.BackGround))
            {
                // play initial transform
                yield return StartCoroutine(PlayInterlude(true));
                // preload resource
                yield return StartCoroutine(ProcessPreloadAsset());
                // set BG
                SetBackgroundSprite(tempTalk.BackGround);
                // preload font  avoid using big  Chinese font to cause delay
                CreateConversationCache(tempConversation);
                // show canvas
                UIHelper.SetActive(TalkRoot, true);
                // close dialogue box ,render earlier
                HideTalkBox();
                // play back
                yield return StartCoroutine(PlayInterlude(false));
            }
            else
            {
                // show canvas
                CreateConversationCache(tempConversation);
                UIHelper.SetActive(TalkRoot, true);
            }
            // IsPlayStory and IsPlayText are both false and MyStep is 0 here, so this always
            // starts the first talk.
            ProcessNextTalk();
        }
        // click skip event: complete text, skip all skippable talks
        public void OnClickSkip()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            // Stopping the staging coroutine leaves IsPlayStory set, because it never reaches its
            // own reset line; the next line clears it so ProcessNextTalk will run.
            if (TempCoroutine != null)
            {
                StopCoroutine(TempCoroutine);
            }
            IsPlayStory = false;
            // handle  skip  to last talk
            if (IsPlayText)
            {
                // Completing the typing tween fires OnPlayTextComplete, which already moves MyStep
                // past the current talk before the loop below runs.
                PlayTextComplete();
            }
            // Moves MyStep past each skippable talk in a row and stops at the first that is not
            // skippable. Example: 5 talks, MyStep 1, talks 1 and 2 skippable, talk 3 not: MyStep
            // ends at 3 and talk 3 plays; if talks 1 to 4 were all skippable, MyStep reaches 5 and
            // the dialogue ends.
            for (int i = MyStep; i < tempConversation.Talks.Count; i++)
            {
                if (tempConversation.Talks[i].CanSkip)
                {
                    MyStep++;
                }
                else
                {
                    break;
                }
            }
            // may skip finished
            if (MyStep >= tempConversation.Talks.Count)
            {
                StartCoroutine(EndDialogue());
            }
            else
            {
                ProcessNextTalk();
            }
        }
        // click screen event: go on to next talk
        public void OnClickNext()
        {
            // Called by the Next button; the IsPlayStory and IsPlayText checks in ProcessNextTalk
            // decide whether this click ignores, finishes the text, or advances.
            ProcessNextTalk();
        }
        // when talk finished ，go on to next talk after specific time
        private void OnTime()
        {
            // automatically go on to the next talk
            Invoke("ProcessNextTalk", WaitTextSec);
        }
        #endregion

        #region TalkPanel View Function
        // process next talk
        private void ProcessNextTalk()
        {
            // ignore while a talk is still being staged
            if (IsPlayStory)
            {
                return;
            }
            // stop word animator and  immediately  show the complete words
            if (IsPlayText)
            {
                PlayTextComplete();
                return;
            }
            // is not AutoTalk  and  current talk can skip 
            if (!tempConversation.IsForcePerform && tempTalk.CanSkip && MyStep > 0)
            {
                UIAudioHelper.Play(eAudioType.Talk);
            }
            // select next talk
            if (MyStep >= tempConversation.Talks.Count || (tempConversation.IsRandomType && MyStep > 0))
            {
                StartCoroutine(EndDialogue());
            }
            else
            {
                ResetTalkText();
                // The handle is kept so OnClickSkip can stop the staging part-way.
                TempCoroutine = StartCoroutine(PlayNextTalk());
            }
        }
        // reset talk name and text
        private void ResetTalkText()
        {
            // Clears the name, the text, and the shared builder that SetTalkText will append to
            // next, and kills the old typing tween by its ID.
            SetBoxName(string.Empty);
            ResetText();
            Obrivel.StringHelper.Clear(MyBuilder);
        }
        // show current talk text
        private void SetTalkText()
        {
            // Guards against starting a second typing tween while one is running.
            if (IsPlayText)
            {
                return;
            }
            IsPlayText = true;
            SetBoxName(tempTalk.CharacterID, tempTalk.CharacterName);
            // set dialogue box alpha
            if (tempTalk.Text.Length > 0)
            {
                SetTalkBoxAlpha(false);
            }
            MyBuilder.Append(tempTalk.Text);
            // Replaces a literal backslash followed by n in the data with a real line break before
            // typing.
            MyBuilder.Replace("\\n", "\n");
            // replace a few words  
            MyBuilder.Replace("[s]playname[/s]", ManagerSave.Player.PlayerName);
            PlayText(MyBuilder.ToString(), GetTalkSpeed());
        }
        // Text Show Complete Click Continue
        private void OnPlayTextComplete()
        {
            IsPlayText = false;
            MyStep++;
            // Forced To Next
            if (tempConversation.IsForcePerform)
            {
                // Forced conversations never wait for input: each talk advances on its own
                // WaitTextSec seconds after its text completes.
                OnTime();
            }
            else
            {
                //  Could Skip to Next
                if (tempTalk.CanSkip)
                {
                    // ShowClickHint takes priority; the smaller hint sprite is only shown when the
                    // talk actually has text, so silent staging talks show no hint.
                    if (tempTalk.ShowClickHint)
                    {
                        SetContinueObject(true);
                    }
                    else if (!string.IsNullOrEmpty(tempTalk.Text))
                    {
                        SetHintSpriteObject(true);
                    }
                }
                else
                {
                    // A talk that cannot be skipped advances on the timer in any conversation,
                    // because its Next button was made non-interactive by CheckButtonActive.
                    OnTime();
                }
            }
        }
        #endregion

        #region Play Talk Function
        // play next talk api
        private IEnumerator PlayNextTalk()
        {
            IsPlayStory = true;
            // select next talk
            if (tempConversation.IsRandomType)
            {
                // select talks randomly
                int tmptotalcount = tempConversation.Talks.Count;
                // Range with integer arguments excludes the upper bound, so any index from 0 to
                // Count - 1 can be picked, and the same talk may repeat across plays.
                tempTalk = tempConversation.Talks[UnityEngine.Random.Range(0, tmptotalcount)];
            }
            else
            {
                tempTalk = tempConversation.Talks[MyStep];
            }
            // Preparing the top display object
            SetHintSpriteObject(false);
            SetContinueObject(false);
            // A talk with no text hides the box at once, so only avatars, background or effects
            // are shown for it.
            if (tempTalk.Text.Length == 0)
            {
                HideTalkBox();
            }
            // check background change and interlude
            IsChangeBG = !IsTheSameBackground(tempTalk.BackGround);
            IsWaitInterlude = (tempTalk.eInterlude != eInterludeType.None);
            // process  Interlude
            ProcessInterlude();
            // handle button state
            CheckButtonActive();
            // determine  direction 
            curSeat = tempTalk.Seat;
            // Have to wait
            switch (tempTalk.ExitSeat)
            {
                // Each exit waits for the slide-off or fade-out to finish before clearing the
                // sprite, so the avatar does not vanish on screen.
                case E_Seat.Left:
                    yield return new WaitForSeconds(SetAvatarPos(AvatarLeftPosTween, false));
                    SetAvatarSpriteLeft(string.Empty, string.Empty);
                    SetEmoji(EmojiLeft, E_Mood.None, E_Seat.None);
                    break;
                case E_Seat.Right:
                    yield return new WaitForSeconds(SetAvatarPos(AvatarRightPosTween, false));
                    SetAvatarSpriteRight(string.Empty, string.Empty);
                    SetEmoji(EmojiRight, E_Mood.None, E_Seat.None);
                    break;
                // Both sides slide off together; only the right tween's duration is waited on, so
                // this assumes the left one is no longer.
                case E_Seat.Both:
                    SetAvatarPos(AvatarLeftPosTween, false);
                    yield return new WaitForSeconds(SetAvatarPos(AvatarRightPosTween, false));
                    SetAvatarSpriteRight(string.Empty, string.Empty);
                    SetEmoji(EmojiRight, E_Mood.None, E_Seat.None);
                    SetAvatarSpriteLeft(string.Empty, string.Empty);
                    SetEmoji(EmojiLeft, E_Mood.None, E_Seat.None);
                    break;
                case E_Seat.Mid:
                    yield return new WaitForSeconds(SetAvatarAlpha(AvatarMidFadeTween, false));
                    SetAvatarSpriteMid(string.Empty, string.Empty);
                    SetEmoji(EmojiMid, E_Mood.None, E_Seat.None);
                    break;
            }
            // waiting for the background to change complete
            if (IsChangeBG)
            {
                // A background change without an interlude still uses the default transition in
                // ProcessInterlude; this fixed wait, 2 seconds by default, gives it time to cover
                // the swap.
                yield return new WaitForSeconds(WaitTimeAfterChangeBg);
                IsChangeBG = false;
            }
            // waiting for the Interlude to be loaded complete
            while (IsWaitInterlude)
            {
                // Polls each frame until the interlude's completion callback clears the flag; a
                // transition that never calls back would stall the talk here.
                yield return new WaitForEndOfFrame();
            }
            // show characters，dismiss  animation
            switch (curSeat)
            {
                case E_Seat.None:
                    // A narrator line after a character spoke removes everyone: mid fades, right
                    // and left slide off, and the wait uses the left slide's duration before all
                    // sprites and emojis are cleared.
                    if (preSeat != E_Seat.None)
                    {
                        // who will speak 
                        SetAvatarAlpha(AvatarMidFadeTween, false);
                        SetAvatarPos(AvatarRightPosTween, false);
                        yield return new WaitForSeconds(SetAvatarPos(AvatarLeftPosTween, false));
                        SetAvatarSpriteLeft(string.Empty, string.Empty);
                        SetAvatarSpriteRight(string.Empty, string.Empty);
                        SetAvatarSpriteMid(string.Empty, string.Empty);
                        SetEmoji(EmojiLeft, E_Mood.None, E_Seat.None);
                        SetEmoji(EmojiRight, E_Mood.None, E_Seat.None);
                        SetEmoji(EmojiMid, E_Mood.None, E_Seat.None);
                    }
                    break;
                case E_Seat.Left:
                    // When the speaker changes sides, the other seats are dimmed and lose their
                    // emojis; this speaker is highlighted below.
                    if (preSeat != E_Seat.Left)
                    {
                        // who will speak 
                        SetAvatarColorRight(false);
                        SetAvatarColorMid(false);
                        SetEmoji(EmojiRight, E_Mood.None, E_Seat.None);
                        SetEmoji(EmojiMid, E_Mood.None, E_Seat.None);
                    }
                    // When the left avatar already shows this Facial sprite, it stays in place and
                    // only its face-off and highlight change; a different sprite slides off, is
                    // swapped, highlighted, and slides back on.
                    if (IsSameAvatar(AvatarSpriteLeft, tempTalk.Facial))
                    {
                        // The same speaker talking again only has the old emoji cleared so the
                        // mood set below starts fresh; a returning speaker is highlighted again
                        // instead.
                        if (preSeat == E_Seat.Left)
                        {
                            SetEmoji(EmojiLeft, E_Mood.None, E_Seat.None);
                        }
                        else
                        {
                            SetAvatarColorLeft(true);
                        }
                        SetFaceOff(FaceOffLeft, tempTalk.FaceOff, E_Seat.Left);
                    }
                    else
                    {
                        // Both slides are waited on, so a new left speaker costs two tween
                        // durations before the text starts.
                        yield return new WaitForSeconds(SetAvatarPos(AvatarLeftPosTween, false));
                        SetAvatarSpriteLeft(tempTalk.Facial, tempTalk.FaceOff);
                        SetAvatarColorLeft(true);
                        yield return new WaitForSeconds(SetAvatarPos(AvatarLeftPosTween, true));
                    }
                    SetEmoji(EmojiLeft, tempTalk.Mood, E_Seat.Left);
                    break;
                case E_Seat.Right:
                    // Mirrors the left case: other seats are dimmed and lose their emojis when the
                    // right side takes over.
                    if (preSeat != E_Seat.Right)
                    {
                        SetAvatarColorLeft(false);
                        SetAvatarColorMid(false);
                        SetEmoji(EmojiLeft, E_Mood.None, E_Seat.None);
                        SetEmoji(EmojiMid, E_Mood.None, E_Seat.None);
                    }
                    // Keeps the right avatar when its sprite name already matches; otherwise
                    // slides it off, swaps, highlights, and slides it back.
                    if (IsSameAvatar(AvatarSpriteRight, tempTalk.Facial))
                    {
                        if (preSeat == E_Seat.Right)
                        {
                            SetEmoji(EmojiRight, E_Mood.None, E_Seat.None);
                        }
                        else
                        {
                            SetAvatarColorRight(true);
                        }
                        SetFaceOff(FaceOffRight, tempTalk.FaceOff, E_Seat.Right);
                    }
                    else
                    {
                        yield return new WaitForSeconds(SetAvatarPos(AvatarRightPosTween, false));
                        SetAvatarSpriteRight(tempTalk.Facial, tempTalk.FaceOff);
                        SetAvatarColorRight(true);
                        yield return new WaitForSeconds(SetAvatarPos(AvatarRightPosTween, true));
                    }
                    SetEmoji(EmojiRight, tempTalk.Mood, E_Seat.Right);
                    break;
                case E_Seat.Mid:
                    if (preSeat != E_Seat.Mid)
                    {
                        // who will speak
                        SetAvatarColorLeft(false);
                        SetAvatarColorRight(false);
                        SetEmoji(EmojiLeft, E_Mood.None, E_Seat.None);
                        SetEmoji(EmojiRight, E_Mood.None, E_Seat.None);
                    }
                    // The mid seat uses fades instead of slides, through SetAvatarAlpha, but
                    // otherwise follows the same rules as the side seats.
                    if (IsSameAvatar(AvatarSpriteMid, tempTalk.Facial))
                    {
                        if (preSeat == E_Seat.Mid)
                        {
                            SetEmoji(EmojiMid, E_Mood.None, E_Seat.None);
                        }
                        else
                        {
                            SetAvatarColorMid(true);
                        }
                        SetFaceOff(FaceOffMid, tempTalk.FaceOff, E_Seat.Mid);
                    }
                    else
                    {
                        yield return new WaitForSeconds(SetAvatarAlpha(AvatarMidFadeTween, false));
                        SetAvatarSpriteMid(tempTalk.Facial, tempTalk.FaceOff);
                        SetAvatarColorMid(true);
                        yield return new WaitForSeconds(SetAvatarAlpha(AvatarMidFadeTween, true));
                    }
                    SetEmoji(EmojiMid, tempTalk.Mood, E_Seat.Mid);
                    break;
                case E_Seat.Both:
                    // A talk set to both seats keeps whatever avatars were shown and only logs a
                    // warning.
                    Debug.LogWarning("TalkPanel:PlayNextTalk E_Seat.Both not implement.");
                    break;
            }

            // Voice starts after the avatar has arrived, with the talk's own delay passed on to
            // the audio player.
            PlayTalkAudio(tempTalk.AudioPrefab, tempTalk.AudioDelay);
            // talk BGM  different from  Story BGM
            if (MyStep > 0)
            {
                PlayTalkBGM(tempTalk.BGM);
            }
            if (MyStep != 0)
            {
                ShowTalkBoxImage();
            }
            // The box edge sprite points toward the speaker's side; None and Mid turn off both
            // edges.
            SetBoxEdgeSprite(curSeat);
            // Typing starts before the effect, so the text is written while shakes or the toilet
            // effect play.
            SetTalkText();
            // Trigger talk Effect
            yield return StartCoroutine(ProcessTalkEffect());
            // remember the previous speaker
            preSeat = curSeat;
            // finished  play
            IsPlayStory = false;
            yield return null;
        }
        // Talk Effect
        private IEnumerator ProcessTalkEffect()
        {
            // Yielding here only waits one frame; the switch below still runs, and with no target
            // seat it calls ProcessEffectNoTarget, whose switch matches nothing when the type is
            // None.
            if (tempTalk.eEffectType == eTalkEffect.None)
            {
                yield return null;
            }
            float duration = 0f;
            switch (tempTalk.eEffectPos)
            {
                case E_Seat.Left:
                    duration = ProcessEffectTarget(AvatarSpriteLeft);
                    break;
                case E_Seat.Right:
                    duration = ProcessEffectTarget(AvatarSpriteRight);
                    break;
                // Both sides shake together; the right side's duration is the one waited on.
                case E_Seat.Both:
                    ProcessEffectTarget(AvatarSpriteLeft);
                    duration = ProcessEffectTarget(AvatarSpriteRight);
                    break;
                case E_Seat.Mid:
                    duration = ProcessEffectTarget(AvatarSpriteMid);
                    break;
                // Any target position other than Left, Right, Both or Mid selects the effects that
                // do not act on an avatar image.
                default:
                    yield return StartCoroutine(ProcessEffectNoTarget());
                    break;
            }
            // Waits for the image effect to finish, 0.4 seconds for both shake kinds, or 0 when no
            // image effect ran.
            yield return new WaitForSeconds(duration);
        }

        // action Image directly
        private float ProcessEffectTarget(Image inSprite)
        {
            // Returns 0 for effect types with no image animation, so the caller waits nothing for
            // them.
            float resultEffectTime = 0f;
            switch (tempTalk.eEffectType)
            {
                case eTalkEffect.ShakeNormal:
                    resultEffectTime = SetAvatarShake(inSprite);
                    break;
                case eTalkEffect.Frighten:
                    resultEffectTime = SetAvatarFrighten(inSprite);
                    break;
                default:
                    break;
            }
            return resultEffectTime;
        }
        // action not Image
        private IEnumerator ProcessEffectNoTarget()
        {
            switch (tempTalk.eEffectType)
            {
                // The skip button is hidden so the effect cannot be cut short; it is only shown
                // again when the next talk runs CheckButtonActive.
                case eTalkEffect.Toilet:
                    //  Toilet Effect
                    ShowSkipBtn(false);
                    SetHintSpriteObject(false);
                    if (MyToiletManager != null)
                    {
                        // The manager's Play returns how long its effect lasts, and the avatar
                        // object is hidden only after that wait.
                        yield return new WaitForSeconds(MyToiletManager.Play());
                        MyToiletManager.ShowAvatarObject(false);
                    }
                    // If typing has already finished, OnPlayTextComplete has run already, so the
                    // next talk is scheduled here after WaitTextSec.
                    if (!IsPlayText)
                    {
                        OnTime();
                    }
                    break;
            }
            yield return null;
        }

        // shake
        private float SetAvatarShake(Image inSprite)
        {
            float duration = 0;
            if (inSprite == null)
            {
                return duration;
            }
            // Moves the avatar about 40 units horizontally and 5 vertically, 10 times in 0.4
            // seconds, with 45 degrees of randomness and no snapping to whole values.
            Vector3 strength = new Vector3(40, 5, 0);
            int vibrato = 10;
            duration = 0.4f;
            inSprite.transform.DOShakePosition(duration, strength, vibrato, 45, false);
            return duration;
        }
        // Fear
        private float SetAvatarFrighten(Image inSprite)
        {
            float duration = 0;
            if (inSprite == null)
            {
                return duration;
            }
            // Shakes only the vertical scale, by up to 0.35, giving a trembling look, over the
            // same 0.4 seconds.
            Vector3 strength = new Vector3(0f, 0.35f, 0f);
            int vibrato = 10;
            duration = 0.4f;
            inSprite.transform.DOShakeScale(duration, strength, vibrato, 45f);
            return duration;
        }

        // avatar position animation
        private float SetAvatarPos(DOTweenAnimation inTween, bool forward)
        {
            if (inTween == null)
            {
                return 0f;
            }
            // Forward restarts the slide from its start; backward plays it in reverse from where
            // it is. The full duration is returned either way, so the caller's wait does not
            // shrink when a tween is already part-way.
            if (forward)
            {
                inTween.DORestart();
            }
            else
            {
                inTween.DOPlayBackwards();
            }
            return inTween.duration;
        }
        // avatar highlight switch animation
        private void SetAvatarColor(DOTweenAnimation inTween, bool forward)
        {
            if (inTween == null)
            {
                return;
            }
            // The meaning is inverted from the name: false plays the tween forward and true plays
            // it backward; the seat's speaker is passed true and the other seats false.
            if (!forward)
            {
                inTween.DOPlayForward();
            }
            else
            {
                inTween.DOPlayBackwards();
            }
        }
        // avatar transparency switch animation
        private float SetAvatarAlpha(DOTweenAnimation inTween, bool forward)
        {
            if (inTween == null)
            {
                return 0f;
            }
            // Example: forward true fades the mid avatar and its face-off to full opacity over the
            // tween's duration, and false fades them out; the tween is only used for its duration.
            var alpha = forward ? 1f : 0f;
            AvatarSpriteMid.DOFade(alpha, inTween.duration).SetEase(Ease.OutSine);
            FaceOffMid.DOFade(alpha, inTween.duration).SetEase(Ease.OutSine);
            return inTween.duration;
        }

        // avatar Left highlight switch
        private void SetAvatarColorLeft(bool forward)
        {
            SetAvatarColor(AvatarLeftColorTween, forward);
            SetAvatarColor(FaceOffLeftColorTween, forward);
        }
        // avatar Right highlight switch
        private void SetAvatarColorRight(bool forward)
        {
            SetAvatarColor(AvatarRightColorTween, forward);
            SetAvatarColor(FaceOffRightColorTween, forward);
        }
        // avatar Mid highlight switch
        private void SetAvatarColorMid(bool forward)
        {
            SetAvatarColor(AvatarMidColorTween, forward);
            SetAvatarColor(FaceOffMidColorTween, forward);
        }

        // set BoxEdgeSprite Direction
        private void SetBoxEdgeSprite(E_Seat inType)
        {
            UIHelper.SetEnable(BoxSpriteLeft, inType == E_Seat.Left || inType == E_Seat.Both);
            UIHelper.SetEnable(BoxSpriteRight, inType == E_Seat.Right || inType == E_Seat.Both);
        }
        // switch  dialogue background box
        private void ShowTalkBoxImage(bool bReset = false)
        {
            // Toggles the box image only when the current talk asks to switch display mode; with
            // bReset the box is always enabled. Example: box on, SwitchDisplayMode true, no reset:
            // the box turns off.
            var tempEnable = !UIHelper.GetEnable(TalkBoxImage);
            if (bReset)
            {
                tempEnable = true;
            }
            if (tempTalk.SwitchDisplayMode || bReset)
            {
                UIHelper.SetEnable(TalkBoxImage, tempEnable);
            }
        }
        // set  dialogue Alpha
        private void SetTalkBoxAlpha(bool forward)
        {
            // forward false gives alpha 1, forward true gives alpha 0; callers only pass false, to
            // fade the box in over 0.2 seconds.
            var alpha = forward ? 0f : 1.0f;
            if (TalkBoxCanvasGroup != null)
            {
                TalkBoxCanvasGroup.DOFade(alpha, 0.2f).SetEase(Ease.OutSine);
            }
        }
        private void HideTalkBox()
        {
            if (TalkBoxCanvasGroup != null)
            {
                // A zero-length fade sets the alpha to 0 right away while still going through
                // DOTween, so it replaces any box fade that is still running.
                TalkBoxCanvasGroup.DOFade(0f, 0f).SetEase(Ease.OutSine);
            }
        }
        // set hint object
        private void SetHintSpriteObject(bool enable)
        {
            UIHelper.SetActive(HintSpriteObject, enable);
        }
        //Next Obj
        private void SetContinueObject(bool bActive)
        {
            UIHelper.SetActive(ContinueHint, bActive);
        }

        // set btn skip state
        private void EnableSkipBtn(bool enable)
        {
            if (SkipButton != null)
            {
                SkipButton.interactable = enable;
            }
        }
        // show or hide skip button
        private void ShowSkipBtn(bool bShow)
        {
            UIHelper.SetActive(SkipButton, bShow);
        }
        // set btn state
        private void NextStepInteractive(bool bActive)
        {
            // Unlike the skip button, NextButton has no null check and must be assigned.
            NextButton.interactable = bActive;
        }
        // set btn  interactableState
        private void CheckButtonActive()
        {
            // Forced conversations keep the button state set by StartPlayDialogue; otherwise both
            // Skip and Next follow the current talk's CanSkip.
            if (!tempConversation.IsForcePerform)
            {
                ShowSkipBtn(tempTalk.CanSkip);
                NextStepInteractive(tempTalk.CanSkip);
            }
        }
        // set  title
        private void SetBoxName(int inID, string inName)
        {
            // An explicit name wins, unless it is the string "0"; otherwise ID 0 hides the name
            // box, and any other ID shows the name looked up in the character data. Example: name
            // "0" with ID 12 shows character 12's Name.
            if (!string.IsNullOrEmpty(inName) && inName != "0")
            {
                if (!BoxNameObject.activeSelf)
                {
                    BoxNameObject.SetActive(true);
                }
                SetBoxName(inName);
            }
            else
            {
                if (inID == 0)
                {
                    BoxNameObject.SetActive(false);
                }
                else
                {
                    if (!BoxNameObject.activeSelf)
                    {
                        BoxNameObject.SetActive(true);
                    }
                    baseCharacter character = ManagerData.GameData.GetCharacter(inID);
                    SetBoxName(character.Name);
                }
            }
        }
        // set  title text
        private void SetBoxName(string inName)
        {
            UIHelper.SetText(TextBoxName, inName);
        }
        // set talk bg sprite
        private void SetBackgroundSprite(string inStr)
        {
            // The black overlay's state is set before the early return, so an empty string still
            // leaves a black screen.
            UIHelper.SetActive(BackGroundBlack, string.IsNullOrEmpty(inStr));
            if (BackGroundImage == null || string.IsNullOrEmpty(inStr))
            {
                return;
            }
            // The default stage is shown as black with the image cleared, which makes
            // IsBackgroundEmpty true afterwards.
            if (inStr == ZalviMex.InfoSP.DefaultStage)
            {
                UIHelper.SetActive(BackGroundBlack, true);
                BackGroundImage.sprite = null;
                BackGroundImage.enabled = false;
            }
            else
            {
                // The sprite is loaded asynchronously, so the image may still hold the old sprite
                // for a few frames; until then IsTheSameBackground still compares against the old
                // name.
                ManagerBundle.GameBundle.GetSpriteAsync(inStr, E_BundleKind.Chapters, BackGroundImage, bDefaultEmpty: true);
                BackGroundImage.enabled = true;
            }
        }

        // whether curBG null
        private bool IsBackgroundEmpty()
        {
            // EndDialogue uses this to choose between calling back at once and running a full
            // transition.
            if (BackGroundImage == null)
            {
                return true;
            }
            if (BackGroundImage.sprite == null)
            {
                return true;
            }
            return false;
        }
        // whether the background stays the same
        private bool IsTheSameBackground(string inStr)
        {
            // Empty or "0" means the talk keeps the current background, so these count as the
            // same; a missing image component also counts as the same, so no transition is ever
            // requested.
            if (BackGroundImage == null || string.IsNullOrEmpty(inStr) || inStr == "0")
            {
                return true;
            }
            // Example: shown sprite "Room" and talk background "Room" gives true; talk background
            // "Street", or no sprite shown, gives false.
            if (BackGroundImage.sprite == null || BackGroundImage.sprite.name != inStr)
            {
                return false;
            }
            return true;
        }
        // get current talk speed
        private float GetTalkSpeed()
        {
            // Seconds per typed character. With the default 0.05: Slow gives 0.2, Fast 0.0125,
            // SuperSlow 0.4, SuperFast 0.00625; any other speed keeps 0.05.
            float result = mTextPlaySpeed;
            switch (tempTalk.eSpeed)
            {
                case ePlayTextSpeed.Slow:
                    result *= 4f;
                    break;
                case ePlayTextSpeed.Fast:
                    result /= 4f;
                    break;
                case ePlayTextSpeed.SuperSlow:
                    result *= 8f;
                    break;
                case ePlayTextSpeed.SuperFast:
                    result /= 8f;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Runs a 0.3-second black screen transition and waits until it reports completion; the
        /// action is given to the panel as its first callback and bWaiting is cleared by the
        /// second.
        /// </summary>
        private IEnumerator PlayInterlude(Action inAction)
        {
            bool bWaiting = true;
            float playDuration = 0.3f;
            FullScreenPanel tempPanel = CanvasControl.Instance.ShowPanel<FullScreenPanel>("UGuiPrefabs/FullScreenPanel");
            // Without the panel the coroutine ends at once and the action is not run.
            if (tempPanel != null)
            {
                //  screen transition
                tempPanel.Play(playDuration, () =>
                {
                    if (inAction != null)
                    {
                        inAction();
                    }
                }, () =>
                {
                    bWaiting = false;
                }, FullScreenPanel.eFullScreenColor.Black, false);
            }
            else
            {
                bWaiting = false;
            }
            // Polls once per frame; the completion callback is the only thing that ends the loop.
            while (bWaiting)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// True brings the loading panel in with one progress step and no description, false plays
        /// its wave exit; each waits a fixed second rather than on the panel.
        /// </summary>
        private IEnumerator PlayInterlude(bool bFaded)
        {
            LoadingPanel panel = CanvasControl.Instance.ShowPanel<LoadingPanel>("UGuiPrefabs/LoadingPanel");
            if (bFaded)
            {
                panel.Refresh(LoadingParam.LeaveLoadingBarParam);
                // Sets up a single step here; ProcessPreloadAsset resets the bar to the real asset
                // count right after.
                panel.ReSetBar(1, eLoadingPercent.OneByOne);
                panel.SetDescription(string.Empty);
                yield return new WaitForSeconds(1f);
            }
            else
            {
                panel.Refresh(LoadingParam.WaveEnterParam);
                yield return new WaitForSeconds(1f);
            }
        }
        #endregion

        #region Image Resource Function

        // whether character image  same
        private bool IsSameAvatar(Image targetSprite, string inFacial)
        {
            // Matches by sprite name, so a seat showing a different asset with the same name
            // counts as the same avatar.
            if (targetSprite == null || targetSprite.sprite == null)
            {
                return false;
            }
            if (targetSprite.sprite.name != inFacial)
            {
                return false;
            }
            return true;
        }

        // Left talk character sprite
        private void SetAvatarSpriteLeft(string inFacial, string inFaceoff = "")
        {
            // An empty Facial clears and hides both the avatar and its face-off, which is how
            // seats are emptied on exit and reset.
            if (string.IsNullOrEmpty(inFacial))
            {
                AvatarSpriteLeft.sprite = null;
                FaceOffLeft.sprite = null;
                AvatarSpriteLeft.enabled = false;
                FaceOffLeft.enabled = false;
            }
            else
            {
                SetSprite(AvatarSpriteLeft, inFacial, E_Seat.Left);
                SetFaceOff(FaceOffLeft, inFaceoff, E_Seat.Left);
            }
        }

        // Right talk character sprite
        private void SetAvatarSpriteRight(string inFacial, string inFaceoff = "")
        {
            if (string.IsNullOrEmpty(inFacial))
            {
                AvatarSpriteRight.sprite = null;
                FaceOffRight.sprite = null;
                AvatarSpriteRight.enabled = false;
                FaceOffRight.enabled = false;
            }
            else
            {
                SetSprite(AvatarSpriteRight, inFacial, E_Seat.Right);
                SetFaceOff(FaceOffRight, inFaceoff, E_Seat.Right);
            }
        }

        // Mid talk character sprite
        private void SetAvatarSpriteMid(string inFacial, string inFaceoff = "")
        {
            if (string.IsNullOrEmpty(inFacial))
            {
                AvatarSpriteMid.sprite = null;
                FaceOffMid.sprite = null;
                AvatarSpriteMid.enabled = false;
                FaceOffMid.enabled = false;
            }
            else
            {
                SetSprite(AvatarSpriteMid, inFacial, E_Seat.Mid);
                SetFaceOff(FaceOffMid, inFaceoff, E_Seat.Mid);
            }
        }
        // setSprite
        private void SetSprite(Image targetSprite, string inFacial, E_Seat inSeat = E_Seat.None)
        {
            if (string.IsNullOrEmpty(inFacial))
            {
                targetSprite.sprite = null;
                targetSprite.enabled = false;
                return;
            }
            // The image is enabled before the async load, with the default-empty option passed to
            // the bundle loader.
            targetSprite.enabled = true;
            // SetSprite
            ManagerBundle.GameBundle.GetSpriteAsync(inFacial, E_BundleKind.Characters, targetSprite, bDefaultEmpty: true);
            // picture position
            baseCharacter character = ManagerData.GameData.GetCharacter(tempTalk.CharacterID);
            Transform tempTalkSprite = targetSprite.transform;
            // Side seats use per-character data: PictureDelta index 1 for Right and 0 for Left,
            // scale from TalkScale, and a 180-degree turn around Y when PictureMirror is set. Mid
            // or character ID 0 resets position and rotation but leaves scale as it was.
            if (character.ID != 0 && inSeat != E_Seat.Mid)
            {
                tempTalkSprite.localPosition = (Vector3)(inSeat == E_Seat.Right ? character.PictureDelta[1] : character.PictureDelta[0]);
                tempTalkSprite.localScale = new Vector3(character.TalkScale, character.TalkScale, 1f);
                switch (inSeat)
                {
                    case E_Seat.Left:
                        tempTalkSprite.localEulerAngles = (character.PictureMirror[0] ? new Vector3(0f, 180f, 0f) : Vector3.zero);
                        break;
                    case E_Seat.Right:
                        tempTalkSprite.localEulerAngles = (character.PictureMirror[1] ? new Vector3(0f, 180f, 0f) : Vector3.zero);
                        break;
                    default:
                        tempTalkSprite.localEulerAngles = Vector3.zero;
                        break;
                }
            }
            else
            {
                tempTalkSprite.localPosition = Vector3.zero;
                tempTalkSprite.localEulerAngles = Vector3.zero;
            }
        }
        //setFaceoffSprite
        private void SetFaceOff(Image faceoffSprite, string inFaceoff, E_Seat inSeat = E_Seat.None)
        {
            // "0" in the data means no face-off, same as an empty string.
            if (string.IsNullOrEmpty(inFaceoff) || inFaceoff.Equals("0"))
            {
                faceoffSprite.sprite = null;
                faceoffSprite.enabled = false;
            }
            else
            {
                faceoffSprite.enabled = true;
                // set  faceoffSprite
                ManagerBundle.GameBundle.GetSpriteAsync(inFaceoff, E_BundleKind.Characters, faceoffSprite, bDefaultEmpty: true);
                baseCharacter character = ManagerData.GameData.GetCharacter(tempTalk.CharacterID);
                if (character.ID != 0)
                {
                    // FaceOffDelta index 1 is used for every seat, and the position is relative to
                    // the face-off image's parent.
                    faceoffSprite.transform.localPosition = (Vector3)character.FaceOffDelta[1];
                }
                else
                {
                    faceoffSprite.transform.localPosition = Vector3.zero;
                }
            }
        }
        // setEmoji
        private void SetEmoji(Image inMoodSprite = null, E_Mood inMood = E_Mood.None, E_Seat inSeat = E_Seat.None)
        {
            if (inMoodSprite == null)
            {
                return;
            }
            // None kills tweens that target the Image itself and hides the emoji; tweens started
            // below target its transform.
            if (inMood == E_Mood.None)
            {
                DOTween.Kill(inMoodSprite);
                inMoodSprite.sprite = null;
                inMoodSprite.enabled = false;
                return;
            }
            // setsprite
            baseCharacter character = ManagerData.GameData.GetCharacter(tempTalk.CharacterID);
            // Emojis need per-character offsets, so a talk without a character ID leaves the emoji
            // image as it was.
            if (character.ID == 0)
            {
                return;
            }
            // The mood's integer value minus one indexes both the sprite name table and the
            // character's offset arrays; example: a mood with value 3 uses entry 2 of each.
            int tempIndex = (int)(inMood - 1);
            float nByWidth = 1f;
            Sprite tempSprite = Resources.Load<Sprite>(ZalviMex.InfoSP.EmojiSpritePath + ZalviMex.InfoSP.EmojiSpriteName[tempIndex]);
            // A missing sprite hides the emoji instead of showing an empty white image.
            if (tempSprite == null)
            {
                inMoodSprite.sprite = null;
                inMoodSprite.enabled = false;
                return;
            }
            Transform emojiTransform = inMoodSprite.transform;
            inMoodSprite.enabled = true;
            inMoodSprite.sprite = tempSprite;
            // Color is set back to opaque white because the fading moods below drive alpha to 0
            // and would otherwise leave later emojis invisible.
            inMoodSprite.color = UnityEngine.Color.white;

            //  position, scale and rotation
            emojiTransform.localPosition = new Vector3(character.MoodOffsetPos[tempIndex].x * nByWidth, character.MoodOffsetPos[tempIndex].y);
            emojiTransform.localScale = new Vector3(character.MoodOffsetScale[tempIndex].x, character.MoodOffsetScale[tempIndex].y, 1f);
            // Mirroring follows the talk's Seat rather than the inSeat argument, giving the emoji
            // the avatar's Y flip while keeping its own X and Z rotation from MoodOffsetRot.
            switch (tempTalk.Seat)
            {
                case E_Seat.Left:
                    emojiTransform.localEulerAngles = (character.PictureMirror[0] ? new Vector3(character.MoodOffsetRot[tempIndex].x, 180f, character.MoodOffsetRot[tempIndex].y) : new Vector3(character.MoodOffsetRot[tempIndex].x, 0f, character.MoodOffsetRot[tempIndex].y));
                    break;
                case E_Seat.Right:
                    emojiTransform.localEulerAngles = (character.PictureMirror[1] ? new Vector3(character.MoodOffsetRot[tempIndex].x, 180f, character.MoodOffsetRot[tempIndex].y) : new Vector3(character.MoodOffsetRot[tempIndex].x, 0f, character.MoodOffsetRot[tempIndex].y));
                    break;
                default:
                    emojiTransform.localEulerAngles = new Vector3(character.MoodOffsetRot[tempIndex].x, 0f, character.MoodOffsetRot[tempIndex].y);
                    break;
            }
            // release  animation resource
            DOTween.Kill(emojiTransform);
            // animation Mood  emoji
            switch (inMood)
            {
                case E_Mood.Love:
                    // A relative yoyo over 4 loops grows by 0.4 and shrinks back twice, ending at
                    // the scale it started from after 1.6 seconds.
                    emojiTransform.DOScale(new Vector3(0.4f, 0.4f, 0f), 0.4f).SetRelative(true).SetLoops(4, LoopType.Yoyo);
                    break;
                case E_Mood.Exclamation:
                    emojiTransform.DOPunchRotation(new Vector3(0f, 0f, -25f), 1f, 5);
                    break;
                case E_Mood.Question:
                    emojiTransform.DOPunchRotation(new Vector3(0f, 0f, -25f), 1f, 5);
                    break;
                case E_Mood.Sweat:
                    // Drops 60 units while fading to transparent over one second, so the emoji is
                    // gone at the end.
                    emojiTransform.DOLocalMoveY(-60f, 1f).SetRelative(true);
                    DOTween.ToAlpha(() => inMoodSprite.color, delegate (Color x)
                    {
                        inMoodSprite.color = x;
                    }, 0f, 1f);
                    break;
                case E_Mood.Angry:
                    emojiTransform.DOScale(new Vector3(0.4f, 0.4f, 0f), 0.4f).SetRelative(true).SetLoops(4, LoopType.Yoyo);
                    break;
                case E_Mood.Flower:
                    float num = 1f;
                    // num scales the drift: with 1 it moves 30 units left and 30 down while fading
                    // out over a second.
                    emojiTransform.DOLocalMove(new Vector3(num * -30f, num * -30f, 0f), 1f).SetRelative(true);
                    DOTween.ToAlpha(() => inMoodSprite.color, delegate (Color x)
                    {
                        inMoodSprite.color = x;
                    }, 0f, 1f);
                    break;
                case E_Mood.Speechless:
                    emojiTransform.DOLocalMoveY(-20f, 1f).SetRelative(true);
                    // Unlike the relative moves, this sets Y scale to exactly 1.5, whatever
                    // MoodOffsetScale gave.
                    emojiTransform.DOScaleY(1.5f, 1f);
                    break;
                case E_Mood.Upset:
                    emojiTransform.DOLocalMove(new Vector3(0f, 30f, 0f), 1f).SetRelative(true);
                    DOTween.ToAlpha(() => inMoodSprite.color, delegate (Color x)
                    {
                        inMoodSprite.color= x;
                    }, 0f, 1f);
                    break;
                default:
                    emojiTransform.DOLocalMoveY(25f, 0.5f).SetRelative(true).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutQuad);
                    break;
            }
        }
        #endregion

        #region Audio Resource Function
        // set talkVoice
        private void PlayTalkAudio(string inAudio, float inDelay)
        {
            if (string.IsNullOrEmpty(inAudio))
            {
                return;
            }
            // Empty names play no voice; the delay is passed straight to the audio player.
            AudioSingleton.Instance.Play(inAudio, inDelay);
        }
        // set talkBGM
        private void PlayTalkBGM(string inBGM)
        {
            // An empty BGM keeps the current track; any other value switches tracks and marks the
            // dialogue as having changed music.
            if (string.IsNullOrEmpty(inBGM))
            {
                return;
            }
            EverChangeBgm = true;
            AudioSingleton.Instance.PlayBGM(inBGM, false, true);
        }
        #endregion

        #region PreLoad Resource Function

        // ProcessPreloadAsset
        private IEnumerator ProcessPreloadAsset()
        {
            float startTime = Time.realtimeSinceStartup;
            bool bOK = false;
            List<string> spriteList = new List<string>();
            List<string> stageList = new List<string>();
            // Gathers every distinct character sprite name (Facial and FaceOff) and every distinct
            // background, skipping empty values, "0" and the default stage. Example: three talks
            // all using Facial "A" and background "Room" give one sprite and one stage.
            for (int i = 0; i < tempConversation.Talks.Count; i++)
            {
                if (!string.IsNullOrEmpty(tempConversation.Talks[i].Facial))
                {
                    if (!tempConversation.Talks[i].Facial.Equals("0"))
                    {
                        // Exists checks each name against the whole list, which makes collection
                        // quadratic in the number of talks; fine for dialogue-sized lists.
                        if (!spriteList.Exists((string x) => x == tempConversation.Talks[i].Facial))
                        {
                            spriteList.Add(tempConversation.Talks[i].Facial);
                        }
                    }
                }
                if (!string.IsNullOrEmpty(tempConversation.Talks[i].FaceOff))
                {
                    if (!tempConversation.Talks[i].FaceOff.Equals("0"))
                    {
                        if (!spriteList.Exists((string x) => x == tempConversation.Talks[i].FaceOff))
                        {
                            spriteList.Add(tempConversation.Talks[i].FaceOff);
                        }
                    }
                }
                if (!string.IsNullOrEmpty(tempConversation.Talks[i].BackGround))
                {
                    if (!tempConversation.Talks[i].BackGround.Equals("0"))
                    {
                        if (!tempConversation.Talks[i].BackGround.Equals(ZalviMex.InfoSP.DefaultStage))
                        {
                            if (!stageList.Exists((string x) => x == tempConversation.Talks[i].BackGround))
                            {
                                stageList.Add(tempConversation.Talks[i].BackGround);
                            }
                        }
                    }
                }
            }
            // ShowLoadingPercent From Current FullScreenInterlude Percent
            LoadingPanel tempPanel = CanvasControl.Instance.FindPanel<LoadingPanel>();
            if (tempPanel != null)
            {
                // The bar is set to the number of distinct assets, one step per load.
                tempPanel.ReSetBar(spriteList.Count + stageList.Count, eLoadingPercent.OneByOne);
            }
            for (int j = 0; j < spriteList.Count; j++)
            {
                // preload character to prevent dialogue freezing
                bOK = false;
                // Loads one asset at a time; bOK is set by the load callback, and the following
                // loop also waits in case the callback comes later than the inner coroutine.
                yield return StartCoroutine(ManagerBundle.GameBundle.BundleSetSprite(spriteList[j], E_BundleKind.Characters, delegate (Sprite outSprite)
                {
                    bOK = true;
                    if (tempPanel != null)
                    {
                        tempPanel.UpdateBar(0f);
                    }
                }));
                while (!bOK)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            for (int k = 0; k < stageList.Count; k++)
            {
                // preload background to prevent dialogue freezing
                bOK = false;
                // Backgrounds come from the Chapters bundle kind, characters from Characters, the
                // same split SetBackgroundSprite and SetSprite use.
                yield return StartCoroutine(ManagerBundle.GameBundle.BundleSetSprite(stageList[k], E_BundleKind.Chapters, delegate (Sprite outSprite)
                {
                    bOK = true;
                    if (tempPanel != null)
                    {
                        tempPanel.UpdateBar(0f);
                    }
                }));
                while (!bOK)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            spriteList.Clear();
            stageList.Clear();
            yield return new WaitForEndOfFrame();
            // Real time is used so the logged preload time does not depend on Time.timeScale.
            Debug.Log("Dialogue preload time: " + (Time.realtimeSinceStartup - startTime));
        }
        #endregion

        #region TextCoreFunction Function

        // TextShow alpha effect
        private void PlayTextAlpha(float inAlpha)
        {
            if (StoryCanvasGroup != null)
            {
                // mTextAlphaSpeed is the fade's duration in seconds, 0.2 by default, not a speed.
                StoryCanvasGroup.DOFade(inAlpha, mTextAlphaSpeed);
            }
        }
        // TextShow   Complete
        public void PlayTextComplete()
        {
            // Completing by ID jumps the typing tween to its end and fires its OnComplete, so
            // OnPlayTextComplete runs through this path too.
            DOTween.Complete(MyDoTextID);
        }
        // TextShow   Fill
        public void PlayTextFill(string inStr)
        {
            if (TextTalk == null)
            {
                return;
            }
            TextTalk.text = inStr;
        }
        // TextShow   Reset
        public void ResetText()
        {
            UIHelper.SetText(TextTalk, string.Empty);
            // Kills the typing tween by ID, so the next talk's tween is the only one that
            // PlayTextComplete can reach.
            DOTween.Kill(MyDoTextID);
        }
        // TextShow   Play
        private void PlayText(string inStr, float playSpeed)
        {
            if (TextTalk == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(inStr))
            {
                // Empty text completes at once, so a talk with no text still advances MyStep and
                // picks its hint or timer as usual.
                OnPlayTextComplete();
                return;
            }
            // Duration scales with length: 40 characters at 0.05 seconds each type in 2 seconds,
            // at a linear ease so every character takes the same time.
            var tempTween = TextTalk.DOText(inStr, inStr.Length * playSpeed);
            // With auto-kill off the finished tween stays registered under the ID, so a late
            // Complete call finds it instead of nothing; ResetText kills it before the next talk.
            tempTween.SetAutoKill(false);
            tempTween.OnComplete(OnPlayTextComplete);
            tempTween.SetId(MyDoTextID);
            tempTween.SetEase(Ease.Linear);
        }
        // preload font  avoid using big  Chinese font to cause delay
        public void StringRequestIntexture(string inStr)
        {
            if (TalkCache != null)
            {
                TalkCache.text = inStr;
            }
        }

        // preload all conversation characters into the font texture to avoid delay
        public void CreateConversationCache(baseConversation inTalk)
        {
            // Must run before any talk is typed, because it shares MyBuilder with SetTalkText and
            // clears it only at the end.
            for (int talkIndex = 0; talkIndex < inTalk.Talks.Count; talkIndex++)
            {
                MyBuilder.Append(inTalk.Talks[talkIndex].Text);
                MyBuilder.Append(inTalk.Talks[talkIndex].CharacterName);
            }
            // processtext
            StringRequestIntexture(MyBuilder.ToString());
            // Clearing is needed so the cache text does not end up in front of the first typed
            // line.
            Obrivel.StringHelper.Clear(MyBuilder);
        }

        // Interlude
        private void ProcessInterlude()
        {
            // With no interlude and no background change, nothing is shown and IsWaitInterlude is
            // already false, so PlayNextTalk does not wait.
            if (!IsWaitInterlude && !IsChangeBG)
            {
                return;
            }
            FullScreenPanel tempPanel = CanvasControl.Instance.ShowPanel<FullScreenPanel>("UGuiPrefabs/FullScreenPanel");
            switch (tempTalk.eInterlude)
            {
                case eInterludeType.AndyChoko:
                    // The first callback runs while the screen is covered: it swaps the background
                    // when needed, hides the talk box and clears the box edges; the second ends
                    // PlayNextTalk's wait.
                    tempPanel.PlayAndyChoko(0.3f, delegate
                    {
                        if (IsChangeBG)
                        {
                            SetBackgroundSprite(tempTalk.BackGround);
                        }
                        HideTalkBox();
                        SetBoxEdgeSprite(E_Seat.None);
                    }, delegate
                    {
                        IsWaitInterlude = false;
                    });
                    break;
                case eInterludeType.Simple:
                case eInterludeType.Whirlpool:
                case eInterludeType.BlackParticle:
                case eInterludeType.TopDown:
                case eInterludeType.LeftRightLine:
                case eInterludeType.Chrysanthemum:
                    // These six types share one 0.5-second patterned transition, with the pattern
                    // chosen by TransferPattern.
                    tempPanel.PlayTransition(0.5f, TransferPattern(tempTalk.eInterlude), delegate
                    {
                        if (IsChangeBG)
                        {
                            SetBackgroundSprite(tempTalk.BackGround);
                        }
                        HideTalkBox();
                        SetBoxEdgeSprite(E_Seat.None);
                    }, delegate
                    {
                        IsWaitInterlude = false;
                    });
                    break;
                //Default ScreenInterlude
                default:
                    // ScreenFade takes 1 second; None and any other type use a 0.3-second black
                    // fade. This branch also runs for a background change with no interlude set.
                    tempPanel.Play((tempTalk.eInterlude == eInterludeType.ScreenFade) ? 1f : 0.3f, delegate
                    {
                        if (IsChangeBG)
                        {
                            SetBackgroundSprite(tempTalk.BackGround);
                        }
                        HideTalkBox();
                        SetBoxEdgeSprite(E_Seat.None);
                    }, delegate
                    {
                        IsWaitInterlude = false;
                    }, FullScreenPanel.eFullScreenColor.Black, false);
                    break;
            }
        }

        //convert to ScreenInterlude pattern
        public static FullScreenPanel.eFullScreenPattern TransferPattern(eInterludeType inType)
        {
            // Maps interlude types to screen patterns; Simple and any unlisted type give no
            // pattern, and TopDown maps to the pattern named TopBottom.
            switch (inType)
            {
                case eInterludeType.Simple:
                    return FullScreenPanel.eFullScreenPattern.None;
                case eInterludeType.Whirlpool:
                    return FullScreenPanel.eFullScreenPattern.Whirlpool;
                case eInterludeType.BlackParticle:
                    return FullScreenPanel.eFullScreenPattern.BlackParticle;
                case eInterludeType.TopDown:
                    return FullScreenPanel.eFullScreenPattern.TopBottom;
                case eInterludeType.LeftRightLine:
                    return FullScreenPanel.eFullScreenPattern.LeftRightLine;
                case eInterludeType.Chrysanthemum:
                    return FullScreenPanel.eFullScreenPattern.Chrysanthemum;
                default:
                    return FullScreenPanel.eFullScreenPattern.None;
            }
        }
        #endregion
    }
}
