/*
 * Draws one skill entry: lock state, unlock level, kind icon, name, startup, target and range
 * enums, description and level. Level 5 is treated as the cap and shown as "Max".
 */
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;

namespace UGui
{
    public class SkillIcon : MonoBehaviour
    {
        public EnumIcon SkillBaseKindIcon;
        public EnumIcon IconBg;
        public Image ImageLocked;
        public Text TextName;
        public Text TextLevelUnlock;
        public Text TextLevelUnlockShort;
        
        public GameObject DescRoot;
        public EnumText TextSkillStartup;
        public EnumText TextSkillTarget;
        public EnumText TextSkillRange;
        public Text TextSkillDesc;
        public Text TextSkillLevel;
        public Text TextSkillLevelFull;
        public bool ShowLockSkillLevel;

        public baseSkill Data { get; protected set; }

        public void Refresh(baseSkill inData, bool inUnlock, int inUnlockLevel)
        {
            Data = inData;

            // The background enum is 1 when the skill is unlocked and 0 when it is locked.
            UIHelper.SetEnum(IconBg, inUnlock ? 1 : 0);

            UIHelper.SetActive(ImageLocked, !inUnlock);
            UIHelper.SetActive(TextLevelUnlock, !inUnlock);
            UIHelper.SetActive(TextLevelUnlockShort, !inUnlock);
            // The level text is hidden for locked skills unless ShowLockSkillLevel is set.
            UIHelper.SetActive(TextSkillLevel, inUnlock || ShowLockSkillLevel);

            // The unlock texts are filled even when the skill is unlocked, just hidden; an unlock
            // level of 20 gives "Lv.20" in the short text.
            string _unlock = string.Format(LocalizeManager.Instance.GetMessage("SkillLevelUnlock"), inUnlockLevel);
            UIHelper.SetText(TextLevelUnlock, _unlock);
            UIHelper.SetActive(TextLevelUnlockShort, !inUnlock);
            UIHelper.SetText(TextLevelUnlockShort, "Lv." + inUnlockLevel);
            // Data is dereferenced without a check, so inData must be non-null.
            UIHelper.SetEnum(SkillBaseKindIcon, (int)Data.SkillBaseKind);
            UIHelper.SetActive(SkillBaseKindIcon, inUnlock);

            UIHelper.SetText(TextName, Data.Name);
            UIHelper.SetEnum(TextSkillStartup, (int)Data.SkillStartup);
            UIHelper.SetEnum(TextSkillTarget, (int)Data.SkillTarget);
            UIHelper.SetEnum(TextSkillRange, (int)Data.SkillRange);
            UIHelper.SetText(TextSkillDesc, Data.LevelDesc);
            // Levels of 5 and above read "Lv.Max": level 3 reads "Lv.3" with full text "3/5", and
            // level 5 reads "Lv.Max" with "5/5".
            UIHelper.SetText(TextSkillLevel, "Lv." + (Data.LevelParam.Level >= 5 ? "Max" : Data.LevelParam.Level.ToString()));
            UIHelper.SetText(TextSkillLevelFull, Data.LevelParam.Level + "/" + 5);
        }
    }
}
