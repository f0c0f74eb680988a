/*
 * Spawns pooled touch-effect prefabs at touch positions. In UnityInput mode, Update checks each
 * frame for a new touch or a left click. In NGUI mode, Update does nothing and spawning happens
 * only through CreatePrefabPort.
 */
using UnityEngine;

/// <summary>
/// タッチ箇所にエフェクトを表示する
/// </summary>
public class CS_ShowTouch : MonoBehaviour
{
	//=================================
	// ■ 定数・定義
	//=================================
	enum BaseSystem
	{
		UnityInput,
		NGUI,
	}

	//=================================
	// ■ 変数宣言
	//=================================
	[SerializeField] private GameObject PrefabObj;
    [SerializeField] private BaseSystem BaseOn = BaseSystem.NGUI;

	//=================================
	// ■ Unity標準 関数
	//=================================
	/// <summary>
	/// 起動時に呼ばれる
	/// </summary>
	void Awake()
	{
		Init();
	}

	/// <summary>
	/// 毎フレームごとに更新される
	/// </summary>
	void Update()
	{        
        // In NGUI mode, spawning is left to whoever calls CreatePrefabPort.
        if ( BaseOn == BaseSystem.NGUI )
        {
            return;
        }

		UpdateInputCheck();
	}

	//=================================
	// ■ 独自 関数
	//=================================
	/// <summary>
	/// 初期化
	/// </summary>
	private void Init()
	{
		// Runs five times, with i going from 0 to 4 inclusive.
		for( int i = 0; i <= 4; i++ )
			CreatePrefab( true );
	}

	private void UpdateInputCheck()
	{
		if( IsAnyTouchBegan() || (Input.GetMouseButtonDown( 0 )) )
			CreatePrefab( false );
	}

	private bool IsAnyTouchBegan()
	{
		foreach( Touch touch in Input.touches )
		{
			if( touch.phase == TouchPhase.Began )
				return true;
		}
		return false;
	}

    /// <summary>
    /// for NGUI
    /// </summary>
    public void CreatePrefabPort()
    {
        CreatePrefab( false );
    }

	/// <summary>
	/// 生成
	/// </summary>
	private void CreatePrefab( bool _isInit )
	{
		// NGUI's current camera is used first, and the main camera is the fallback when none is
		// active.
		Camera cam = (UICamera.currentCamera == null) ? Camera.main : UICamera.currentCamera;

		foreach( Touch touch in Input.touches )
		{
			Vector3 objVec = cam.ScreenToWorldPoint( touch.position );
			// Creates one instance per active touch, at the touch's world point moved 3 units
			// toward negative z. With no active touches, nothing is spawned.
			ObjectPoolManager.CreatePooled( PrefabObj, new Vector3( objVec.x, objVec.y, objVec.z - 3 ), Quaternion.identity );
		}
	}
}
