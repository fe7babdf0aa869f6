/*
 * Animates a horizontal ScrollRect between sets of panels. StartTransition appends the active new
 * elements, sorted by Index, to Content and scrolls toward 1; Update returns old elements to
 * oldParent one at a time as their x drops below hideXPos. StartTransitionShow puts dummy canvases
 * at the front, jumps the view right by their share and lerps back to 0, and FinishTransition then
 * returns the old elements. Update drives the lerp as movingTimer counts down from Speed, raising
 * OnNeedHide and OnNeedShow once per arming and OnMoved at the end. Start must run first, because
 * it builds DummyImpls.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ru.galnenex.narde;

[RequireComponent(typeof(ScrollRect))]
public class UIScrollTransitionComponent : MonoBehaviour
{
    public ScrollRect Scroll;
    public RectTransform Content;
 
    public Canvas[] Dummyies;

    /// <summary>
    /// Speed is the transition duration in seconds: movingTimer starts at this value and drops by
    /// Time.deltaTime each frame.
    /// </summary>
    public float Speed = 0.2f;
    /// <summary>
    /// This is the elapsed fraction after which OnNeedHide fires. With Speed 0.2 and a threshold of
    /// .05, it fires once 0.01 s have passed.
    /// </summary>
    public float ShowHideBarTreshold = .05f;
    public float ApproxTreshold = .01f;

    private bool isMoving = false;
    private float movingTimer = 0f;
    private float targetPos = 0f;
    private Transform oldParent;
    private int initElementCount = 0;
    private int oldElementFirstPos = 0;

    private bool onNeedHide = false;
    private bool onNeedShow = false;

    public DummyImpl[] DummyImpls;

    public float Pos;

    private Vector2 ZeroPos = new Vector2 (-359.5f, 0f);
    private float hideXPos = 20f;

    List<IScrollableElement> oldElements = new List<IScrollableElement>();
    public List<IScrollableElement> newElements = new List<IScrollableElement>();

    float menuShopPos = 0.7982094f;
    float shopMenuPos = 0.4001765f;
    float menuShopDif = 0.07598722f;
    float shopMenuDif = 0.0112876f;

    private bool useDummy;

    public event NardiController.DChanged OnMoved;
    public event NardiController.DChanged OnNeedHide;
    public event NardiController.DChanged OnNeedShow;

    void Start()
    {
        if (Scroll == null)
            Scroll = GetComponent<ScrollRect>();

        DummyImpls = new DummyImpl[Dummyies.Length];
        for (int i = 0; i < DummyImpls.Length; i++)
        {
            DummyImpls[i] = new DummyImpl()
            {
                Canvas = Dummyies[i],
                GameObject = Dummyies[i].gameObject,
                Index = i
            };
        }
    }

    public void SetDefault()
    {
        Scroll.horizontalNormalizedPosition = 0f;
        Canvas.ForceUpdateCanvases();
    }
        
    public void StartTransition (List<IScrollableElement> newElements, Transform oldParent)
    {
        initElementCount = Content.childCount;

        // When either side is empty, nothing changes and no transition starts.
        if (newElements.Count == 0 || initElementCount == 0)
            return;
        
        isMoving = false;

        // The previous new elements become the old ones, keeping only active objects, with the
        // lowest Index first so it is retired first.
        if (this.newElements != null)
            oldElements = this.newElements.Where(e => e.GameObject.activeSelf).OrderBy(e => e.Index).ToList();

        this.oldParent = oldParent;
        this.newElements = newElements.Where(e => e.GameObject.activeSelf).OrderBy(e => e.Index).ToList();

        oldElementFirstPos = 0;

        for (int i = 0; i < this.newElements.Count; i++)
        {
            // SetParent appends each object as the last child, so the new elements follow the old
            // ones in sorted order.
            this.newElements[i].GameObject.transform.SetParent(Content, false);
            this.newElements[i].Canvas.enabled = true;
        }

        // Old panels already left of hideXPos (x below 20) are sent back to oldParent at once.
        while (oldElements.Count > 0 && oldElements[0].GameObject.transform.position.x < hideXPos)
        {
            oldElements[0].GameObject.transform.SetParent(oldParent, false);
            oldElements[0].Canvas.enabled = false;
            oldElements.RemoveAt(0);
        }

        // Forces layout so that positions and scroll extents are current before the scroll starts.
        Canvas.ForceUpdateCanvases();


        // The scroll targets the right end, where the new elements were appended.
        targetPos = 1f;
        isMoving = true;
        movingTimer = Speed;

        // This arms OnNeedShow, which Update raises when exactly three old elements remain.
        onNeedShow = true;
    }

    public void StartTransitionShow (List<IScrollableElement> oldElements, Transform parent)
    {
        initElementCount = Content.childCount;

        if (initElementCount == 0)
            return;

        this.oldElements = oldElements;
        newElements = new List<IScrollableElement>(DummyImpls);

        isMoving = false;

        oldParent = parent;

        oldElementFirstPos = Dummyies.Length;

        for (int i = 0; i < Dummyies.Length; i++)
        {
            Dummyies[i].transform.SetParent(Content, false);
            // Dummies are placed at the front of Content in array order.
            Dummyies[i].transform.SetSiblingIndex(i);
        }

        useDummy = true;
        Canvas.ForceUpdateCanvases();

        int count = Content.childCount;

        // Example: with 2 dummies and 6 children, the result is 3/6 = 0.5. This is added to the
        // current position at once, and the animation then heads back to 0.
        targetPos =  (float)(Dummyies.Length + 1) / count;

        Scroll.horizontalNormalizedPosition += targetPos;
        targetPos = 0f;

        isMoving = true;
        movingTimer = Speed;

        // This arms OnNeedHide for this transition.
        onNeedHide = true;
    }

    public void StartTransitionHide(Transform parent)
    {
    }

    void FinishTransition()
    {
        isMoving = false;

        // Only show transitions return old elements here; forward transitions return them one at a
        // time in Update.
        if (useDummy)
        {
            foreach (var item in oldElements)
            {
                item.GameObject.transform.SetParent(oldParent, false);
                item.Canvas.enabled = false;
            }

            SetDefault();
            useDummy = false;
        }

        if (OnMoved != null)
            OnMoved (oldParent);
    }

    void Update ()
    {
        Pos = Scroll.horizontalNormalizedPosition;

        if (isMoving)
        {
            movingTimer -= Time.deltaTime;

            // Fires OnNeedHide once, when time remains and the elapsed fraction has passed
            // ShowHideBarTreshold.
            if (movingTimer> 0 && 1f - movingTimer / Speed > ShowHideBarTreshold)
            {
                if (OnNeedHide != null && onNeedHide)
                {
                    onNeedHide = false;
                    OnNeedHide();
                }
            }

            if (oldElements.Count == 3)
            {
                if (OnNeedShow != null && onNeedShow)
                {
                    onNeedShow = false;
                    OnNeedShow();
                }
            }

            // && binds tighter than ||. The transition finishes when no old elements remain
            // outside a dummy transition, when time runs out, or when the position is within
            // ApproxTreshold of the target.
            if (oldElements.Count == 0 && !useDummy || movingTimer <= 0 || Mathf.Abs(Scroll.horizontalNormalizedPosition - targetPos) < ApproxTreshold)
            {
                FinishTransition ();
            }
            else
            {
                // The lerp factor grows from 0 to 1 as the timer runs down. With Speed 0.2 and the
                // timer at 0.1, the factor is 0.5, so the view moves halfway from its current spot
                // to the target.
                Scroll.horizontalNormalizedPosition = Mathf.Lerp(Scroll.horizontalNormalizedPosition, targetPos, 1f - movingTimer / Speed);

                if (!useDummy && oldElements.Count > 0)
                {
                    // At most one element retires per frame, and SetDefault then resets the
                    // normalized position to 0.
                    if (oldElements[0].GameObject.transform.position.x < hideXPos)
                    {
                        oldElements[0].GameObject.transform.SetParent(oldParent, false);
                        oldElements[0].Canvas.enabled = false;
                        oldElements.RemoveAt(0);
                        SetDefault();
                    }
                }
            }
        }
    }

}
    
/// <summary>
/// Lets the dummy canvases sit in newElements as IScrollableElement entries, with their array
/// position used as Index.
/// </summary>
public class DummyImpl : IScrollableElement
{
    public GameObject GameObject { get; set; }
    public Canvas Canvas { get; set; }
    public int Index { get; set; }
}
