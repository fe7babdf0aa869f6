/*
 * Rotates a ring of game groups through fixed display slots. startIndex names the group in the
 * first slot, and MoveLeft or MoveRight shifts it by one with wraparound, then copies each slot's
 * position and scale onto the group now in it. The group that drops off one end is first sent to
 * the matching hide position. Start requires at least as many groups as slots and lays out the
 * first groups via Show.
 */
using UnityEngine;
using UnityEngine.UI;


public class SelectGameScroll : MonoBehaviour {

    public SmoothMovement[] gameGroup;
    public Transform positionHideLeft;
    public Transform positionHideRight;
    public Transform[] positionShow;

    public int indexPositionShow = 0;
    public int indexGameInitShowShow = 0;

    #region properties
    protected bool IsMove { get; set; }
    int startIndex = 0;

    /// <summary>
    /// Index of the group in the second slot, wrapping to 0: with 4 groups and startIndex 3, Index
    /// is 0; with startIndex 2 it is 3.
    /// </summary>
    public int Index
    {
        get
        {
            if (startIndex + 1 >= gameGroup.Length)
                return 0;

            return startIndex + 1;
        }
    }
    #endregion

    #region move
    public void MoveLeft()
    {
        Debug.Log("move left");
      

        if(!IsMove)
        {
            IsMove = true;
            // Pre-increments, then wraps: with 3 groups, 2 becomes 0.
            if ((++startIndex) >= gameGroup.Length)
                startIndex = 0;
            // The group leaving the first slot goes to the left hide position; with as many
            // groups as slots the loop below places it again in the last slot.
            gameGroup[(startIndex + gameGroup.Length - 1) % gameGroup.Length].transforms.localPosition = positionHideLeft.localPosition;

            for (int i = 0; i < positionShow.Length; i++)
            {
                // Because there are no more slots than groups, one subtraction is enough to wrap:
                // with 3 groups and startIndex 2, slot 1 gives newIndex 3, so group 0.
                int newIndex = startIndex + i;
                if (newIndex < gameGroup.Length)
                {
                    gameGroup[newIndex].transforms.localScale = positionShow[i].localScale;
                    gameGroup[newIndex].transforms.localPosition = positionShow[i].localPosition;
                }
                else
                {
                    gameGroup[newIndex - gameGroup.Length].transforms.localScale = positionShow[i].localScale;
                    gameGroup[newIndex - gameGroup.Length].transforms.localPosition = positionShow[i].localPosition;
                } 
            }
        }

        IsMove = false;
    }

    public void MoveRight()
    {
        Debug.Log("move right");
        if (!IsMove)
        {
            IsMove = true;
            // Wraps below zero: with 3 groups, 0 becomes 2.
            if ((--startIndex) < 0)
                startIndex = gameGroup.Length - 1;
            // The group leaving the last slot goes to the right hide position; with as many
            // groups as slots the loop below places it again in the first slot.
            gameGroup[(startIndex + positionShow.Length) % gameGroup.Length].transforms.localPosition = positionHideRight.localPosition;

            for (int i = 0; i < positionShow.Length; i++)
            {
                // For example, with 3 groups, 2 slots and startIndex 2, slot 0 gets group 2 and
                // slot 1 gets group 0.
                int newIndex = startIndex + i;
                if (newIndex < gameGroup.Length)
                {
                    gameGroup[newIndex].transforms.localScale = positionShow[i].localScale;
                    gameGroup[newIndex].transforms.localPosition = positionShow[i].localPosition;
                }
                else
                {
                    gameGroup[newIndex - gameGroup.Length].transforms.localScale = positionShow[i].localScale;
                    gameGroup[newIndex - gameGroup.Length].transforms.localPosition = positionShow[i].localPosition;
                }

            }
        }

        IsMove = false;
    }
    #endregion

	public void Show()
    {
        // Places group i in slot i; any extra groups keep their current positions.
        for (int i = 0; i < gameGroup.Length && i < positionShow.Length; i++)
        {
            gameGroup[i].transforms.localPosition = positionShow[i].localPosition;
            gameGroup[i].transforms.localScale = positionShow[i].localScale;
        }


    }



    void Awake()
    {
        // Clamps startIndex into range before any move.
        if (startIndex >= gameGroup.Length || startIndex < 0)
            startIndex = 0;
    }
    // Use this for initialization
    void Start () {
        // With more slots than groups, the single wrap in the move loops could still index past
        // the array, so Start throws.
        if(gameGroup.Length < positionShow.Length)
            throw new System.Exception("There can be positionShow that was more than gameGroup elements");

       

        Show();
	}
	

}
