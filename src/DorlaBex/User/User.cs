using UnityEngine;

namespace DorlaBex.User
{
    /// <summary>
    /// The player's component on the request controller prefab, beside its RequestManager; the
    /// legal flow takes it from the controller with the manager. The player's id and token are
    /// kept by the legal flow in credentials.data (UserTokenHelper).
    /// </summary>
    public class User : MonoBehaviour
    {
    }
}
