/*
 * Colors a Graphic by an E_Property value, looking the color up in the shared ColorSetting
 * instance.
 */
using ZalviMex;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace UGui
{
	public class EnumPropertyColor : MonoBehaviour
	{
		public Graphic Target;

		#region Set Color Functions

		public void SetColor(E_Property inIndex)
		{
			UIHelper.SetColor(Target, ColorSetting.Instance.GetPropertyColor(inIndex));
		}

		#endregion
	}
}
