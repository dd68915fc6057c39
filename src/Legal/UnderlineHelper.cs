/*
 * Empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;

namespace Legal
{
    public class UnderlineHelper : MonoBehaviour {
    }
}
