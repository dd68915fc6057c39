/*
 * Window base that sets its aspect-ratio filter from the screen ratio and passes application pause
 * and focus changes to an overridable Pause.
 */
using DorlaBex.MiniGames.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MinigameWindow : BuildingHud
{
    public Gfx2DAspectRatioFilter aspectRatioFilter;

    public void SetupWindow()
    {
        // Screens with a ratio below 1.4 use their own ratio; any other screen uses the fixed
        // ratio 1.777778.
        if (Rect2D.canvas.screenAspectRatio < 1.4f)
            aspectRatioFilter.aspectRatio = Rect2D.canvas.screenAspectRatio;
        else
            aspectRatioFilter.aspectRatio = 1.777778f;
        Rect2D.RefreshLayout();
    }

    public void OnApplicationPause(bool pause)
    {
        Pause(pause);
    }

    public void OnApplicationFocus(bool focus)
    {
        // Losing focus counts as a pause, and regaining focus as a resume.
        Pause(!focus);
    }

    public virtual void Pause(bool pause)
    {
    }
}
