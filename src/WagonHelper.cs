using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The seats of a passenger wagon and the peeps sitting on them. Peeps are made once, then shown on
/// a random half of the seats when the train comes in and hidden again.
/// </summary>
public class WagonHelper : MonoBehaviour
{
    public List<Transform> seats;

    private List<GameObject> m_peeps = new List<GameObject>();

    /// <summary>
    /// Seats a random peep from the prefabs on every seat, hidden.
    /// </summary>
    public void GeneratePeeps(List<GameObject> peepPrefabs)
    {
        foreach (GameObject peep in m_peeps)
        {
            Destroy(peep);
        }
        m_peeps.Clear();

        foreach (Transform seat in seats)
        {
            GameObject peep = Instantiate(peepPrefabs[Random.Range(0, peepPrefabs.Count)], seat);
            peep.transform.localPosition = Vector3.zero;
            peep.transform.localRotation = Quaternion.identity;
            peep.SetActive(false);
            m_peeps.Add(peep);
        }
    }

    public void ShowRandomPeeps()
    {
        foreach (GameObject peep in m_peeps)
        {
            peep.SetActive(Random.Range(0, 2) == 0);
        }
    }

    public void HidePeeps()
    {
        foreach (GameObject peep in m_peeps)
        {
            peep.SetActive(false);
        }
    }
}
