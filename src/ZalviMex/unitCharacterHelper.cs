/*
 * Extension helpers for unitCharacter: voices that fall back to generic cat or dog sounds, art and
 * buffs taken from the equipped cosplay when one resolves, and a daze animation the skeleton
 * actually has.
 */
using UnityEngine;

namespace ZalviMex{
	public static class unitCharacterHelper{
		public static void PlayVoice(this unitCharacter inChar){
			var clipName = inChar.Info.VoiceNormal;
			// A named clip plays through the audio pool; otherwise cats and dogs get a generic
			// sound with a last argument drawn from 0.9–1.1, and other creature types play
			// nothing.
			if(!string.IsNullOrEmpty(clipName)){
				Singleton<Obrivel.AudioSingleton>.Instance.PlayPool(clipName, 0f, 1f);
			}else{
				if(inChar.CreatureType == eCreatureType.Cat){
					UGui.UIAudioHelper.Play(UGui.eAudioType.Cat,0f,Random.Range(0.9f,1.1f));
				}else if(inChar.CreatureType == eCreatureType.Dog){
					UGui.UIAudioHelper.Play(UGui.eAudioType.Dog,0f,Random.Range(0.9f,1.1f));	
				}
			}
		}
		
		public static void PlayCatchVoice(this unitCharacter inChar){
			var clipName = inChar.Info.VoiceInteractive;
			if(!string.IsNullOrEmpty(clipName)){
				Singleton<Obrivel.AudioSingleton>.Instance.PlayPool(clipName, 0f, 1f);
			}else{
				if(inChar.CreatureType == eCreatureType.Cat){
					UGui.UIAudioHelper.Play(UGui.eAudioType.CatchCat,0f,Random.Range(0.9f,1.1f));
				}else if(inChar.CreatureType == eCreatureType.Dog){
					UGui.UIAudioHelper.Play(UGui.eAudioType.CatchDog,0f,Random.Range(0.9f,1.1f));	
				}	
			}
		}
		
		public static ArtSources CosplayArtSource(this unitCharacter inChar){
			ArtSources result = new ArtSources();
			result.Module = new ArtSources.BattleModule();
			
			int CosID = inChar.CosplayId;
			unitCosplay CosItem = ManagerData.GameData.GetCosplayById(CosID);
			// Cosplay art is used only for a positive id that GetCosplayById resolves; otherwise
			// the skeleton asset is loaded from Resources at SDataPath plus the module's data
			// name. The icon and profile picture come from the character in both cases.
			if(CosID > 0 && CosItem != null){
				result.Module.SData = CosItem.SkeletonData;
				result.Module.SkinName = CosItem.SkinName;
				result.Module.SpineName = CosItem.SpineName;
			}else{
				SkeletonDataAsset _sdata = Resources.Load<SkeletonDataAsset>(ManagerInfo.SDataPath + inChar.Module.sData);
				result.Module.SData = _sdata;
				result.Module.SkinName = inChar.Module.sName;
				result.Module.SpineName = inChar.Module.sData;
			}
			
			result.Icon = inChar.Icon;
			result.ProfilePic = inChar.Picture;
			
			return result;
		}
		
		public static CosplayAbility CosplayBuff(this unitCharacter inChar){
			CosplayAbility result = new CosplayAbility();
			unitCosplay CurCosplay = ManagerData.GameData.GetCosplayById(inChar.CosplayId);
			// Without a cosplay or its ability, the fresh default CosplayAbility made above is
			// returned.
			if(CurCosplay!=null && CurCosplay.Ability!=null){
				result = CurCosplay.Ability;
			}
			return result;
		}
		
		public static E_Anim GetDazeAnimation(SkeletonAnimation inSAnim) {
			if(inSAnim == null)
				return E_Anim.Idle;
			
			// Prefers Daze1, then Daze2, and falls back to Idle when neither exists or no skeleton
			// is given.
			if(inSAnim.IsAnimationExist( ManagerInfo.Animation( E_Anim.Daze1 ) )){
				return E_Anim.Daze1;
			}else if( inSAnim.IsAnimationExist( ManagerInfo.Animation(E_Anim.Daze2 ))){
				return E_Anim.Daze2;
			}else{
				return E_Anim.Idle;
			}
		}
	} // unitCharacterHelper
} // ZalviMex
