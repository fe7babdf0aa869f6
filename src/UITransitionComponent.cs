/*
 * Slides a UI panel in and out by moving it with a TransformMovementPosition between the
 * PositionContainer's LeftIn/LeftOut or RightIn/RightOut points, as chosen by Direction. hideStart
 * records which move is in flight, so HandleOnMoved, called when the mover finishes, can
 * deactivate the panel after a hide and, for left panels, send "end_menu_hided" or
 * "end_menu_shown". Without a Mover, Show and Hide fall back to the base UIComponent behaviour.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(TransformMovementPosition))]
public class UITransitionComponent : UIComponent 
{
    public enum MoveDirection { Left, Right };
    public PositionContainer Positions;
    public TransformMovementPosition Mover;
    public MoveDirection Direction;

    public Action<object> OnMoved;
    protected bool hideStart = false;

    public override void _Awake()
    {
        base._Awake();
        //Try to find components by default;
        if (Mover == null)
            Mover = GetComponent<TransformMovementPosition>();

        if (Positions == null)
            Positions = FindObjectOfType<PositionContainer>();
    }
    
    public override void _Start ()
    {
        base._Start ();
        
        if (Mover != null)
        {
            // Panels begin off-screen, snapped instantly to their out position.
            Hide(true);
            Mover.OnMoved = delegate(object o)
            { 
                HandleOnMoved(o);
            };
        }
    }
    
    protected virtual void HandleOnMoved(object o)
    {
        if (OnMoved != null)
            OnMoved(!hideStart);

        if (hideStart)
        {
            hideStart = false;
            // "end_menu_hided" is sent only if the panel still counted as shown when the slide-out
            // ended.
            if (isShow && Direction == MoveDirection.Left)
                SendActiveLogic ("end_menu_hided");
            
            // The panel is deactivated only after the slide-out completes.
            base.Hide();
        }
        else
        {
            if (Direction == MoveDirection.Left)
                SendActiveLogic("end_menu_shown");
        }
    }
    
    public virtual void Show(bool instant = false)
    {
        if (Mover != null)
        {
            // The panel is activated first, so it stays visible while it slides in.
            base.Show();
            hideStart = false;
            Vector3 pos = Direction == MoveDirection.Left ? Positions.LeftIn.position: Positions.RightIn.position;
            StartMoving (pos, instant);
        }
        else
        {
            base.Show();
        }
    }
    
    public virtual void Hide(bool instant = false)
    {
        if (Mover != null)
        {
            Vector3 pos = Direction == MoveDirection.Left ? Positions.LeftOut.position : Positions.RightOut.position;
            hideStart = true;
            StartMoving (pos, instant);
        }
        else
        {
            base.Hide();
        }
    }
    
    protected void StartMoving(Vector3 endPosition, bool instant)
    {
        if (instant)
        {
            // A duration of 0 makes the move instant.
            Mover.Move(endPosition, 0f);
        }
        else
        {
            Mover.Move(endPosition);
        }
    }
}
