// Stand-in for Unity Standard Assets' ColorCorrectionCurves image effect: it keeps its saturation and draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class ColorCorrectionCurves : MonoBehaviour
	{
		public float saturation = 1f;
	}
}
