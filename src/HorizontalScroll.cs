/*
 * Lays child ScrollPage objects out along one axis at pageWidth spacing and scrolls them by moving
 * Content opposite to scrollPositionX, by -x horizontally or +y vertically. A press records the
 * pointer, and Update drags the content with SmoothDamp once the pointer has travelled
 * ClickThreshold inches; until then the press still counts as a click. Release estimates where the
 * flick would stop under friction, snaps to the nearest page and animates there in MoveCoroutine
 * with constant deceleration. Each frame UpdateHighlightedPage scales and fades pages by their
 * distance, raises OnHighlightPage when the nearest page changes and, with Wrap, rearranges pages
 * around it so scrolling loops. ResetPagePositions, which Start calls, must run before pages and
 * pageWidth are valid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class HorizontalScroll : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Pointer travel in inches, since positions are divided by dpi, beyond which a press becomes a
    /// drag.
    /// </summary>
    private const float ClickThreshold = 0.1f;
    /// <summary>
    /// Density taken for a screen that reports a dpi of 0 (unknown), so the threshold still works.
    /// </summary>
    private const float DefaultDpi = 160f;
    /// <summary>
    /// A snap decelerates to zero, so it lasts 2 × displacement / velocity; with velocity at least
    /// displacement / SwitchPageDuration, a snap takes at most 0.3 seconds.
    /// </summary>
    private const float SwitchPageDuration = 0.15f;

    public bool Vertical;
    public bool Wrap;
    public bool Interactable = true;
    public Transform Content;

    /// <summary>
    /// All ScrollPage children, inactive ones included; activePageIndices maps each active page's
    /// order to its index here.
    /// </summary>
    private ScrollPage[] pages;
    private List<int> activePageIndices;
    /// <summary>
    /// Page size along the scroll axis in this transform's local units, taken from the first page.
    /// </summary>
    private float pageWidth;
    /// <summary>
    /// Scroll offset along whichever axis is used, despite the X in the name.
    /// </summary>
    private float scrollPositionX;
    private float scrollVelocityX;
    private Vector2 initialScrollMousePosition;
    private Vector2 initialPhysicalMousePosition;
    private Vector2 previousMousePosition;
    /// <summary>
    /// Difference between Content's position and the pointer's local position, so the content
    /// follows the pointer without jumping.
    /// </summary>
    private Vector2 scrollOffset;
    private bool mouseDown;
    private float adjustedVelocity;
    private float adjustedAcceleration;
    /// <summary>
    /// Start point of the running snap, shifted with wrap offsets so the snap continues smoothly.
    /// </summary>
    private float initialScrollPositionX;
    private Coroutine moveCoroutine;

    public event Action<ScrollPage> OnHighlightPage;

    public bool AllowClick { get; set; }
    public ScrollPage HighlightedPage { get; set; }
    public ScrollPage PressedPage { get; set; }

    private void Awake()
    {
        activePageIndices = new List<int>();
    }

    private void Start()
    {
        ResetPagePositions(0);
    }

    public void ResetPagePositions(int startingPage = 0)
    {
        pages = GetComponentsInChildren<ScrollPage>(true);
        int count = pages.Length;

        if (count == 0)
        {
            // Kept at 1 with no pages so the divisions by it in ActivateInertia stay finite.
            pageWidth = 1f;
            return;
        }

        RectTransform firstPage = pages[0].transform as RectTransform;
        Vector2 firstPageWorldSize = firstPage.GetWorldRect().size;
        // The world size goes through MultiplyVector, so this transform's scale and rotation apply
        // but not its position.
        Vector2 firstPageSize = transform.worldToLocalMatrix.MultiplyVector(firstPageWorldSize);
        pageWidth = Vertical ? firstPageSize.y : firstPageSize.x;

        scrollPositionX = 0f;
        scrollVelocityX = 0f;
        Content.transform.localPosition = Vector2.zero;

        activePageIndices.Clear();
        for (int i = 0; i < pages.Length; i++)
        {
            ScrollPage page = pages[i];
            page.PageIndex = i;
            // Only active pages take part in scrolling; inactive ones keep PageIndex but get no
            // ActivePageIndex.
            if (page.gameObject.activeSelf)
            {
                page.ActivePageIndex = activePageIndices.Count;
                activePageIndices.Add(page.PageIndex);
            }
        }

        int minPageIndex = 0;
        int maxPageIndex = activePageIndices.Count;
        if (Wrap)
        {
            // With Wrap the layout is centred on page 0: for 5 pages the offset is 2 and the range
            // [-2, 3), so pages 3 and 4 wrap to -2 and -1 and sit before page 0.
            int offset = Mathf.FloorToInt(activePageIndices.Count * 0.5f);
            minPageIndex -= offset;
            maxPageIndex -= offset;
        }

        for (int i = 0; i < activePageIndices.Count; i++)
        {
            ScrollPage page = pages[activePageIndices[i]];
            // Without Wrap the range is [0, n), so each page keeps its own slot.
            int activePageIndex = i.Wrap(minPageIndex, maxPageIndex);
            if (Vertical)
            {
                // Vertical pages run downward, matching Content moving up by scrollPositionX.
                page.transform.localPosition = -Vector3.up * pageWidth * activePageIndex;
            }
            else
            {
                page.transform.localPosition = Vector3.right * pageWidth * activePageIndex;
            }
        }

        // Needs at least one active page, or indexing activePageIndices fails here.
        HighlightedPage = pages[activePageIndices[0]];

        // startingPage counts active pages and must be less than their number, or the Content is
        // moved past the last page.
        if (startingPage != 0)
        {
            MoveTo(pageWidth * startingPage, true);
            UpdateHighlightedPage();
        }
        else
        {
            // A non-zero starting page gets the event from UpdateHighlightedPage above.
            OnHighlightPage?.Invoke(pages[activePageIndices[startingPage]]);
        }
    }

    private void UpdateHighlightedPage()
    {
        if (HighlightedPage == null)
        {
            return;
        }

        // Fractional page index; for example a position of 130 with width 100 gives 1.3, which
        // rounds to page 1.
        float page = scrollPositionX / pageWidth;
        int closestPage = Mathf.RoundToInt(page);

        if (Wrap)
        {
            page = page.Wrap(0, activePageIndices.Count);
            closestPage = closestPage.Wrap(0, activePageIndices.Count);
        }
        else
        {
            closestPage = Mathf.Clamp(closestPage, 0, activePageIndices.Count - 1);
        }

        // A page's contribution falls from 1 at its own index to 0 one page away; at 1.3, page 1
        // gets 0.7, giving scale 0.925 and alpha 0.775. The i + n term lets the last positions
        // approach page 0 across the wrap.
        for (int i = 0; i < activePageIndices.Count; i++)
        {
            float distance = Mathf.Min(Mathf.Abs(page - i), Mathf.Abs(page - (i + activePageIndices.Count)));
            float contribution = 1f - Mathf.Clamp(distance, 0f, 1f);
            ScrollPage scrollPage = pages[activePageIndices[i]];
            scrollPage.ScaleParent.localScale = Vector3.one * (0.75f + 0.25f * contribution);
            scrollPage.CanvasGroup.alpha = 0.25f + 0.75f * contribution;
        }

        ScrollPage newHighlightedPage = pages[activePageIndices[closestPage]];
        if (newHighlightedPage != HighlightedPage)
        {
            OnHighlightPage?.Invoke(newHighlightedPage);

            if (Wrap)
            {
                // Once the scroll has passed a full loop of pages, it is shifted back by that loop
                // so the value stays bounded.
                float offset = 0f;

                float wrapDistance = pageWidth * activePageIndices.Count;
                if (scrollPositionX >= wrapDistance)
                {
                    offset = -wrapDistance;
                }
                else if (scrollPositionX < -wrapDistance)
                {
                    offset = wrapDistance;
                }

                // Relays out the n pages around the new highlight, from floor(n/2) before it to
                // the rest after it, spaced from its current position.
                int offsetPageIndex = Mathf.FloorToInt(activePageIndices.Count * 0.5f);
                int minPageIndex = closestPage - offsetPageIndex;
                int maxPageIndex = closestPage + activePageIndices.Count - offsetPageIndex;

                Vector3 referencePagePosition = newHighlightedPage.transform.localPosition;

                for (int i = minPageIndex; i < maxPageIndex; i++)
                {
                    int wrappedPageIndex = i.Wrap(0, activePageIndices.Count);
                    ScrollPage wrappedPage = pages[activePageIndices[wrappedPageIndex]];
                    if (Vertical)
                    {
                        wrappedPage.transform.localPosition = referencePagePosition + (pageWidth * (i - closestPage) + offset) * -Vector3.up;
                    }
                    else
                    {
                        wrappedPage.transform.localPosition = referencePagePosition + (pageWidth * (i - closestPage) + offset) * Vector3.right;
                    }
                }

                scrollPositionX += offset;
                if (Vertical)
                {
                    Content.transform.localPosition = new Vector2(0, scrollPositionX);
                }
                else
                {
                    Content.transform.localPosition = new Vector2(-scrollPositionX, 0);
                }

                // The running snap, the content position and any active drag are all shifted by
                // the same offset, so the move on screen has no jump.
                initialScrollPositionX += offset;

                if (Vertical)
                {
                    // Adding offset to the target means moving scrollOffset the other way
                    // horizontally, as the target there is the negated x.
                    scrollOffset -= new Vector2(0, -offset);
                }
                else
                {
                    scrollOffset -= new Vector2(offset, 0);
                }
            }

            HighlightedPage = newHighlightedPage;
        }
    }

    private void Update()
    {
        if (mouseDown)
        {
            Vector2 mousePosition = Input.mousePosition;
            if (AllowClick)
            {
                // Converting to inches keeps the click threshold the same across screen densities;
                // a dpi of 0 is taken as DefaultDpi so the division stays finite.
                Vector2 physicalMousePosition = mousePosition / (UnityEngine.Screen.dpi > 0f ? UnityEngine.Screen.dpi : DefaultDpi);
                float physicalDistanceBetweenMousePositions = Vector2.Distance(initialPhysicalMousePosition, physicalMousePosition);
                // On crossing the threshold, scrollOffset becomes Content minus the current
                // pointer, so the drag starts from where the content is rather than jumping back
                // to the press point.
                if (physicalDistanceBetweenMousePositions >= ClickThreshold)
                {
                    AllowClick = false;
                    scrollOffset += initialScrollMousePosition - GetScrollPosition(mousePosition);
                }
            }

            if (!AllowClick)
            {
                Vector2 currentScrollPosition = GetScrollPosition(mousePosition) + scrollOffset;
                float targetScrollPositionX;
                if (Vertical)
                {
                    targetScrollPositionX = currentScrollPosition.y;
                }
                else
                {
                    targetScrollPositionX = -currentScrollPosition.x;
                }

                const float scrollSmoothingTime = 0.025f;
                // Unscaled delta time keeps dragging working while Time.timeScale is 0; the
                // velocity SmoothDamp tracks feeds the inertia on release.
                scrollPositionX = Mathf.SmoothDamp(scrollPositionX, targetScrollPositionX, ref scrollVelocityX, scrollSmoothingTime, float.MaxValue, Time.unscaledDeltaTime);

                if (Vertical)
                {
                    Content.transform.localPosition = new Vector2(0, scrollPositionX);
                }
                else
                {
                    Content.transform.localPosition = new Vector2(-scrollPositionX, 0);
                }
            }
        }

        // Runs when not pressed as well, as snaps move the content from a coroutine.
        UpdateHighlightedPage();
    }

    private void ActivateInertia()
    {
        // A snap already running is left to finish.
        if (moveCoroutine != null)
        {
            return;
        }

        // The flick speed is capped at 6000 units per second.
        if (scrollVelocityX > 6000f)
        {
            scrollVelocityX = 6000f;
        }
        else if (scrollVelocityX < -6000f)
        {
            scrollVelocityX = -6000f;
        }

        const float friction = 10000f;
        // Braking distance v² / (2 × friction), signed like v; 2000 units per second travels 200
        // units, and a plain click with zero velocity snaps to the nearest page.
        float displacement = -Mathf.Pow(scrollVelocityX, 2f) / (2f * Mathf.Sign(scrollVelocityX) * -friction);
        float destination = scrollPositionX + displacement;
        float positionX = destination / pageWidth;
        int pageIndex;
        if (Wrap)
        {
            pageIndex = Mathf.RoundToInt(positionX);
        }
        else
        {
            // Without Wrap, the snap stays between the first and last active page.
            pageIndex = Mathf.Clamp(Mathf.RoundToInt(positionX), 0, activePageIndices.Count - 1);
        }
        float targetDestination = pageIndex * pageWidth;
        MoveTo(targetDestination, false);
    }

    public void MoveTo(ScrollPage page, bool instant = false)
    {
        // Uses the page's local x, or when Vertical its local y negated, as the Content sits at +y.
        float scrollPosition = Vertical ? -page.transform.localPosition.y : page.transform.localPosition.x;
        MoveTo(scrollPosition, instant);
    }

    public void MoveTo(float scrollPositionX, bool instant = false)
    {
        if (moveCoroutine != null)
        {
            StopCoroutine(moveCoroutine);
        }

        // An instant move stops any running snap and places Content at once.
        if (instant)
        {
            this.scrollPositionX = scrollPositionX;
            if (Vertical)
            {
                Content.transform.localPosition = new Vector2(0, scrollPositionX);
            }
            else
            {
                Content.transform.localPosition = new Vector2(-scrollPositionX, 0);
            }
        }
        else
        {
            moveCoroutine = StartCoroutine(MoveCoroutine(scrollPositionX));
        }
    }

    private IEnumerator MoveCoroutine(float newScrollPositionX)
    {
        float adjustedDisplacement = (newScrollPositionX - scrollPositionX);
        // The speed is the larger of the flick speed and displacement / SwitchPageDuration,
        // pointed toward the target; 100 units from rest gives about 667 per second, deceleration
        // about 2222 and a duration of 0.3 seconds.
        adjustedVelocity = Mathf.Max(Mathf.Abs(scrollVelocityX), Mathf.Abs(adjustedDisplacement) / SwitchPageDuration);
        adjustedVelocity *= Mathf.Sign(adjustedDisplacement);
        // With zero displacement the acceleration comes out infinite or NaN, the duration is 0 or
        // NaN, and the loop never runs.
        adjustedAcceleration = -Mathf.Pow(adjustedVelocity, 2) / (2 * adjustedDisplacement);
        float duration = -adjustedVelocity / adjustedAcceleration;
        float t = 0f;

        initialScrollPositionX = scrollPositionX;
        while (t < duration)
        {
            t += Time.unscaledDeltaTime;
            if (t > duration)
            {
                // Clamping t makes the last frame land exactly on the target, where the velocity
                // reaches zero.
                t = duration;
            }
            scrollPositionX = initialScrollPositionX + adjustedVelocity * t + 0.5f * adjustedAcceleration * t * t;

            if (Vertical)
            {
                Content.transform.localPosition = new Vector2(0, scrollPositionX);
            }
            else
            {
                Content.transform.localPosition = new Vector2(-scrollPositionX, 0);
            }

            yield return null;
        }

        moveCoroutine = null;
    }

    private Vector2 GetScrollPosition(Vector2 screenPosition)
    {
        // Goes through ScreenManager's ScreenCamera into this transform's local space; z is
        // dropped on return.
        Vector3 initialWorldPosition = ScreenManager.Instance.ScreenCamera.ScreenToWorldPoint(screenPosition);
        Vector3 initialPosition = transform.worldToLocalMatrix.MultiplyPoint(initialWorldPosition);
        return initialPosition;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        mouseDown = false;

        if (PressedPage)
        {
            PressedPage.PointerUpTransition();
            PressedPage = null;
        }

        // A release always snaps, even after a click that never dragged.
        ActivateInertia();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!Interactable)
        {
            return;
        }

        // A press stops any snap in progress so the content stays under the pointer.
        if (moveCoroutine != null)
        {
            StopCoroutine(moveCoroutine);
            moveCoroutine = null;
        }

        Vector2 mousePosition = Input.mousePosition;
        initialPhysicalMousePosition = mousePosition / (UnityEngine.Screen.dpi > 0f ? UnityEngine.Screen.dpi : DefaultDpi);

        Vector2 initialScrollPosition = GetScrollPosition(mousePosition);
        initialScrollMousePosition = initialScrollPosition;

        Vector2 currentRectXY = Content.transform.localPosition;
        scrollOffset = currentRectXY - initialScrollPosition;

        if (Vertical)
        {
            // Reads scrollPositionX back from Content, undoing the sign used when it was written.
            scrollPositionX = currentRectXY.y;
        }
        else
        {
            scrollPositionX = -currentRectXY.x;
        }
        // Cleared so the inertia on release reflects only this drag.
        scrollVelocityX = 0f;

        mouseDown = true;
        AllowClick = true;
    }
}
