/*
 * Drives a row of icon sprites that slide and scale in or out by name. Awake caches each icon's
 * TweenPosition and TweenScale components, and PlayAnim plays them all forward to show an icon or
 * in reverse to hide it. ShowBtnsUI toggles icons and tracks the open one in _curIcon. ChangeIcon
 * finds two icons by the last character of their names and swaps their local positions with
 * DOTween after a one-second delay.
 */
using UnityEngine;
using System.Collections;
using System;
using DG.Tweening;

public class ActionUI : MonoBehaviour {

    /// <summary>
    /// Icon whose tweens were last played forward by ShowBtnsUI, or null after the same icon is
    /// toggled off. DisAppearAll reverses its tweens but does not clear this field.
    /// </summary>
    private IconObj _curIcon;

    [Serializable]
    public class IconObj { 
        public UISprite Icon;

        [HideInInspector]
        public TweenPosition[] _posTweens;
        [HideInInspector]
        public TweenScale[] _scaleTweens;
    }

    /// <summary>
    /// Defaults to six slots, but the Inspector can resize it. Every entry's Icon must be assigned
    /// before Awake, because InitTweens reads it without a null check.
    /// </summary>
    public IconObj[] Icons = new IconObj[6];

    void Awake() {
        InitTweens();
    }

    void InitTweens() {
        for (int i = 0; i < Icons.Length; i++)
        {
            var _root = Icons[i].Icon.gameObject;
            // GetComponentsInChildren includes components on the icon's own GameObject, so tweens
            // on the root and on its children are all driven together.
            Icons[i]._posTweens = _root.GetComponentsInChildren<TweenPosition>();
            Icons[i]._scaleTweens = _root.GetComponentsInChildren<TweenScale>();
        }
    }

	void Start () {
        StartCoroutine(Init());
	}

    IEnumerator Init() {
        yield return 0;
    }

    /// <summary>
    /// If the named icon is already open, it is hidden and cleared. Otherwise the open icon is
    /// hidden and the match is shown. If no icon has that name, _curIcon still refers to the icon
    /// that was just hidden.
    /// </summary>
    public void ShowBtnsUI(string _name) {
        if (_curIcon != null)
        {
            if (_name.Equals(_curIcon.Icon.name))
            {
                PlayAnim(_curIcon, false);
                _curIcon = null;
                return;

            }
            else
            {
                PlayAnim(_curIcon, false);
            }

        }

        foreach (var _icon in Icons)
        {
            if (_icon.Icon.name.Equals(_name))
            {
                _curIcon = _icon;
                PlayAnim(_curIcon, true);
                break;
            }
            
        }
    }

    /// <summary>
    /// A forward play is the show animation and a reverse play is the hide animation, applied to
    /// every cached position and scale tween.
    /// </summary>
    void PlayAnim(IconObj _obj, bool _isAppear) {
        var dele = _isAppear;
        switch (dele) { 
            case false:
                {
                    foreach (var _pos in _obj._posTweens)
                    {
                        _pos.PlayReverse();
                    }
                    foreach (var _scale in _obj._scaleTweens)
                    {
                        _scale.PlayReverse();
                    }
                    break;
                }
            case true:
                {
                    foreach (var _pos in _obj._posTweens)
                    {
                        _pos.PlayForward();
                    }
                    foreach (var _scale in _obj._scaleTweens)
                    {
                        _scale.PlayForward();
                    }
                    break;
                }
        }
    }

    public void DisAppearAll() {
        if (_curIcon == null)
        {
            return;
        }
        PlayAnim(_curIcon, false);
    }
    /// <summary>
    /// Change the icon,  A to B
    /// in &out Position
    /// </summary>
    public void ChangeIcon(string _A, string _B) {

        Transform _objA = null;
        Transform _objB = null;
        foreach (var _icon in Icons)
        {
            string _name = _icon.Icon.name;
            // Only the final character of each name is compared. For example, "Icon3" and "Slot3"
            // both match an icon named "Btn3". The loop stops as soon as both icons are found.
            string _a = _A.Substring(_A.Length - 1);
            string _b = _B.Substring(_B.Length -1);
            if ((_name.Substring(_name.Length -1)) == _a)
            {
                _objA = _icon.Icon.transform;
                if (_objB != null)
                {
                    break;
                }
            }
            if ((_name.Substring(_name.Length - 1)) == _b)
            {
                _objB = _icon.Icon.transform;
                if (_objA != null)
                {
                    break;
                }
            }

        }
        StartCoroutine(ExchangePos(_objA, _objB));
    }

    IEnumerator ExchangePos(Transform _A, Transform _B) {
        // Both start positions are captured before the wait, so each icon moves to the spot the
        // other held when the swap was requested.
        Vector3 _posA = _A.localPosition;
        Vector3 _posB = _B.localPosition;

        yield return new WaitForSeconds(1);

        // Each move runs for 0.75 seconds with an InBack ease, and the two tweens run at the same
        // time.
        DOTween.To(()=> _A.localPosition, x=> _A.localPosition = x, _posB, .75f).SetEase(Ease.InBack);
        DOTween.To(()=>_B.localPosition, x=>_B.localPosition = x, _posA, .75f).SetEase(Ease.InBack);
     
    
    }

}
