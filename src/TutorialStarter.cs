/*
 * On Start, appends the TutorialItem of each direct child of this transform to itemList. Children
 * without one are skipped, grandchildren are not searched, and entries already in the list are
 * kept.
 */
using UnityEngine;
using System.Collections.Generic;


public class TutorialStarter : MonoBehaviour {

    public List<TutorialItem> itemList;
    public int CurrentLevel = 1;

	void Start () 
	{
        int childCount = this.transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            TutorialItem item = this.transform.GetChild(i).GetComponent<TutorialItem>();
            if (item != null)
            {
                this.itemList.Add(item);
            }
        }
	}
}
