/*
 * What a training request raised: the level or one of three skills.
 */
namespace ZalviMex.NetworkData
{
    public enum ETrainingAction
    {
        Level,
        Skill_1,
        Skill_2,
        Skill_3,
    }
}
