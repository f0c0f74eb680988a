/*
 * Sums the HP, attack and defense of a battle team's members, using the values that include
 * cosplay, and colours each total against a baseline: green above, red below, white when equal.
 * The baseline Old values are set only when Refresh is called with inReset, so later calls show
 * the change since that point. Member ids are turned into characters through the player save, and
 * zero or unknown ids are skipped.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;
using ZalviMex.NetworkData;

namespace UGui
{
    public class TeamInfoUI : MonoBehaviour
    {
        public Text TextTotalHp;
        public Text TextTotalAtk;
        public Text TextTotalDef;

        public Text LabelHp;
        public Text LabelAtk;
        public Text LabelDef;

        /// <summary>
        /// These are the baseline totals that new totals are compared against.
        /// </summary>
        protected int OldHp;
        protected int OldAtk;
        protected int OldDef;

        protected int NewHp;
        protected int NewAtk;
        protected int NewDef;

        /// <summary>
        /// inTeam must be non-null because its members are read directly.
        /// </summary>
        public void Refresh(BattleTeamData inTeam, bool inReset = false)
        {
            var _characters = TeamToCharacters(inTeam.members);
            NewHp = 0;
            NewAtk = 0;
            NewDef = 0;
            foreach(var _ch in _characters)
            {
                NewHp += _ch.HpPlusCosplay;
                NewAtk += _ch.AtkPlusCosplay;
                NewDef += _ch.DefPlusCosplay; 
            }
            
            UIHelper.SetText(TextTotalHp, NewHp.ToString());
            UIHelper.SetText(TextTotalAtk, NewAtk.ToString());
            UIHelper.SetText(TextTotalDef, NewDef.ToString());

            // A reset makes the baseline equal the current totals, so all three show white. For
            // example, after a reset at 1000 HP, a later refresh at 1200 HP shows 1200 in green.
            if (inReset)
            {
                OldHp = NewHp;
                OldAtk = NewAtk;
                OldDef = NewDef;
            }

            RefreshTextColor(NewHp, OldHp, LabelHp, TextTotalHp);
            RefreshTextColor(NewAtk, OldAtk, LabelAtk, TextTotalAtk);
            RefreshTextColor(NewDef, OldDef, LabelDef, TextTotalDef);
        }
        /// <summary>
        /// The label and the value text of each stat are coloured together through params.
        /// </summary>
        protected void RefreshTextColor(int inNewValue, int inOldValue, params Text[] inTexts)
        {
            var _colorUp = ColorSetting.Instance.GetTextColor("TextGreen");
            var _colorDown = ColorSetting.Instance.GetTextColor("TextRed");
            var _colorNormal = ColorSetting.Instance.GetTextColor("TextWhite");

            if (inNewValue > inOldValue)
            {
                SetTextsColor(_colorUp, inTexts);
            }
            else if (inNewValue < inOldValue)
            {
                SetTextsColor(_colorDown, inTexts);
            }
            else
            {
                SetTextsColor(_colorNormal, inTexts);
            }
        }
        protected void SetTextsColor(Color inColor, params Text[] inTexts)
        {
            foreach (var _text in inTexts)
                UIHelper.SetColor(_text, inColor);
        }

        IEnumerable<unitCharacter> TeamToCharacters(IEnumerable<int> inTeamList)
        {
            List<unitCharacter> _list = new List<unitCharacter>();

            // A null or empty list returns an empty list, so all totals are 0.
            if (inTeamList == null || inTeamList.Count() == 0)
                return _list;

            foreach (int _id in inTeamList)
            {
                // Zero ids, and ids that FindCharacter cannot resolve, are dropped, so the totals
                // count only characters that were found.
                if (_id == 0)
                    continue;

                unitCharacter _info = ManagerSave.Player.FindCharacter(_id);
                if (_info != null)
                    _list.Add(_info);
            }

            return _list;
        }
    }
}
