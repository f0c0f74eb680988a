/*
 * Presents a gacha reward as a timed sequence. Refresh resets the panel and starts a coroutine
 * that plays a glow for GlowSec, then hands the rewards to the single-result or multi-result view.
 * When that view finishes, characters whose fragments now reach their summon count are summoned
 * one by one, and only then do the close button and the optional again controls appear. Param,
 * kept from Refresh, tells the again button whether to repeat a lottery draw or a ticket use, and
 * a successful repeat feeds its reward back into Refresh. The skip flag is shared by the skip
 * handler and the coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZalviMex.NetworkData;
using UnityEngine;
using Util;

namespace UGui
{
    public class GachaResultPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/GachaResultPanel";

        public UnityEngine.UI.GridLayoutGroup GachaResultContainer;
        public GameObject ResultGlowImage;
        public ParticleSystem ResultGlowVfx;

        public GachaResultSingle ResultSingle;
        public GachaResultMulti ResultMulti;

        public float GlowSec;
        public float SpawnSec;

        public UnityEngine.UI.Button ButtonSkip;
        public UnityEngine.UI.Button CloseButton;

        public GameObject AgainRoot;
        public UnityEngine.UI.Button ButtonAgain;
        public CostUI CostUiAgain;
        public PlayerHaveUI PlayerHaveAgain;

        /// <summary>
        /// Rewards of the current presentation, flattened by RewardData.GetOwnerKindDatas. Their
        /// count decides between the single and multi display.
        /// </summary>
        public List<OwnerKindData> Datas { get; protected set; }
        public int LastSortOrder { get; protected set; }
        /// <summary>
        /// Source of the current draw. When it is null, the again controls are hidden.
        /// </summary>
        public GachaSourceParam Param { get; protected set;}

        private Coroutine _coroutine;
        /// <summary>
        /// Set by the skip button and read by ProcessPlay each frame. Refresh clears it for every
        /// new presentation.
        /// </summary>
        private bool _skip = false;

        /// <summary>
        /// Empty override, so the base class's version does not run for this panel. Sorting is done
        /// in AddSortOrder instead.
        /// </summary>
        protected override void ParticleRendererResort()
        {
            
        }

        /// <summary>
        /// Claims consecutive sort orders above inLastOrder. With 10 passed in, the canvas gets 11,
        /// the glow particles 12 and both result views 13 (only one is visible at a time);
        /// LastSortOrder becomes 13 and 15 is returned as the next free order.
        /// </summary>
        public override int AddSortOrder(int inLastOrder)
        {
            inLastOrder++;
            PanelCanvas.sortingOrder = inLastOrder;
            inLastOrder++;
            UIHelper.SetSort(ResultGlowVfx, PanelCanvas, inLastOrder);
            inLastOrder++;

            ResultSingle.Resort(PanelCanvas, inLastOrder);
            ResultMulti.Resort(PanelCanvas, inLastOrder);

            LastSortOrder = inLastOrder;
            inLastOrder += 2;
            return inLastOrder;
        }

        public override void OnBackButtonClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            // Back only acts once the close button is showing, so it is ignored while the reveal
            // or auto-summon is still running.
            if (UIHelper.GetActive(CloseButton))
            {
                CloseButton.onClick.Invoke();
            }            
        }	

        public void Refresh(RewardData inRewardData, GachaSourceParam inParam=null)
        {
            Param = inParam;

            // 沒有獎勵的情境是從獎勵店過來
            // 所以直接顯示再關閉按鈕即可
            if (inRewardData == null)
            {
                UIHelper.SetActive(CloseButton, true);
                UIHelper.SetActive(AgainRoot, false);
                UIHelper.SetActive(ResultMulti, false);
                UIHelper.SetActive(ResultSingle, false);
                return;
            }

            // Stops an earlier presentation before its state is reset, so a repeat draw started
            // from the again button never leaves two coroutines running.
            StopPaly();

            _skip = false;
            Datas = inRewardData.GetOwnerKindDatas();
            UIHelper.SetActive(ResultGlowVfx, false);
            UIHelper.SetActive(ResultGlowImage, false);
            UIHelper.SetActive(CloseButton, false);
            UIHelper.SetActive(ResultSingle, false);
            UIHelper.SetActive(ResultMulti, false);
            UIHelper.SetActive(ButtonSkip, false);
            UIHelper.SetActive(AgainRoot, false);

            // An empty reward list skips the animation and offers only the close button.
            if (Datas == null || Datas.Count == 0)
            {
                Debug.Log("Somethings wrong. RewardData is empty");
                UIHelper.SetActive(CloseButton, true);
                return;
            }

            _coroutine = StartCoroutine(ProcessPlay());
        }

        public void Refresh(JSONObject inRewardJson, GachaSourceParam inParam = null)
        {
            // Converts the JSON into RewardData and takes the same path as the typed overload.
            Refresh(Util.JsonHelper.JSONObjectToObject<RewardData>(inRewardJson), inParam);
        }

        public void ShowAgain()
        {
            if (Param == null)
            {
                UIHelper.SetActive(AgainRoot, false);
                return;
            }

            // Source types other than Lottery and Ticket leave AgainRoot as Refresh left it,
            // hidden.
            switch (Param.Type)
            {
                case GachaSourceParam.EGachaSourceType.Lottery:
                    RefreshLotteryAgain();
                    break;
                case GachaSourceParam.EGachaSourceType.Ticket:
                    RefreshTicketAgain();
                    break;
            }
        }

        protected void RefreshLotteryAgain()
        {
            if (Param.LotteryData == null)
            {
                UIHelper.SetActive(AgainRoot, false);
                return;
            }

            UIHelper.SetActive(AgainRoot, true);

            // Action 0 selects the single-shot price and ticket count, and any other value selects
            // the multi-shot ones. The same rule is applied to both the price and the ticket
            // fields.
            var param = new CostParam
            {
                OriginCostKind = Param.LotteryData.CostType,
                OriginPrice = Param.Action == 0 ? Param.LotteryData.OnShotCostValue : Param.LotteryData.MutiShotCostVale,
                Price = Param.Action == 0 ? Param.LotteryData.OnShotCostValue : Param.LotteryData.MutiShotCostVale,
                TicketId = Param.LotteryData.TicketId,
                OriginTicketCount = Param.Action == 0 ? Param.LotteryData.OneShotTicketCount : Param.LotteryData.MultiShotTicketCount,
                TicketCount = Param.Action == 0 ? Param.LotteryData.OneShotTicketCount : Param.LotteryData.MultiShotTicketCount,
                CheckTutorial = false,
            };
            CostUiAgain.Refresh(param);
            var playerparams = new PlayerHaveUI.OwnerKindParam
            {
                Kind = CostUiAgain.FinalKind,
                Id = CostUiAgain.Param.TicketId,
            };
            PlayerHaveAgain.Refresh(playerparams);
            // The button is always interactable here. The lottery branch of OnButtonAgainClicked
            // checks IsEnough itself and shows the shortage message.
            UIHelper.SetInteractable(ButtonAgain, true);
        }

        protected void RefreshTicketAgain()
        {
            if (Param.TicketData == null)
            {
                UIHelper.SetActive(AgainRoot, false);
                return;
            }

            UIHelper.SetActive(AgainRoot, true);
            // A ticket repeat always costs exactly one ticket of Param.Id.
            var param = new CostParam
            {
                OriginOwnerKind = E_OwnerKind.Ticket,
                OriginPrice = 1,
                Price = 1,
                TicketId = Param.Id,
                OriginTicketCount = 1,
                TicketCount = 1,
                CheckTutorial = false,
            };
            CostUiAgain.Refresh(param);
            var playerparams = new PlayerHaveUI.OwnerKindParam
            {
                Kind = CostUiAgain.FinalKind,
                Id = CostUiAgain.Param.TicketId,
            };
            PlayerHaveAgain.Refresh(playerparams);
            // Unlike the lottery case, the button is disabled when tickets are short, and
            // OnButtonAgainClicked does no cost check for tickets.
            UIHelper.SetInteractable(ButtonAgain, CostUiAgain.IsEnough);
        }

        protected void StopPaly()
        {
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
            }

            _coroutine = null;
        }

        protected IEnumerator ProcessPlay()
        {
            UIAudioHelper.Play(eAudioType.Lottery);        
            UIHelper.SetActive(ResultGlowVfx, true);
            UIHelper.SetActive(ResultGlowImage, true);        
            ResultGlowVfx.Play();
            UIHelper.SetActive(ButtonSkip, true);

            // The glow lasts GlowSec seconds of game time and is polled once per frame, so a skip
            // takes effect on the next frame.
            var endTime = Time.time + GlowSec;

            while(!_skip && Time.time < endTime)
            {
                yield return new WaitForEndOfFrame();
            }

            ResultGlowVfx.Pause();
            UIHelper.SetActive(ResultGlowVfx, false);
            UIHelper.SetActive(ResultGlowImage, false);
            
            // Exactly one reward uses the single view, and two or more use the multi view. A skip
            // before this point passes a spawn time of 0.
            if (Datas.Count == 1)
            {
                UIHelper.SetActive(ResultSingle, true);
                ResultSingle.Refresh(Datas[0], _skip ? 0 : SpawnSec);
                ResultSingle.Play(OnPlayFinished);
            }
            else
            {
                UIHelper.SetActive(ResultMulti, true);
                ResultMulti.Refresh(Datas, _skip ? 0 : SpawnSec);
                ResultMulti.Play(OnPlayFinished);
            }
        }

        /// <summary>
        /// Passed to the active result view's Play and run when its reveal ends. Summons come
        /// before the close and again controls.
        /// </summary>
        protected void OnPlayFinished()
        {
            List<int> characterlist = GetSummonableCharacters();
            if (characterlist.Count > 0)
            {
                AutoSummon(characterlist);
            }
            else
            {
                OnResultFinished();
            }
        }

        /// <summary>
        /// Summons the head of the list and recurses from DoSummon's callback, so summons run
        /// strictly one after another and the list is consumed in place. For [7, 9] it summons 7,
        /// then 9, then calls OnResultFinished.
        /// </summary>
        protected void AutoSummon(List<int> inSummonList)
        {
            if (inSummonList == null || inSummonList.Count == 0)
            {
                OnResultFinished();
                return;
            }

            var id = inSummonList[0];
            inSummonList.RemoveAt(0);

            ManagerSave.DoSummon(id, () =>
            {
                AutoSummon(inSummonList);
            });
        }

        protected void OnResultFinished()
        {
            UIHelper.SetActive(CloseButton, true);

            ShowAgain();

            // The tutorial message is sent every time. The share prompt appears only after the
            // gacha tutorial is finished and a qualifying equip was drawn.
            FrameworkManager.Instance.SendMessage("TutorialGachResultDone");
            if(FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.Gacha))
            {   
                if(true == IsFacebookShare(Datas))
                {
                    FaceBookHelpe.Instance.FaceBookShare(FaceBookHelpe.ShareType.Gacha , this);
                }
            }
        }

        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            OnClosePanel();
        }

        /// <summary>
        /// The callback is cleared after running, so closing again does not repeat it.
        /// </summary>
        private void OnClosePanel()
        {
            if(CloseCallback != null)
            {
                CloseCallback();
                CloseCallback = null;
            }        
            ClosePanel();
        }

        public Action CloseCallback;

        /// <summary>
        /// Returns true at the first equipment reward whose star value is 3 or more and whose base
        /// grow class is not EquipNone. Other kinds are skipped.
        /// </summary>
        public bool IsFacebookShare(List<OwnerKindData> inDatas)
        {
            foreach(var item in inDatas)
            {
                if(item.Kind != E_OwnerKind.Equip)
                {
                    continue;
                }

                unitEquip tmp = new unitEquip();
                tmp.Equip_SetInfo(item.Id);

                if(tmp.Star >= 3 && tmp.Info.BaseGrow != E_GrowClass.EquipNone )
                {
                    return true;
                }            
            }

            return false;
        }

        public void OnButtonSkipClicked()
        {              
            UIHelper.SetActive(ButtonSkip, false);
            _skip = true;
            // The multi view is told to skip even when the single view is the one playing.
            ResultMulti.SkipPlay();      
        }

        public void OnButtonAgainClicked()
        {
            if (Param == null)
            {
                return;
            }

            switch (Param.Type)
            {
                case GachaSourceParam.EGachaSourceType.Lottery:
                    if (!CostUiAgain.IsEnough)
                    {
                        SystemSwitchHelper.ShowNotEnough(CostUiAgain.FinalKind);
                        return;
                    }
                    
                    // A successful repeat replays the whole presentation with the same Param. A
                    // failed request leaves the panel as it is.
                    ManagerConnect.Gacha.RequestDoGacha(Param.Id, Param.Action, (result, response) =>
                    {
                        if (result==false)
                        {
                            return;
                        }
                        
                        Refresh(response.reward, Param);
                    });
                    break;
                case GachaSourceParam.EGachaSourceType.Ticket:
                    ManagerConnect.Shop.RequestUseTicket(Param.Id, (result, response) =>
                    {
                        if (result)
                        {
                            Refresh(response.reward, Param);
                        }
                    });
                    break;
            }                
        }

        /// <summary>
        /// Collects character fragment rewards for characters the player does not yet own, where
        /// the held fragment count has reached the character's SummonCount. With SummonCount 50,
        /// holding 50 includes the id and holding 49 skips it. Duplicate ids appear once.
        /// </summary>
        public List<int> GetSummonableCharacters()
        {        
            var result = new List<int>();

            if (Datas == null || Datas.Count == 0)
            {
                return result;
            }

            for(int i = 0; i < Datas.Count; ++i)
            {
                var data = Datas[i];
                if (data.Kind != E_OwnerKind.CharacterFragment)
                {
                    continue;
                }

                var character = ManagerSave.Player.FindCharacter(data.Id);
                if (character != null)
                {
                    continue;
                }

                var origindata = ManagerData.GameData.GetCharacter(data.Id);
                var havedata = ManagerSave.Player.CharacterFragments.Find(x => x.DataId == data.Id);
                if (havedata == null || havedata.FragmentCount < origindata.SummonCount)
                {
                    continue;
                }

                if (!result.Contains(data.Id))
                {
                    result.Add(data.Id);
                }            
            }

            return result;
        }
    }
}
