/*
 * Lists every talent of a character as a SkillIcon and marks each one unlocked when its ID appears
 * among the character's learned talents.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;
using ZalviMex.NetworkData;

namespace UGui
{
    public class SkillInfoUI : MonoBehaviour
    {
        public SkillIcon SkillIconPrefab;
        public GridLayoutGroup SkillIconRoot;

        List<SkillIcon> SkillIcons;
        unitCharacter _character;
        public void Refresh(unitCharacter inCharacter)
        {
            _character = inCharacter;
            if (_character == null)
            {
                // A null character hides the skill icons under the root.
                SkillIconRoot.gameObject.HideComponentsInChildren(SkillIconPrefab);
                return;
            }
            baseSkill[] skillsData = _character.TalentsAllInfo;
            List<baseSkill> character = _character.Talents;

            // When data is missing, the method returns early and leaves the previous icons as they
            // were.
            if (skillsData == null) return;
            if (character == null) return;
            SkillIcons = SkillIconRoot.gameObject.GetComponentsInChildren(SkillIconPrefab, skillsData.Length);

            for (int i = 0; i < skillsData.Length; i++)
            {
                var _icon = SkillIcons[i];
                var _skill = skillsData[i];
                // TalentsLevel is indexed in step with TalentsAllInfo and must be at least as
                // long; each value goes to the icon as its unlock level.
                var _level = _character.TalentsLevel[i];
                // A talent counts as unlocked when the learned list has an entry with the same ID.
                var _unlock = character.Exists(x => x.ID == _skill.ID);
                _icon.Refresh(_skill, _unlock, _level);
            }
        }
    }
}
