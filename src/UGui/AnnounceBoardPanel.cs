/*
 * Runs a sliding carousel of announcement cards that advances by itself every few seconds and can
 * also be dragged. Start fills the container with cards, wires drag and pointer-up events to each
 * card, and works out the scroll limit. Update counts down and calls Tween, which also serves
 * drags. Tween recycles an edge card to the other end whenever the strip reaches a limit, so
 * sliding can go on forever without running out of cards. The moving and idle flags keep a new
 * slide from starting before the current one finishes.
 */
namespace UGui
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class AnnounceBoardPanel : MonoBehaviour
    {
        /// <summary>
        /// Set true for the whole 0.3 second slide. Update and Tween both do nothing while it is
        /// set.
        /// </summary>
        [SerializeField] private bool moving = false;
        /// <summary>
        /// Cleared by the first drag event of a gesture and set again on pointer up, so one drag
        /// gesture causes at most one slide.
        /// </summary>
        [SerializeField] private bool idle = true;

        [SerializeField] private float layoutX = 0;
        private float cellW = 400;
        /// <summary>
        /// The most negative x the container may reach before sliding forward has to recycle a
        /// card.
        /// </summary>
        private float posEnd = 0;

        /// <summary>
        /// Seconds between automatic slides. The countdown restarts only when a slide completes.
        /// </summary>
        private float autoTime = 5;
        private float curAutoTime;
        private int index = 0;

        public RectTransform AnnouncePageContainer;
        public AnnounceBoardInfo AnnouncePrefab;

        public List<AnnounceBoardInfo> AnnounceInfos;

        public GameObject banClick;

        private void Start()
        {
            curAutoTime = autoTime;
            // The slide distance equals the grid's cell width, so one slide moves exactly one
            // card.
            cellW = AnnouncePageContainer.GetComponent<GridLayoutGroup>().cellSize.x;
            List<AnnounceTableData> data = AnnounceTableData.GetBoardDataInTime();
            if (data.Count > 0)
            {
                // With more than two announcements there is one card per entry. With two, four
                // cards alternate between the entries. With one, three copies are made. The
                // smaller cases are padded out so that recycling an edge card always leaves cards
                // on screen.
                if (data.Count > 2)
                {
                    AnnounceInfos = AnnouncePageContainer.gameObject.GetComponentsInChildren<AnnounceBoardInfo>(AnnouncePrefab, data.Count);
                    for (int i = 0; i < AnnounceInfos.Count; i++)
                    {
                        AnnounceInfos[i].Refresh(data[i]);
                    }
                }
                else if (data.Count == 2)
                {
                    AnnounceInfos = AnnouncePageContainer.gameObject.GetComponentsInChildren<AnnounceBoardInfo>(AnnouncePrefab, 4);
                    for (int i = 0; i < AnnounceInfos.Count; i++)
                    {
                        AnnounceInfos[i].Refresh(data[i % 2]);
                    }
                }
                else
                {
                    AnnounceInfos = AnnouncePageContainer.gameObject.GetComponentsInChildren<AnnounceBoardInfo>(AnnouncePrefab, 3);
                    for (int i = 0; i < AnnounceInfos.Count; i++)
                    {
                        AnnounceInfos[i].Refresh(data[0]);
                    }
                }

                foreach (var item in AnnounceInfos)
                {
                    EventTrigger trigger = item.gameObject.AddComponent<EventTrigger>();
                    EventTrigger.Entry entry = new EventTrigger.Entry();
                    entry.eventID = EventTriggerType.Drag;
                    entry.callback.AddListener(onDrag);

                    EventTrigger.Entry entry1 = new EventTrigger.Entry();
                    entry1.eventID = EventTriggerType.PointerUp;
                    entry1.callback.AddListener(onPointerUp);

                    trigger.triggers.Add(entry);
                    trigger.triggers.Add(entry1);
                }

                // For example, 4 cards with a 400-unit cell give -800, which is two cells short of
                // the full strip.
                posEnd = (AnnounceInfos.Count - 2) * -cellW;
            }
            else
            {
                // With no announcements in the time window, the board is hidden and never wired
                // up.
                UIHelper.SetActive(this, false);
            }
        }

        private void Update()
        {
            if (moving || AnnouncePageContainer.childCount == 0){ return; }

            curAutoTime -= Time.deltaTime;
            if (curAutoTime <= 0)
            {
                // A negative value picks the forward direction. If Tween refuses because a drag is
                // in progress, the countdown stays at or below zero and the call repeats every
                // frame until it succeeds.
                Tween(-1f);
            }
        }

        void Tween(float drag)
        {
            if (moving || !idle){ return; }
            moving = true;
            banClick.SetActive(true);
            // A positive drag goes back one card and anything else, including zero, goes forward.
            // index wraps within the child count in both directions.
            if (drag > 0)
            {
                index--;
                if (index < 0)
                {
                    index = AnnouncePageContainer.childCount - 1;
                }

                // At the left edge, the last child moves to the front and the container jumps one
                // cell left, so the picture stays the same. With layoutX 0 and a 400 cell, layoutX
                // becomes -400 and the tween then runs from -400 to 0.
                if (AnnouncePageContainer.anchoredPosition.x >= 0)
                {
                    layoutX -= cellW;
                    AnnouncePageContainer.GetChild(AnnouncePageContainer.childCount - 1).SetAsFirstSibling();
                    AnnouncePageContainer.anchoredPosition = new Vector2(layoutX, 0);
                }
            }
            else
            {
                index++;
                if (index > AnnouncePageContainer.childCount - 1)
                {
                    index = 0;
                }

                // Forward mirror of the edge case. With posEnd -800, the first child moves last,
                // layoutX goes from -800 to -400, and the tween runs back to -800.
                if (AnnouncePageContainer.anchoredPosition.x <= posEnd)
                {
                    layoutX += cellW;
                    AnnouncePageContainer.GetChild(0).SetAsLastSibling();
                    AnnouncePageContainer.anchoredPosition = new Vector2(layoutX, 0);
                }
            }

            LeanTween.value(this.gameObject, v =>
            {
                layoutX = v;
                AnnouncePageContainer.anchoredPosition = new Vector2(layoutX, 0);
            }, layoutX, drag > 0 ? layoutX + cellW: layoutX - cellW, 0.3f).onComplete = () =>
            {
                moving = false;
                curAutoTime = autoTime;
                banClick.SetActive(false);
            };
        }

        void onDrag(BaseEventData eventData)
        {
            // The pointer's horizontal delta only picks the direction. Setting idle afterwards
            // means only the first drag event of the gesture gets through Tween's guard.
            Tween(((PointerEventData)eventData).delta.x);
            idle = false;
        }

        void onPointerUp(BaseEventData eventData)
        {
            idle = true;
        }
    }
}
