/*
 * Shows a conversation one talk at a time in a speech bubble placed above a world object,
 * advancing on each click. When the conversation ends, it calls a completion callback. Play resets
 * state, positions the bubble once and shows the first talk. Each OnNextClick then goes through
 * ProcessNextTalk, which ends the dialogue after the last talk, or after a single talk for a
 * random-type conversation. Text appears whole at once, so MyStep counts the talks already shown.
 */
#region Namespaces

using DG.Tweening;
using Obrivel;
using OrbCreationExtensions;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace UGui
{
    public class TalkBubbleUI : MonoBehaviour
    {
        public RectTransform bubbleTran;
        public Text TextBubble;

        #region Private Fields

        private baseConversation tempConversation;
        private baseTalk tempTalk;
        private Transform BubbleEventObj;
        private MeshFilter BubbleEventMesh;
        private bool IsPlayText;
        private bool IsPlayStory;
        private int MyStep;
        private System.Action OnComplete;
        private StringBuilder MyBuilder;

        #endregion Private Fields

        #region Private Methods

        /// <summary>
        /// Reset here creates MyBuilder before any Play call needs it.
        /// </summary>
        private void Awake()
        {
            Reset();
        }

        #endregion Private Methods

        #region Public Methods

        public void Play(baseConversation inTalk, Action inCallback, Transform inEventObj)
        {
            Reset();

            tempConversation = inTalk;
            OnComplete = inCallback;
            BubbleEventObj = inEventObj;
            if (BubbleEventObj)
            {
                BubbleEventMesh = BubbleEventObj.GetComponent<MeshFilter>();
            }
            RepositionBubble();

            ProcessNextTalk();
        }

        /// <summary>
        /// The callback is cleared after it runs, so later calls do nothing until Play supplies a
        /// new one.
        /// </summary>
        public void EndDialogue()
        {
            if (OnComplete != null)
            {
                OnComplete();
                OnComplete = null;
            }
        }

        public void OnNextClick()
        {
            ProcessNextTalk();
        }

        private void ProcessNextTalk()
        {
            if (IsPlayStory)
            {
                return;
            }
            if (IsPlayText)
            {
                UIHelper.SetText(TextBubble, tempTalk.ShowText);
                OnPlayTextComplete();
                return;
            }
            // The talk sound plays only on clicks after the first talk, not when Play shows the
            // opening line.
            if (0 < MyStep)
            {
                UIAudioHelper.Play(eAudioType.Talk);
            }
            // With 3 talks in order, MyStep 0, 1 and 2 show talks and the fourth call ends the
            // dialogue. A random conversation ends on the call after its first talk, once MyStep
            // is 1.
            if (MyStep >= tempConversation.Talks.Count || (tempConversation.IsRandomType && 0 < MyStep))
            {
                EndDialogue();
                return;
            }

            // The builder must be emptied first, because SetTalkText appends to it.
            ResetTalkText();
            PlayNextTalk();
        }

        private void OnPlayTextComplete()
        {
            IsPlayText = false;
            ++MyStep;
        }

        private void PlayNextTalk()
        {
            // IsPlayStory makes ProcessNextTalk ignore clicks while a talk is being set up.
            IsPlayStory = true;

            if (tempConversation.IsRandomType)
            {
                int tempCount = tempConversation.Talks.Count;
                // Range with ints excludes the upper bound, so the index runs from 0 to Count - 1.
                tempTalk = tempConversation.Talks[UnityEngine.Random.Range(0, tempCount)];
            }
            else
            {
                tempTalk = tempConversation.Talks[MyStep];
            }

            PlayTalkAudio(tempTalk.AudioPrefab, tempTalk.AudioDelay);
            PlayTalkBGM(tempTalk.BGM);
            SetTalkText();

            IsPlayStory = false;
        }

        private void SetTalkText()
        {
            if (IsPlayText)
            {
                return;
            }
            IsPlayText = true;

            MyBuilder.Append(tempTalk.Text);
            // This turns the two-character sequence backslash n into a real line break, then puts
            // the player's name in place of the playname tag.
            MyBuilder.Replace("\\n", "\n");
            MyBuilder.Replace("[s]playname[/s]", ManagerSave.Player.PlayerName);
            UIHelper.SetText(TextBubble, MyBuilder.ToString());

            // The text is complete at once, so MyStep advances here and the next click moves to
            // the next talk.
            OnPlayTextComplete();
        }

        /// <summary>
        /// Clears the callback, the step count, the anchor object and the text; tempConversation is
        /// only replaced by the next Play.
        /// </summary>
        private void Reset()
        {
            OnComplete = null;

            MyStep = 0;

            IsPlayText = false;

            BubbleEventObj = null;
            BubbleEventMesh = null;

            if (null == MyBuilder)
            {
                MyBuilder = new StringBuilder();
            }
            Obrivel.StringHelper.Clear(MyBuilder);

            ResetTalkText();
        }

        private void ResetTalkText()
        {
            Obrivel.StringHelper.Clear(MyBuilder);
            UIHelper.SetText(TextBubble, string.Empty);
        }

        private void RepositionBubble()
        {
            if (BubbleEventObj == null)
            {
                return;
            }
            var pos = BubbleEventObj.position;

            if (null != BubbleEventMesh && null != BubbleEventMesh.mesh)
            {
                // The bubble is lifted by 1.25 times the mesh's top bound; with a max.y of 2, it
                // sits 2.5 units above the object's position.
                pos.y += BubbleEventMesh.mesh.bounds.max.y * 1.25f;
            }

            // The raised world point is converted to canvas space through the main camera, and the
            // bubble's pivot is placed there.
            var canvasPos = CanvasControl.Instance.WorldToCanvasPoint(Camera.main, pos);
            bubbleTran.SetPositionOfPivot(canvasPos);
        }


        private void PlayTalkAudio(string inAudio, float inDelay)
        {
            // A talk without an audio name plays no voice clip.
            if (string.IsNullOrEmpty(inAudio))
            {
                return;
            }

            AudioSingleton.Instance.Play(inAudio, inDelay, 1.0f);
        }

        private void PlayTalkBGM(string inBGM)
        {
            // An empty BGM name leaves the current music playing.
            if (string.IsNullOrEmpty(inBGM))
            {
                return;
            }

            AudioSingleton.Instance.PlayBGM(inBGM, false, true, 2.0f);
        }

        #endregion Public Methods
    }
}
