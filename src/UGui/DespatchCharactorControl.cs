/*
 * Places up to one character per slot in CharacterMove and plays Spine animations on the
 * characters picked by a slot bitmask. Refresh builds a DespatchCharactor wrapper for each id.
 * Slot 0 reuses the Character object, each later slot reuses its first child or clones slot 0's
 * object, and unused slots are hidden. Every Play method goes through PlayAnim, which reads
 * DespatchCharactors by index, so Refresh must run first. Refresh clears FinishAnim and
 * SetFinishAnim sets it, and the show panel polls it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;

namespace UGui {
    public class DespatchCharactorControl : MonoBehaviour {
        /// <summary>
        /// Wraps one scene object with the character data that drives it, and caches the loader,
        /// renderer and skeleton components found on that object.
        /// </summary>
        public class DespatchCharactor {
            public SourceLoader CharacterLoader;
            public MeshRenderer CharacterRenderer;
            public SkeletonAnimation CharacterSkeletion;
            public unitCharacter UnitCharacter;
            public GameObject Character;
            public FloatTextCache FloatTextCache;
            public DespatchCharactor(int inCharacterId, GameObject inCharacter) {
                // Uses the player's own record when the id is owned; otherwise it builds a fresh
                // unitCharacter from the id so the art source can still be resolved.
                this.UnitCharacter = ManagerSave.Player.FindCharacter(inCharacterId);
                if (this.UnitCharacter == null) {
                    this.UnitCharacter = new unitCharacter();
                    this.UnitCharacter.SetData(inCharacterId);
                }
                this.Character = inCharacter;
                this.CharacterLoader = this.Character.GetComponent<SourceLoader>();
                this.CharacterRenderer = this.Character.GetComponent<MeshRenderer>();
                this.CharacterSkeletion = this.Character.GetComponent<SkeletonAnimation>();
                var artsource = unitCharacterHelper.CosplayArtSource(this.UnitCharacter);
                this.CharacterLoader.SetLoader(SourceLoader.E_SourceType.SpineData, artsource.Module.SpineName, artsource.Module.SkinName);

                // Forces the x scale positive, so a reused or cloned object that was left mirrored
                // faces the default way again, e.g. -1.5 becomes 1.5.
                Vector3 scale = this.CharacterLoader.transform.localScale;
                scale.x = Mathf.Abs(scale.x);
                this.CharacterLoader.transform.localScale = scale;
            }
        }
        public Transform[] CharacterMove;
        public GameObject Character;
        public List<DespatchCharactor> DespatchCharactors = new List<DespatchCharactor>();
        public bool FinishAnim { get; protected set; }

        public void Refresh(List<int> inCharacterIds) {
            this.DespatchCharactors.Clear();
            // The number of filled slots is the smaller of ids and slots; with 5 ids and 3 slots,
            // only the first 3 ids are shown and the rest are ignored.
            int max = inCharacterIds.Count < this.CharacterMove.Length ? inCharacterIds.Count : this.CharacterMove.Length;
            int i = 0;
            for (; i < max; i++) {
                DespatchCharactor character;
                if (i == 0)
                    character = new DespatchCharactor(inCharacterIds[i], this.Character);
                else {
                    // Cloning reads DespatchCharactors[0], which already exists because slot 0 is
                    // built first in this same loop.
                    character = new DespatchCharactor(inCharacterIds[i], this.CharacterMove[i].childCount == 0 ? GameObject.Instantiate(this.DespatchCharactors[0].Character) : this.CharacterMove[i].GetChild(0).gameObject);
                }
                // Passing false keeps the object's local transform values relative to the slot
                // instead of preserving its world placement.
                character.Character.transform.SetParent(this.CharacterMove[i], false);
                this.DespatchCharactors.Add(character);
                UIHelper.SetActive(this.CharacterMove[i].gameObject, true);
            }
            // Continues from i = max, so every slot without an id is hidden.
            for (; i < this.CharacterMove.Length; i++) {
                UIHelper.SetActive(this.CharacterMove[i].gameObject, false);
            }

            // Reset so that a caller waiting on FinishAnim waits for the new playback, not the
            // previous one.
            this.FinishAnim = false;
        }


        /// <summary>
        /// Sets the flag that DespatchShowPanel.ProcessShow polls to end its wait loop.
        /// </summary>
        public void SetFinishAnim() {
            this.FinishAnim = true;
        }

        /// <summary>
        /// Bit 0 selects slot 0, bit 1 slot 1 and bit 2 slot 2; e.g. 5 (binary 101) selects slots 0
        /// and 2. Slots whose objects are inactive are skipped even when their bit is set.
        /// </summary>
        private void PlayAnim(int inInt, E_Anim inAnim) {
            List<DespatchCharactor> list = new List<DespatchCharactor>();
            if ((inInt & 1) == 1 && UIHelper.GetActive(this.CharacterMove[0].gameObject)) list.Add(this.DespatchCharactors[0]);
            if ((inInt & 2) == 2 && UIHelper.GetActive(this.CharacterMove[1].gameObject)) list.Add(this.DespatchCharactors[1]);
            if ((inInt & 4) == 4 && UIHelper.GetActive(this.CharacterMove[2].gameObject)) list.Add(this.DespatchCharactors[2]);

            foreach (DespatchCharactor charactor in list) {
                // Cat creatures play Daze2 in place of Daze1.
                if (inAnim == E_Anim.Daze1 && charactor.UnitCharacter.CreatureType == eCreatureType.Cat) {
                    charactor.CharacterSkeletion.PlayAnim(E_Anim.Daze2.ToString(), 1f, false);
                }
                else {
                    // The boolean argument is true only for Run, Walk and Weak; every other
                    // animation passes false.
                    charactor.CharacterSkeletion.PlayAnim(inAnim.ToString(), 1f, inAnim == E_Anim.Run || inAnim == E_Anim.Walk || inAnim == E_Anim.Weak);
                }
            }
        }

        /// <summary>
        /// Every Play wrapper passes the same slot bitmask through to PlayAnim.
        /// </summary>
        public void PlayWalk(int inInt) {
            this.PlayAnim(inInt, E_Anim.Walk);
        }
        public void PlayRun(int inInt) {
            this.PlayAnim(inInt, E_Anim.Run);
        }
        public void PlayDaze(int inInt) {
            this.PlayAnim(inInt, E_Anim.Daze1);
        }

        public void PlaySit(int inInt) {
            this.PlayAnim(inInt, E_Anim.Sit);
        }
        public void PlaySkill2(int inInt) {
            this.PlayAnim(inInt, E_Anim.Skill_02);
        }
        public void PlayWin(int inInt) {
            this.PlayAnim(inInt, E_Anim.Win);
        }
        public void PlayBuff(int inInt) {
            this.PlayAnim(inInt, E_Anim.Buff);
        }
        public void PlayWeak(int inInt) {
            this.PlayAnim(inInt, E_Anim.Weak);
        }
        public void PlayIdle(int inInt) {
            this.PlayAnim(inInt, E_Anim.Idle);
        }
    }
}
