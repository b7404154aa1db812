/*
 * Forwards calls on its public methods to C# events, raising each one only if it has subscribers.
 * OnShowView and OnShowLevelSelectElements are static and shared by every instance.
 * OnBeginAnimateText is per instance and advances the lines of AnimatedTextUI.
 */
using UnityEngine;
using System.Collections;

public class AnimatorEventsManager : MonoBehaviour
{
    public static event Callback OnShowView;
    public static event Callback OnShowLevelSelectElements;
    public event Callback OnBeginAnimateText;

    IEnumerator wait()
    {
        yield return null;
        if (OnShowView != null)
        {
            OnShowView();
        }
    }

    public void SHow()
    {
        if (OnShowView != null)
        {
            OnShowView();
        }
    }

    public void ShowLevelSelectElemets()
    {
        if (OnShowLevelSelectElements != null)
        {
            OnShowLevelSelectElements();
        }
    }

    public void AllowAnimatingText()
    {
        if (OnBeginAnimateText != null)
        {
            OnBeginAnimateText();
        }
    }
}
