/*
 * Wraps a single overlay text string, set once by the constructor.
 */
using UnityEngine;

public class OverlayInfo
{
    #region Constructor: OverlayInfo
    public OverlayInfo(string text)
    {
        this.text = text;
    }
    #endregion

    #region Public variables: OverlayInfo
    public string text;
    #endregion
}
