/// <summary>
/// What drives an actor's update: standard and roam walk it about the park, custom is its own
/// behaviour (a guest queueing at the entrance, a hero's task, an animal's path), returnToStandard
/// brings it back to standard, unspawn walks it out of the park. Multiplayer actors are driven from
/// elsewhere.
/// </summary>
public enum ActorModeEnum
{
    standard,
    roam,
    custom,
    returnToStandard,
    unspawn,
    Multiplayer
}
