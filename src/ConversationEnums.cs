// 對話資料用的列舉

public enum E_TalkType { MainTalk, BubbleTalk }

/// <summary>
/// None is 0; Left, Right, Mid and Both follow as 1 to 4.
/// </summary>
public enum E_Seat { None, Left, Right, Mid, Both }

public enum E_Mood { None, Love, Exclamation, Question, Sweat, Angry, Flower, Speechless, Upset }

/// <summary>
/// Normal is 0, so an unset speed reads as Normal.
/// </summary>
public enum ePlayTextSpeed { Normal, Slow, Fast, SuperSlow, SuperFast }

public enum eInterludeType { None, AndyChoko, Simple, Whirlpool, BlackParticle, TopDown, LeftRightLine, Chrysanthemum, ScreenFade }

public enum eTalkEffect { None, ShakeNormal, Frighten, Toilet }
