/// <summary>
/// Animal actor that uses the base path movement and state timing unchanged.
/// </summary>
public class AnimalActor_Boar : AnimalActor
{

}
