/*
 * Sends character summon, training and interaction requests to the server through a shared
 * baseConnect and reports each result to an optional callback. Each request serializes a typed
 * request object, posts it with JsonConnectNew, deserializes the typed reply, and reports failure
 * when the network error is set or the reply could not be read. Only the interaction reply is also
 * applied locally. Its counters, reset times, the character's mood, level and experience, and any
 * reward are written into ManagerSave.Player, and then analytics events are logged and the
 * callback runs. Init must run before any request, because every request goes through the static
 * connection it sets.
 */
using System;
using UnityEngine;
using Obrivel;
using ZalviMex;
using ZalviMex.NetworkData;
using SimpleJson;
using Util;

public class ConnectCharacter : MonoBehaviour {

    /// <summary>
    /// Static, so every ConnectCharacter instance shares it; it stays null until Init runs, and the
    /// last Init call decides which component all requests use.
    /// </summary>
    private static baseConnect serverConnect;

    public void Init()
    {
        // GetComponent returns null when this GameObject has no baseConnect, and later requests
        // would then fail on a null reference.
        serverConnect = gameObject.GetComponent<baseConnect>();
    }

    public void RequestSummonCharacter(int inCharacterId, Action<bool, ResponseSummonCharacter> inCallback)
    {
        var data = new RequestSummonCharacter()
        {
            id = inCharacterId,
        };
        JsonObject json = JsonSerializer.s_JsonSerializer.SerializeToJson(data);

        serverConnect.JsonConnectNew("revision/makeBadge", E_ConnectType.Post, json,
        (NetworkError inError, JsonObject inResultJson) =>
        {
            // The reply is deserialized before the error check, so on failure the callback
            // receives whatever deserialization produced, which may be null.
            var responseData = JsonSerializer.s_JsonSerializer.Deserialize<ResponseSummonCharacter>(inResultJson);
            if (responseData == null || inError.IsError)
            {
                if (inCallback != null)
                    inCallback(false, responseData);
                return;
            }
  
            if (inCallback != null)
                inCallback(true, responseData);
        }, true);
    }

    public void RequestTrainingCharacter(int inCharacterId, Action<bool, ResponseTrainingCharacter> inCallback)
    {
        var data = new RequestTrainingCharacter()
        {
            id = inCharacterId,
        };
        JsonObject json = JsonSerializer.s_JsonSerializer.SerializeToJson(data);

        serverConnect.JsonConnectNew("character/teaching", E_ConnectType.Post, json,
        (NetworkError inError, JsonObject inResultJson) =>
        {
            var responseData = JsonSerializer.s_JsonSerializer.Deserialize<ResponseTrainingCharacter>(inResultJson);
            if (responseData == null || inError.IsError)
            {
                if (inCallback != null)
                    inCallback(false, responseData);
                return;
            }

            if (inCallback != null)
                inCallback(true, responseData);
        }, true);
    }

    public void RequestInteractive(EInteractiveAction inAction, unitCharacter inTarget, int inScore, Action<bool, ResponseInteractive> inCallback)
    {
        // inTarget is dereferenced here, so it must not be null; the reply names the character
        // again, and the local update below looks up that id rather than using inTarget.
        var data = new ReqeustInteractive()
        {
            action = (int)inAction,
            character_id = inTarget.DataID,
            score = inScore
        };
        JsonObject json = JsonSerializer.s_JsonSerializer.SerializeToJson(data);

        serverConnect.JsonConnectNew("character/interactive", E_ConnectType.Post, json,
        (NetworkError inError, JsonObject inResultJson) =>
        {
            var to = JsonSerializer.s_JsonSerializer.Deserialize<ResponseInteractive>(inResultJson);
            if (to == null || inError.IsError)
            {
                if (inCallback != null)
                    inCallback(false, to);
                return;
            }

            // Both stay None for any action other than Walk, Feed or Award, and AmountDiff is then
            // left unset.
            ePetAction petAction = ePetAction.None;
            ePetAction petActionReward = ePetAction.None;
            switch(to.Action)
            {
                case EInteractiveAction.Walk:
                    // The diff is taken before the saved count is overwritten: a saved WalkCount
                    // of 3 and a reply amount of 5 give AmountDiff 2.
                    to.AmountDiff = to.amount - ManagerSave.Player.InteractiveData.WalkCount;
                    ManagerSave.Player.UpdateWalkCount(to.amount);
                    ManagerSave.Player.InteractiveData.SetWalkCdTime(to.time);
                    petAction = ePetAction.DoWalk;
                    petActionReward = ePetAction.WalkReward;
                    break;
                case EInteractiveAction.Feed:
                    to.AmountDiff = to.amount - ManagerSave.Player.InteractiveData.FeedCount;
                    ManagerSave.Player.UpdateFeedCount(to.amount);
                    petAction = ePetAction.DoFeed;
                    petActionReward = ePetAction.FeedReward;
                    break;
                case EInteractiveAction.Award:
                    to.AmountDiff = to.amount - ManagerSave.Player.InteractiveData.AwardCount;
                    ManagerSave.Player.UpdateAwardCount(to.amount);
                    petAction = ePetAction.DoAward;
                    petActionReward = ePetAction.AwardReward;
                    break;
            }
            // The reset time is stored for every successful reply, whatever the action.
            ManagerSave.Player.InteractiveData.SetResetTime(to.retime);

            // If the character is not found locally, the mood, level and experience diffs keep
            // their default values and GALog logs nothing.
            unitCharacter target = ManagerSave.Player.FindCharacter(to.character_id);
            if (target != null)
            {
                // Each diff is computed before its field is overwritten, so it measures this
                // interaction's change: local mood 60 and reply mood 65 give MoodDiff 5.
                to.MoodDiff = to.character_mood - target.MoodValue;
                target.MoodValue = to.character_mood;
                to.LevelDiff = to.character_lv - target.Level;
                target.Level = to.character_lv;
                to.TotalExpDiff = to.character_totalexp - target.TotalExp;
                target.TotalExp = to.character_totalexp;
                target.Exp = to.character_exp;

                Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Pet.ToString(), petAction.ToString(), target.Name, to.amount);
            }

            // The reward is logged under the reward action chosen above, for example WalkReward
            // after a walk.
            if (to.reward != null)
            {
                ManagerSave.Player.UpdateReward(
                       to.reward,
                       new LogParam()
                       {
                           Event = string.Empty,
                           Action = petActionReward.ToString(),
                           Label = string.Empty,
                           Value = 0
                       }
                   );
            }

            // Runs after the local update because it reads the diffs stored on the reply.
            GALog(petAction, to, target);

            if (inCallback != null)
                inCallback(true, to);
        }, true);
    }

    /// <summary>
    /// Logs experience and mood gain events for one interaction. Nothing is logged unless total
    /// experience rose, and the mood event also needs a rise in mood. For example, a feed with
    /// TotalExpDiff 40 and MoodDiff 0 sends one GetFeedExp event with value 40.
    /// </summary>
    private void GALog(ePetAction inAction, ResponseInteractive inResponse, unitCharacter inCharacter)
    {
        if (inCharacter == null)
            return;
        if (inResponse.TotalExpDiff > 0)
        {
            // These award names remain for any action the switch below does not match.
            ePetAction petActionExp = ePetAction.GetAwardExp;
            ePetAction petActionMood = ePetAction.GetAwardMood;
            switch (inResponse.Action)
            {
                case EInteractiveAction.Walk:
                    petActionExp = ePetAction.GetWalkExp;
                    petActionMood = ePetAction.GetWalkMood;
                    break;
                case EInteractiveAction.Feed:
                    petActionExp = ePetAction.GetFeedExp;
                    petActionMood = ePetAction.GetFeedMood;
                    break;
                case EInteractiveAction.Award:
                    petActionExp = ePetAction.GetAwardExp;
                    petActionMood = ePetAction.GetAwardMood;
                    break;
            }

            if (inResponse.TotalExpDiff > 0)
                Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Pet.ToString(), petActionExp.ToString(), inCharacter.Name, inResponse.TotalExpDiff);
            if (inResponse.MoodDiff > 0)
                Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Pet.ToString(), petActionMood.ToString(), inCharacter.Name, inResponse.MoodDiff);
        }
	}
}
