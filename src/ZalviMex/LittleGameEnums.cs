/*
 * Enums shared by the mini-games: result grades, play states and hint kinds.
 */
namespace ZalviMex
{
    // 序號即得分高低 (震動強度等依此)
    public enum eLittleGameResult { Bad, Good, Great, Perfect }

    public enum eLittleGameStatus { WAITING, PREPARE, PLAYING, ENDING, RETURN }

    // 提示文字 "LittleGame_" + 名稱
    public enum eLittleHintType { None, SimpleClick, FastClick, GoodClick, GreatClick, PerfectClick }
}
