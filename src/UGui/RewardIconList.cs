/*
 * Reveals a reward's items one after another inside a horizontal scroll view. Refresh matches each
 * owner-kind entry to an icon, names it and starts a coroutine. For each icon the coroutine
 * scrolls it into view, plays it, then waits for character or cosplay panels to be dismissed or
 * for the per-item delay. SkipPlay sets a flag that cuts the timed waits short and makes later
 * icons appear without effects. The finish callback runs once every icon has been shown.
 */
using ZalviMex.NetworkData;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class RewardIconList : MonoBehaviour
    {
        public RewardIcon IconPrefab;
        public GridLayoutGroup Grid;
        public ScrollRect Scroll;

        private string _prefabName = string.Empty;

        /// <summary>
        /// Set while a character or cosplay panel chain is open and cleared by that chain's last
        /// callback. The two show coroutines poll it every frame.
        /// </summary>
        private bool _waitShowCharacter;

        public List<RewardIcon> Icons { get; protected set; }
        public RewardData Data { get; protected set; }
        public List<OwnerKindData> KindDatas { get; protected set; }
        public bool Skip { get; protected set; }
        public void SkipPlay()
        {
            Skip = true;
        }

        public void Reset()
        {
            if (Icons != null)
            {
                foreach (RewardIcon icon in Icons)
                {
                    icon.Reset();
                }
            }

            IconPrefab.Reset();
        }

        public void Refresh(Canvas inPanelCanvas, RewardData inData, float inNextItemDelay, Action inFinished)
        {
            // The prefab name is read once and reused, so for a prefab named Icon every refresh
            // names icons Icon_0, Icon_1 and so on.
            if (string.IsNullOrEmpty(_prefabName) == true)
            {
                _prefabName = IconPrefab.name;
            }

            Skip = false;
            // Stopping the previous sequence keeps two reveal coroutines from driving the same
            // icons. A null reward then returns without starting a new one, so inFinished is not
            // called.
            StopAllCoroutines();
            Data = inData;

            if (Data == null)
            {
                return;
            }

            KindDatas = Data.GetOwnerKindDatas();
            Icons = Grid.gameObject.GetComponentsInChildren(IconPrefab, KindDatas.Count);

            for(int i = 0; i < KindDatas.Count; i++)
            {
                RewardIcon icon = Icons[i];
                OwnerKindData kindData = KindDatas[i];

                icon.Refresh(kindData, inPanelCanvas);
                icon.name = _prefabName + "_" + i;
            }

            StartCoroutine(ProcessShowReward(inNextItemDelay, inFinished));
        }

        private IEnumerator ProcessShowReward(float inNextItemDelay, Action inFinsihed)
        {
            Scroll.horizontalNormalizedPosition = 0;
            int showIcons = 0;

            float extraWait = 0;

            // Waiting one frame lets the layout place the icons, so their positions below are
            // valid.
            yield return new WaitForEndOfFrame();

            var scrollRect = Scroll.GetComponent<RectTransform>().rect;
            for (int i = 0; i < Icons.Count; i++)
            {
                var icon = Icons[i];
                var iconRect = icon.GetComponent<RectTransform>().rect;

                var iconPos = Scroll.transform.InverseTransformPoint(icon.transform.position);
                float iconLeftBound = iconPos.x + (iconRect.width / 2);
                // An icon reaching past the right edge of the viewport scrolls the view, and
                // showIcons counts the icons that fitted without scrolling. With 10 icons of which
                // 4 fitted, icon 4 gives (0 + 1) / 6 and icon 9 gives (5 + 1) / 6 = 1, the far
                // end.
                if (iconLeftBound >= scrollRect.max.x)
                {
                    float normalizedPos = ((float)Mathf.Clamp(i - showIcons, 0, int.MaxValue) + 1) / ((float)Mathf.Clamp(Icons.Count - showIcons, 1, int.MaxValue));
                    Scroll.horizontalNormalizedPosition = normalizedPos;
                }
                else
                {
                    showIcons++;
                }

                icon.Play(Skip);
                // Overwritten on each pass, so after the loop only the last icon's effect time is
                // waited for.
                extraWait = icon.MaxWaitTime;

                // Character and cosplay rewards block on their panels even when Skip is set. Other
                // items wait inNextItemDelay, except the last, whose wait is replaced by extraWait
                // below.
                if (icon.Icon.Kind == E_OwnerKind.Character)
                {
                    yield return StartCoroutine(ProcessShowCharacter(icon.Icon.DataId));
                }
                else if (icon.Icon.Kind == E_OwnerKind.Cosplay)
                {
                    yield return StartCoroutine(ProcessShowCosplay(icon.Icon.DataId));
                }
                else if (i < Icons.Count - 1)
                {
                    var iconWaitTime = Time.time + inNextItemDelay;
                    while (Skip == false && iconWaitTime > Time.time)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }
            }

            float extraWaitTime = Time.time + extraWait;
            while (Skip == false && extraWaitTime > Time.time)
            {
                yield return new WaitForEndOfFrame();
            }

            if(inFinsihed != null)
            {
                inFinsihed();
            }
        }

        /// <summary>
        /// Opens the arrival panel and, when it reports back, the character detail panel. The
        /// coroutine ends only after the detail panel's callback clears the flag.
        /// </summary>
        private IEnumerator ProcessShowCharacter(int inCharacterId)
        {
            _waitShowCharacter = true;

            var character = new unitCharacter();
            character.Character_SetInfo(inCharacterId);

            var petIsComing = CanvasControl.Instance.ShowPanel<ZalviMex.PetIsComing>("UGuiPrefabs/PetIsComing");
            petIsComing.Refresh(character, () =>
            {
                var detailPanel = CanvasControl.Instance.ShowPanel<CharacterDetailPanel>("UGuiPrefabs/CharacterDetailPanel");
                detailPanel.Refresh(character, () =>
                {
                    _waitShowCharacter = false;
                });
            });

            while (_waitShowCharacter == true)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        private IEnumerator ProcessShowCosplay(int cosplayId)
        {
            var cosplay = ManagerData.GameData.GetCosplayById(cosplayId);
            // An unknown cosplay id ends this step at once, with no panel and no wait.
            if(cosplay == null)
            {
                yield break;
            }

            _waitShowCharacter = true;

            var character = new unitCharacter();
            character.Character_SetInfo(cosplay.CharacterId);
            character.CosplayId = cosplay.ID;

            var petIsComing = CanvasControl.Instance.ShowPanel<ZalviMex.PetIsComing>("UGuiPrefabs/PetIsComing");
            petIsComing.Refresh(character, () =>
            {
                _waitShowCharacter = false;
            });

            while (_waitShowCharacter == true)
            {
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
