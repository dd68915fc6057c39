/*
 * Serializable component describing one animal path: animal names, waypoint positions, looping and
 * fish flags, an actor reference and gizmo settings.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AnimalsWaypoints : MonoBehaviour
{
    public List<string> Animals = new List<string>();
    public bool CircularPath;
    public bool IsFish;
    public AnimalActor AnimalActor;
    public bool DrawGizmos;
    public Vector3[] positions = new Vector3[0];
    public bool EditorEditingEnabled = true;

    public Color GizmoColor = Color.white;
}
