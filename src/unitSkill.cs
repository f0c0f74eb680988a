/*
 * Per-player skill entry holding a master data ID, an opening level and a leader flag.
 */
using System;

[Serializable]
public class unitSkill
{
	public      int     ID;     // サーバー側から送られてるIDはDataIDですよ、マスタIDということ
	public      int     OpenLv;
    public      bool    EnableLeader;
	
    /// <summary>
	/// constructor
    /// </summary>
	public unitSkill()
	{
	}
}
