/// <summary>
/// Fish whose facing target sits 0.6 ahead along its path.
/// </summary>
public class AnimalActor_Shark : AnimalActor_Fish
{

    public override void Init()
    {
        base.Init();
        frontDistance = .6f;
    }
}
