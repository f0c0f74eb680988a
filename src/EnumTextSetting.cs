/*
 * Holds a list of strings that EnumText can take over as its Texts.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnumTextSetting : MonoBehaviour
{
	public List<string> Texts;
}
