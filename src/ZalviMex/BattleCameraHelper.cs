/*
 * Static entry points that let battle code trigger camera movement, shake and punch effects
 * without holding a reference to the camera. Each method looks up the scene's BattleCamera on
 * first use, caches it in one shared static field, and forwards the request to it. If no camera is
 * found, the call does nothing. ShakeCameraByType and CameraShakeByType turn a compact description
 * (a code string or a shake enum) into a direction vector and duration. They then pick PunchCamera
 * or ShakeCamera depending on the chosen type.
 */
namespace ZalviMex {
	using UnityEngine;

	public static class BattleCameraHelper  {
		/// <summary>
		/// Shared by every method. Unity's overloaded null check makes a destroyed camera compare
		/// equal to null, so the next call searches the scene again.
		/// </summary>
		private static BattleCamera MyCamera;

		// Play Camera Movement
		// input : Camera MoveType, MoveTarget
		public static void PlayMovement(eCameraMovementType inType, Transform inTarget = null) {
            // The scene search only runs while the cache is empty, so repeated calls reuse the
            // camera already found.
            if(MyCamera == null) {
                MyCamera = GameObject.FindObjectOfType<BattleCamera>();
            }

            // With no BattleCamera in the scene the request is dropped without any error.
            if(MyCamera != null) {
				MyCamera.PlayMovement (inType, inTarget);
            }
		}

        /// <summary>
        /// 화면 흔들기
        /// </summary>
        /// <param name="inDir">진동 출력, 방향, 강도</param>
        /// <param name="inDuration">진동 지속 시간</param>
        /// <param name="inVibrato">진동 횟수</param>
        public static void ShakeCamera(Vector2 inDir, float inDuration, int inVibrato = 10)
        {
            if (MyCamera == null)
            {
                MyCamera = GameObject.FindObjectOfType<BattleCamera>();
            }
            if (MyCamera != null)
            {
                MyCamera.ShakeCamera(inDir, inDuration, inVibrato);
            }
        }
        /// <summary>
        /// Uses the same lazy lookup as the other methods but sends the request to PunchCamera with
        /// an elasticity argument, which defaults to 1.
        /// </summary>
        public static void PunchCamera(Vector2 inDir, float inDuration, int inVibrato = 10, float inElasticity = 1)
        {
            if (MyCamera == null)
            {
                MyCamera = GameObject.FindObjectOfType<BattleCamera>();
            }
            if (MyCamera != null)
            {
                MyCamera.PunchCamera(inDir, inDuration, inVibrato, inElasticity);
            }
        }
        /// <summary>
        /// Builds a shake from either an explicit code or a shake type. An inCode of the form "x;y"
        /// (invariant-culture floats) sets the direction directly, and inType is then ignored. For
        /// example, "0.2;-0.1" shakes toward (0.2, -0.1) through ShakeCamera, never as a punch.
        /// </summary>
        public static void ShakeCameraByType(string inCode, float inDuration, int inType )
        {
            if(MyCamera == null) {
                MyCamera = GameObject.FindObjectOfType<BattleCamera>();
                // Unlike the simpler methods, this one returns early, because the rest of the
                // method uses MyCamera without checking it again.
                if (MyCamera == null)
                {
                    return;
                }
            }

            // The int is cast without a range check. Any value that matches no case below,
            // including undefined ones, falls to the random default branch.
            eCameraShakeType _E_ShakeType = (eCameraShakeType)inType;
            
            
            bool _BitPunch = false;
            Vector2 _VecShck = Vector2.zero;

            // A code with at least two ';'-separated parts supplies x and y, and extra parts are
            // ignored. A code without ';' leaves _ExistCode false so the preset path runs.
            string[] _CodeSplit = inCode.Split(';');

            bool _ExistCode = false;
            if (_CodeSplit.Length > 1)
            {
                _VecShck.x = float.Parse(_CodeSplit[0], System.Globalization.CultureInfo.InvariantCulture);
                _VecShck.y = float.Parse(_CodeSplit[1], System.Globalization.CultureInfo.InvariantCulture);
                _ExistCode = true;
            }

            // Callers can pass 0 to get the default length of 0.5 seconds.
            if (inDuration == 0.0f)
            {
                inDuration = 0.5f;
            }

     
            

            if (_ExistCode == false)
            {
                // Presets are steps of 0.1 per axis, scaled by 3 after the switch. For example,
                // RightDown gives (0.1, -0.1) * 3 = (0.3, -0.3).
                float _FltShckRate = 0.1f;
                float _FltShckMagni = 3.0f;
                switch (_E_ShakeType)
                {
                    case eCameraShakeType.ZeroClock:
                        _VecShck = new Vector2(0.0f, _FltShckRate);
                        break;
                    case eCameraShakeType.RightUp:
                        _VecShck = new Vector2(_FltShckRate, _FltShckRate);
                        break;
                    case eCameraShakeType.Right:
                        _VecShck = new Vector2(_FltShckRate, 0.0f);
                        break;
                    case eCameraShakeType.RightDown:
                        _VecShck = new Vector2(_FltShckRate, -_FltShckRate);
                        break;
                    case eCameraShakeType.Down:
                        _VecShck = new Vector2(0.0f, -_FltShckRate);
                        break;
                    case eCameraShakeType.LeftDown:
                        _VecShck = new Vector2(-_FltShckRate, -_FltShckRate);
                        break;
                    case eCameraShakeType.Left:
                        _VecShck = new Vector2(-_FltShckRate, 0.0f);
                        break;
                    case eCameraShakeType.LeftUp:
                        _VecShck = new Vector2(-_FltShckRate, _FltShckRate);
                        break;
                    // Picks a random direction like the default case, but it is the only branch
                    // that routes to PunchCamera instead of ShakeCamera.
                    case eCameraShakeType.Punch:
                        _BitPunch = true;
                        _VecShck = new Vector2(UnityEngine.Random.Range(-_FltShckRate, _FltShckRate), UnityEngine.Random.Range(-_FltShckRate, _FltShckRate));
                        break;
                    default:
                        // random
                        _VecShck = new Vector2(UnityEngine.Random.Range(-_FltShckRate, _FltShckRate),  UnityEngine.Random.Range(-_FltShckRate, _FltShckRate));
                        break;
                }
                // Scaling applies only to presets and random vectors; a direction taken from
                // inCode is used exactly as given.
                _VecShck *= _FltShckMagni;
            }

            if(_BitPunch)
            {
                MyCamera.PunchCamera(_VecShck, inDuration);
            }
            else
            {
                MyCamera.ShakeCamera(_VecShck, inDuration);
            }
            
        }

        public static void CameraShakeByType(eCameraShakeType inType)
        {
            // None is filtered out before the camera lookup, so it never reaches the random
            // default case listed below.
            if(inType == eCameraShakeType.None)
            {
                return;
            }
            
            if (MyCamera == null)
            {
                MyCamera = GameObject.FindObjectOfType<BattleCamera>();
                if (MyCamera == null)
                {
                    return;
                }
            }

            bool _BitPunch = false;
            Vector2 _VecShck;
            float _FltDuration;

            // Each type maps to a fixed direction and duration with no scaling. UpDown types punch
            // on y and LeftRight types on x, with magnitude 0.5 for 0.5 s (Small), 1.0 for 1 s
            // (Normal) and 2.0 for 1 s (Big). Slanting keeps y at 0.5 and grows x by the same
            // steps.
            switch (inType)
            {
                case eCameraShakeType.UpDownSmall:
                    _BitPunch = true;
                    _VecShck = new Vector2(0.0f, 0.5f);
                    _FltDuration = 0.5f;
                    break;
                case eCameraShakeType.UpDownNormal:
                    _BitPunch = true;
                    _VecShck = new Vector2(0.0f, 1.0f);
                    _FltDuration = 1.0f;
                    break;
                case eCameraShakeType.UpDownBig:
                    _BitPunch = true;
                    _VecShck = new Vector2(0.0f, 2.0f);
                    _FltDuration = 1.0f;
                    break;
                case eCameraShakeType.LeftRightSmall:
                    _BitPunch = true;
                    _VecShck = new Vector2(0.5f, 0.0f);
                    _FltDuration = 0.5f;
                    break;
                case eCameraShakeType.LeftRightNormal:
                    _BitPunch = true;
                    _VecShck = new Vector2(1.0f, 0.0f);
                    _FltDuration = 1.0f;
                    break;
                case eCameraShakeType.LeftRightBig:
                    _BitPunch = true;
                    _VecShck = new Vector2(2.0f, 0.0f);
                    _FltDuration = 1.0f;
                    break;
                case eCameraShakeType.SlantingSmall:
                    _BitPunch = true;
                    _VecShck = new Vector2(0.5f, 0.5f);
                    _FltDuration = 0.5f;
                    break;
                case eCameraShakeType.SlantingNormal:
                    _BitPunch = true;
                    _VecShck = new Vector2(1.0f, 0.5f);
                    _FltDuration = 1.0f;
                    break;
                case eCameraShakeType.SlantingBig:
                    _BitPunch = true;
                    _VecShck = new Vector2(2.0f, 0.5f);
                    _FltDuration = 1.0f;
                    break;
                // The only fixed type that goes to ShakeCamera rather than PunchCamera; its vector
                // is the constant (2, 2) for 1 s.
                case eCameraShakeType.ShakeRandomBig:
                    _VecShck = new Vector2(2.0f, 2.0f);
                    _FltDuration = 1.0f;
                    break;
                case eCameraShakeType.ZeroClock:
                case eCameraShakeType.RightUp:
                case eCameraShakeType.Right:
                case eCameraShakeType.RightDown:
                case eCameraShakeType.Down:
                case eCameraShakeType.LeftDown:
                case eCameraShakeType.Left:
                case eCameraShakeType.LeftUp:
                case eCameraShakeType.ShakeRandom:
                case eCameraShakeType.Punch:
                case eCameraShakeType.None:
                // Directional presets, ShakeRandom, Punch and unlisted values all get a random
                // vector within ±0.5 per axis for 0.3 s and shake. So here Punch does not punch,
                // whereas in ShakeCameraByType it does.
                default:
                    float _ShakeValue = 0.5f;
                    _VecShck = new Vector2(UnityEngine.Random.Range(-_ShakeValue, _ShakeValue), UnityEngine.Random.Range(-_ShakeValue, _ShakeValue));
                    _FltDuration = 0.3f;
                    break;
            }

            if (_BitPunch)
            {
                MyCamera.PunchCamera(_VecShck, _FltDuration);
            }
            else
            {
                MyCamera.ShakeCamera(_VecShck, _FltDuration);
            }
        }
    }
}
