using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UGui
{
    /// <summary>
    /// The scene's canvas. It loads panels from Resources, opens them on top, keeps closed ones for the next time, sorts
    /// the open ones by their order on the canvas and tells them what happens around them.
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    public class CanvasControl : MonoBehaviour
    {
        /// <summary>
        /// Set by the last canvas to wake; only that canvas clears it on destroy.
        /// </summary>
        public static CanvasControl Instance { get; private set; }

        private readonly List<BaseUiPanel> _panels = new List<BaseUiPanel>();
        private readonly List<BaseUiPanel> _cache = new List<BaseUiPanel>();

        public Canvas Canvas { get { return GetComponent<Canvas>(); } }

        public RectTransform CanvasRect { get { return GetComponent<RectTransform>(); } }

        public int LastSortOrder { get; protected set; }

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            // the panels that the scene holds
            foreach (Transform child in transform)
            {
                // Only children active at Start are opened. An inactive child is in neither list,
                // so ShowPanel for its type loads a new copy.
                BaseUiPanel panel = child.GetComponent<BaseUiPanel>();
                if (panel != null && panel.gameObject.activeSelf)
                    Open(panel);
            }
        }

        private void Update()
        {
            // Escape goes only to the top panel, the last one after sorting.
            if (Input.GetKeyDown(KeyCode.Escape) && _panels.Count > 0)
                _panels[_panels.Count - 1].OnBackButtonClicked();
        }

        private void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        public T ShowPanel<T>(string inPath, Action inCallback = null) where T : BaseUiPanel
        {
            // Reuse order: an open panel of type T, then a cached one, then a new copy of the
            // prefab at inPath.
            T panel = FindPanel<T>() ?? _cache.OfType<T>().FirstOrDefault(x => x != null);
            if (panel == null)
                panel = Instantiate(Resources.Load<T>(inPath), transform, false);
            // A panel must never sit in both the cache and the open list.
            _cache.Remove(panel);
            // Must come before Open, because sorting goes by sibling index; this makes the panel
            // the top one.
            panel.transform.SetAsLastSibling();
            Open(panel);
            if (inCallback != null)
                inCallback();
            return panel;
        }

        public T FindPanel<T>() where T : BaseUiPanel
        {
            // The last match is the top open panel of that type.
            return _panels.OfType<T>().LastOrDefault(x => x != null);
        }

        public bool IsPanelShow<T>() where T : BaseUiPanel
        {
            return FindPanel<T>() != null;
        }

        public void HidePanel<T>(Action inCallback = null) where T : BaseUiPanel
        {
            T panel = FindPanel<T>();
            if (panel != null)
                panel.ClosePanel(inCallback);
        }

        private void Open(BaseUiPanel inPanel)
        {
            // True when the panel was not already open. Showing an open panel again moves it to
            // the top and passes false to OnTop.
            bool isFirstTime = !_panels.Remove(inPanel);
            _panels.Add(inPanel);
            inPanel.gameObject.SetActive(true);
            inPanel.BeforeOpen();
            ResortingPanel();
            // AfterOpen waits one frame and is skipped if the panel has been closed by then.
            StartCoroutine(AfterOpening(inPanel));
            // Iterates over a copy, because the callbacks may open or close panels and change the
            // list.
            foreach (BaseUiPanel other in _panels.ToArray())
                if (other != inPanel)
                    other.AfterOtherPanelShow();
            inPanel.OnTop(isFirstTime);
        }

        /// <summary>
        /// AfterOpen comes when the panel's opening animation is over: after its opener has filled it.
        /// </summary>
        private IEnumerator AfterOpening(BaseUiPanel inPanel)
        {
            yield return null;
            if (_panels.Contains(inPanel))
                inPanel.AfterOpen();
        }

        internal void Close(BaseUiPanel inPanel, Action inCallback)
        {
            // Closing a panel that is not open does nothing, and inCallback is not called.
            if (!_panels.Remove(inPanel))
                return;
            inPanel.BeforeClose();
            inPanel.gameObject.SetActive(false);
            _cache.Add(inPanel);
            inPanel.AfterClose();
            ResortingPanel();
            if (_panels.Count > 0)
                _panels[_panels.Count - 1].OnTop(false);
            if (inCallback != null)
                inCallback();
        }

        /// <summary>
        /// Before the scene changes: the open panels go into the cache as they are.
        /// </summary>
        public void DoPanelCache()
        {
            // The panels are hidden without BeforeClose or AfterClose.
            foreach (BaseUiPanel panel in _panels)
                panel.gameObject.SetActive(false);
            _cache.AddRange(_panels);
            _panels.Clear();
        }

        /// <summary>
        /// Sorts the open panels in their order on the canvas, each above the one before.
        /// </summary>
        public void ResortingPanel()
        {
            // Destroyed panels compare equal to null in Unity and are dropped before sorting.
            _panels.RemoveAll(x => x == null);
            _panels.Sort((a, b) => a.transform.GetSiblingIndex().CompareTo(b.transform.GetSiblingIndex()));
            // Chained: each panel's Resort receives the order the previous one returned, starting
            // from the canvas' own sortingOrder. The last result is kept as LastSortOrder.
            LastSortOrder = _panels.Aggregate(Canvas.sortingOrder, (order, panel) => panel.Resort(order));
        }

        public static void ParticleRendererResort(GameObject inObject, Canvas inCanvas, int inOffset = 0)
        {
            // With canvas order 5 and offset 1, the particles draw at 6, above the canvas.
            ParticleRendererResort(inObject, inCanvas.gameObject.layer, inCanvas.sortingLayerName, inCanvas.sortingOrder + inOffset);
        }

        public static void ParticleRendererResort(GameObject inObject, int inLayer, string inSortingLayerName, int inSortingOrder)
        {
            if (inObject == null)
                return;
            foreach (ParticleSystemRenderer renderer in inObject.GetComponentsInChildren<ParticleSystemRenderer>(true))
            {
                renderer.gameObject.layer = inLayer;
                renderer.sortingLayerName = inSortingLayerName;
                renderer.sortingOrder = inSortingOrder;
            }
        }

        /// <summary>
        /// A world point, as inCamera shows it, in the canvas' coordinates (from its centre).
        /// </summary>
        public Vector2 WorldToCanvasPoint(Camera inCamera, Vector3 inWorldPos)
        {
            // With no camera, inWorldPos is taken as a screen point already. On a 1920x1080 screen
            // with scaleFactor 2, the screen point (1920, 1080) gives (480, 270).
            Vector2 screen = inCamera == null ? (Vector2)inWorldPos : (Vector2)inCamera.WorldToScreenPoint(inWorldPos);
            return (screen - new Vector2(Screen.width, Screen.height) / 2f) / Canvas.scaleFactor;
        }

        public Vector2 WorldToCanvasPoint(Vector3 inWorldPos)
        {
            return WorldToCanvasPoint(Canvas.worldCamera, inWorldPos);
        }

        /// <summary>
        /// The world point that inCamera shows where the canvas shows inCanvasPos, at inCanvasPos.z from inCamera.
        /// </summary>
        public Vector3 CanvasPointToWorld(Camera inCamera, Vector3 inCanvasPos)
        {
            Camera canvasCamera = Canvas.worldCamera;
            // With no canvas camera, inCanvasPos is taken as screen coordinates; its z is used as
            // the distance from inCamera.
            Vector3 screen = canvasCamera == null ? inCanvasPos : canvasCamera.WorldToScreenPoint(inCanvasPos);
            return inCamera.ScreenToWorldPoint(new Vector3(screen.x, screen.y, inCanvasPos.z));
        }
    }
}
