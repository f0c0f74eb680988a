/*
 * Holds scene references for where each side's fighters spawn and stand during battle, plus a
 * movable spawn root. The Init methods fill the spawn and battle position arrays from child
 * objects found by name under the player or enemy group. InverseSpawnPoint and
 * SpawnPointRootMoveNext share the bInverse flag, which turns the root around and flips the sign
 * of each step along x.
 */
using UnityEngine;
using System;

namespace ZalviMex {
    [System.Serializable]
    public class FighterPositionData {
        public Transform SpawnPointRoot;
        public Transform PlayerGroup;
        public Transform EnemyGroup;
        public Transform OtherGroup;
        public Transform[] PlayerSpawnPosition;
        public Transform[] PlayerBattlePosition;
        public Transform[] EnemySpawnPosition;
        public Transform[] EnemyBattlePosition;
        public Transform MiddlePosition;
        public Transform EnemyMiddle;
        public Transform EnemyOutSide;
        public Transform PlayerMiddle;
        public Transform PlayerOutSide;

        /// <summary>
        /// Tracks whether the root has been turned around; it toggles on every InverseSpawnPoint
        /// call, even when SpawnPointRoot is null.
        /// </summary>
        private bool bInverse;

        public float MoveDist = 15f;

        public void InverseSpawnPoint()
        {
            if(SpawnPointRoot != null)
            {
                SpawnPointRoot.Rotate(Vector3.up, 180);
            }

            bInverse = !bInverse;
        }

        public void SetSpawnPointRoot(Vector3 inPosition)
        {
            if(SpawnPointRoot != null)
            {
                SpawnPointRoot.position = inPosition;
            }
        }

        public void SpawnPointRootMoveNext()
        {
            if (SpawnPointRoot != null)
            {
                // Steps the root by MoveDist along world x, backwards while inverted. From x = 10
                // with MoveDist 15 it moves to 25, or to -5 after one inversion.
                SpawnPointRoot.position = new Vector3(SpawnPointRoot.position.x + MoveDist * (bInverse ? -1 : 1), SpawnPointRoot.position.y, SpawnPointRoot.position.z);
            }
        }

        /// <summary>
        /// count picks which battle layout child is read; count 4 looks up "BattlePosition (4)".
        /// The spawn array always gets six slots regardless of count.
        /// </summary>
        public void InitPlayerGroupPosition(int count = 6)
        {
            // Get Spawn position data
            Transform Spawn_Parent = PlayerGroup.FindChild("SpawnPosition");
            // On a missing child the method logs and returns before touching either array, so
            // earlier positions stay in place.
            if (Spawn_Parent == null)
            {
                Debug.LogError("Initialize fighter position data failed: could not find gameobject");
                return;
            }

            Transform Battle_Parent = PlayerGroup.FindChild("BattlePosition (" + count + ")");
            if (Battle_Parent == null)
            {
                Debug.LogError("Initialize fighter position data failed: could not find gameobject");
                return;
            }

            // Slots are assigned by sibling order, so slot i holds the i-th child of
            // SpawnPosition.
            PlayerSpawnPosition = new Transform[6];
            for (int i = 0; i < Spawn_Parent.childCount; i++)
            {
                PlayerSpawnPosition[i] = Spawn_Parent.GetChild(i);
            }

            PlayerBattlePosition = new Transform[count];
            for (int i = 0; i < Battle_Parent.childCount; i++)
            {
                PlayerBattlePosition[i] = Battle_Parent.GetChild(i);
            }
        }

        /// <summary>
        /// Mirrors InitPlayerGroupPosition for the enemy side, reading the same child names under
        /// EnemyGroup and filling the enemy arrays in sibling order.
        /// </summary>
        public void InitEnemyGroupPosition(int count = 6)
        {
            // Get Spawn position data
            Transform Spawn_Parent = EnemyGroup.FindChild("SpawnPosition");
            if (Spawn_Parent == null)
            {
                Debug.LogError("Initialize fighter position data failed: could not find gameobject");
                return;
            }

            Transform Battle_Parent = EnemyGroup.FindChild("BattlePosition (" + count + ")");
            if (Battle_Parent == null)
            {
                Debug.LogError("Initialize fighter position data failed: could not find gameobject");
                return;
            }

            EnemySpawnPosition = new Transform[6];
            for (int i = 0; i < Spawn_Parent.childCount; i++)
            {
                EnemySpawnPosition[i] = Spawn_Parent.GetChild(i);
            }

            EnemyBattlePosition = new Transform[count];
            for (int i = 0; i < Battle_Parent.childCount; i++)
            {
                EnemyBattlePosition[i] = Battle_Parent.GetChild(i);
            }
        }
    }
}
