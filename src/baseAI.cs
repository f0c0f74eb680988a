/*
 * Defines enemy AI data and its runtime counters. baseAI.Init(JSONObject) fills a list of AI
 * entries, each holding a launch condition, a use limit, a chance and a skill list. unitAI loads a
 * baseAI by id and keeps one RuntimeDetail per entry, matched by index, to count remaining uses
 * and to cycle through that entry's skills.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JsonFx;

/// <summary>
/// Base AI Class
/// </summary>
[Serializable]
public struct AI
{
	public int ID;
	public string Name;
	public LaunchCondition LaunchCondition;
	public int LimitTimes;
	public int Chances;
	public List<int> Skills;
	public E_AISkillLaunchMode LaunchMode;
	public bool LaunchSpecificTarget;
	public string Description;
    public bool IsSuperSkill;

	/// <summary>
	/// Defaults are one use, chance 100, launch mode All and an empty skill list.
	/// </summary>
	public void Init(){
		this.ID = 0;
		this.Name = string.Empty;
		this.LaunchCondition.Init();
		this.LimitTimes = 1;
		this.Chances = 100;
		this.Skills = new List<int>();
		this.LaunchMode = E_AISkillLaunchMode.All;
		this.LaunchSpecificTarget = false;
		this.Description = string.Empty;
        this.IsSuperSkill = false;
	}
}

[Serializable]
public struct baseAI
{
	public int ID;
	public string Name;
	public List<AI> AIList;
	public string Description;
	public bool Enable;

	public void Init(){
		this.ID = 0;
		this.Name = String.Empty;
		this.AIList = new List<AI>();
		this.Description = String.Empty;
		this.Enable = false;
	}

	/// <summary>
	/// All fields except IsSuperSkill are read without a presence check; IsSuperSkill keeps false
	/// from ai.Init when the field is absent.
	/// </summary>
	public void Init(JSONObject _json){
		this.ID = _json["ID"].IntNum;
		this.Name = _json["Name"].str;
		this.AIList = new List<AI>();
		for(int i=0; i<_json["AIList"].Count; i++){
			AI ai = new AI();
			// Init runs first so that the Skills list exists before skill ids are added to it
			// below.
			ai.Init();

			JSONObject _ai = _json["AIList"][i];

			JSONObject aiLaunch    = _ai["LaunchCondition"];
			JSONObject aiSkill     = _ai["Skills"];

			/*Launch Condition*/
			ai.LaunchCondition.Timing                = (E_LaunchTiming)aiLaunch["Timing"].IntNum;
			ai.LaunchCondition.Detail                = (E_LaunchDetail)aiLaunch["Detail"].IntNum;
			ai.LaunchCondition._DetailTargetID       = aiLaunch["_DetailTargetID"].IntNum;
			ai.LaunchCondition.DetailType            = (E_LaunchDetailType)aiLaunch["DetailType"].IntNum;
            ai.LaunchCondition.TargetParameter       = (E_SkillKind_Target)aiLaunch["TargetParameter"].IntNum;	
            ai.LaunchCondition.CompareOperator       = (E_CompareOperator)aiLaunch["CompareOperator"].IntNum;	
			ai.LaunchCondition.SpecifiedValue        = aiLaunch["SpecifiedValue"].IntNum;  
			ai.LaunchCondition.ValueUnit             = (E_Skill_Amount)aiLaunch["ValueUnit"].IntNum;	
			ai.LaunchCondition.TargetParamValue      = (E_SkillKind_Target)aiLaunch["TargetParamValue"].IntNum;	
			ai.LaunchCondition.LaunchTarget          = (E_LaunchTargetType)aiLaunch["LaunchTarget"].IntNum;
            ai.LaunchCondition._LaunchTargetID       = aiLaunch["_LaunchTargetID"].IntNum;       
			
			/*AI info*/
			ai.LimitTimes       = _ai["LimitTimes"].IntNum;
			ai.Chances          = _ai["Chances"].IntNum;
			for(int n=0; n<aiSkill.Count; n++){
				ai.Skills.Add(aiSkill[n].IntNum);
			}
			ai.LaunchMode          = (E_AISkillLaunchMode)_ai["LaunchMode"].IntNum;
			ai.LaunchSpecificTarget = _ai["LaunchSpecificTarget"].b;
			ai.Description         = _ai["Description"].str;
            if (_ai.HasField("IsSuperSkill"))  ai.IsSuperSkill = _ai["IsSuperSkill"].b;
			
			// AI is a struct, so the copy is added only after all of its fields are set.
			this.AIList.Add(ai);
		}
		
		this.Description              = _json["Description"].str;
		this.Enable                   = _json["Enable"].b;
	}
}

/// <summary>
/// 執行期AI類別
/// </summary>
[Serializable]
public class unitAI
{
    /// <summary>
    /// Replaced in AI_SetInfo; the default value has a null AIList.
    /// </summary>
    private baseAI   Info   = new baseAI();
    [Serializable]
    public class RuntimeDetail
    {
        public int RemainTimes;
        public int CurSkillIdx;

        /// <summary>
        /// Subtracts without a floor, so a large _time can take RemainTimes below zero.
        /// </summary>
        public void SpendTimes(int _time)
        {
            this.RemainTimes -= _time;
        }

        public void NextSkillIdx()
        {
            this.CurSkillIdx++;
        }

        public void SpendOnce()
        {
            this.RemainTimes--;
        }

        /// <summary>
        /// -1 means no skill has been used yet, so the next NextSkillIdx gives 0.
        /// </summary>
        public void ResetSkillIdx()
        {
            this.CurSkillIdx = -1;
        }
    }

    public List<RuntimeDetail> Detail = new List<RuntimeDetail>();

    public void AI_SetInfo(int _dataID)
    {
        // SetRuntimeDetail appends to Detail, so entries line up with AIList by index when Detail
        // starts empty.
        this.Info = ManagerData.GameData.GetEnemyAI(_dataID);
        SetRuntimeDetail();
		if(this.Info.AIList == null){
			UnityEngine.Debug.LogWarning("AI SetRuntimeDetail failed by give ID:" + _dataID);
		}
    }

    /// <summary>
    /// 設定完整執行期的AI細節資料
    /// </summary>
    private void SetRuntimeDetail()
    {
		if(this.Info.AIList == null){
			return;
		}
        for (int n = 0; n < Info.AIList.Count; n++)
        {
            RuntimeDetail m = new RuntimeDetail();
            m.RemainTimes = Info.AIList[n].LimitTimes;
            m.CurSkillIdx = -1;
            this.Detail.Add(m);
        }
    }

    #region 參數
    public baseAI AIInfo
    {
        get { return Info; }
    }

    /// <summary>
    /// Get a data id
    /// </summary>
    public int DataID
    {
        get { return Info.ID; }
    }
    
    /// <summary>
    /// Get A Name
    /// </summary>
    public string Name
    {
        get { return Info.Name; }
    }

    public List<AI> AIList
    {
        get { return Info.AIList; }
    }

    public int RemainTimes(int _idx)
    {
        return this.Detail[_idx].RemainTimes;
    }

    public int CurSkillIdx(int _idx)
    {
        return this.Detail[_idx].CurSkillIdx;
    }

    public string Description
    {
        get { return Info.Description; }
    }
    #endregion

    #region 執行方法
    public void Spend(int _idx, int _time=1)
    {
        // Spends only while uses remain, but subtracts _time in full, e.g. 1 remaining and _time 3
        // gives -2.
        if (this.Detail[_idx].RemainTimes <= 0) return;

        this.Detail[_idx].SpendTimes(_time);
    }

    public int NextSkill(int _idx)
    {
        // Wraps after the last skill: with 3 skills the returned indexes run 0, 1, 2, 0. With no
        // skills, -1 equals Count - 1, so the index resets and 0 is returned.
        if (this.Detail[_idx].CurSkillIdx == Info.AIList[_idx].Skills.Count - 1)
        {
            this.Detail[_idx].ResetSkillIdx();
        }

        this.Detail[_idx].NextSkillIdx();

        return this.Detail[_idx].CurSkillIdx;
    }

    #endregion

    #region 新設方法(Not strictly)
    public void SpendOnce(int idx)
    {
        // Unlike Spend, an index past the end of Detail is ignored instead of being used.
        if (idx >= this.Detail.Count || this.Detail[idx].RemainTimes <= 0)
            return;

        this.Detail[idx].SpendOnce();
    }
    #endregion
}
