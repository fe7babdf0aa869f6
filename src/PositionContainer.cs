/*
 * Holds out and in RectTransform anchors for the left and right sides.
 */
using UnityEngine;

public class PositionContainer : MonoBehaviour {

    public RectTransform LeftOut;
    public RectTransform LeftIn;

    public RectTransform RightOut;
    public RectTransform RightIn;
}
