/*
 * Shows a localized navigation message followed by one to three animated dots while the panel is
 * enabled. OnEnable starts a repeating call every 0.3 seconds, and OnDisable cancels it.
 */
using UnityEngine;
using UnityEngine.UI;

public class NavigationPanel : UGui.BaseUiPanel
{
	public const string Name = "UGuiPrefabs/NavigationPanel";

	public Text NavigationText;

	private int DotCount = 0;

	public override void OnBackButtonClicked()
	{
	}

    private void OnEnable()
    {
        // The zero delay shows the first dot at once. The method is found by its name string, so
        // renaming UpdateNavigationMessage stops the animation without any compile error.
        base.InvokeRepeating("UpdateNavigationMessage", 0.0f, 0.3f);
    }

    private void OnDisable()
    {
        if (base.IsInvoking("UpdateNavigationMessage"))
        {
            base.CancelInvoke("UpdateNavigationMessage");
        }
    }

    void UpdateNavigationMessage()
    {
        var navStr = LocalizeManager.Instance.GetMessage("NavigationPanel_MessageText");
        
        // DotCount cycles 1, 2, 3, 1: at 3 it resets to 0, and the increment below makes it 1.
        if (DotCount >= 3)
        {
            DotCount = 0;
        }

        DotCount++;

        switch (DotCount)
        {
            case 1:
                // Trailing spaces pad every variant to three characters, so the message keeps a
                // steady width.
                navStr += ".  ";
                break;
            case 2:
                navStr += ".. ";
                break;
            case 3:
                navStr += "...";
                break;
        }

        NavigationText.text = navStr;
    }
}
