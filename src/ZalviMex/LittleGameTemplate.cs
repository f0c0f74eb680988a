/*
 * A minimal LittleGameBase subclass: GameInit only calls the base, GameStart does nothing,
 * GetValue returns 0, ClosePanel deactivates the object, and it neither sets MyResult nor calls
 * GameEnd itself.
 */
using UnityEngine;
using DG.Tweening;

namespace ZalviMex
{
    public class LittleGameTemplate : LittleGameBase
    {
        public static string Name = "UGuiPrefabs/LittleGameUI/LittleGameTemplate";

        public override void ClosePanel()
        {
            gameObject.SetActive(false);
        }

        public override void GameInit(LittleGamePanel inPanel)
        {
            base.GameInit(inPanel);
        }

        public override void GameStart()
        {
          
        }

        public override int GetValue()
        {
            return 0;
        }
    }
}
