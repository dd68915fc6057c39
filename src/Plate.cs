/// <summary>
/// Tappable part of a plate; a child plate passes the tap on to the plate it belongs to.
/// </summary>
public class Plate : InputHandler
{
    public Plate parentPlate;

    public override void OnTap()
    {
        if (parentPlate != null)
        {
            parentPlate.OnTap();
        }
    }
}
