/*
 * Extension that empties a StringBuilder and also releases its buffer capacity.
 */
using System.Text;
using UnityEngine;


namespace Obrivel
{
	public static class StringHelper
	{
		public static void Clear(this StringBuilder value)
		{
			value.Length = 0;
			value.Capacity = 0;
		}
	}

}
