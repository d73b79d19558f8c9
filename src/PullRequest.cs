/*
 * Extends ScrollRect to raise a next or previous request event when a drag ends at either end of
 * the scroll range. The normalized position is cached from onValueChanged, and OnEndDrag reads it.
 * A request switches to Clamped movement and blocks further requests until EndRequest, which
 * restores Elastic movement after half a second, or Reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PullRequest : ScrollRect
{
    public UnityEvent onBeginRequestNext = new UnityEvent();
    public UnityEvent onBeginRequestPre = new UnityEvent();
    [SerializeField]
    private bool _isHorizontalMode;
    private bool _isPending;
    private Vector2 _progress;
    private bool _dragging;

    private void Awake()
    {
        onValueChanged.AddListener(OnProgressUpdate);
    }

    private void OnProgressUpdate(Vector2 progress)
    {
        _progress = progress;
    }

    public void Reset()
    {
        _isPending = false;
    }

    public override void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        _dragging = true;
    }

    public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        _dragging = false;
        // Vertical 0 is the bottom and horizontal 1 the right end, so ending a drag there asks for
        // next items. Vertical 1 (top) or horizontal 0 (left) asks for previous ones.
        if (_progress.y <= 0 && vertical || _progress.x >= 1 && horizontal)
        {
            BeginRequestNext();
        }
        else if (_progress.y >= 1 && vertical || _progress.x <= 0 && horizontal)
        {
            BeginRequestPre();
        }
    }

    private void BeginRequestNext()
    {
        // _isPending stays true until EndRequest or Reset, so edge drags while a request runs
        // raise no second event.
        if (_isPending)
        {
            return;
        }

        Debug.Log("BeginRequest");
        _isPending = true;
        // Clamped movement with StopMovement holds the content at the edge while the request runs
        // instead of letting it spring back.
        movementType = MovementType.Clamped;
        StopMovement();
        if (onBeginRequestNext != null)
        {
            onBeginRequestNext.Invoke();
        }
    }


    private void BeginRequestPre()
    {
        if (_isPending)
        {
            return;
        }

        Debug.Log("BeginRequest");
        _isPending = true;
        movementType = MovementType.Clamped;
        StopMovement();
        if (onBeginRequestPre != null)
        {
            onBeginRequestPre.Invoke();
        }
    }

    public void EndRequest()
    {
        _isPending = false;
        // Stopping coroutines first means a repeated EndRequest restarts the half-second delay
        // instead of queuing a second revert.
        StopAllCoroutines();
        StartCoroutine(RevertMovementType());
        Debug.Log("EndRequest");
    }

    private IEnumerator RevertMovementType()
    {
        yield return new WaitForSeconds(0.5f);
        movementType = MovementType.Elastic;
        StopMovement();
    }
}

[Serializable]
public class PullRequestEvent : UnityEvent<PullRequestList.PullDirection>
{
}
