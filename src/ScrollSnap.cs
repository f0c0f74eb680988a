/*
 * Makes a horizontal ScrollRect settle on whole pages: when a drag ends, the normalized position
 * is rounded to the nearest page, SnapToIndex turns that page into a 0..1 target and raises
 * OnRelease, and Update eases the scroll there, raising OnLerpComplete on arrival; a new drag
 * cancels the easing.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary> 左右分頁的 ScrollRect：放開時吸到最近的一頁，滑到定位後通知 </summary>
[RequireComponent(typeof(ScrollRect))]
public class ScrollSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    [Serializable]
    public class PageEvent : UnityEvent<int> { }

    public int PageCount = 2;
    public float LerpSpeed = 3f;
    public UnityEvent OnDragStart = new UnityEvent();
    public PageEvent OnRelease = new PageEvent();
    public UnityEvent OnLerpComplete = new UnityEvent();

    private ScrollRect _scroll;
    private float _target;
    private bool _lerping;

    private ScrollRect Scroll { get { return _scroll ?? (_scroll = GetComponent<ScrollRect>()); } }

    public void SnapToIndex(int inIndex)
    {
        OnRelease.Invoke(inIndex);
        // Page to position: with PageCount 3, page 1 gives 1/2 = 0.5; a single page always targets
        // 0.
        _target = PageCount > 1 ? (float)inIndex / (PageCount - 1) : 0f;
        _lerping = true;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        _lerping = false;
        OnDragStart.Invoke();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Rounding example: at position 0.6 with 3 pages, 0.6 * 2 = 1.2 rounds to page 1.
        SnapToIndex(Mathf.RoundToInt(Scroll.horizontalNormalizedPosition * (PageCount - 1)));
    }

    void Update()
    {
        if (!_lerping)
            return;
        Scroll.horizontalNormalizedPosition = Mathf.MoveTowards(Scroll.horizontalNormalizedPosition, _target, LerpSpeed * Time.deltaTime);
        if (Scroll.horizontalNormalizedPosition == _target)
        {
            _lerping = false;
            OnLerpComplete.Invoke();
        }
    }
}
