/*
 * Declares an empty component with no fields or behaviour.
 */
using UnityEngine;

namespace UGui
{
	public class EquipEvolutionsMaterialUI : MonoBehaviour
	{

	}
}
