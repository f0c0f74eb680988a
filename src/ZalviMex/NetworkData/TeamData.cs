/*
 * Describes battle and pet team setups sent to and from the server. TeamData turns raw team rows
 * into jagged arrays. TeamsData holds three BattleTeamData and the index of the selected one. Each
 * team keeps fixed member slots, where 0 means empty, and stores its leader as a slot index.
 * Mutating calls set SelfDirty, constructors and SetValue clear it, and TeamsData.IsDirty combines
 * its own flag with the three teams' flags. PetTeamData applies the same slot rules to eight pet
 * slots.
 */
namespace ZalviMex.NetworkData
{
    using System.Collections.Generic;
    using System.Linq;
    using System;

    public class TeamData
    {
        public const int MemberCount = 4;
        public const int BattleTeamCount = 3;
        public int team_index;
        public List<List<int>> team_info;

        public int[][] ToTeamsArray()
        {
            // Needs at least four rows in team_info. The first three arrays are cut or padded with
            // zeros to four entries, while the fourth keeps its own length. Example: a row {5, 7}
            // becomes {5, 7, 0, 0}.
            int[][] buf =
            {
                team_info[0].ToArray(),
                team_info[1].ToArray(),
                team_info[2].ToArray(),
                team_info[3].ToArray()
            };
            for (int loop = 0; loop < BattleTeamCount; loop++)
            {
                Array.Resize<int>(ref buf[loop], 4);
            }

            return buf;
        }
    }

    public class TeamsData
    {
        public const int BattleTeamCount = 3;

        public int team_index; // 預設 : 0 (戰鬥隊伍target)
        public List<BattleTeamData> battle_teams; // 戰鬥隊伍中的 : 隊長 + 隊伍(固定參照 extractCharacter_active)

        /// <summary>
        /// A new setup has three teams of four empty slots and is not dirty.
        /// </summary>
        public TeamsData()
        {
            team_index = 0;
            battle_teams = new List<BattleTeamData>{
                new BattleTeamData(),
                new BattleTeamData(),
                new BattleTeamData(),
            };

            SelfDirty = false;
        }

        public TeamsData(TeamsData inOther)
        {
            // Copies through SetValue, so the new object gets its own teams and member lists and
            // starts clean.
            SetValue(inOther);
        }
        public bool SelfDirty { get; protected set; }
        public bool IsDirty
        {
            get
            {
                // Indexes exactly three teams, matching the count that both constructors create.
                return SelfDirty
                   || battle_teams[0].SelfDirty
                   || battle_teams[1].SelfDirty
                   || battle_teams[2].SelfDirty;
            }
        }

        /// <summary>
        /// Each team's Reset goes through the Leader setter, so every team becomes dirty, while
        /// this object's own flag is left as it was.
        /// </summary>
        public void Reset()
        {
            team_index = 0;
            foreach (var team in battle_teams)
            {
                team.Reset();
            }
        }

        public BattleTeamData CurrentTeam
        {
            get
            {
                // The modulo keeps the index within the three teams; for example, team_index 4
                // selects team 1.
                return battle_teams[team_index % BattleTeamCount];
            }
        }

        public int CurrentTeamMemberCount
        {
            get
            {
                return CurrentTeam.members.Count;
            }
        }

        public TeamsData Clone()
        {
            return new TeamsData(this);
        }

        public void SetValue(TeamsData inOther)
        {
            team_index = inOther.team_index;
            // Each team is copied rather than shared, so edits to a clone do not reach the source.
            // The source must have at least three teams.
            battle_teams = new List<BattleTeamData>{ new BattleTeamData(inOther.battle_teams[0]),
                                                     new BattleTeamData(inOther.battle_teams[1]),
                                                     new BattleTeamData(inOther.battle_teams[2]) };
            SelfDirty = false;
        }

        public void SetCurrentTeam(int inIndex)
        {
            // The equality check uses the raw argument before the modulo. Passing 3 while on team
            // 0 therefore stores 0 again but still marks the setup dirty.
            if (team_index == inIndex) { return; }
            team_index = inIndex % BattleTeamCount;
            SelfDirty = true;
        }
    }

    //--------------------------------------------------------------
    public class BattleTeamData
    {
        public const int MemberCount = 4;
        /// <summary>
        /// Holds a slot index into members, not a character id; LeaderId resolves it to the id in
        /// that slot.
        /// </summary>
        public int leader; // 隊長
        public List<int> members; // 隊員

        public BattleTeamData()
        {
            members = new List<int>{0,0,0,0};
            SelfDirty = false;
        }

        public BattleTeamData(BattleTeamData inOther)
        {
            leader = inOther.leader;
            members = new List<int>(inOther.members);
            SelfDirty = false;
        }
        public bool SelfDirty { get; protected set; }
        public void Reset()
        {
            // Sets the leader through the property, so the team is marked dirty. It then puts a
            // fixed id in slot 0 and clears the other slots; ResetForTutorial fills three fixed
            // ids instead.
            Leader = 0;
            members = new List<int>{11001,0,0,0};
        }
        public void ResetForTutorial()
        {
            Leader = 0;
            members = new List<int>{11001,12001,13001,0};
        }

        public int Leader
        {
            get { return leader; }
            set
            {
                leader = value;
                SelfDirty = true;
            }
        }

        public int LeaderId
        {
            get
            {
                // Returns 0 when the leader's slot is empty. Leader must lie within the member
                // slots, 0 to 3.
                return members[Leader];
            }
        }

        public bool Contains(int inId)
        {
            return members.Contains(inId);
        }

        public void Remove(int inId)
        {
            // Clears every slot holding the id. The team is marked dirty only when at least one
            // slot matched.
            for (int loop = 0; loop < members.Count; loop++)
            {
                if (members[loop] == inId)
                {
                    members[loop] = 0;
                    SelfDirty = true;
                }
            }
        }

        public bool IsFull
        {
            get
            {
                // Full means every slot is greater than 0. IsEmpty below is the opposite test: no
                // slot is greater than 0.
                foreach (var value in members)
                {
                    if (value <= 0)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void Add(int inSlot, int inId)
        {
            // Writes the id into inSlot and clears any other slot holding the same id, so adding
            // moves a member instead of duplicating it. Example: {5, 7, 0, 0} with Add(2, 5)
            // becomes {0, 7, 5, 0}. The team is marked dirty in every case.
            for (int loop = 0; loop < members.Count; loop++)
            {
                if (loop == inSlot)
                {
                    members[loop] = inId; continue;
                }
                else if (members[loop] == inId)
                {
                    members[loop] = 0; continue;
                }
            }
            SelfDirty = true;
        }

        public List<int> SelectedList
        {
            get
            {
                // A copy with the empty slots dropped, keeping slot order.
                List<int> selects = members.ToList<int>();
                selects.RemoveAll(x => x == 0);
                return selects;
            }
        }

        public bool IsEmpty
        {
            get
            {
                foreach (var value in members)
                {
                    if (value > 0)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
    }
    //--------------------------------------------------------------
    public class PetTeamData
    {
        /// <summary>
        /// Eight slots, where 0 means empty.
        /// </summary>
        public List<int> pets;

        public PetTeamData()
        {
            pets = new List<int>{0,0,0,0,0,0,0,0};
            SelfDirty = false;
        }

        public PetTeamData(PetTeamData inOther)
        {
            pets = new List<int>(inOther.pets);
            SelfDirty = false;
        }

        public bool SelfDirty { get; protected set; }

        public void Remove(int inId)
        {
            // Clears every slot holding the id. The flag is set after the loop whether or not any
            // slot matched.
            for (int loop = 0; loop < pets.Count; loop++)
            {
                if (pets[loop] == inId)
                {
                    pets[loop] = 0;
                    SelfDirty = true;
                }
            }
            SelfDirty = true;
        }

        public void Add(int inSlot, int inId)
        {
            // Same move rule as BattleTeamData.Add, applied across the eight pet slots.
            for (int loop = 0; loop < pets.Count; loop++)
            {
                if (loop == inSlot)
                {
                    pets[loop] = inId; continue;
                }
                else if (pets[loop] == inId)
                {
                    pets[loop] = 0; continue;
                }
            }
            SelfDirty = true;
        }

        public int UsedCount
        {
            get
            {
                // Counts the slots holding an id greater than 0.
                int count = 0;
                foreach (var value in pets)
                {
                    if (value > 0)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        public bool Contains(int inId)
        {
            return pets.Contains(inId);
        }

        public List<int> SelectedList
        {
            get
            {
                List<int> selects = pets.ToList<int>();
                selects.RemoveAll(x => x == 0);
                return selects;
            }
        }
    }

    //--------------------------------------------
    //編輯隊伍
    public class RequestSaveTeamup
    {
        /// <summary>
        /// The whole setup is sent, including all three teams and the selected index; the response
        /// returns the same shape.
        /// </summary>
        public TeamsData teams;
    }

    public class ResponseSaveTeamup
    {
        public NetworkError error;
        public TeamsData teams;
    }



}
