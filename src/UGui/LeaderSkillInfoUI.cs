/*
 * Fills a leader skill's name and description from a character or from LeaderSkillData, or sets or
 * appends a toy buff label. Descriptions are format strings that receive the first three parameter
 * values.
 */
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;
using ZalviMex.NetworkData;

namespace UGui
{
    public class LeaderSkillInfoUI : MonoBehaviour
    {
        public Text SkillName;
        public Text SkillText;

        public void Refresh(unitCharacter inCharacter)
        {
            UGui.UIHelper.SetActive(SkillName, inCharacter != null);
            UGui.UIHelper.SetActive(SkillText, inCharacter != null);
            if (inCharacter == null)
                return;
            // A positive LeaderSKillId uses the skill record's description; otherwise the generic
            // description for the character's leader skill type is used.
            string _desc = inCharacter.LeaderSKillId > 0 ? inCharacter.LeaderSkillData.Description : ManagerData.GameData.GetLeaderSkillDescription(inCharacter.LeaderSkill);
            float[] _para = inCharacter.LeaderPara;
            // The parameter array must hold at least three values or indexing throws; placeholders
            // {0} to {2} in the description receive them.
            _desc = string.Format(_desc, _para[0], _para[1], _para[2]);

            UGui.UIHelper.SetText(SkillName, inCharacter.LeaderTitle);
            UGui.UIHelper.SetText(SkillText, _desc);
        }
        /// <summary>
        /// Unlike the character overload, this one does no null check and does not change
        /// visibility.
        /// </summary>
        public void Refresh(LeaderSkillData inData)
        {
            string _desc = inData.SkillId > 0 ? inData.SkillData.Description : ManagerData.GameData.GetLeaderSkillDescription(inData.eType);
            float[] _para = inData.Parameter;
            _desc = string.Format(_desc, _para[0], _para[1], _para[2]);

            UGui.UIHelper.SetText(SkillName, inData.Name);
            UGui.UIHelper.SetText(SkillText, _desc);
        }
        public void Refresh(bool bClear)
        {
            if (bClear)
            {
                // Clearing replaces the name with the toy buff label and hides the description.
                UGui.UIHelper.SetText(SkillName, LocalizeManager.Instance.GetMessage("BattleLeader_ToyBuff"));
                UGui.UIHelper.SetText(SkillText, string.Empty);
                UGui.UIHelper.SetActive(SkillText, false);
            }
            else if (SkillName != null)
            {
                // Otherwise "+" and the label are appended to the name already shown, so calling
                // this twice appends it twice.
                UGui.UIHelper.SetText(SkillName, string.Format("{0}+{1}", SkillName.text, LocalizeManager.Instance.GetMessage("BattleLeader_ToyBuff")));
            }
        }
    }
}
