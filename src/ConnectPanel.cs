using UnityEngine;
using UGui;

/// <summary>
/// The connect panel.
/// </summary>
public class ConnectPanel : BaseUiPanel
{
    /// <summary>
    /// Back button presses are ignored on this panel, since the override does nothing.
    /// </summary>
    public const string Name = "UGuiPrefabs/ConnectPanel";
    
    public override void OnBackButtonClicked()
    {
        
    }
}
