/*
 * Sets a Graphic's color from an indexed list; an out-of-range index uses entry 0, and an empty
 * list does nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace UGui
{
	public class EnumColor : MonoBehaviour
	{
		public Graphic Target;
		public List<Color> Colors;

		public void SetColor(int inIndex)
		{
			if (Colors == null || Colors.Count == 0)
			{
				return;
			}

			if (inIndex >= Colors.Count || inIndex < 0)
			{
				inIndex = 0;
			}

			UIHelper.SetColor(Target, Colors[inIndex]);
		}
	}
}
