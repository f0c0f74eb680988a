/*
 * Sets an inspector-assigned Image to an indexed sprite. Unlike EnumIcon, an index past the end is
 * ignored rather than sent to 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class EnumIconManual : MonoBehaviour
{
	public Image MyImage;
	public List<Sprite> Sprites;

	#region Set Img Functions

	public void SetImage(int inIndex)
	{
		if (Sprites == null || Sprites.Count == 0 || inIndex >= Sprites.Count)
		{
			return;
		}

		UGui.UIHelper.SetSprite(MyImage, Sprites[inIndex]);
	}

	public bool IsIconExist(int inIndex)
	{
		if (Sprites == null || Sprites.Count == 0 || inIndex >= Sprites.Count)
		{
			return false;
		}

		// A slot in range may still hold no sprite.
		return Sprites[inIndex] != null;
	}

	#endregion
}
