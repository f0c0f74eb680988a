/*
 * Declares a click callback taking an index, an item and skills.
 */
namespace ZalviMex
{
    public delegate void DelegateClickItem(int idx, unitItem inItem, baseSkill[] inSkills);
}
