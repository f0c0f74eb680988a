/*
 * Shows one announcement banner. Refresh stores the row and loads its sprite asynchronously, and a
 * click on a refreshed instance opens that row's panel when PanelName is set.
 */
using DarkTonic.MasterAudio;
using UGui;
using UnityEngine;

public class AnnounceBoardInfo : MonoBehaviour
{
    public UnityEngine.UI.Image BoardImage;

    private AnnounceTableData _data;


    public void Refresh(AnnounceTableData data)
    {
        _data = data;

        ManagerBundle.GameBundle.GetSpriteAsync(data.BannerImage, E_BundleKind.Banner, BoardImage);
    }

    public void onButtonClick(AnnounceBoardInfo data)
    {
        // Reads the stored row of the instance passed in, so that instance must have been
        // refreshed first. An empty PanelName does nothing and plays no sound.
        if (!string.IsNullOrEmpty(data._data.PanelName))
        {
            UIAudioHelper.Play(eAudioType.Enter);

            AnnounceTableData.OnOpenPanel(data._data);
        }
    }
}
