/*
 * Shares a link through the Facebook SDK with a localized title and a description keyed by share
 * type, such as FaceBook_ShareGacha. When no Facebook user is logged in, nothing is shared and the
 * callback is never called.
 */
using System;
using Facebook.Unity;
using UnityEngine;

namespace Util
{
    /// <summary> Facebook 分享(抽卡結果、戰鬥勝利、寵物房間)，只在 Facebook 登入時分享 </summary>
    public class FaceBookHelpe
    {
        public enum ShareType { Gacha, Battle, PetRoom }

        public static readonly FaceBookHelpe Instance = new FaceBookHelpe();

        public bool IsFaceBookLogin()
        {
            return FB.IsLoggedIn;
        }

        public void FaceBookShare(ShareType inType, MonoBehaviour inOwner, Action inCallback = null)
        {
            if (!IsFaceBookLogin())
                return;
            FB.ShareLink(contentTitle: LocalizeManager.Instance.GetMessage("FaceBook_ShareTitle"),
                contentDescription: LocalizeManager.Instance.GetMessage("FaceBook_Share" + inType),
                callback: inResult => { if (inCallback != null) inCallback(); });
        }
    }
}
