/*
 * In-scene HUD for an event map. Start finds the scene object named EventManager, fades the panel
 * in from transparent and shows the explore gift count. Each frame it fades the panel out while an
 * event object is acting and back in afterwards. About every tenth of a second it also rebuilds
 * the left and right off-screen hint rows. The map, main story and return buttons set
 * EManager._bEventManagerIsBusy before opening a panel, dialog or scene change, and clear it again
 * when the player cancels or the change fails.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System;
using Util;
using ObriVel.LitJson;
using ZalviMex;

namespace UGui
{
    public class EventPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/EventPanel";

        [Range(0.1f, 0.5f)]
        private float fUpdateTimeStamp = 0.1f;

        private EventManager EManager;

        public CanvasGroup canvasGroup;
        public GameObject FingerSlider;

        public GameObject ExploreRoot;
        public Text ExpoleEventText;
        public DOTweenAnimation ExpoleTween;
        public FocusEffectUI EffectUI;

        /// <summary>
        /// True while faded out, so each fade runs once per change of state rather than every
        /// frame.
        /// </summary>
        private bool bFadeOuting = false;

        public GridLayoutGroup RightHintContainer;
        public GeneralEventHintInfo RightHintInfoPrefab;
        private List<GeneralEventHintInfo> RightHintInfos;

        public GeneralEventHintInfo LeftHintInfoPrefab;
        public GridLayoutGroup LeftHintContainer;
        private List<GeneralEventHintInfo> LeftHintInfos;
        private List<EventHintData> eventhintdatas;
        private float fUpdateDelta = 0.0f;

        public CanvasGroupFade HintImage;

        /// <summary>
        /// The back button does nothing on this panel.
        /// </summary>
        public override void OnBackButtonClicked()
        {

        }

        private void Start()
        {
            // Needs an active object named EventManager in the scene, since GameObject.Find only
            // finds active objects.
            EManager = GameObject.Find("EventManager").GetComponent<EventManager>();
            // Starting fully transparent makes the 0.6 s fade-in visible.
            canvasGroup.alpha = 0f;

            EventPanelFadeIn();

            UpdateExploreGift();
        }

        public void OnOpenMapButtonClicked()
        {
            if (EManager != null)
            {
                // Busy is not cleared anywhere in this method.
                EManager._bEventManagerIsBusy = true;
            }

            MapPanel mp = CanvasControl.Instance.ShowPanel<MapPanel>(MapPanel.Name);
            mp.Refresh();
            UIAudioHelper.Play(eAudioType.Enter);
        }

        public void OnGotoMainStoryButtonClicked()
        {
            if (EManager == null) return;
            EManager._bEventManagerIsBusy = true;
            string mapid = EventHelper.GetGotoMainStoryEventMap();

            // Keeps only the digits, e.g. "Map12" becomes "12", and that result is compared with
            // EManager._SceneryName below.
            mapid = System.Text.RegularExpressions.Regex.Replace(mapid, "[^0-9]", string.Empty);

            // An empty id shows the finished-all-main-story message, and its callback clears busy.
            if (string.IsNullOrEmpty(mapid))
            {
                MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Tips,
                                       LocalizeManager.Instance.GetMessage("EventPanel_FinishedAllMainStoryEvent"),
                                       () =>
                                   {
                                       EManager._bEventManagerIsBusy = false;
                                   });
                return;
            }

            // When the player is already on that map, a message is shown instead of reloading it.
            if (EManager._SceneryName.Equals(mapid))
            {
                MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Tips,
                                       LocalizeManager.Instance.GetMessage("EventPanel_AlreadyAtMainStoryMap"),
                                       () => { EManager._bEventManagerIsBusy = false; });
                return;
            }

            MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question,
                                          LocalizeManager.Instance.GetMessage("EventPanel_RequestToMainStoryMap"),
                                          inResult =>
                                          {
                                              if (inResult == true)
                                              {
                                                  // On success busy stays set through the scene
                                                  // change; it is cleared only when ChangeEventScene
                                                  // reports failure or the player declines.
                                                  ManagerMain.GameMain.ChangeEventScene(mapid, inNetResult =>
                                                  {
                                                      if (inNetResult == false)
                                                      {
                                                          EManager._bEventManagerIsBusy = false;
                                                      }
                                                  });
                                              }
                                              else
                                              {
                                                  EManager._bEventManagerIsBusy = false;
                                              }
                                          });

        }

        public void OnReturnToBaseButtonClicked()
        {
            if (EManager != null)
            {
                EManager._bEventManagerIsBusy = true;
            }

            UIAudioHelper.Play(eAudioType.Enter);

            // Until the MainPart2 tutorial flag is finished, the player goes home without a
            // confirmation dialog.
            if (FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.MainPart2) == false)
            {
                DoGoHome();
            }
            else
            {
                MessageBox.ShowConfirmMessage(
                    LocalizeManager.Instance.GetMessage("ExitEventMapConfirmTitle"),
                    LocalizeManager.Instance.GetMessage("RequestBackMainBase"),
                    result =>
                    {
                        if (result == true)
                        {
                            DoGoHome();
                        }
                        else
                        {
                            // Declining clears busy again.
                            if (EManager != null)
                            {
                                EManager._bEventManagerIsBusy = false;
                            }
                        }
                    });
            }
        }

        protected void DoGoHome()
        {
            // The event cache is reset before the scene change starts.
            ManagerTempInfo.Temp.EventCache.Init();
            ManagerMain.GameMain.ChangeScene(E_Scene.MainGame, string.Empty);
        }

        public void OnOpenMissionTrackerButtonClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            GameQuestHintPanel t = CanvasControl.Instance.ShowPanel<GameQuestHintPanel>(GameQuestHintPanel.Name);
            t.SetDefaultPage(3);
        }

        public void OnButtonHintClicked()
        {
            // HintImage is optional; a missing one makes the button do nothing.
            if (HintImage != null)
            {
                HintImage.Show();
            }
        }

        public void EventPanelFadeIn()
        {
            canvasGroup.FadeIn(0.6f);
        }

        public void EventPanelFadeOut()
        {
            canvasGroup.FadeOut(0.6f);
        }

        void Update()
        {
            CheckFadeInFadeOutStatus();
            UpdateEventHint();
        }

        private void CheckFadeInFadeOutStatus()
        {
            // Unity's bool conversion treats a missing or destroyed EventManager as false, so no
            // fading happens then.
            if (EManager)
            {
                // Fades out once when an event object starts acting and fades back in once when
                // none is acting.
                if (EManager.CheckHasEventObjectActioning())
                {
                    if (!bFadeOuting)
                    {
                        EventPanelFadeOut();
                        bFadeOuting = true;
                    }
                }
                else
                {
                    if (bFadeOuting)
                    {
                        EventPanelFadeIn();
                        bFadeOuting = false;
                    }
                }
            }
        }

        private void UpdateEventHint()
        {
            fUpdateDelta += Time.deltaTime;
            // At 60 fps the delta grows by about 0.0167 per frame, so hints rebuild roughly every
            // sixth or seventh frame.
            if (fUpdateDelta <= fUpdateTimeStamp)
            {
                return;
            }

            // Resetting to zero instead of subtracting the interval drops any overshoot.
            fUpdateDelta = 0f;

            if (EManager)
            {
                eventhintdatas = EManager.GetOutofRangeScreenEventObject();

                // The sort key is the hint data's fdist field.
                SortOption dist = new SortOption() { FieldNames = new string[] { "fdist" } };

                List<EventHintData> datas_right = new List<EventHintData>();
                List<EventHintData> datas_left = new List<EventHintData>();

                eventhintdatas = SortHelper.Sort(eventhintdatas, dist, ESortDirection.Asc);
                foreach (EventHintData d in eventhintdatas)
                {
                    // Entries with any hintkind other than 3 get no hint row.
                    if (d.hintkind != 3)
                    {
                        continue;
                    }

                    if (d.bRight)
                    {
                        datas_right.Add(d);
                    }
                    else
                    {
                        datas_left.Add(d);
                    }
                }

                // The right side is ordered far to near and the left near to far, e.g. distances
                // 2, 5, 9 appear as 9, 5, 2 on the right and 2, 5, 9 on the left.
                datas_right = SortHelper.Sort(datas_right, dist, ESortDirection.Desc);
                datas_left = SortHelper.Sort(datas_left, dist, ESortDirection.Asc);

                int ir = datas_right.Count;
                int il = datas_left.Count;

                // The helper supplies rows for ir entries, and row i shows entry i.
                RightHintInfos = RightHintContainer.gameObject.GetComponentsInChildren<GeneralEventHintInfo>(RightHintInfoPrefab, ir);
                // With no entries the refresh loop is skipped.
                if (RightHintInfos.Count > 0)
                {
                    for (int i = 0; i < ir; i++)
                    {
                        RightHintInfos[i].RefreshGeneralEventHintInfo(datas_right[i].hintkind, datas_right[i].EventObjTrans);
                    }
                }

                LeftHintInfos = LeftHintContainer.gameObject.GetComponentsInChildren<GeneralEventHintInfo>(LeftHintInfoPrefab, il);
                if (LeftHintInfos.Count > 0)
                {
                    for (int i = 0; i < il; i++)
                    {
                        LeftHintInfos[i].RefreshGeneralEventHintInfo(datas_left[i].hintkind, datas_left[i].EventObjTrans);
                    }
                }
            }
        }

        public void OnGotoEventHint(GeneralEventHintInfo hintinfo)
        {
            if (EManager == null)
            {
                return;
            }

            // While a teleport is active, hint taps do nothing.
            if (Singleton<TeleportSingleton>.Instance.GetEventTeleport() != null)
            {
                return;
            }

            // Scrolls the view to the hinted object, then opens the navigation panel.
            EventScrollController.Controller.RollToTarget(hintinfo.EventObjectPos);
            CanvasControl.Instance.ShowPanel<NavigationPanel>(NavigationPanel.Name);
        }



        public void ReceiveExploreUpdate(Vector3 inEventPos)
        {
            // Projects the world position through the main camera to screen space, then back to
            // world space through the UI canvas camera, so the effect starts where the event
            // appears on screen; z is dropped.
            Vector3 screenPoint = Camera.main.WorldToScreenPoint(inEventPos);
            Vector3 worldPoint = CanvasControl.Instance.Canvas.worldCamera.ScreenToWorldPoint(screenPoint);

            PlayExploreEffect(new Vector2(worldPoint.x, worldPoint.y));
        }

        private void PlayExploreEffect(Vector2 inFrom)
        {
            if (EffectUI != null)
            {
                // The counter updates only after the effect finishes, and only when EffectUI is
                // set.
                EffectUI.Play(inFrom, () =>
                {
                    if (ExpoleTween != null)
                    {
                        // Scales to 1.2 over 0.2 s and yoyos back, two loops for about 0.4 s in
                        // total.
                        ExpoleTween.transform.DOScale(1.2f, 0.2f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutQuad);
                    }

                    UpdateExploreGift();
                });
            }
        }

        private void UpdateExploreGift()
        {
            if (EManager == null)
            {
                return;
            }

            int count = ManagerSave.Player.GetCurrentEventLotteryCount(EManager._SceneryName);
            int total = ManagerSave.Player.GetMaxEventLotteryCount(EManager._SceneryName);

            // A negative maximum hides the explore counter; zero or more shows it.
            UIHelper.SetActive(ExploreRoot, total >= 0);
            SetExploreGiftCount(count, total);
        }

        private void SetExploreGiftCount(int inCount, int inTotal)
        {
            // e.g. 2 out of 5 shows "2 / 5".
            UIHelper.SetText(ExpoleEventText, string.Format("{0} / {1}", inCount, inTotal));
        }
    }

}
