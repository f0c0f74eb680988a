/*
 * Turns a sprite into a clickable input that runs a stored callback. It also passes drags on the
 * sprite to the event map's scroll controller, so the map can still be dragged when a touch begins
 * on this element. Init must run first: it adds the trigger, stores the callback and resizes the
 * sprite that SetDepth and AddDepth later adjust.
 */
using UnityEngine;
using BattleSDK;
using GameSDK;
using GameSDK.ResData;
using GameSDK.NetworkData;
using System;
using AdvancedInspector;

public class EventInputField : MonoBehaviour
{
    [ReadOnly]
    public UIEventTrigger _trigger;
    public Action Do;

    UIBasicSprite MySprite;
    bool _isDragging = false;
    bool _pressSent = false;

    public void Init(Action _todo, Vector2 _scale)
    {
        _trigger = this.gameObject.AddComponent<UIEventTrigger>();
        Do = _todo;

        // NGUI's EventDelegate finds the handler by its name, so renaming Action would break the
        // click.
        _trigger.onClick.Add(new EventDelegate(this, "Action"));

        MySprite = this.GetComponent<UIBasicSprite>();
        if ( MySprite != null )
        {
            // Scaled sizes are truncated to ints: a width of 101 scaled by 0.5 becomes 50.
            MySprite.width = (int)(MySprite.width * _scale.x);
            MySprite.height = (int)(MySprite.height * _scale.y);
        }
        else
        {
            Debug.LogWarning("EventInputField init failed: no Sprite component");
        }
    }

    public void SetDepth(int inDepth)
    {
        if (MySprite == null)
        {
            return;
        }
        MySprite.depth = inDepth;
    }

    public void AddDepth(int inDepth)
    {
        if (MySprite == null)
        {
            return;
        }
        MySprite.depth += inDepth;
    }

    public void Action()
    {
        if (Do == null)
        {
            return;
        }
        Do();
    }

    #region IM FROM THE ROAD!

    void OnDrag(Vector2 _delta)
    {
        if ( _delta == Vector2.zero )
        { return; }

        if (EventScrollController.Controller == null)
        { return; }

        //解決拖動整張地圖時，一些手指滑動條之類的常駐Input元件不能同時被觸發的問題
        if (!_pressSent)
        {
            // _pressSent ensures the scroll controller gets exactly one press-down per drag, sent
            // before the first delta.
            EventScrollController.Controller.DoPress(true);
            _pressSent = true;
        }
        EventScrollController.Controller.DoDrag(_delta);
        _isDragging = true;
    }

    void OnPress(bool _isDown)
    {
        if ( !_isDragging )
        { return; }

        if (EventScrollController.Controller == null)
        { return; }

        //解決拖動整張地圖時，一些手指滑動條之類的常駐Input元件不能同時被觸發的問題
        if (!_isDown)
        {
            // A release ends the forwarded drag only when a drag was actually forwarded; a plain
            // tap never reaches the controller.
            EventScrollController.Controller.DoPress(false);
            _pressSent = false;
            _isDragging = false;
        }
    }

    #endregion
}
