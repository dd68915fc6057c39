/*
 * Holds a reference to a Gfx2DWindow for other components.
 */
using UnityEngine;

public class Gfx2DWindowHelper : MonoBehaviour
{
    public Gfx2DWindow window;
}
