/// <summary>
/// Animal actor using the base path movement and state timing unchanged.
/// </summary>
public class AnimalActor_Squirell : AnimalActor
{

}
