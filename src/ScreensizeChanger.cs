/*
 * Calls MainSettings.AdjustCamera whenever the screen size or this rect's dimensions change, and
 * re-reads the size through Start.
 */
using UnityEngine;

public class ScreensizeChanger : MonoBehaviour {
   float h, w;
    void Start()
    {
        h = Screen.height;
        w = Screen.width;
    }

    void Update()
    {
        if (h != Screen.height || w != Screen.width)
        {
            Start();
            MainSettings.AdjustCamera();
        }
    }

    void OnRectTransformDimensionsChange()
    {
        MainSettings.AdjustCamera();
    }
}
