/*
 * Sets an Outline's effect color by index; an index past the end or an empty list leaves it
 * unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace UGui
{
	public class EnumOutlineColor : MonoBehaviour
	{
		public Outline Target;
		public List<Color> Colors;

		public void SetColor(int inIndex)
		{
			if (Colors == null || Colors.Count == 0 || inIndex >= Colors.Count)
			{
				return;
			}

			Target.effectColor = Colors[inIndex];
		}
	}
}
