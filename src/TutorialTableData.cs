/*
 * Holds one row of tutorial table data plus static access to one table per tutorial flag. The
 * first read of MutilDataSource builds a TableDataSource for every E_TutorialFlag value, loading
 * the file TutorialTableData_ plus the flag name, keyed by Id as a string. After a table loads,
 * each row's localized message is built from Msg0 to Msg9. Init marks the tables as forced and
 * triggers the build.
 */
using UnityEngine;
using System.Collections.Generic;
using Util;

public enum ETutorialAlign
{
	Left,
	Right,
	Slider
}

public class TutorialTableData
{
	private static Dictionary<E_TutorialFlag, TableDataSource<TutorialTableData>> _stMutilDataSource = null;
	private static Dictionary<E_TutorialFlag, int> _lastIds = new Dictionary<E_TutorialFlag, int>();
	public static string GetTableFileName(  E_TutorialFlag inFlag )
	{
		return "TutorialTableData_" + inFlag;
	}

	public static Dictionary<E_TutorialFlag, TableDataSource<TutorialTableData>> MutilDataSource
	{
		get
		{
			// Only logs the error; the tables are still built and returned.
			if( ForceInitialized == false )
			{
				Debug.LogError( "注意 Init()一定要在ManagerBundler.cs line 96呼叫，否則在Assetbundle模式下取用資料會有非同步的時間差" );
			}

			// Built once; every later read returns the same dictionary.
			if ( _stMutilDataSource == null )
			{
				_stMutilDataSource = new Dictionary<E_TutorialFlag, TableDataSource<TutorialTableData>>();
				E_TutorialFlag[] flags = EnumHelper.GetValues<E_TutorialFlag>();
				foreach( E_TutorialFlag flag in flags )
				{
					_lastIds[ flag ] = 0;
					// This callback runs when a table's data has loaded and fills each row's
					// localized message.
					_stMutilDataSource[ flag ] = new TableDataSource<TutorialTableData>( GetTableFileName( flag ), GetKey, delegate( TableDataSource<TutorialTableData> inData ) {
						Paser( inData.Datas );
					} );
				}
			}
			return _stMutilDataSource;
		}
	}
	
	protected static void Paser( List<TutorialTableData> inDatas )
	{
		foreach ( TutorialTableData data in inDatas )
		{
			data._localizeMsg = new baseLocalMessage(){ Msg0 = data.Msg0, Msg1 = data.Msg1, Msg2 = data.Msg2, Msg3 = data.Msg3, Msg4 = data.Msg4,
				Msg5 = data.Msg5, Msg6 = data.Msg6, Msg7 = data.Msg7, Msg8 = data.Msg8, Msg9 = data.Msg9 };
		}
	}


	
	public static bool ForceInitialized { get; protected set;}
	public static void Init()
	{
		ForceInitialized = true;
		Dictionary<E_TutorialFlag, TableDataSource<TutorialTableData>> temp = MutilDataSource;
	}

	public int Id;
	public int SaveProgress;
	public string Event = string.Empty;
	public int IntParam;
	public bool AutoHide;					// 自動摒除按鍵提示區
	public bool AutoNext;					// 點完按紐是否繼續
	public float WaitSec;					// 等待幾秒再進行下一個教學段
	public string MessageAlign = string.Empty;		// 指定對話框位置
	public bool HideDark;					// 隱藏背景黑幕
	public bool ByPassButtonDisable;		// 跳過按鈕鎖定
	public bool FindChildButton;			// 自動取用子物件的Button
	public bool HideSourceButton;			// 隱藏場景源頭按鈕(會導致系統短暫閃爍)
	public string HighlightAlign = string.Empty;		// 指定高亮位置
	public string GameEvent = string.Empty;
	public string TagName = string.Empty;
	public bool KeepMessageBoard;

	public string Msg0;
	public string Msg1;
	public string Msg2;
	public string Msg3;
	public string Msg4;
	public string Msg5;
	public string Msg6;
	public string Msg7;
	public string Msg8;
	public string Msg9;
	private baseLocalMessage _localizeMsg;

	/// <summary>
	/// Returns the row count, which equals the highest Id only when ids run from 1 without gaps.
	/// For example, ids 1, 2 and 5 give 3.
	/// </summary>
	public static int GetLastId(  E_TutorialFlag inFlag )
	{
		return MutilDataSource[inFlag].Datas.Count;
	}

	public static TableDataSource<TutorialTableData> GetDataSource( E_TutorialFlag inFlag )
	{
		return MutilDataSource[ inFlag ]; 
	}
	
	public static string GetKey( TutorialTableData inData )
	{
		return inData.Id.ToString();
	}
	
	public static TutorialTableData GetTableData( E_TutorialFlag inFlag, int inId )
	{
		TutorialTableData result;
		// Keys are Id strings, so id 7 looks up "7". A missing id leaves result null, and null is
		// returned.
		MutilDataSource[inFlag].DataMaps.TryGetValue(inId.ToString(), out result);
		if ( result != null )
		{
			result.Flag = inFlag;
		}
		return result;
	}

	public string MessageKey
	{
		get{
			return _localizeMsg.GetMessage();
		}
	}

	/// <summary>
	/// 根據指定inId取得之後的所有教學資料
	/// </summary>
	public static List<TutorialTableData> GetTableDatasAfterId( E_TutorialFlag inFlag, int inId )
	{
		// Keeps rows with Id strictly greater than inId, in table order. For example, ids 1 to 5
		// with inId 3 give rows 4 and 5.
		return MutilDataSource[inFlag].Datas.FindAll(
			(TutorialTableData x)=>
			{
				return ( x.Id > inId );
			}
		);
	}

	public E_TutorialFlag Flag { get; protected set; }
	
	public ETutorialAlign TutorialMessageAlign
	{
		get
		{
			switch( MessageAlign )
			{
			case "Slider":
				return ETutorialAlign.Slider;
				
			case "Right":
				return ETutorialAlign.Right;
				
			// Any unrecognized string, including an empty one, maps to Left.
			default:
			case "Left":
				return ETutorialAlign.Left;
			}
		}
	}
	
	public ETutorialAlign TutorialHighlightAlign
	{
		get
		{
			switch( HighlightAlign )
			{
			case "Slider":
				return ETutorialAlign.Slider;
				
			case "Left":
				return ETutorialAlign.Left;
				
			// Unlike message alignment, highlight alignment falls back to Right for unrecognized
			// or empty strings.
			default:
			case "Right":
				return ETutorialAlign.Right;
			}
		}
	}
}
