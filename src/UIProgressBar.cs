/*
 * Shows a value within a min–max range as a bar, splitting 100 flex units of a holder rect between
 * a fill rect and a padding rect, with an optional text label. Every setter ends in
 * SetValue(float), which skips repeat values, builds the label and can map the fill into a size
 * range. It then refreshes the holder layout and the fill mesh. Start caches the fill's sprite
 * mesh so it can be rebuilt on each change.
 */
using UnityEngine;

using System.Xml.Serialization;



using UnityEngine.UI;

[ExecuteInEditMode]
public class UIProgressBar : Gfx2DComponent
{
    public enum DirectionEnum
    {
        vertical,
        horizontal
    }

    public DirectionEnum    direction = DirectionEnum.horizontal;

    public Gfx2DMesh_Text   progressText;

    public string           progressPrefix;
    public string           progressPostfix;

    public Gfx2DRect        progressHolder;
    public Gfx2DRect        progressFillItem;
    public Gfx2DRect        progressPaddingItem;
    
    public float            minValue;
    public float            maxValue = 100;
    public float            value;
    public bool             showRange;

    public bool             showAbsoluteValues;

    public float            minSize = -1;
    public float            maxSize = -1;

    Gfx2DMesh_Sprite  m_progressFillMesh;
    // Range last drawn; NaN until the first draw, so the first SetValue always draws.
    float             m_drawnMin = float.NaN;
    float             m_drawnMax = float.NaN;

    void Start()
    {       
        m_progressFillMesh = progressFillItem.GetComponent<Gfx2DMesh_Sprite>();
    }

    public void SetValue(Vector3 data)
    {
        // The vector carries min, max and value in x, y and z.
        SetValue(data.x, data.y, data.z);
    }

    public void SetValue(float min, float max, float val)
    {
        minValue = min;
        maxValue = max;
        SetValue(val);
    }

    public void SetValue(float val)
    {
        // Changes under 0.001 are ignored while the range is the one last drawn, so setting the
        // same value again does not refresh text or layout.
        if (Mathf.Abs(val - value) < 0.001f && minValue == m_drawnMin && maxValue == m_drawnMax)
            return;
        m_drawnMin = minValue;
        m_drawnMax = maxValue;
        value = val;

        float   percent = 100;
        string  text;
        // A range narrower than 0.001 shows the prefix plus MAX with a full bar and skips the
        // division.
        if (maxValue - minValue < 0.001f)
        {
            text = progressPrefix + "MAX";
        }
        else
        {
            // Otherwise percent is the clamped position in the range. For example, 30 in a 10–60
            // range gives 40, and the label shows 20, or 30 with showAbsoluteValues.
            percent = Mathf.Clamp01((value - minValue) / (maxValue - minValue)) * 100;
            text = progressPrefix + (showAbsoluteValues ? value :(value - minValue));
            if (showRange)
                text += " / " + (showAbsoluteValues ? maxValue : (maxValue - minValue));
            text += progressPostfix;
        }        
        
        float   min_size = minSize;
        float   max_size = maxSize;

        // A positive minSize with maxSize below it uses the holder's full length as the maximum,
        // and a positive maxSize alone gets a minimum of 0. With neither positive, percent is used
        // as is.
        if (min_size > 0)
        {
            if (max_size < min_size)
            {
                if (direction == DirectionEnum.horizontal)
                    max_size = progressHolder.size.x;
                else
                    max_size = progressHolder.size.y;
            }
        }
        else if (max_size > 0)
        {
            min_size = 0;
        }

        if (min_size >= 0 && max_size > 0)
        {
            // Example: minSize 20, a 200‑wide holder and 50 percent give size 110, so the fill
            // takes 55 percent.
            float   newSize = Mathf.Lerp(min_size, max_size, percent / 100);
            float   totalSize;
            if (direction == DirectionEnum.horizontal)
                totalSize = progressHolder.size.x;
            else
                totalSize = progressHolder.size.y;

            percent = (newSize * 100)/totalSize;
        }

        // Fill and padding share 100 flex units along the bar's direction.
        if (direction == DirectionEnum.horizontal)
        {
            progressFillItem.flexFactor.x = percent;
            progressPaddingItem.flexFactor.x = 100 - percent;
        }
        else
        {
            progressFillItem.flexFactor.y = percent;
            progressPaddingItem.flexFactor.y = 100 - percent;
        }
        progressHolder.RefreshLayout();
        // The mesh is only rebuilt after Start has cached it.
        if (m_progressFillMesh != null)
                m_progressFillMesh.CreateMesh();
        if (progressText != null)
                progressText.SetText(text);
    }
}
