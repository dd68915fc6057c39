/// <summary>
/// Named fish variants that add nothing to the Bezier-path fish behaviour; each exists as a
/// distinct component type.
/// </summary>
public class AnimalActorFish_Black : AnimalActor_Fish { }
public class AnimalActorFish_Green : AnimalActor_Fish { }
public class AnimalActorFish_Magenta : AnimalActor_Fish { }
public class AnimalActorFish_Orange_Small : AnimalActor_Fish { }
public class AnimalActorFish_Purple_Small : AnimalActor_Fish { }
public class AnimalActorFish_Red : AnimalActor_Fish { }
public class AnimalActorFish_Teal : AnimalActor_Fish { }
public class AnimalActorFish_Teal_Small : AnimalActor_Fish { }
public class AnimalActorFish_Yellow : AnimalActor_Fish { }
