using System;
using UnityEngine;

namespace UGui
{
    /// <summary>
    /// A panel on the scene's canvas, with a Canvas of its own. CanvasControl opens, sorts and closes it and calls these
    /// in turn.
    /// </summary>
    public abstract class BaseUiPanel : MonoBehaviour
    {
        public GameObject FrontMask;

        /// <summary>
        /// Looked up on every access. The panel's GameObject must carry a Canvas.
        /// </summary>
        public Canvas PanelCanvas { get { return GetComponent<Canvas>(); } }

        public Animator PanelAnimator { get { return GetComponent<Animator>(); } }

        public virtual void BeforeOpen()
        {
        }

        public virtual void AfterOpen()
        {
        }

        public virtual void BeforeClose()
        {
        }

        public virtual void AfterClose()
        {
        }

        /// <summary>
        /// Another panel was shown above this one.
        /// </summary>
        public virtual void AfterOtherPanelShow()
        {
        }

        /// <summary>
        /// This panel is the top one: just opened, or the one above it closed.
        /// </summary>
        public virtual void OnTop(bool inIsFirstTime)
        {
        }

        public virtual void OnBackButtonClicked()
        {
            ClosePanel();
        }

        public virtual void ClosePanel(Action inCallback = null)
        {
            CanvasControl.Instance.Close(this, inCallback);
        }

        /// <summary>
        /// Sorts this panel above inLastOrder; returns the last order it takes.
        /// </summary>
        public virtual int AddSortOrder(int inLastOrder)
        {
            // Example: inLastOrder 5 gives sortingOrder 6 and returns 6. Overrides that use more
            // orders must return the highest one, so the next panel sorts above it.
            PanelCanvas.sortingOrder = ++inLastOrder;
            return inLastOrder;
        }

        protected virtual void ParticleRendererResort()
        {
            CanvasControl.ParticleRendererResort(gameObject, PanelCanvas);
        }

        protected virtual void AfterResorted()
        {
        }

        public string GetSortName()
        {
            return PanelCanvas.sortingLayerName;
        }

        public int GetSortOrder()
        {
            return PanelCanvas.sortingOrder;
        }

        internal int Resort(int inLastOrder)
        {
            // Lets this canvas use its own sortingOrder rather than the parent canvas order.
            PanelCanvas.overrideSorting = true;
            inLastOrder = AddSortOrder(inLastOrder);
            // Runs after the order changes, so particles follow the new order.
            ParticleRendererResort();
            AfterResorted();
            return inLastOrder;
        }
    }
}
