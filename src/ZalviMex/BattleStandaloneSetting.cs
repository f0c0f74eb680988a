/*
 * Lets a battle run without a server by filling the save and temporary caches from inspector
 * settings. When EnableStandalone is set, Start bypasses tutorials, activates MyManager and waits
 * for the bundle system to initialize. It then starts Setup, which writes the battle, avatars,
 * items, friend, optional PVP opponent and supports in turn, and finally sets ManagerMain.IsReady.
 * GetDropInfoJson builds the drop payload from game data and can be called on its own. OnDestroy
 * clears the tutorial bypass again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BattleSDK;
using GameSDK;
using GameSDK.ResData;
using UtilManager;
using GameSDK.NetworkData;
using SimpleJSON;
using ZalviMex;

namespace ZalviMex
{
    public class BattleStandaloneSetting : MonoBehaviour
    {
        public GameObject MyManager;
        public bool EnableStandalone;
        public eBattleType BattleType;
        public int BattleID = 911011;
        public eBattleDifficulty Difficulty;
        public SupportItem[] Support;
        public PvpOpponent Opponent;
        public string PlayerName;
        /// <summary>
        /// Four party slots; any slot whose ID is 0 or less is skipped.
        /// </summary>
        public AvatarSetting[] MyAvatar = new AvatarSetting[4];
        public AvatarSetting MyFriend = new AvatarSetting();

        [Serializable]
        public class ItemSetting
        {
            public int ID;
            /// <summary>
            /// Default stack size for a configured item.
            /// </summary>
            public int Count = 99;
        }

        /// <summary>
        /// Five item slots; an ID of 0 marks an empty slot.
        /// </summary>
        public ItemSetting[] MyItem = new ItemSetting[5];

        //------------------------------------------------------------------------------------------
        void OnDestroy()
        {
            MyAvatar = null;
            MyItem = null;

            // Undoes the bypass only when Start would have applied it.
            if (EnableStandalone)
            {
                DebugTutorialMenu.ClearPassAll();
            }
        }

        //------------------------------------------------------------------------------------------
        IEnumerator Start()
        {
            if (!EnableStandalone)
            {
                yield break;
            }

            if (EnableStandalone)
            {
                DebugTutorialMenu.ByPassAll();
            }

            if (MyManager != null)
            {
                MyManager.SetActive(true);
            }

            yield return new WaitForEndOfFrame();

            // Game data must be loaded before Setup reads battle info from it, so bundle
            // initialization is awaited first.
            yield return StartCoroutine(ManagerBundle.GameBundle.Initialize());

            // Setup is not awaited: Start finishes, and IsReady becomes true a frame later when
            // Setup completes.
            StartCoroutine(Setup());
            yield return null;
        }

        //------------------------------------------------------------------------------------------
        IEnumerator Setup()
        {
            yield return new WaitForEndOfFrame();

            // SetupBattle runs before SetupAvatar, so GetDropInfoJson reads
            // ManagerSave.Player.Characters before this component writes its avatars into the
            // save.
            SetupBattle();
            SetupAvatar();
            SetupItem();
            SetupFriend();
            SetupPvp();
            SetupSupport();


            // Set last, after every cache above has been written.
            ManagerMain.IsReady = true;
            yield break;
        }

        void SetupBattle()
        {
            // Caches the battle with the configured id and difficulty, then begins it with the
            // drop payload built locally by GetDropInfoJson.
            ManagerTempInfo.Temp.NewBattleCache.Setup(0, BattleID, Difficulty, true, string.Empty);
            ManagerTempInfo.Temp.NewBattleCache.BattleBeginCache(GetDropInfoJson(BattleID, Difficulty));
        }

        /// <summary>
        /// 封裝獲取掉落物品接口數據
        /// </summary>
        public static JSONObject GetDropInfoJson(int battleID, eBattleDifficulty inType)
        {
            unitBattleInfo battleInfo = ManagerData.GameData.GetNewBattleInfo(battleID, inType);

            JSONObject jsonData = new JSONObject();
            JSONObject giveInfo = new JSONObject(JSONObject.Type.ARRAY);
            JSONObject rewardData = new JSONObject();

            //組裝掉落數據
            int givegiftCount = 0;
            // Gifts with Chances of 0 or less are left out; with three gifts of which one has
            // chance 0, two arrays are added and reward_count is 2.
            for (int i = 0; i < battleInfo.GiftList.Count; i++)
            {
                //战斗掉落机率为0，则不可能掉落该物品，不进行封装处理
                if (battleInfo.GiftList[i].Chances <= 0)
                {
                    continue;
                }
                JSONObject tempCharacter = new JSONObject(JSONObject.Type.ARRAY);
                // Each gift becomes a positional array of kind, id and count, so readers access
                // its values by index.
                tempCharacter.Add((int)battleInfo.GiftList[i].GiftKind);
                tempCharacter.Add(battleInfo.GiftList[i].GiftID);
                tempCharacter.Add(battleInfo.GiftList[i].GiftCount);
                giveInfo.Add(tempCharacter);
                givegiftCount++;
            }
            rewardData.AddField("info", giveInfo);

            //角色經驗: 單機不加經驗, 以目前經驗封裝
            JSONObject characters = new JSONObject(JSONObject.Type.ARRAY);
            // Exp and total exp are the current values, so the payload grants no experience.
            foreach (unitCharacter character in ManagerSave.Player.Characters)
            {
                JSONObject tempCharacter = new JSONObject();
                tempCharacter.AddField("character_id", character.DataID);
                tempCharacter.AddField("character_level", character.Level);
                tempCharacter.AddField("character_exp", character.Exp);
                tempCharacter.AddField("character_allexp", character.TotalExp);
                tempCharacter.AddField("character_equip", character.EquipUUID);
                characters.Add(tempCharacter);
            }

            //封装返回json
            jsonData.AddField("reward_count", givegiftCount);
            // The same giveInfo object appears both here and under reward.info.
            jsonData.AddField("give_info", giveInfo);
            jsonData.AddField("reward", rewardData);
            jsonData.AddField("characters", characters);
            
            return jsonData;
        }

        void SetupAvatar()
        {
            // A single payload holds the characters, teams and equips arrays and is later passed
            // to SetCharacters, SetTeams and SetEquips.
            JSONObject characters = new JSONObject();
            characters.AddField("characters", new JSONObject(JSONObject.Type.ARRAY));
            characters.AddField("teams", new JSONObject(JSONObject.Type.ARRAY));
            characters.AddField("equips", new JSONObject(JSONObject.Type.ARRAY));

            //enter formation-1
            characters["teams"].Add(new JSONObject(JSONObject.Type.ARRAY));
            // Three team lists, each of which later receives every configured avatar.
            characters["teams"].Add(new JSONObject(JSONObject.Type.ARRAY));
            characters["teams"].Add(new JSONObject(JSONObject.Type.ARRAY));

            ZalviMex.NetworkData.TeamsData battleTeam = new ZalviMex.NetworkData.TeamsData();

            for (int i = 0; i < MyAvatar.Length; i++)
            {
                AvatarSetting avatar = MyAvatar[i];
                if (avatar.ID <= 0)
                {
                    continue;
                }

                JSONObject tempEle = new JSONObject();
                tempEle.AddField("character_id", avatar.ID);
                tempEle.AddField("character_level", avatar.Level);

                tempEle.AddField("character_exp", 0);
                tempEle.AddField("character_equip", avatar.EquipID.ToString());

                int friendShipKind = avatar.FriendShipRank;
                // Maps FriendShipRank to a mood value: 2 or more gives 21, 1 gives 20, and
                // anything lower gives 10.
                int mood = friendShipKind >= 2 ? 21 : friendShipKind >= 1 ? 20 : 10;
                tempEle.AddField("character_mood", mood);

                tempEle.AddField("character_rank_skill", new JSONObject(JSONObject.Type.ARRAY));
                for (int j = 0; j < avatar.SkillLv.Count; j++)
                {
                    // Skill levels are clamped to the range 0 to 4, so 6 is stored as 4 and -1 as
                    // 0.
                    int skillLv = Mathf.Clamp(avatar.SkillLv[j], 0, 4);
                    tempEle["character_rank_skill"].Add(skillLv);
                }

                tempEle.AddField("character_rank_lv", 777);
                tempEle.AddField("cosplay", avatar.CosplayId);

                characters["characters"].Add(tempEle);

                //enter formation-2
                for (int teamIndex = 0; teamIndex < 3; teamIndex++)
                {
                    // Every configured avatar joins all three teams, in slot order.
                    characters["teams"][teamIndex].Add(avatar.ID);
                }

                //enter formation-3
                if (avatar.EquipID > 0)
                {
                    // An equipment entry is written only for a positive EquipID; its uuid is the
                    // id as a string, matching character_equip above.
                    JSONObject tempEquip = new JSONObject();
                    tempEquip.AddField("equip_id", avatar.EquipID);
                    tempEquip.AddField("equip_uuid", avatar.EquipID.ToString());
                    tempEquip.AddField("equip_characterid", avatar.ID);
                    tempEquip.AddField("equip_level", avatar.EquipLevel);
                    tempEquip.AddField("equip_exp", 0);
                    tempEquip.AddField("equip_allexp", 0);
                    characters["equips"].Add(tempEquip);
                }
                // Uses the slot index i, so an empty slot leaves its member at the value TeamsData
                // starts with; members needs at least MyAvatar.Length entries.
                battleTeam.battle_teams[0].members[i] = avatar.ID;
            }

            ManagerSave.Player.PlayerTeams.SetValue(battleTeam);
            ManagerSave.GameSave.SetCharacters(characters);
            ManagerSave.GameSave.SetTeams(characters);
            // The PvP teams are given the same team value as the main team.
            ManagerSave.Player.PvpTeams = ManagerSave.Player.PlayerTeams;
            ManagerSave.GameSave.SetEquips(characters);

        }

        void SetupItem()
        {
            JSONObject json = new JSONObject();
            // Sized to MyItem so that each item id stays at its slot index; empty slots remain
            // null.
            string[] usingItemArray = new string[MyItem.Length];

            json.AddField("items", new JSONObject(JSONObject.Type.ARRAY));
            for (int i = 0; i < MyItem.Length; i++)
            {
                if (MyItem[i].ID == 0)
                {
                    continue;
                }

                JSONObject ele = new JSONObject();
                ele.AddField("item_id", MyItem[i].ID);
                // The uuid is the item id as text, giving one stack per id.
                ele.AddField("item_uuid", MyItem[i].ID.ToString());
                ele.AddField("item_count", MyItem[i].Count);
                json["items"].Add(ele);

                usingItemArray[i] = MyItem[i].ID.ToString();
            }

            ManagerSave.GameSave.SetItems(json);
            ManagerSave.Player.UsingItems = usingItemArray;
        }

        void SetupFriend()
        {
            ManagerTempInfo.Temp.NewBattleCache.FriendCache.ItsID = MyFriend.ID;
            ManagerTempInfo.Temp.NewBattleCache.FriendCache.ItsLevel = MyFriend.Level;
            ManagerTempInfo.Temp.NewBattleCache.FriendCache.EquipID = MyFriend.EquipID;
            ManagerTempInfo.Temp.NewBattleCache.FriendCache.EquipLevel = MyFriend.EquipLevel;

            int rank = MyFriend.FriendShipRank;
            // Uses the same rank-to-mood mapping as the party avatars; the friend's skill levels
            // are copied without the 0 to 4 clamp.
            int mood = rank >= 2 ? 21 : rank >= 1 ? 20 : 10;
            ManagerTempInfo.Temp.NewBattleCache.FriendCache.FriendShip = mood;
            ManagerTempInfo.Temp.NewBattleCache.FriendCache.FriendSkillLv = MyFriend.SkillLv.ToArray();
        }

        void SetupSupport()
        {
            List<SupportItem> list = ManagerTempInfo.Temp.NewBattleCache.SupportList;
            // Cleared first so the list holds only the configured supports.
            list.Clear();
            for (int i = 0; i < Support.Length; i++)
            {
                list.Add(Support[i]);
            }
        }

        void SetupPvp()
        {
            // Only PVP battles get an opponent, a player name and PvP info.
            if (BattleType != eBattleType.PVP)
            {
                return;
            }

            ManagerTempInfo.Temp.NewBattleCache.SetupPvp(Opponent);

            ManagerSave.Player.PlayerName = PlayerName;
            // A new PvpInfo replaces any earlier one and is given a fixed score.
            ManagerSave.Player.PvpInfo = new ZalviMex.NetworkData.ResponsePvpInfo();
            ManagerSave.Player.PvpInfo.Score.score = 7777;
        }

        public bool IsStandaloneMode()
        {
            return EnableStandalone;
        }
    }
}
