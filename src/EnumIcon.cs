/*
 * Shows one sprite from a list on this object's Image, picked by index or at random. Awake can
 * replace the list with one taken from a clone of an EnumIconSetting. SetImage sends any
 * out-of-range index to 0.
 */
using System.Collections.Generic;
using UGui;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class EnumIcon : MonoBehaviour
{
	private Image _image = null;

	[Tooltip("是否如果使用外部設定")]
	public bool UseForeignSetting;
	public EnumIconSetting ForeignSetting;
	public List<Sprite> Sprites;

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

		var setting = Instantiate(ForeignSetting);
		Sprites = setting.Sprites;
		Destroy(setting.gameObject);
	}

	#region Set Img Functions

	public Image MyImage { get { return _image ?? (_image = GetComponent<Image>()); } }

	public void SetImage(int inIndex)
	{
		if (Sprites == null || Sprites.Count == 0)
		{
			return;
		}

		if (inIndex >= Sprites.Count || inIndex < 0)
		{
			inIndex = 0;
		}

		UIHelper.SetSprite(MyImage, Sprites[inIndex]);
	}

	public void RandomIcon()
	{
		if (Sprites == null || Sprites.Count == 0)
		{
			return;
		}

		// The int overload of Random.Range excludes its upper bound, so 4 sprites give an index
		// from 0 to 3.
		SetImage(Random.Range(0, Sprites.Count));
	}

	#endregion
}
