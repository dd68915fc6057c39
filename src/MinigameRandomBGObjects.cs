/*
 * Spawns scrolling scenery in three layers: background, center and foreground. Each layer has its
 * own timer, speed and prefab pool. A pool is a shuffled copy of the layer's prefab list, and
 * spawning consumes its first entry, so each prefab appears once per cycle. An emptied pool is
 * refilled and reshuffled. Update spawns any layer whose timer has run out and then moves every
 * spawned object along x or y. Objects that reach maxMoveDistance from the spawn point are
 * destroyed. OnEnable clears leftovers and restarts every cycle.
 */
using System.Collections.Generic;
using UnityEngine;

public class MinigameRandomBGObjects : MonoBehaviour
{
  /// <summary>
  /// Serialized so objects spawned before a disable are still known and can be destroyed in
  /// OnEnable.
  /// </summary>
  [SerializeField] private List<GameObject> spawnedBackgroundObjects = new List<GameObject>();
  [SerializeField] private List<GameObject> spawnedCenterObjects = new List<GameObject>();
  [SerializeField] private List<GameObject> spawnedForgroundObjects = new List<GameObject>();
  public Transform backgroundLayer;
  public Transform centerLayer;
  public Transform forgroundLayer;
  public List<GameObject> backgroundLayerObject;
  public List<GameObject> centerLayerObject;
  public List<GameObject> forgroundLayerObject;
  public Transform spawnLocation;
  public float maxMoveDistance;
  public float backgroundLayerSpeed;
  public float centerLayerSpeed;
  public float forgroundLayerSpeed;
  public float spawnWidth;
  public MinigameRandomBGObjects.moveOrientation orientation;
  public float spawnBGInterval;
  public float spawnCGInterval;
  public float spawnFGInterval;
  private float currentTimeBG;
  private float currentTimeCG;
  private float currentTimeFG;
  /// <summary>
  /// The last prefab spawned per layer, compared on refill to avoid the same prefab twice in a row
  /// across cycles.
  /// </summary>
  private GameObject lastBGObject;
  private GameObject lastCGObject;
  private GameObject lastFGObject;
  private List<GameObject> backgroundObjectsList = new List<GameObject>();
  private List<GameObject> centerObjectsList = new List<GameObject>();
  private List<GameObject> forgroundObjectsList = new List<GameObject>();

  private void OnEnable()
  {
    // Timers start at 0 so every layer spawns on the first Update after enabling.
    currentTimeBG = 0.0f;
    currentTimeCG = 0.0f;
    currentTimeFG = 0.0f;
    foreach (GameObject gameObject in spawnedBackgroundObjects)
      Destroy((Object) gameObject);
    foreach (GameObject gameObject in spawnedCenterObjects)
      Destroy((Object) gameObject);
    foreach (GameObject gameObject in spawnedForgroundObjects)
      Destroy((Object) gameObject);
    backgroundObjectsList = new List<GameObject>((IEnumerable<GameObject>) backgroundLayerObject);
    centerObjectsList = new List<GameObject>((IEnumerable<GameObject>) centerLayerObject);
    forgroundObjectsList = new List<GameObject>((IEnumerable<GameObject>) forgroundLayerObject);
    spawnedBackgroundObjects = new List<GameObject>();
    spawnedCenterObjects = new List<GameObject>();
    spawnedForgroundObjects = new List<GameObject>();
    Shuffle(backgroundObjectsList);
    Shuffle(centerObjectsList);
    Shuffle(forgroundObjectsList);
  }

  private void Update()
  {
    // When a timer is at or below 0 the layer spawns and the timer restarts at its interval;
    // otherwise it counts down by frame time.
    if ((double) currentTimeBG <= 0.0)
    {
      SpawnNewObject(MinigameRandomBGObjects.spawnLayer.background);
      currentTimeBG = spawnBGInterval;
    }
    else
      currentTimeBG -= Time.deltaTime;
    if ((double) currentTimeCG <= 0.0)
    {
      SpawnNewObject(MinigameRandomBGObjects.spawnLayer.center);
      currentTimeCG = spawnCGInterval;
    }
    else
      currentTimeCG -= Time.deltaTime;
    if ((double) currentTimeFG <= 0.0)
    {
      SpawnNewObject(MinigameRandomBGObjects.spawnLayer.forground);
      currentTimeFG = spawnFGInterval;
    }
    else
      currentTimeFG -= Time.deltaTime;
    // Runs after spawning, so a new object already moves in the frame it appears.
    MoveObjects();
  }

  private void Shuffle<T>(IList<T> list)
  {
    // Fisher-Yates shuffle: each position from the end swaps with a random index at or below it.
    System.Random random = new System.Random();
    int index2 = list.Count;
    while (index2 > 1)
    {
      --index2;
      int index1 = random.Next(index2 + 1);
      T obj = list[index1];
      list[index1] = list[index2];
      list[index2] = obj;
    }
  }

  private void MoveObjects()
  {
    // Horizontal scrolls along +x, anything else along +y; speeds can be negative to reverse
    // direction.
    Vector3 vector3 = orientation == MinigameRandomBGObjects.moveOrientation.Horizontal ? new Vector3(1f, 0.0f, 0.0f) : new Vector3(0.0f, 1f, 0.0f);
    // Iterating backwards lets RemoveAt drop an element without skipping the next one.
    for (int index = spawnedBackgroundObjects.Count - 1; index >= 0; --index)
    {
      spawnedBackgroundObjects[index].transform.position += vector3 * backgroundLayerSpeed * Time.deltaTime;
      // Movement is applied to world position, but the distance check compares local positions of
      // the object and the spawn point.
      if ((double) Vector3.Distance(spawnedBackgroundObjects[index].transform.localPosition, spawnLocation.localPosition) >= maxMoveDistance)
      {
        Destroy((Object) spawnedBackgroundObjects[index]);
        spawnedBackgroundObjects.RemoveAt(index);
      }
    }
    for (int index = spawnedCenterObjects.Count - 1; index >= 0; --index)
    {
      spawnedCenterObjects[index].transform.position += vector3 * centerLayerSpeed * Time.deltaTime;
      if ((double) Vector3.Distance(spawnedCenterObjects[index].transform.localPosition, spawnLocation.localPosition) >= maxMoveDistance)
      {
        Destroy((Object) spawnedCenterObjects[index]);
        spawnedCenterObjects.RemoveAt(index);
      }
    }
    for (int index = spawnedForgroundObjects.Count - 1; index >= 0; --index)
    {
      spawnedForgroundObjects[index].transform.position += vector3 * forgroundLayerSpeed * Time.deltaTime;
      if ((double) Vector3.Distance(spawnedForgroundObjects[index].transform.localPosition, spawnLocation.localPosition) >= maxMoveDistance)
      {
        Destroy((Object) spawnedForgroundObjects[index]);
        spawnedForgroundObjects.RemoveAt(index);
      }
    }
  }

  private void SpawnNewObject(MinigameRandomBGObjects.spawnLayer layer)
  {
    switch (layer)
    {
      case MinigameRandomBGObjects.spawnLayer.background:
        // A layer prefab list with no entries would leave the pool empty and make the [0] index
        // fail, so each list needs at least one prefab.
        if (backgroundObjectsList.Count == 0)
        {
          backgroundObjectsList = new List<GameObject>((IEnumerable<GameObject>) backgroundLayerObject);
          Shuffle(backgroundObjectsList);
          // Reversing moves the repeated prefab from first to last; with a one-prefab list it
          // still repeats.
          if ((Object) lastBGObject == (Object) backgroundObjectsList[0])
            backgroundObjectsList.Reverse();
        }
        // Recorded before SpawnNewObjectImpl removes the entry from the pool.
        lastBGObject = backgroundObjectsList[0];
        spawnedBackgroundObjects.Add(SpawnNewObjectImpl(backgroundLayer, backgroundObjectsList));
        break;
      case MinigameRandomBGObjects.spawnLayer.center:
        if (centerObjectsList.Count == 0)
        {
          centerObjectsList = new List<GameObject>((IEnumerable<GameObject>) centerLayerObject);
          Shuffle(centerObjectsList);
          if ((Object) lastCGObject == (Object) centerObjectsList[0])
            centerObjectsList.Reverse();
        }
        lastCGObject = centerObjectsList[0];
        spawnedCenterObjects.Add(SpawnNewObjectImpl(centerLayer, centerObjectsList));
        break;
      case MinigameRandomBGObjects.spawnLayer.forground:
        if (forgroundObjectsList.Count == 0)
        {
          forgroundObjectsList = new List<GameObject>((IEnumerable<GameObject>) forgroundLayerObject);
          Shuffle(forgroundObjectsList);
          if ((Object) lastFGObject == (Object) forgroundObjectsList[0])
            forgroundObjectsList.Reverse();
        }
        lastFGObject = forgroundObjectsList[0];
        spawnedForgroundObjects.Add(SpawnNewObjectImpl(forgroundLayer, forgroundObjectsList));
        break;
    }
  }

  private GameObject SpawnNewObjectImpl(Transform layer, List<GameObject> layerObjects)
  {
    // The object is parented to the layer transform, and its pool entry is removed so it is not
    // used again this cycle.
    GameObject gameObject = Instantiate<GameObject>(layerObjects[0], layer);
    layerObjects.RemoveAt(0);
    // The random offset is across the direction of travel, between 0 and spawnWidth from the spawn
    // point.
    if (orientation == MinigameRandomBGObjects.moveOrientation.Horizontal)
      gameObject.transform.localPosition = new Vector3(0.0f, Random.Range(0.0f, spawnWidth), 0.0f) + spawnLocation.localPosition;
    else
      gameObject.transform.localPosition = new Vector3(Random.Range(0.0f, spawnWidth), 0.0f, 0.0f) + spawnLocation.localPosition;
    return gameObject;
  }

  public enum moveOrientation
  {
    Horizontal,
    Vertical,
  }

  private enum spawnLayer
  {
    background,
    center,
    forground,
  }
}
