/*
 * Marks a row that groups formation points and has no behaviour of its own.
 */
using UnityEngine;

public class MinigameGalagaFormationRowHelper : MonoBehaviour {
	
}
