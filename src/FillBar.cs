/*
 * Lays out a progress bar made of a fill region, an empty region and three reward stages marked by
 * star icons. SetRewardStages turns the stage thresholds into flex factors for padding rects and
 * refreshes the layout. It then moves the two star icons onto the stage marker positions along the
 * bar's axis. SetFillAmount gives the fill and the empty area complementary shares. UpdateStars
 * swaps a star's sprite only when its reached state changes, and refreshes the layout once if any
 * star changed.
 */
using UnityEngine;
using System;

public class FillBar : Gfx2DComponent {
    public enum Type {
        Vertical,
        Horizontal
    }
    [Serializable]
    public class ForegroundProps {
        public Gfx2DRect paddingStage1;
        public Gfx2DRect paddingStage2;
        public Gfx2DRect paddingStage3;
        public Gfx2DRect stage1pos;
        public Gfx2DRect stage2pos;
        public Gfx2DRect starIcon1;
        public Gfx2DRect starIcon2;
        public Gfx2DMesh_Sprite star1;
        public Gfx2DMesh_Sprite star2;
        public Gfx2DMesh_Sprite star3;
        public Sprite emptyStar;
        public Sprite normalStar;
    }
    public Type type;

    public ForegroundProps forground;
    public Gfx2DRect fill;
    public Gfx2DRect emptyarea;

    private const int NUMBER_OF_STAGES = 3;
    public float stageVisualSpacing = 0.01f;
    public float  stageDelimitorFlexFactor = 0.015f;
    /// <summary>
    /// Cached star states start as true, so a star's sprite is only swapped on the first
    /// UpdateStars call if that call passes false for it.
    /// </summary>
    private bool star1State = true;
    private bool star2State = true;
    private bool star3State = true;

    public void SetRewardStages(float stage1, float stage2, float stage3) {
        // Thresholds become fractions of the last stage. For example, 30, 60 and 100 give 0.3 and
        // 0.6, and with the default delimiter 0.015 the paddings become 0.285, 0.3 and 1 - (0.585
        // + 0.03) = 0.385.
        stage1 = stage1 / stage3;
        stage2 = stage2 / stage3;
        stage3 = 1;
        forground.paddingStage1.flexFactor.y = stage1 - stageDelimitorFlexFactor;
        // Subtracting the first padding makes the second padding the gap between the two markers
        // rather than a distance from the bar's start.
        forground.paddingStage2.flexFactor.y = stage2 - stageDelimitorFlexFactor - forground.paddingStage1.flexFactor.y;
        // The third padding takes whatever share is left after the first two paddings and one
        // visual spacing per stage.
        forground.paddingStage3.flexFactor.y = 1 - (forground.paddingStage1.flexFactor.y + forground.paddingStage2.flexFactor.y + (stageVisualSpacing * NUMBER_OF_STAGES));
        if(type == Type.Vertical) {
            forground.stage1pos.flexFactor = new Vector2 (0, stageDelimitorFlexFactor);
            forground.stage2pos.flexFactor = new Vector2 (0, stageDelimitorFlexFactor);
        } else {
            forground.stage1pos.flexFactor = new Vector2 (stageDelimitorFlexFactor, 0);
            forground.stage2pos.flexFactor = new Vector2 (stageDelimitorFlexFactor, 0);
        }
        // The layout must be refreshed before marker positions are read, so that their transforms
        // reflect the new flex factors.
        Rect2D.RefreshLayout();
        if (type == Type.Vertical) {
            forground.stage1pos.flexFactor = new Vector2 (0, stageDelimitorFlexFactor);
            forground.stage2pos.flexFactor = new Vector2 (0, stageDelimitorFlexFactor);
            // In vertical mode only the y coordinate is taken from the stage marker, and the icon
            // keeps its own x and z.
            forground.starIcon1.transform.position = new Vector3 (forground.starIcon1.transform.position.x, forground.stage1pos.transform.position.y, forground.starIcon1.transform.position.z);
            forground.starIcon2.transform.position = new Vector3 (forground.starIcon2.transform.position.x, forground.stage2pos.transform.position.y, forground.starIcon2.transform.position.z);

        } else {
            forground.stage1pos.flexFactor = new Vector2 (stageDelimitorFlexFactor, 0);
            forground.stage2pos.flexFactor = new Vector2 (stageDelimitorFlexFactor, 0);
            // In horizontal mode only the x coordinate is taken from the stage marker.
            forground.starIcon1.transform.position = new Vector3 (forground.stage1pos.transform.position.x, forground.starIcon1.transform.position.y, forground.starIcon1.transform.position.z);
            forground.starIcon2.transform.position = new Vector3 (forground.stage2pos.transform.position.x,forground.starIcon2.transform.position.y, forground.starIcon2.transform.position.z);
        }
    }

    public void SetFillAmount(float amount) {
        // Clamping keeps both shares between 0 and 1, so an amount of 1.3 gives a fill of 1 and an
        // empty area of 0.
        amount = Mathf.Clamp01(amount);
        fill.flexFactor.y = amount;
        emptyarea.flexFactor.y = 1-amount;
        Rect2D.RefreshLayout(false);
    }

    public void UpdateStars(bool star1Reached, bool star2Reached, bool star3Reached) {
        bool needsRefresh = false;
        if (star1Reached != star1State) {
            needsRefresh = true;
            star1State = star1Reached;
            forground.star1.SetSprite(star1Reached ? forground.normalStar : forground.emptyStar);
        }
        if (star2Reached != star2State) {
            needsRefresh = true;
            star2State = star2Reached;
            forground.star2.SetSprite(star2Reached ? forground.normalStar : forground.emptyStar);
        }
        if (star3Reached != star3State) {
            needsRefresh = true;
            star3State = star3Reached;
            forground.star3.SetSprite(star3Reached ? forground.normalStar : forground.emptyStar);
        }
        if (needsRefresh) {
            Rect2D.RefreshLayout();
        }
    }
}
