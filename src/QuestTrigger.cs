using UnityEngine;

[System.Serializable()]
public class QuestTrigger
{
    public TriggerMode triggerMode;
    public int value;
    public string id;

    /// <summary>
    /// how will the quest get activated
    /// </summary>
    public enum TriggerMode
    {
        /// <summary>
        /// First member is the default, so a freshly serialized trigger starts as none.
        /// </summary>
        none,
        startUp,
        level,
        character,
        population,
        populationCap
    }
}
