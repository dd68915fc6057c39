/*
 * Holds one storyboard panel: Init writes each configured string into its text mesh, shows the
 * panel, then refreshes the layout and fires the start event.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class StoryboardScene : MonoBehaviour
{
    [System.Serializable]
    public class SceneText
    {
        [TextArea]
        public string text;
        public Gfx2DMesh_Text textObject;
    }

    public UnityEvent start;
    public UnityEvent stop;

    public List<SceneText> texts;

    public void Init()
    {
        this.SetTexts();

        this.gameObject.SetActive( true );

        // Without a start event, the layout refresh is skipped too.
        if ( this.start == null )
        {
            return;
        }

        this.GetComponent<Gfx2DRect>().RefreshLayout();

        this.start.Invoke();
    }

    private void SetTexts()
    {
        foreach ( var text in texts )
        {
            text.textObject.SetText( text.text );
        }
    }
}
