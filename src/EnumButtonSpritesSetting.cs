/*
 * Holds sprite sets that EnumButtonSprites takes from a clone in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class EnumButtonSpritesSetting : MonoBehaviour
{
	public List<ButtonSprites> Sprites;
}
