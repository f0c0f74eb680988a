/*
 * Exposes the event cache, battle cache and save mode through static Temp, which each Awake
 * overwrites with the newest instance.
 */
using UnityEngine;

public class ManagerTempInfo : MonoBehaviour
{
	public static ManagerTempInfo Temp;

	public enum SaveMode {
		Server = 0,
		PlayerPrefs = 1,
		Native = 2,
		Native_with_encrypt = 3
	}

	public EventCache EventCache = new EventCache();
	public NewBattleCache NewBattleCache = new NewBattleCache();
	public SaveMode SaveTo = SaveMode.PlayerPrefs;

	void Awake()
	{
		Temp = this;
	}
}
