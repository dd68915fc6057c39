/*
 * Declares an empty Unity component that holds no fields, state or behaviour.
 */
using UnityEngine;

public class Gfx2DMessageBox : MonoBehaviour
{

}
