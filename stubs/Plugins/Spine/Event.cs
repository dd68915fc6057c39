// Stands in for the Spine runtime's animation event type (Spine.Event): the project names it through an alias only.
namespace Spine
{
    public class Event
    {
    }
}
