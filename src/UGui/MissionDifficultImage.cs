/*
 * Picks a difficulty badge for a battle and puts the same sprite into every image in ImageList.
 * PrepareMissionPage.GetDifficultyLevel maps the level gap (enemy minus player average) to an enum
 * index, and GetDifficultSprite turns that index into one of five sprites.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UGui
{
	public class MissionDifficultImage : MonoBehaviour 
	{

		public static float NightmareRange = 2.5f;
		public static float ChallangeRange = 1.5f;
		public static float WellRange = 1.0f;
		public static float EasyRange = 0.5f;

		public enum eDifficultLevel
		{
			Nightmare,
			Challenger,
			InStrength,
			Simple,
			PieceOfCake
 		}

		public List<Image> ImageList;
		public Sprite CakeSprite;
		public Sprite EasySprite;
		public Sprite WellSprite;
		public Sprite ChallangeSprite;
		public Sprite DangerousSprite;

        public void Refresh(unitBattleInfo inData)
        {
			Sprite newSprite = GetDifficultSprite(GetDifficultyLevelNew(inData));

			for(int i =0; i < ImageList.Count;i++)
			{
				ImageList[i].sprite = newSprite;
			}
        }

		public eDifficultLevel GetDifficultyLevelNew(unitBattleInfo inData)
		{
			int playerLv = PrepareMissionPage.GetPlayerAvarageLevel();
			// A positive AdviceLevel replaces the wave average. With advice 30 and a player
			// average of 25, delta is 5.
			int enemyLv = (inData.AdviceLevel>0)?inData.AdviceLevel:PrepareMissionPage.GetEnemyAvarageLevel(inData.Waves);

			int delta = enemyLv - playerLv;

            int itemInlv = PrepareMissionPage.GetDifficultyLevel(delta);

			// The int is cast directly, so declaration order (Nightmare 0 to PieceOfCake 4) must
			// match GetDifficultyLevel's numbering.
			return (eDifficultLevel)itemInlv;
		}

		public Sprite GetDifficultSprite(eDifficultLevel inType)
		{
			Sprite sprite = null;
			switch(inType)
			{
			case eDifficultLevel.Nightmare:
				sprite= DangerousSprite;
				break;
			case eDifficultLevel.Challenger:
				sprite = ChallangeSprite;
				break;
			case eDifficultLevel.InStrength:
				sprite= WellSprite;
				break;
			case eDifficultLevel.Simple:
				sprite = EasySprite;
				break;
			case eDifficultLevel.PieceOfCake:
			// Any value outside the declared names also gets CakeSprite.
			default:
				sprite= CakeSprite;
				break;
			}
			return sprite;
		}

	}
}
