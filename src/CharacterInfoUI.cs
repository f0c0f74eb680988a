/*
 * Shows one character's name, type texts, level, stats, mood, experience and icon. It marks stat
 * changes against a stored baseline. Refresh with inReset records the current cosplay-inclusive
 * HP, attack and defense as the baseline, and later refreshes show the difference in green or red.
 * A null character blanks the texts and hides the mood, property and portrait images.
 */
using ZalviMex;
using UGui;
using UnityEngine;
using UnityEngine.UI;

public class CharacterInfoUI : MonoBehaviour
{
    public Image ImageIcon;
    public Text TextName;
    public Text TextBreed;
    public Text TextFeature;
    public Text TextMold;
    public Text TextLevel;
    public Text TextLevelShort;
    public Text TextHp;
    public Text TextAtk;
    public Text TextDef;
    public Text TextSpeed;
    public EnumIcon MoodIcon;
    public EnumIcon PropertyBg;
    public Image ImageExpBar;
    public Text TextExp;
    public Text TextHpDiff;
    public Text TextAtkDiff;
    public Text TextDefDiff;
    public Text TextSpeedAdd;
    public Text TextMood;
    public EnumIcon FeatureIcon;

    /// <summary>
    /// Baseline stats stay 0 until a reset refresh, so an earlier non-reset refresh shows any
    /// positive stat in full as a gain.
    /// </summary>
    private int _oldHp;
    private int _oldAtk;
    private int _oldDef;

    public unitCharacter Data { get; protected set; }

    public void Refresh(unitCharacter inData, bool inReset = false)
    {
        Data = inData;
        // Precondition: inData must not be null when inReset is true, because its stats are read
        // here directly.
        if (inReset)
        {
            _oldHp = Data.HpPlusCosplay;
            _oldAtk = Data.AtkPlusCosplay;
            _oldDef = Data.DefPlusCosplay;
        }
        RefreshData(Data);
        RefreshExp(Data);
    }

    /// <summary>
    /// Returns the difference in parentheses only when the current value exceeds the base, with no
    /// plus sign. For example, base 100 and current 120 give "(20)"; an equal or lower value gives
    /// an empty string.
    /// </summary>
    protected string GetAddString(int inBaseValue, int inCurrentValue)
    {
        if (inBaseValue >= inCurrentValue)
        {
            return string.Empty;
        }
        return "(" + (inCurrentValue - inBaseValue) + ")";
    }

    protected void RefreshExp(unitCharacter inData)
    {
        if (ImageExpBar == null)
        {
            return;
        }
        if (inData == null)
        {
            ImageExpBar.fillAmount = 0f;
            return;
        }
        // An ExpMax of 0 shows a full bar instead of dividing by zero. For example, 30 exp of 120
        // fills 0.25.
        ImageExpBar.fillAmount = (inData.ExpMax == 0) ? 1f : (float) inData.Exp/(float) inData.ExpMax;
        // For null data, TextExp is not touched here, because RefreshData has already blanked it.
        UIHelper.SetText(TextExp, string.Format("{0}/{1}", inData.Exp, inData.ExpMax));
    }

    protected void RefreshData(unitCharacter inData)
    {
        if (inData == null)
        {
            UIHelper.SetText(TextName, string.Empty);
            UIHelper.SetText(TextBreed, string.Empty);
            UIHelper.SetText(TextFeature, string.Empty);
            UIHelper.SetText(TextMold, string.Empty);
            UIHelper.SetText(TextLevel, string.Empty);
            UIHelper.SetText(TextLevelShort, string.Empty);
            UIHelper.SetText(TextHp, string.Empty);
            UIHelper.SetText(TextAtk, string.Empty);
            UIHelper.SetText(TextDef, string.Empty);
            UIHelper.SetText(TextSpeed, string.Empty);
            UIHelper.SetText(TextExp, string.Empty);
            UIHelper.SetText(TextHpDiff, string.Empty);
            UIHelper.SetText(TextAtkDiff, string.Empty);
            UIHelper.SetText(TextDefDiff, string.Empty);
            UIHelper.SetText(TextMood, string.Empty);
            UIHelper.SetActive(MoodIcon, false);
            UIHelper.SetActive(PropertyBg, false);
            UIHelper.SetEnum(PropertyBg, 0);
            UIHelper.SetActive(ImageIcon, false);
        }
        else
        {
            int hp = inData.HpPlusCosplay;
            int def = inData.DefPlusCosplay;
            int atk = inData.AtkPlusCosplay;
            UIHelper.SetText(TextName, inData.Name);
            UIHelper.SetText(TextBreed, inData.Breed);
            UIHelper.SetText(TextFeature, LocalizeManager.Instance.GetMessage("Feature_" + (int) inData.Feature));
            UIHelper.SetText(TextMold, LocalizeManager.Instance.GetMessage("Mold_" + (int)inData.Mold));
            // A level of 0 or below shows as Lv.1 in the long label, while the short label prints
            // the raw level.
            UIHelper.SetText(TextLevel, "Lv." + ((inData.Level <= 0) ? 1 : inData.Level));
            UIHelper.SetText(TextLevelShort, inData.Level.ToString());
            UIHelper.SetText(TextHp, hp.ToString());
            UIHelper.SetText(TextAtk, atk.ToString());
            UIHelper.SetText(TextDef, def.ToString());
            UIHelper.SetText(TextSpeed, inData.ShowSpeed);
            // Worked example: baseline HP 500 and current 540 show "(+40)" in green, and 460 shows
            // "(-40)" in red.
            RefreshDiff(hp - _oldHp, TextHpDiff);
            RefreshDiff(atk - _oldAtk, TextAtkDiff);
            RefreshDiff(def - _oldDef, TextDefDiff);
            UIHelper.SetText(TextMood, inData.MoodValue.ToString());
            UIHelper.SetEnum(MoodIcon, (int) inData.Mood);
            UIHelper.SetEnum(PropertyBg, (int) inData.Property);
            UIHelper.SetEnum(FeatureIcon, (int)inData.Feature);
            UIHelper.SetActive(MoodIcon, true);
            UIHelper.SetActive(FeatureIcon, true);
            UIHelper.SetActive(ImageIcon, true);
            // The portrait is loaded asynchronously by icon name from the character icon bundle
            // into ImageIcon.
            ManagerBundle.GameBundle.GetSpriteAsync(inData.Icon, E_BundleKind.Icon_Characters, ImageIcon, true);
        }
    }

    public void RefreshDiff(int inDiff, Text inText)
    {
        // Negative numbers already carry their minus sign, so only positive differences get an
        // explicit plus. Zero clears the text but leaves the previous colour in place.
        if (inDiff > 0)
        {
            UIHelper.SetColor(inText, ColorSetting.Instance.GetTextColor("TextGreen"));
            UIHelper.SetText(inText, "(+" + inDiff + ")");
        }
        else if (inDiff < 0)
        {
            UIHelper.SetColor(inText, ColorSetting.Instance.GetTextColor("TextRed"));
            UIHelper.SetText(inText, "(" + inDiff + ")");
        }
        else
        {
            UIHelper.SetText(inText, string.Empty);
        }
    }
}
