namespace ZalviMex
{
    // 編輯隊伍的模式: 一般隊伍或 PvP 隊伍
    public enum eEditorTeamMode { Normal, PvP }
}
