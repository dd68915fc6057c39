/*
 * Adds nothing to GalagaEnemy and gives red enemies their own component type.
 */
using UnityEngine;

public class GalagaRedEnemy : GalagaEnemy
{
}
