/*
 * Tints the four side renderers of a road placeholder from one integer code per side. Each side is
 * checked on its own: 1 picks available, 0 picks remove, and any other value picks unacailable.
 */
using UnityEngine;

public class RoadDummy : MonoBehaviour
{
    public Renderer left, right, up, down;
    public Color available, unacailable, remove;

    public void UpdateDummy(int newLeft, int newRight, int newUp, int newDown)
    {
        if (newLeft == 1)
        {
            // Renderer.material gives this renderer its own material instance, so objects sharing
            // the material keep their color.
            left.material.color = available;
        }
        else if (newLeft == 0)
        {
            left.material.color = remove;
        }
        else
        {
            // Any code besides 0 and 1 lands here, so both -1 and 2 show unacailable.
            left.material.color = unacailable;
        }
        if (newRight == 1)
        {
            right.material.color = available;
        }
        else if (newRight == 0)
        {
            right.material.color = remove;
        }
        else
        {
            right.material.color = unacailable;
        }
        if (newUp == 1)
        {
            up.material.color = available;
        }
        else if (newUp == 0)
        {
            up.material.color = remove;
        }
        else
        {
            up.material.color = unacailable;
        }
        if (newDown == 1)
        {
            down.material.color = available;
        }
        else if (newDown == 0)
        {
            down.material.color = remove;
        }
        else
        {
            down.material.color = unacailable;
        }
    }
}
