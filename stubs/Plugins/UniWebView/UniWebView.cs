// Stand-in for UniWebView (v2 API): a web view that shows nothing; a page it loads is reported loaded on the next timer tick. It runs no
// scripts: one evaluated there answers "true" on the next tick, as if what it looks for were on the page.
using System;
using UnityEngine;

namespace UniWebViewNamespace
{
	public enum UniWebViewTransitionEdge { None }

	public struct UniWebViewEdgeInsets
	{
		public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight) { }
	}

	public struct UniWebViewMessage
	{
	}

	public class UniWebView : MonoBehaviour
	{
		public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
		public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
		public delegate void EvalJavaScriptFinishedDelegate(UniWebView webView, string result);

		public event LoadCompleteDelegate OnLoadComplete;
		public event ReceivedMessageDelegate OnReceivedMessage;
		public event EvalJavaScriptFinishedDelegate OnEvalJavaScriptFinished;
		public UniWebViewEdgeInsets insets;
		public string url;

		public void Load() { Load(url); }
		public void Load(string aUrl)
		{
			url = aUrl;
			Invoke(nameof(Loaded), 0f);
		}
		void Loaded() { OnLoadComplete?.Invoke(this, true, null); }
		public void Stop() { CancelInvoke(nameof(Loaded)); }
		public void Show(bool immediately = false, UniWebViewTransitionEdge transitionEdge = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishedCallback = null)
		{
			finishedCallback?.Invoke();
		}
		public void Hide(bool immediately = false, UniWebViewTransitionEdge transitionEdge = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishedCallback = null)
		{
			finishedCallback?.Invoke();
		}
		public void AddJavaScript(string javaScript) { }
		public void EvaluatingJavaScript(string javaScript) { Invoke(nameof(Evaluated), 0f); }
		void Evaluated() { OnEvalJavaScriptFinished?.Invoke(this, "true"); }
	}
}
