/*
 * Holds the settings for a loading screen transition: which transition plays, which loading
 * elements are shown, and callbacks for when the enter and leave transitions finish.
 */
using System;
using DG.Tweening;

namespace UGui
{
	using UnityEngine;
	using UnityEngine.UI;

	public class LoadingParam
	{
		public ETransition Transition;
		public bool ShowLoading;
		public bool ShowTips;
		public bool ShowLoadingAni;
		public bool ShowLoadingBar;
		public bool ShowBackground;
		public Action OnTransitionEnterDone;
		public Action OnTransitionLeaveDone;

		/// <summary>
		/// The presets are shared static instances whose fields stay writable, so changing a field
		/// or callback on one affects every caller using that preset; all of them leave the
		/// callbacks null.
		/// </summary>
		public static readonly LoadingParam EnterSceneParam = new LoadingParam { Transition = ETransition.EnterScene, ShowLoading = false, ShowLoadingAni = false, ShowTips = false, ShowLoadingBar = false, ShowBackground = false, };
		public static readonly LoadingParam LeaveSceneParam = new LoadingParam { Transition = ETransition.LeaveScene, ShowLoading = true, ShowLoadingAni = true, ShowTips = true,  ShowLoadingBar = false, ShowBackground = true, };
		/// <summary>
		/// AssetBundleParam and SigninParam differ only in the loading bar, which only
		/// AssetBundleParam and LeaveLoadingBarParam turn on.
		/// </summary>
		public static readonly LoadingParam AssetBundleParam = new LoadingParam { Transition = ETransition.None, ShowLoading = true, ShowLoadingAni = true, ShowTips = true, ShowLoadingBar = true, ShowBackground = true, };
		public static readonly LoadingParam SigninParam = new LoadingParam { Transition = ETransition.None, ShowLoading = true, ShowLoadingAni = true, ShowTips = true, ShowLoadingBar = false, ShowBackground = true, };
		/// <summary>
		/// WaveLeaveParam plays the leave transition with nothing else shown, while WaveEnterParam
		/// carries the same values as EnterSceneParam.
		/// </summary>
		public static readonly LoadingParam WaveLeaveParam = new LoadingParam { Transition = ETransition.LeaveScene, ShowTips = false, ShowLoadingAni = false, ShowBackground = false, ShowLoading = false, ShowLoadingBar = false };
		public static readonly LoadingParam WaveEnterParam = new LoadingParam { Transition = ETransition.EnterScene, ShowTips = false, ShowLoading = false, ShowLoadingAni = false, ShowLoadingBar = false, ShowBackground = false };
		public static readonly LoadingParam OnlyLoadingParam = new LoadingParam { Transition = ETransition.LeaveScene, ShowTips = false, ShowLoading = true, ShowLoadingAni = true, ShowLoadingBar = false, ShowBackground = false };	
		/// <summary>
		/// BlackParam differs from OnlyLoadingParam only in using the black transition instead of
		/// the leave transition.
		/// </summary>
		public static readonly LoadingParam BlackParam = new LoadingParam { Transition = ETransition.Black, ShowTips = false, ShowLoading = true, ShowLoadingAni = true, ShowLoadingBar = false, ShowBackground = false };
		public static readonly LoadingParam LeaveLoadingBarParam = new LoadingParam { Transition = ETransition.LeaveScene, ShowTips = false, ShowLoading = true, ShowLoadingAni = true, ShowLoadingBar = true, ShowBackground = false };
	}
}
