/*
 * Sends the player's guild requests to the server and copies the results into the saved player
 * state. Each public method builds a SimpleJson body and posts it to a guild path through the
 * shared baseConnect component. Its callback parses the reply with Unity's JsonUtility and
 * attaches any error object to the response. On success it updates ManagerSave.Player and then
 * calls the caller's callback with a success flag. Init must run first, because every request
 * dereferences the static connection field that Init fills. RequestTodayReward differs from the
 * others: it uses the enum-based JsonConnect route and passes the raw JSONObject reply through
 * without judging success.
 */
using ZalviMex.NetworkData;
using UnityEngine;
using System.Collections.Generic;

public class ConnectGuild : MonoBehaviour
{
    /// <summary>
    /// Static, so every ConnectGuild instance shares one connection, and the most recent Init call
    /// on any instance decides which component all requests go through.
    /// </summary>
    static baseConnect serverConnect;
    
    public void Init()
    {
        // GetComponent returns null when no baseConnect sits on this GameObject, and then every
        // later request fails with a null reference, so the component must be attached before Init
        // is called.
        serverConnect = gameObject.GetComponent<baseConnect>();
    }

    public void RequestMyGuild(System.Action<bool, ResponseMyGuild> inCallback)
    {
        // The body is an empty JsonObject because this request needs no parameters. The lambda
        // runs when the reply arrives, so every state write below happens asynchronously after
        // this method has returned.
        serverConnect.JsonConnectNew("guild/getMyguild", E_ConnectType.Post, new SimpleJson.JsonObject(), (inError, inResultJson) =>
        {
            var resData = JsonUtility.FromJson<ResponseMyGuild>(inResultJson.ToString());

            // The error is copied into the parsed response so that a caller receiving it on
            // failure can read why the request failed.
            if(inError != null && resData != null)
                resData.error = inError;

            // On failure the saved guild state is left untouched, and the callback still receives
            // the parsed response, which may carry the error.
            if (resData == null || inError.IsError)
            {
                if (inCallback != null)
                    inCallback(false, resData);

                return;
            }
            
            //GuildInfo 생성
            ManagerSave.Player.GuildInfo.MyGuild = resData.guild;
            // RegisterGuild holds the guild the player has applied to, kept separately from
            // MyGuild, the guild they belong to.
            ManagerSave.Player.GuildInfo.RegisterGuild = resData.register_guild;
            // member_lv arrives as a number and is cast directly, so the server's values must
            // match the numbering of eGuildMemberClass; an unknown number still casts, to an
            // unnamed enum value.
            ManagerSave.Player.GuildInfo.ClassType = (eGuildMemberClass)resData.member_lv;
            
            //길드원 수 갱신
            ManagerSave.Player.GuildInfo.MyGuild.RenewMemberCount();

            //재경제/재보상 시간 갱신
            ManagerSave.Player.GuildInfo.re_product_time = resData.re_product_time;
            // Both timer fields are overwritten with the server strings on every successful fetch,
            // so the server stays the source of truth for these times.
            ManagerSave.Player.GuildInfo.re_reward_time = resData.re_reward_time;

            //가입 거절 사유
            ManagerSave.Player.GuildInfo.register_tips = resData.register_tips;

            //명예의 전당...
            ManagerSave.Player.GuildInfo.MyGuild.HonorMember = resData.best_memeber;
            
            // When a pending application exists, its cute_id is added to the local apply list so
            // the interface knows the player has already applied there.
            if(resData.register_guild != null)
                ManagerSave.Player.GuildInfo.AddApply(resData.register_guild.cute_id);     //이미 신청한 guild 추가

            if (inCallback != null)
                inCallback(true, resData);
        }, true);
    }

    public void RequestSearch(string inCuteName, System.Action<bool, ResponseSearchGuild> inCallback)
    {
        SimpleJson.JsonObject jsonObj = new SimpleJson.JsonObject();
        // The search term goes under the cute_name key, the same key RequestCreateGuild uses for
        // the new guild's name.
        jsonObj.Add("cute_name", inCuteName);

        serverConnect.JsonConnectNew("guild/searchGuild", E_ConnectType.Post, jsonObj, (inError, inResultJson) =>
        {
            var resData = JsonUtility.FromJson<ResponseSearchGuild>(inResultJson.ToString());

            if (inError != null)
                resData.error = inError;

            // Unlike the sibling methods, this failure path passes null instead of the parsed
            // response, so a search caller cannot read the attached error.
            if (resData == null || inError.IsError)
            {
                if (inCallback != null)
                    inCallback(false, null);

                return;
            }
            
            if (inCallback != null)
                inCallback(true, resData);
        }, true);
    }

    public void RequestPetition(System.Action<bool, ResponseSearchGuild> inCallback)
    {
        serverConnect.JsonConnectNew("guild/getPetitionGuild", E_ConnectType.Post, new SimpleJson.JsonObject(), (inError, inResultJson) =>
        {
            // The petition list is parsed into the same ResponseSearchGuild type as a search, so
            // callers can handle both results with the same code.
            var resData = JsonUtility.FromJson<ResponseSearchGuild>(inResultJson.ToString());

            if (inError != null)
                resData.error = inError;

            if (resData == null || inError.IsError)
            {
                if (inCallback != null)
                    inCallback(false, resData);

                return;
            }
            
            if (inCallback != null)
                inCallback(true, resData);
        }, true);        
    }

    public void RequestRegister(int cuteId, System.Action<bool, ResponseGuildCommon> inCallback)
    {
        SimpleJson.JsonObject jsonObj = new SimpleJson.JsonObject();
        // The guild is identified by its numeric cute_id, which RequestMyGuild also adds to the
        // apply list.
        jsonObj.Add("cute_id", cuteId);

        serverConnect.JsonConnectNew("guild/register", E_ConnectType.Post, jsonObj, (inError, inResultJson) =>
        {
            var resData = JsonUtility.FromJson<ResponseGuildCommon>(inResultJson.ToString());

            if (inError != null)
                resData.error = inError;

            if (resData == null || inError.IsError)
            {
                if (inCallback != null)
                    inCallback(false, resData);

                return;
            }

            //gui의 Apply guild에 추가
            ManagerSave.Player.GuildInfo.ClearApply();
            // ClearApply runs just before this AddApply. For example, after registering with guild
            // 42, the local apply list is reset and then holds 42.
            ManagerSave.Player.GuildInfo.AddApply(cuteId);

            if (inCallback != null)
                inCallback(true, resData);
        }, true);
    }

    public void RequestCreateGuild(string inCuteName, int inFlagType, int inFlagColor, System.Action<bool, ResponseMyGuild> inCallback)
    {
        SimpleJson.JsonObject jsonObj = new SimpleJson.JsonObject();
        jsonObj.Add("cute_name", inCuteName);
        jsonObj.Add("flag_type", inFlagType);
        // flag_type and flag_color are sent as plain integers, and their meaning is fixed by the
        // server and the caller.
        jsonObj.Add("flag_color", inFlagColor);

        serverConnect.JsonConnectNew("guild/founded", E_ConnectType.Post, jsonObj, (inError, inResultJson) =>
        {
            var resData = JsonUtility.FromJson<ResponseMyGuild>(inResultJson.ToString());

            if (inError != null)
                resData.error = inError;

            if (resData == null || inError.IsError)
            {
                if (inCallback != null)
                    inCallback(false, resData);

                return;
            }

            //GuildInfo 생성
            ManagerSave.Player.GuildInfo.MyGuild = resData.guild;
            ManagerSave.Player.GuildInfo.RegisterGuild = resData.register_guild;
            // After the guild is stored, the crystal balance is reduced locally by the
            // CreateGuildCost game parameter, with 1000 passed as the fallback argument. The
            // server is not asked for the new balance.
            ManagerSave.Player.GuildInfo.ClassType = (eGuildMemberClass)resData.member_lv;

            //생성비 차감
            ManagerSave.Player.PlayerCrystal -= ManagerData.GameData.GetParameterInt("CreateGuildCost", 1000);

            if (inCallback != null)
                inCallback(true, resData);
        }, true);
    }

    public void RequestMyMember(System.Action<bool, ResponseGetGuildMember> inCallback)
    {
        serverConnect.JsonConnectNew("guild/getGuildMember", E_ConnectType.Post, new SimpleJson.JsonObject(), (inError, inResultJson) =>
        {
            var resData = JsonUtility.FromJson<ResponseGetGuildMember>(inResultJson.ToString());

            if (inError != null)
                resData.error = inError;

            if (resData == null || inError.IsError)
            {
                if (inCallback != null)
                    inCallback(false, resData);

                return;
            }

            // The member count is taken from the number of entries in the response's guild list,
            // which replaces any count derived earlier.
            ManagerSave.Player.GuildInfo.MyGuild.MemberCount = resData.guild.Count;

            if (inCallback != null)
                inCallback(true, resData);
        }, true);
    }
    
    public void RequestRegisterMember(System.Action<bool, ResponseGetGuildMember> inCallback)
    {
        serverConnect.JsonConnectNew("guild/getRegisterMember", E_ConnectType.Post, new SimpleJson.JsonObject(), (inError, inResultJson) =>
        {
            var resData = JsonUtility.FromJson<ResponseGetGuildMember>(inResultJson.ToString());

            // This request only reads the list of pending applicants, so success changes no local
            // state and just forwards the response.
            if (inError != null)
                resData.error = inError;

            if (resData == null || inError.IsError)
            {
                if (inCallback != null)
                    inCallback(false, resData);

                return;
            }

            if (inCallback != null)
                inCallback(true, resData);
        }, true);
    }

    public void RequestUpdateAnnounce(string inAnnounce, System.Action<bool> inCallback)
    {
        SimpleJson.JsonObject jsonObj = new SimpleJson.JsonObject();
        jsonObj.Add("msg", inAnnounce);

        serverConnect.JsonConnectNew("guild/updAnnounceMsg", E_ConnectType.Post, jsonObj, (inError, inResultJson) =>
        {
            // No response type is parsed here. Success needs a non-null error object whose IsError
            // is false, so a missing error object is reported to the caller as failure.
            if (inError == null || inError.IsError)
            {
                if (inCallback != null)
                    inCallback(false);

                return;
            }

            if (inCallback != null)
                inCallback(true);
        }, true);
    }

    public void RequestAgreeRegister(string playerId, System.Action<bool, ResponseGuildCommon> inCallback)
    {
        SimpleJson.JsonObject jsonObj = new SimpleJson.JsonObject();
        jsonObj.Add("register_player_id", playerId);

        serverConnect.JsonConnectNew("guild/agreeRegister", E_ConnectType.Post, jsonObj, (inError, inResultJson) =>
        {
            var resData = JsonUtility.FromJson<ResponseGuildCommon>(inResultJson.ToString());

            if (inError != null)
                resData.error = inError;

            if (resData == null || inError.IsError)
            {
                if (inCallback != null)
                    inCallback(false, resData);

                return;
            }

            // The member count is adjusted locally instead of being fetched again; it stays
            // correct only while each accepted applicant is counted exactly once here.
            ManagerSave.Player.GuildInfo.MyGuild.MemberCount++;

            if (inCallback != null)
                inCallback(true, resData);
        }, true);
    }

    public void RequestRefuseRegister(string playerId, System.Action<bool, ResponseGuildCommon> inCallback)
    {
        SimpleJson.JsonObject jsonObj = new SimpleJson.JsonObject();
        jsonObj.Add("register_player_id", playerId);

        serverConnect.JsonConnectNew("guild/refuseRegister", E_ConnectType.Post, jsonObj, (inError, inResultJson) =>
        {
            var resData = JsonUtility.FromJson<ResponseGuildCommon>(inResultJson.ToString());

            if (inError != null)
                resData.error = inError;

            // A refusal changes no local counter, because a refused applicant was never counted as
            // a member.
            if (resData == null || inError.IsError)
            {
                if (inCallback != null)
                    inCallback(false, resData);

                return;
            }

            if (inCallback != null)
                inCallback(true, resData);
        }, true);
    }

    public void RequestLeave(System.Action<bool> inCallback)
    {
        serverConnect.JsonConnectNew("guild/leave", E_ConnectType.Post, new SimpleJson.JsonObject(), (inError, inResultJson) =>
        {
            // Success uses the same rule as RequestUpdateAnnounce, and no local guild state is
            // cleared here, so the caller must refresh or reset it after leaving.
            if (inError == null || inError.IsError)
            {
                if (inCallback != null)
                    inCallback(false);

                return;
            }

            if (inCallback != null)
                inCallback(true);
        }, true);
    }

    public void RequestKick(string playerId, System.Action<bool, ResponseGuildCommon> inCallback)
    {
        SimpleJson.JsonObject jsonObj = new SimpleJson.JsonObject();
        jsonObj.Add("kick_player_id", playerId);

        serverConnect.JsonConnectNew("guild/kick", E_ConnectType.Post, jsonObj, (inError, inResultJson) =>
        {
            var resData = JsonUtility.FromJson<ResponseGuildCommon>(inResultJson.ToString());

            if (inError != null)
                resData.error = inError;

            if (resData == null || inError.IsError)
            {
                if (inCallback != null)
                    inCallback(false, resData);

                return;
            }

            // This decrement is the counterpart of the increment in RequestAgreeRegister, and it
            // keeps the cached count in step without a new member query.
            ManagerSave.Player.GuildInfo.MyGuild.MemberCount--;

            if (inCallback != null)
                inCallback(true, resData);
        }, true);
    }

    public void RequestEditorClass(string playerId, eGuildMemberClass inClass, System.Action<bool, ResponseGuildCommon> inCallback)
    {
        SimpleJson.JsonObject jsonObj = new SimpleJson.JsonObject();
        jsonObj.Add("edit_player_id", playerId);
        // The class is sent as its underlying enum integer, the same numbering RequestMyGuild
        // reads back from member_lv.
        jsonObj.Add("new_lv", (int)inClass);

        serverConnect.JsonConnectNew("guild/editMemberLv", E_ConnectType.Post, jsonObj, (inError, inResultJson) =>
        {
            var resData = JsonUtility.FromJson<ResponseGuildCommon>(inResultJson.ToString());

            if (inError != null)
                resData.error = inError;

            if (resData == null || inError.IsError)
            {
                if (inCallback != null)
                    inCallback(false, resData);

                return;
            }
            
            if (inCallback != null)
                inCallback(true, resData);
        }, true);
    }
    
    public void RequestNews(System.Action<bool, ResponseGuildNews> inCallback)
    {
        serverConnect.JsonConnectNew("guild/getNews", E_ConnectType.Post, new SimpleJson.JsonObject(), (inError, inResultJson) =>
        {
            var resData = JsonUtility.FromJson<ResponseGuildNews>(inResultJson.ToString());

            if (inError != null)
                resData.error = inError;

            if (resData == null || inError.IsError)
            {
                if (inCallback != null)
                    inCallback(false, resData);

                return;
            }

            if (inCallback != null)
                inCallback(true, resData);
        }, true);
    }

    public void RequestAppoint(string playerId, System.Action<bool, ResponseGuildCommon> inCallback)
    {
        SimpleJson.JsonObject jsonObj = new SimpleJson.JsonObject();
        jsonObj.Add("new_player_id", playerId);

        // The leadership handover posts to the resignation path with the chosen successor's id.
        serverConnect.JsonConnectNew("guild/resignation", E_ConnectType.Post, jsonObj, (inError, inResultJson) =>
        {
            var resData = JsonUtility.FromJson<ResponseGuildCommon>(inResultJson.ToString());

            if (inError != null)
                resData.error = inError;

            if (resData == null || inError.IsError)
            {
                if (inCallback != null)
                    inCallback(false, resData);

                return;
            }

            // After a successful handover, the current player's own class drops to Member; the
            // successor's class is not changed in the local state.
            ManagerSave.Player.GuildInfo.ClassType = eGuildMemberClass.Member;

            if (inCallback != null)
                inCallback(true, resData);
        }, true);
    }

    public void RequestProductList(System.Action<bool, ResponseGetProduct> inCallback)
    {
        serverConnect.JsonConnectNew("guild/getProduct", E_ConnectType.Post, new SimpleJson.JsonObject(), (inError, inResultJson) =>
        {
            var resData = JsonUtility.FromJson<ResponseGetProduct>(inResultJson.ToString());

            if (inError != null)
                resData.error = inError;

            if (resData == null || inError.IsError)
            {
                if (inCallback != null)
                    inCallback(false, resData);

                return;
            }

            // The list is copied into a new List only when the reply contains one; a missing list
            // leaves the previously cached product list in place.
            if(resData.product_list != null)
                ManagerSave.Player.mProductList = new List<GuildProductInfo>(resData.product_list);

            //재경제/재보상 시간 갱신
            ManagerSave.Player.GuildInfo.re_reward_time = resData.re_reward_time;
            // The product screen refreshes both timers, while a donation below refreshes only
            // re_product_time.
            ManagerSave.Player.GuildInfo.re_product_time = resData.re_product_time;

            if (inCallback != null)
                inCallback(true, resData);
        }, true);
    }

    public void RequestInvest(int productId, int investType, System.Action<bool, ResponseGetProduct> inCallback)
    {
        SimpleJson.JsonObject jsonObj = new SimpleJson.JsonObject();
        jsonObj.Add("id", productId);
        // The request sends the product id and the donation type as integers under the keys id and
        // type.
        jsonObj.Add("type", investType);

        serverConnect.JsonConnectNew("guild/donations", E_ConnectType.Post, jsonObj, (inError, inResultJson) =>
        {
            var resData = JsonUtility.FromJson<ResponseGetProduct>(inResultJson.ToString());

            if (inError != null)
                resData.error = inError;

            if (resData == null || inError.IsError)
            {
                if (inCallback != null)
                    inCallback(false, resData);

                return;
            }

            if (resData.product_list != null)
                ManagerSave.Player.mProductList = new List<GuildProductInfo>(resData.product_list);

            //재경제/재보상 시간 갱신
            ManagerSave.Player.GuildInfo.re_product_time = resData.re_product_time; ;

            //크리스탈, 코인 변화
            if (inResultJson.ContainsKey("crystal"))
                ManagerSave.Player.PlayerCrystal = resData.crystal;

            // The raw reply is checked for each key because JsonUtility leaves a missing field at
            // its default value. This way an absent crystal or coin key does not overwrite the
            // balance with a false zero.
            if (inResultJson.ContainsKey("coin"))
                ManagerSave.Player.PlayerCoin = resData.coin;

            if (inCallback != null)
                inCallback(true, resData);
        }, true);
    }
    
    /// <summary>
    /// 일일 리워드 받기
    /// </summary>
    public void RequestTodayReward(System.Action<JSONObject> inCallback)
    {
        // The reply is handed to the caller as a raw JSONObject without any success or error
        // check, so the caller decides how to interpret it.
        serverConnect.JsonConnect(E_ConnectKind.Guild, E_ConnectChoose.Guild_Reward, E_ConnectType.Post, new JSONObject(), (_value) =>
        {
            // Every reply is logged at the normal level before the state update, which helps when
            // tracing reward responses.
            ManagerInfo.ValvatecLog("RequestTodayReward", _value, ManagerInfo.LogType.Normal);

            //재경제/재보상 시간 갱신
            if (_value.HasField("re_reward_time"))
                ManagerSave.Player.GuildInfo.re_reward_time = _value.GetStrValue("re_reward_time");

            // Only re_reward_time is updated locally, and only when the reply contains that field;
            // any reward contents are left for the caller to apply.
            if (inCallback != null)
                inCallback(_value);
        }, true);
    }
}
