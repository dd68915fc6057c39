/// <summary>
/// Fish whose facing target sits a full unit ahead on its path.
/// </summary>
public class AnimalActor_Whale : AnimalActor_Fish
{
    public override void Init()
    {
        base.Init();
        frontDistance = 1f;
    }
}
