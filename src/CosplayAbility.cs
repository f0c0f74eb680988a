/*
 * Three serializable integer percentage bonuses for Hp, attack and defence.
 */
using System;

/// <summary>
/// 裝扮的能力加成(百分比)
/// </summary>
[Serializable]
public class CosplayAbility
{
    public int HpRate;
    public int AttackRate;
    public int DefenceRate;
}
