/*
 * World map panel that shows which locations are unlocked, moves the character marker to the
 * current scenery and keeps the lottery countdown ticking. Awake records the map's start position
 * and collects every MapObject, including inactive ones. Refresh updates the timer text, activates
 * and refreshes each location, and restarts the countdown coroutine. Clicking a location goes to
 * the base scene, closes the panel if it is the current scenery, or switches to that location's
 * event scene.
 */
using Creator2D;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace UGui
{
	public class MapPanel : BaseUiPanel
	{
		public const string Name = "UGuiPrefabs/MapPanel";

		public const string BaseName = "Base";

		public const string AndyModuleData = "10001 SData(R)";

		public const string AndyModuleName = "10001";

		public Image ImageBigMap;
		public GameObject MapObjectRoot;
		public ScrollRect ScrollView;
		public GameObject AndyRoot;
		public SourceLoader AndyLoader;
		public MeshRenderer AndyRenderer;
		public SkeletonAnimation AndyAnim;
		public GameObject UpdateTimerRoot;
		public Text TextNextUpdateTimer;
		public Canvas ArrowsCanvas;
		/// <summary>
		/// Handle of the running countdown coroutine; null while none is running.
		/// </summary>
		private Coroutine _processUpdate;

		protected Vector3 DefaultMapPos
		{
			get;
			set;
		}

		public List<MapObject> MapObjects
		{
			get;
			protected set;
		}

		public EventManager EventManager
		{
			get;
			protected set;
		}

		private void Awake()
		{
			DefaultMapPos = this.ImageBigMap.transform.localPosition;
			// Passing true includes inactive children, so locations that start hidden can still be
			// found and activated.
			MapObjects = new List<MapObject>(this.MapObjectRoot.GetComponentsInChildren<MapObject>(true));
		}

		public override void AfterOpen()
		{
		}

		/// <summary>
		/// Claims three sorting orders above inLastOrder and returns the highest for the next
		/// panel. For example, 10 gives the canvas 11, the character 12, and the arrows and
		/// particles 13, and returns 13.
		/// </summary>
		public override int AddSortOrder(int inLastOrder)
		{
			inLastOrder++;
			this.PanelCanvas.sortingOrder = inLastOrder;

			inLastOrder++;
			this.AndyRenderer.gameObject.layer = this.gameObject.layer;
			this.AndyRenderer.sortingLayerID = this.PanelCanvas.sortingLayerID;
			this.AndyRenderer.sortingOrder = inLastOrder;

			inLastOrder++;
			this.ArrowsCanvas.sortingLayerID = this.PanelCanvas.sortingLayerID;
			this.ArrowsCanvas.sortingOrder = inLastOrder;

			// Every particle renderer takes the top order and the panel's sorting layer, shared
			// with the arrows canvas.
			ParticleSystem[] componentsInChildren = base.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem particleSystem in componentsInChildren)
			{
				particleSystem.gameObject.layer = this.gameObject.layer;
				UnityEngine.Renderer[] componentsInChildren2 = particleSystem.GetComponentsInChildren<UnityEngine.Renderer>();
				foreach (UnityEngine.Renderer renderer in componentsInChildren2)
				{
					renderer.sortingOrder = inLastOrder;
					renderer.sortingLayerID = this.PanelCanvas.sortingLayerID;
				}
			}
			return inLastOrder;
		}

		/// <summary>
		/// Overridden with no body; particle ordering is done in AddSortOrder instead.
		/// </summary>
		protected override void ParticleRendererResort()
		{
		}

		public void Refresh()
		{
			this.RefreshTextTime();
			this.RefreshMap();
			this.StartCountdown();
		}

		protected void StopCountdown()
		{
			if (this._processUpdate != null)
			{
				base.StopCoroutine(this._processUpdate);
				this._processUpdate = null;
			}
		}

		protected void StartCountdown()
		{
			// Stopping any previous countdown first keeps at most one countdown coroutine running
			// across repeated Refresh calls.
			this.StopCountdown();
			this._processUpdate = base.StartCoroutine(this.ProcessCountdownUpdate());
		}

		protected void OnLotterUpdated()
		{
			this.RefreshLottery();
			this.RefreshTextTime();
		}

		protected void RefreshLottery()
		{
			foreach (MapObject current in this.MapObjects)
			{
				current.RefreshLotteryHint();
			}
		}

		protected void RefreshTextTime()
		{
			UIHelper.SetText(this.TextNextUpdateTimer, DateTimeHelper.SecondsToTimeString(ManagerSave.Player.LotteryUpdateSeconds));
		}

		protected void RefreshMap()
		{
			if (this.EventManager == null)
			{
				this.EventManager = UnityEngine.Object.FindObjectOfType<EventManager>();
			}
			// Puts the big map back at the position recorded in Awake.
			this.ImageBigMap.transform.localPosition = this.DefaultMapPos;
			foreach (MapObject current in this.MapObjects)
			{
				// The base entry is always active and only updates its title; it never runs the
				// hint and lottery refresh.
				if (current.Id == "Base")
				{
					current.Active = true;
					current.RefreshText();
				}
				else
				{
					// With the debug menu on, every location that has map data is active
					// regardless of its unlock event.
					if (ManagerSystem.manager.UseDebugGUIMenu)
					{
						current.Active = (ManagerData.GameData.GetMap(current.Id) != null);
					}
					else
					{
						baseMap map = ManagerData.GameData.GetMap(current.Id);
						if (map == null)
						{
							current.Active = false;
						}
						else
						{
							// An EventId of 0 needs no unlock event; otherwise the saved flag for
							// that event decides.
							current.Active = (map.EventId == 0 || ManagerSave.Flags.ChcekEvent(map.EventId));
						}
					}
					current.Refresh();
				}
			}
			base.StartCoroutine(this.ProcessAndy());
		}
		private IEnumerator ProcessAndy()
		{
			// The loader's transform is saved before SetLoader and written back after, keeping its
			// placement.
			Vector3 pos = this.AndyLoader.transform.localPosition;
			Vector3 scale = this.AndyLoader.transform.localScale;
			Vector3 rotate = this.AndyLoader.transform.localEulerAngles;

			// Loading is deferred to the end of the frame.
			yield return new WaitForEndOfFrame();

			this.AndyLoader.SetLoader(SourceLoader.E_SourceType.SpineData, "10001 SData(R)", "10001");
			this.AndyLoader.SetLoaderAnim(E_Anim.Walk);

			this.AndyLoader.transform.localScale = scale;
			this.AndyLoader.transform.localEulerAngles = rotate;
			this.AndyLoader.transform.localPosition = pos;

			// The marker moves to the location named by the current scenery, or to the base when
			// no EventManager was found; an unknown name leaves it where it was.
			MapObject mapObject = this.FindMapObject((this.EventManager == null) ? "Base" : this.EventManager._SceneryName);
			if (mapObject != null)
			{
				this.AndyRoot.transform.localPosition = mapObject.transform.localPosition;
			}
		}

		/// <summary>
		/// Same steps as ProcessAndy, run at once without waiting a frame.
		/// </summary>
		protected void ResetAndy()
		{
			Vector3 pos = this.AndyLoader.transform.localPosition;
			Vector3 scale = this.AndyLoader.transform.localScale;
			Vector3 rotate = this.AndyLoader.transform.localEulerAngles;
			this.AndyLoader.SetLoader(SourceLoader.E_SourceType.SpineData, "10001 SData(R)", "10001");
			this.AndyLoader.SetLoaderAnim(E_Anim.Walk);
			this.AndyLoader.transform.localScale = scale;
			this.AndyLoader.transform.localEulerAngles = rotate;
			this.AndyLoader.transform.localPosition = pos;

			MapObject mapObject = this.FindMapObject((this.EventManager == null) ? "Base" : this.EventManager._SceneryName);
			if (mapObject != null)
			{
				this.AndyRoot.transform.localPosition = mapObject.transform.localPosition;
			}
		}
		public void GoToBase()
		{
			// Inside the main game scene the panel only closes; from anywhere else the event cache
			// is reset before switching scenes.
			if (SceneHelper.CheckScene(E_Scene.MainGame))
			{
				this.OnClosePanel();
			}
			else
			{
				ManagerTempInfo.Temp.EventCache.Init();
				ManagerMain.GameMain.ChangeScene(E_Scene.MainGame, string.Empty);
			}
		}

		public void OnMapObjectClicked(MapObject inObject)
		{
			if (inObject == null)
			{
				return;
			}
			UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
			if (inObject.Id == "Base")
			{
				this.GoToBase();
				return;
			}
			string a = (this.EventManager == null) ? string.Empty : this.EventManager._SceneryName;
			// Clicking the current scenery closes the panel and restarts the default background
			// music instead of reloading the scene.
			if (a == inObject.Id)
			{
				this.OnClosePanel();
				Singleton<Obrivel.AudioSingleton>.Instance.PlayBGM(Obrivel.AudioSingleton.DefaultSymbol, false, true, 2f);
			}
			else
			{
				string eventScene = inObject.Id;
				ManagerMain.GameMain.ChangeEventScene(eventScene, null);
			}
		}
		public MapObject FindMapObject(string inId)
		{
			return this.MapObjects.Find((MapObject x) => x.Id == inId);
		}
		/// <summary>
		/// Updates the timer text every second until StopCountdown. When the lottery needs an
		/// update, it asks for a check and yields each frame until the callback clears wait, so
		/// only one check is in flight at a time.
		/// </summary>
		protected IEnumerator ProcessCountdownUpdate()
		{
			while (true)
			{
				this.RefreshTextTime();
				yield return new WaitForSeconds(1f);
				if (ManagerSave.Player.LotteryNeedUpdate)
				{
					bool wait = true;
					ManagerMain.GameMain.CheckMapEventLottery(delegate
					{
						this.OnLotterUpdated();
						wait = false;
					});
					while (wait)
					{
						yield return new WaitForEndOfFrame();
					}
				}
			}
		}
		private void OnClosePanel()
		{
			// In the event scene the EventManager's busy flag is cleared; this needs EventManager
			// to have been found in RefreshMap.
			if (SceneHelper.CheckScene(E_Scene.MainEvent))
			{
				this.EventManager._bEventManagerIsBusy = false;
			}
			base.ClosePanel(null);
		}

		public void OnButtonGoToBaseClicked()
		{
			this.GoToBase();
		}
	}
}
