/*
 * Shows details of a selected character fragment in one of two modes. When the character is owned,
 * it shows training progress, max level and three talent slots; otherwise it shows the summon
 * cost. Refresh first sets the visibility of every section from whether data exists and whether
 * the character exists. It then fills content only when data is present. OnTrainingResponse plays
 * the upgrade effect picked by the response's action index.
 */
using UnityEngine;
using System.Collections.Generic;
using ZalviMex.NetworkData;
using UnityEngine.UI;
using UGui;

public class CharacterFragmentInfoUI : MonoBehaviour
{
    public Image ImageIcon;
    public Image ImageIconHide;
    public Image ImageFragmentIcon;
    public EnumIcon FragmentFrame;
    public Text TextName;
    public EnumIcon FeatureIcon;
    public Text TextMaxLevel;
    public List<SkillIcon> SkillIconList;
    public List<CharacterFragmentUpgradeUI> Upgrades;
    public Text TextRequire;
    public TextColor ColorRequire;
    public Text LabelTrainingMax;
    public Text LabelTraining;
    public GameObject PropertyRoot;
    public GameObject TrainingRoot;
    public Button ButtonTraining;
    public GameObject SummonRoot;
    public Button ButtonSummon;
    public GameObject RequireRoot;

    public CharacterFragmentData Data { get; protected set; }

    public void Refresh(CharacterFragmentData inData)
    {
        Data = inData;
        bool isValid = Data != null;
        bool isValidWithCharacter = Data != null && Data.CharcterExist;
        ImageIcon.SetActive(isValid && isValidWithCharacter);
        ImageIconHide.SetActive(isValid && !isValidWithCharacter);
        UIHelper.SetActive(PropertyRoot, isValid && isValidWithCharacter);
        UIHelper.SetActive(TrainingRoot, isValid && isValidWithCharacter);
        UIHelper.SetActive(SummonRoot, isValid && !isValidWithCharacter);
        TextName.SetActive(isValid);
        FeatureIcon.SetActive(isValid);
        // Hidden by default and shown again only in the training-max branch below.
        LabelTrainingMax.SetActive(false);
        UIHelper.SetActive(RequireRoot, isValid);

        // With null data every content section stays hidden and nothing below reads Data.
        if (!isValid)
        {
            return;
        }

        ManagerBundle.GameBundle.GetSpriteAsync(Data.Info.PictureID, E_BundleKind.Characters, ImageIcon);
        // Both portraits load the same picture; only the one made active above is visible.
        ManagerBundle.GameBundle.GetSpriteAsync(Data.Info.PictureID, E_BundleKind.Characters, ImageIconHide);
        ManagerBundle.GameBundle.GetSpriteAsync(Data.Info.IconID, E_BundleKind.Icon_Characters, ImageFragmentIcon);
        UIHelper.SetEnum(FragmentFrame, (int)Data.Info.JoinType);
        UIHelper.SetText(TextName, Data.Info.Name);
        UIHelper.SetEnum(FeatureIcon, (int)Data.Info.Feature);

        var existChar = Data.GetCharacter();
        if (existChar != null)
        {
            // At max training the requirement text is cleared and RequireRoot is hidden,
            // overriding the visibility set at the top.
            if (existChar.IsTrainingMax)
            {
                TextRequire.text = string.Empty;
                LabelTrainingMax.SetActive(true);
                LabelTraining.SetActive(false);
                ButtonTraining.SetActive(false);
                UIHelper.SetActive(RequireRoot, false);
            }
            else
            {
                LabelTrainingMax.SetActive(false);
                LabelTraining.SetActive(true);
                ButtonTraining.SetActive(true);
                // The text shows the required count first, then the owned count. With
                // TrainingCount 10 and FragmentCount 7 it reads "10/7"; 7 < 10 leaves ok false, so
                // the forced color is applied and the button is disabled.
                TextRequire.text = string.Format("{0}/{1}", Data.Info.TrainingCount, Data.FragmentCount);
                var ok = Data.FragmentCount >= Data.Info.TrainingCount;
                ColorRequire.UseForceColor = !ok;
                UIHelper.SetInteractable(ButtonTraining, ok);
            }
            UIHelper.SetText(TextMaxLevel, existChar.MaxLevel.ToString());

            var skills = existChar.AllTalents;
            // Exactly three slots are always filled, so SkillIconList must hold at least three
            // entries. Slots past the end of the talent list get an empty baseSkill.
            for (int i = 0; i < 3; i++)
            {
                var icon = SkillIconList[i];
                baseSkill skill;
                if (skills == null || skills.Count <= i)
                {
                    skill = new baseSkill();
                }
                else
                {
                    skill = skills[i];
                }
                // The second argument is true when the skill's lock check fails for the
                // character's current level; the unlock level is passed alongside.
                icon.Refresh(skill, skill.LevelParam.IsLock(existChar.Level) == false, skill.LevelParam.UnlockLevel);
            }
        }
        else
        {
            // Summon mode shows the summon cost against owned fragments. Summonable alone decides
            // the color override and the button state.
            TextRequire.text = string.Format("{0}/{1}", Data.Info.SummonCount, Data.FragmentCount);
            ColorRequire.UseForceColor = !Data.Summonable;
            UIHelper.SetInteractable(ButtonSummon, Data.Summonable);
        }
    }

    public void OnTrainingResponse(ZalviMex.NetworkData.ResponseTrainingCharacter inResponse, System.Action inVfxDone = null)
    {
        if(inResponse == null)
        {
            return;
        }
        
        int action = (int)inResponse.Action;
        // The action is used as an index into Upgrades. An out-of-range action returns without
        // playing anything, and inVfxDone is not invoked in that case.
        if(Upgrades.Count <= action)
        {
            return;
        }
        var t = Upgrades[(int)inResponse.Action];
        t.ShowUpdate(inVfxDone);
    }


}
