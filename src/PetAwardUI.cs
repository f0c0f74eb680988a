/*
 * Sets up an award button, its count label and its icon from the player's saved interaction data.
 * The button is enabled only while that data reports an award as available.
 */
using UnityEngine;
using UnityEngine.UI;
using ZalviMex.NetworkData;
using UGui;

public class PetAwardUI : MonoBehaviour
{
    public Image ImageIcon;
    public Button ButtonAward;
    public Text TextAwardCount;
    public TimerUI TimerUi;

    private bool UseBlackColor;

    public unitCharacter Character{ get; protected set; }

    public void Refresh(unitCharacter inCharacter, bool inBlackColor = false)
    {
        UseBlackColor = inBlackColor;
        RefreshCount();
    }

    private void RefreshCount()
    {
        unitInteractiveData data = ManagerSave.Player.InteractiveData;
        bool buttonAwardable = data.Awardable;
        ButtonAward.interactable = buttonAwardable;
        TextAwardCount.text = data.AwardCount.ToString();
        // In black mode an awardable button takes its disabled tint but stays clickable. The icon
        // drops to half alpha whenever the award is unavailable or black mode is on.
        if(buttonAwardable) UIHelper.SetColor(ButtonAward.image, UseBlackColor ? ButtonAward.colors.disabledColor : ButtonAward.colors.normalColor);
        UIHelper.SetAlpha(ImageIcon, buttonAwardable && !UseBlackColor ? 1F : 0.5F);
    }
}
