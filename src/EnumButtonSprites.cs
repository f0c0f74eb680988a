/*
 * Lets a Button switch between indexed sprite sets, each holding the normal image plus
 * highlighted, pressed and disabled sprites. In Awake, when UseForeignSetting is on and
 * ForeignSetting is assigned, the list is taken from a temporary clone of that setting object, and
 * the clone is then destroyed. SetSprites later applies one entry to the Button's image and
 * SpriteState.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

[System.Serializable]
public class ButtonSprites
{
	public Sprite ImageSprite;
	public Sprite HighlightedSprite;
	public Sprite PressedSprite;
	public Sprite DisabledSprite;
}

public class EnumButtonSprites : MonoBehaviour
{
	/// <summary>
	/// Cache behind MyButton, filled on first access.
	/// </summary>
	private Button _button = null;

	[Tooltip("是否如果使用外部設定")]
	public bool UseForeignSetting;
	public EnumButtonSpritesSetting ForeignSetting;
	public List<ButtonSprites> Sprites;

	private void Awake()
	{
        Init();
	}

	protected void Init()
	{
		if (!UseForeignSetting || ForeignSetting == null)
		{
			return;
		}

		// Only the list taken from the clone is kept; the clone's GameObject is destroyed right
		// after.
		var setting = Instantiate(ForeignSetting);
		Sprites = setting.Sprites;
		Destroy(setting.gameObject);
	}

	#region Set Img Functions

	/// <summary>
	/// GetComponent runs only while the cache is null, so with no Button on this object it is
	/// retried on every access.
	/// </summary>
	public Button MyButton { get { return _button ?? (_button = GetComponent<Button>()); } }

	public void SetSprites(int inIndex)
	{
		if (Sprites == null || Sprites.Count == 0 || MyButton == null)
		{
			return;
		}

		// An out-of-range index falls back to entry 0: with 3 entries, index 5 or -1 shows entry
		// 0.
		if (inIndex >= Sprites.Count || inIndex < 0)
		{
			inIndex = 0;
		}

		var info = Sprites[inIndex];
		MyButton.image.sprite = info.ImageSprite;
		// The whole SpriteState is replaced, so any state sprite not listed here is reset.
		MyButton.spriteState = new SpriteState()
		{
			highlightedSprite = info.HighlightedSprite,
			pressedSprite = info.PressedSprite,
			disabledSprite = info.DisabledSprite,
		};
	}

	#endregion
}
