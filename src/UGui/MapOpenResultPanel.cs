/*
 * Panel that announces a newly opened map. Refresh loads the map icon from Resources by id and
 * writes the location name in red above a localized message. It then starts a coroutine that
 * restarts the tween and closes the panel after the given number of seconds; the close button
 * closes it at once.
 */
using DG.Tweening;
using System.Collections;
using Util;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
	public class MapOpenResultPanel : BaseUiPanel
	{
		public const string Name = "UGuiPrefabs/MapOpenResultPanel";
		public Text MapOpenInfoText;
		public Image MapIconImage;
        public DOTweenAnimation tweencontrol;
        float delaytime = 1.0f;

		public void Refresh(string mapid,float fshowtimecount)
		{
			string locationnamestr = ManagerData.GameData.GetLocationNameFromMapData(mapid);
            string mapdatapath = "image/map/" + mapid;
            MapIconImage.sprite = Resources.Load<Sprite>(mapdatapath);
            MapIconImage.SetNativeSize();
			UIHelper.SetText(this.MapOpenInfoText,"<color=#FF0000>" + locationnamestr + "\n</color> "+ LocalizeManager.Instance.GetMessage("MapOpenResultPanel_MapOpen"));
            // Stored in the field so the coroutine waits for the caller's delay rather than the
            // one-second default.
            delaytime = fshowtimecount;
            StartCoroutine(DelayClosePanel());
        }

        IEnumerator DelayClosePanel()
        {
            tweencontrol.DORestart(false);
            yield return new WaitForSeconds(delaytime);
            OnClosePanel();
        }

		public void OnButtonCloseClicked()
		{
			OnClosePanel();
		}

		private void OnClosePanel()
		{
			base.ClosePanel(null);
		}
	}
}
