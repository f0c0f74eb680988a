/*
 * Holds a sprite list that EnumIcon takes from a clone in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class EnumIconSetting : MonoBehaviour
{
	public List<Sprite> Sprites;
}
