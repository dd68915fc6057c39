/*
 * Marks a formation slot, and dontUse leaves it out of the collected formation.
 */
using UnityEngine;

public class MinigameGalagaFormationPointHelper : MonoBehaviour {
    public bool dontUse;
}
