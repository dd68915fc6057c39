/// <summary>
/// Serialized slot for a delegate attached to a menu button or a window link. It holds no call of
/// its own: the buttons only pass it along with their data, and nothing invokes it.
/// </summary>
[System.Serializable]
public class DelegateObject
{
}
