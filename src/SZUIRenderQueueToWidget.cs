/*
 * Every frame, including in the editor, sets this renderer's shared material render queue to its
 * widget's draw-call queue plus rendererQOffset. If no widget is assigned, it looks for one on the
 * same object.
 */
using UnityEngine;

[ExecuteInEditMode()]
internal class SZUIRenderQueueToWidget : MonoBehaviour {

    public UIWidget widget;
    public bool runOnlyOnce;
    public int rendererQOffset = 3000;


    void Update() {
        var r = GetComponent<Renderer>();

        if (widget == null) {
            widget = GetComponent<UIWidget>();
        }

        if (widget != null && widget.drawCall != null && r != null) {
            // With a draw-call queue of 3000 and the default offset of 3000, the material gets
            // 6000; results of 0 or below are skipped.
            var renderQ = widget.drawCall.renderQueue + rendererQOffset;
            if (renderQ > 0)
                r.sharedMaterial.renderQueue = renderQ;
        }
        if (runOnlyOnce && Application.isPlaying) {
            enabled = false;
        }
    }
}
