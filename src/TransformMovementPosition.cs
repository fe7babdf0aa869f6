using System;
using UnityEngine;

/// <summary>
/// Moves its transform to a target position over a duration and raises OnMoved on arrival. A
/// duration of 0 places it at once; OnMoved then comes on the next frame, as after any move.
/// </summary>
public class TransformMovementPosition : MonoBehaviour
{
    public float Duration = 0.3f;

    public Action<object> OnMoved;

    private Vector3 startPosition;
    private Vector3 targetPosition;
    private float moveDuration;
    private float elapsed;
    private bool isMoving;

    public void Move(Vector3 target)
    {
        Move(target, Duration);
    }

    /// <summary>
    /// A new move replaces one still under way; only the last one raises OnMoved.
    /// </summary>
    public void Move(Vector3 target, float duration)
    {
        startPosition = transform.position;
        targetPosition = target;
        moveDuration = duration;
        elapsed = 0f;
        isMoving = true;

        if (duration <= 0f)
            transform.position = target;
    }

    void Update()
    {
        if (!isMoving)
            return;

        elapsed += Time.deltaTime;
        if (elapsed >= moveDuration)
        {
            transform.position = targetPosition;
            isMoving = false;

            if (OnMoved != null)
                OnMoved(this);
        }
        else
        {
            transform.position = Vector3.Lerp(startPosition, targetPosition, elapsed / moveDuration);
        }
    }
}
