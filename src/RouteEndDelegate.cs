/// <summary>
/// Called by a wagon when it reaches the end of its route, with that wagon (or train) as argument.
/// </summary>
public delegate void RouteEndDelegate(WagonActor wagon);
