/*
 * Represents one page of a horizontal scroller and routes its pointer presses to its
 * HorizontalScroll. On press it marks itself as the pressed page and shrinks its Graphics toward
 * 0.95. On release it raises ClickEvent if it is the highlighted page, or asks the scroll to move
 * to it if it was the pressed page. pressTransition holds the running scale tween so that a new
 * tween always stops the old one first.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollPage : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    // Events
    public event Action<ScrollPage> ClickEvent = null;

    // References
    public Transform ScaleParent = null;
    public Transform Graphics = null;
    public CanvasGroup CanvasGroup = null;

    // Variables
    private Coroutine pressTransition = null;

    // Properties
    public int PageIndex { get; set; }
    public int ActivePageIndex { get; set; }
    public HorizontalScroll HorizontalScroll;

    // Methods:Public
    public void OnPointerDown(PointerEventData eventData)
    {
        // When the scroll is not interactable the press is dropped, so PressedPage is not set and
        // the scroll never receives the down event.
        if (!HorizontalScroll.Interactable)
        {
            return;
        }

        HorizontalScroll.PressedPage = this;
        PointerDownTransition();
        HorizontalScroll.OnPointerDown(eventData);
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        if (HorizontalScroll.Interactable && HorizontalScroll.AllowClick)
        {
            // Releasing on the highlighted page counts as a click, while releasing on a different
            // page that was pressed scrolls to that page instead.
            if (HorizontalScroll.HighlightedPage == this)
            {
                if (ClickEvent != null)
                    ClickEvent(this);
            }
            else
            {
                if (HorizontalScroll.PressedPage == this)
                {
                    HorizontalScroll.MoveTo(this, false);
                }
            }
        }

        // The up event is forwarded even when the scroll is not interactable or clicks are
        // disallowed.
        HorizontalScroll.OnPointerUp(eventData);
    }
    public void PointerDownTransition()
    {
        if (pressTransition != null)
        {
            // Stopping the running tween first keeps two tweens from writing localScale at the
            // same time.
            TransitionManager.StopTransition(pressTransition);
        }

        // The tween starts from the current x scale, so an interrupted release tween resumes from
        // where it stopped, for example going from 0.98 to 0.95 over 0.2 seconds.
        pressTransition = TransitionManager.StartTransition(
            scale =>
            {
                Graphics.localScale = Vector3.one * (float)scale;
            },
            new object[] { Graphics.localScale.x, 0.95f },
            0.2f,
            TransitionManager.TransitionSmooth,
            1,
            0.0f,
            () =>
            {
                // Clearing the handle on completion means a later press does not try to stop a
                // tween that has already finished.
                pressTransition = null;
            });
    }
    public void PointerUpTransition()
    {
        if (pressTransition != null)
        {
            TransitionManager.StopTransition(pressTransition);
        }

        // Mirrors the press tween but returns the scale to 1.
        pressTransition = TransitionManager.StartTransition(
            scale =>
            {
                Graphics.localScale = Vector3.one * (float)scale;
            },
            new object[] { Graphics.localScale.x, 1.0f },
            0.2f,
            TransitionManager.TransitionSmooth,
            1,
            0.0f,
            () =>
            {
                pressTransition = null;
            });
    }
}
