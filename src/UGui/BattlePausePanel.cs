/*
 * Battle pause screen, plus the star-condition text widget it uses. Refresh reads the current
 * battle from the temp battle cache and fills the condition text, gift grid and star icons. It
 * swaps the background only when the sprite name differs, then freezes the battle with time scale
 * 0. Closing ends in AfterClose, which restores time scale 1 and notifies the battle view. The
 * retreat button runs the stored callback once. Condition and gift sections appear only in PVE
 * battles. BattleConditionText turns each StarCondition into a localized line through
 * GetConditionDescription.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;


namespace UGui
{
    public class BattlePausePanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/BattlePausePanel";

        public BattleGiftGrid	        GiftUI;
        public BattleConditionText      ConditionUI;
        public EnumIcon[]               StarList;
        public Image			        BackgroundImage;
        public Sprite			        DefaultBgSprite;

        /// <summary>
        /// Found by Refresh with FindObjectOfType. AfterClose and the Update methods read its
        /// battle type, view system and score keeper, so they rely on Refresh having set it.
        /// </summary>
        ZalviMex.GameBattleMode       MyBattleMode;
        /// <summary>
        /// Set by Refresh and cleared by OnRefreatClick right after it is invoked, so it fires at
        /// most once per Refresh.
        /// </summary>
        Action	                        Callback;

		#region Override, Retrieve, Initalize
        /// <summary>
        /// Drops the references to the battle mode and the callback when the panel object is
        /// destroyed.
        /// </summary>
        void OnDestroy()
        {
            this.MyBattleMode = null;
            this.Callback = null;
        }

		public void OnPanelClose()
		{
			this.ClosePanel( null );
		}

        public override void ClosePanel( Action inCallback = null )
        {
            base.ClosePanel( inCallback );            
        }

		/// <summary>
		/// Undoes the pause that Refresh applied with SetTimeScale(0), and tells the battle view
		/// that the pause setting was handled, before the base close logic runs.
		/// </summary>
		public override void AfterClose()
		{
            this.MyBattleMode.SetTimeScale(1f, false);
            this.MyBattleMode.GetViewSysmte.OnSettingPauseClick();
            base.AfterClose();
		}

		public override void OnBackButtonClicked()
		{
			// 由於是透過 Func 關閉的, 所以這必須加這一段
		}

		public void Refresh( System.Action inCallback )
		{
            UIAudioHelper.Play(eAudioType.Enter);

			this.MyBattleMode = FindObjectOfType<ZalviMex.GameBattleMode>();
            this.Callback     = inCallback;
           
            int battleID                = ManagerTempInfo.Temp.NewBattleCache.BattleID;
            eBattleDifficulty difficulty= ManagerTempInfo.Temp.NewBattleCache.Difficulty;

            unitBattleInfo battle = ManagerData.GameData.GetNewBattleInfo(battleID, difficulty);
            // A disabled battle entry logs the ID and difficulty and returns before anything is
            // filled or time is paused, so the battle keeps running.
            if ( !battle.Enable ) 
			{
				Debug.LogError("BattlePausePanel refresh failed by given ID: " + battleID + difficulty);
                return;
            }

            UpdateBattleCondition( battle.Stars );
            UpdateGift(battle.GiftList);
            UpdateStar();

            // Comparing sprite names skips a bundle reload when the right background is already
            // shown.
            if (!IsSameBackground(battle.Background))
            {
                SetBackground(battle.Background);
            }

            // The battle is frozen only after every section has been filled.
            this.MyBattleMode.SetTimeScale( 0 );
		}
        public void OnRefreatClick()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            if (Callback != null)
            {
                // Clearing the callback after the call means repeated clicks trigger it only once.
                Callback();
                Callback = null;
            }
        }

        public void OnFightClick()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            this.ClosePanel();           
        }
		#endregion

        /// <summary>
        /// Returns true when there is no BackgroundImage, so SetBackground is not called without
        /// one. A missing sprite always counts as different. Otherwise the sprite's name is
        /// compared with the bundle sprite name given.
        /// </summary>
        bool IsSameBackground(string inBg)
        {
            if (BackgroundImage == null)
            {
                return true;
            }
            
            if (BackgroundImage.sprite == null )
            {
                return false;
            }
            
            return BackgroundImage.sprite.name.Equals(inBg);
        }
		
        /// <summary>
        /// A non-empty name loads asynchronously from the Chapters bundle into BackgroundImage. A
        /// null or empty name sets DefaultBgSprite at once.
        /// </summary>
        void SetBackground(string inBg)
        {
            if (!string.IsNullOrEmpty(inBg))
            {
                ManagerBundle.GameBundle.GetSpriteAsync(inBg, E_BundleKind.Chapters, BackgroundImage);
            }
            else
            {
                BackgroundImage.sprite = DefaultBgSprite;
            }
        }

		#region Update miss infomation
        void UpdateBattleCondition(List<StarCondition> inStar)
        {
            // Conditions are filled only for PVE battles with a ConditionUI; in any other case
            // UIHelper.SetActive is asked to hide it.
            if (ConditionUI != null && MyBattleMode.BattleType == ZalviMex.eBattleType.PVE)
            {
                ConditionUI.Refresh(inStar);
            }
            else
            {
                UIHelper.SetActive(ConditionUI, false);
            }
        }

        void UpdateGift(List<baseGift> giftList)
        {
            if (GiftUI != null && MyBattleMode.BattleType == ZalviMex.eBattleType.PVE)
            {
                GiftUI.Refresh(giftList);
            }
            else
            {
                UIHelper.SetActive(GiftUI, false);
            }
        }

        /// <summary>
        /// Each StarList icon gets the current difficulty as its enum value and is shown only if
        /// the score keeper marks that star as earned in this battle. The loop runs over the score
        /// keeper's array, so StarList needs at least that many entries. After that, saved star
        /// flags for this battle and difficulty go to ConditionUI.UpdateStarForce.
        /// </summary>
        void UpdateStar()
        {
            eBattleDifficulty currentDifficulty = ManagerTempInfo.Temp.NewBattleCache.Difficulty;
            bool[] starList = MyBattleMode.GetScoreKeeper.GetBattleStar();

            for (int i = 0; i < starList.Length; i++)
            {
                UIHelper.SetEnum(this.StarList[i], (int)currentDifficulty);
                UIHelper.SetActive(this.StarList[i], starList[i]);
            }
            if (ConditionUI != null)
            {
                List<bool> starResult = ManagerSave.Flags.GetBattleFlag(ManagerTempInfo.Temp.NewBattleCache.BattleID,currentDifficulty).BattleStarList;
                ConditionUI.UpdateStarForce(starResult, currentDifficulty);
            }
        }
		#endregion

    }


    /// <summary>
    /// Condition lines and their star icons. Each StarCondition's text slot and star share the same
    /// index.
    /// </summary>
    public class BattleConditionText : MonoBehaviour
    {
        public List<Text> ConditionTextList = new List<Text>(3);
        public List<EnumIcon> StarList = new List<EnumIcon>(3);

        public void Refresh(List<StarCondition> inStar)
        {
            // Each non-null text slot i takes its text from inStar[i], so inStar must have at
            // least as many entries as ConditionTextList.
            for (int i = 0; i < ConditionTextList.Count; i++)
            {
                if (ConditionTextList[i] == null)
                {
                    continue;
                }

                ConditionTextList[i].text = GetConditionDescription(inStar[i].EndType, inStar[i].ConditionValue);
            }
        }

        /// <summary>
        /// Shows or hides each star to match inStar. The loop stops at the shorter of the two
        /// lists.
        /// </summary>
        public void UpdateStar(List<bool> inStar, eBattleDifficulty inDifficulty)
        {
            for (int i = 0; i < inStar.Count && i < StarList.Count; i++)
            {
                UIHelper.SetActive(StarList[i],inStar[i]);
                UIHelper.SetEnum(this.StarList[i], (int)inDifficulty);
            }
        }

        /// <summary>
        /// Only turns stars on and leaves false entries unchanged. Saved flags [true, false, true]
        /// light stars 0 and 2, and star 1 keeps whatever state the earlier call gave it.
        /// </summary>
        public void UpdateStarForce(List<bool> inStar,eBattleDifficulty inDifficulty)
        {
            for (int i = 0; i < inStar.Count && i < StarList.Count; i++)
            {
                if (inStar[i])
                {
                    UIHelper.SetActive(StarList[i], inStar[i]);
                    UIHelper.SetEnum(this.StarList[i], (int)inDifficulty);
                }
            }
        }

        /// <summary>
        /// The localized template is keyed by "BattleCondition_" plus the enum name. Its
        /// placeholder is filled according to the condition kind.
        /// </summary>
        public static string GetConditionDescription(E_BattleEndCondition eType, int inValue)
        {
            string description = LocalizeManager.Instance.GetMessage("BattleCondition_" + eType);

            switch (eType)
            {
                // Character, skill and item conditions treat inValue as a data ID and insert the
                // looked-up name. Count conditions insert the number itself, so RoundCount with 10
                // formats 10 into the template. Every other kind returns the template unchanged.
                case E_BattleEndCondition.SpecificCharacterOn:
                case E_BattleEndCondition.SpecificCharacterWin:
                    string character = ManagerData.GameData.GetCharacter(inValue).Name;
                    description = string.Format(description, character);
                    break;

                case E_BattleEndCondition.SpecificSkillLaunched:
                case E_BattleEndCondition.SpecificSkillToBoss:
                    string skill = ManagerData.GameData.GetSkill(inValue).Name;
                    description = string.Format(description, skill);
                    break;

                case E_BattleEndCondition.SpecificItemUsed:
                case E_BattleEndCondition.SpecificItemToBoss:
                    string item = ManagerData.GameData.GetItem(inValue).Name;
                    description = string.Format(description, item);
                    break;

                case E_BattleEndCondition.TeamMemberMore:
                case E_BattleEndCondition.TeamMemberLess:
                case E_BattleEndCondition.RoundCount:
                case E_BattleEndCondition.UseItemCount:
                case E_BattleEndCondition.UseActiveSkillCount:
                    description = string.Format(description, inValue);
                    break;

                case E_BattleEndCondition.None:
                case E_BattleEndCondition.AllSurvive:
                case E_BattleEndCondition.NonItem:
                case E_BattleEndCondition.BattleWin:
                case E_BattleEndCondition.SkillKnockDown:
                default:
                    break;
            }

            return description;
        }
    }
}
