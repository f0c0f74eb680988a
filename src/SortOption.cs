/*
 * Holds a display name and an array of field names, both defaulting to empty strings.
 */
using UnityEngine;

/// <summary>
/// ソート項目定義
/// </summary>
public class SortOption
{
	public string Name = string.Empty;
	public string[] FieldNames = new string[]{string.Empty};
}
