/// <summary>
/// Extra tap collider of a hero: a tap goes to the hero's plate when it shows one, else to the
/// hero's own input handler.
/// </summary>
public class HeroInputHelper : InputHandler
{
    public InputHandler heroInput;

    public BuildingPlate buildingPlate { get; set; }

    public override void OnTap()
    {
        if (buildingPlate != null)
        {
            buildingPlate.OnTap();
        }
        else if (heroInput != null)
        {
            heroInput.OnTap();
        }
    }
}
