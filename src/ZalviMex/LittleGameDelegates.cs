/*
 * Mini-game callbacks: a plain action, and an end callback that carries the grade and a value.
 */
namespace ZalviMex
{
    public delegate void DelegateLittleGameAction();

    public delegate void DelegateLittleGameEnd(eLittleGameResult inResult, int inValue);
}
