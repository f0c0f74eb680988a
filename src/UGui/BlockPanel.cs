/*
 * Declares a panel that adds only its prefab path to BaseUiPanel.
 */
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;
using Spine;
using DG.Tweening;

namespace UGui {
    public class BlockPanel : BaseUiPanel {
        public const string Name = "UGuiPrefabs/BlockPanel";
    }
}
