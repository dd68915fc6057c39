/*
 * Collects formation slot rects grouped by row. Each row helper found under this object becomes
 * one RowPoints entry, which holds the Gfx2DRect of every point helper beneath it that is not
 * flagged dontUse. The list is rebuilt from scratch on each call, and a row whose points are all
 * skipped still yields an empty entry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[ExecuteInEditMode]
public class MinigameGalagaFormationHelper : MonoBehaviour {
    [Serializable]
    public class RowPoints
    {
        public List<Gfx2DRect> points = new List<Gfx2DRect>();
    }

    public List<RowPoints> formationPoints;

    public bool getFormation = false;

    private void GetFormationPoints()
    {
        formationPoints = new List<RowPoints>();
        MinigameGalagaFormationRowHelper[] rows = this.GetComponentsInChildren<MinigameGalagaFormationRowHelper>();
        foreach (var row in rows)
        {
            var points = row.GetComponentsInChildren<MinigameGalagaFormationPointHelper>();
            formationPoints.Add(new RowPoints());
            foreach (var point in points)
            {
                if (point.dontUse) continue;
                var rect = point.gameObject.GetComponent<Gfx2DRect>();
                formationPoints[formationPoints.Count - 1].points.Add(rect);
            }
        }
    }
}
