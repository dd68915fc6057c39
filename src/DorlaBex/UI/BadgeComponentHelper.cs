using UnityEngine;

namespace DorlaBex.UI
{
    /// <summary>
    /// Shows the badge object while ShouldShowBadge holds. Subclasses say when, and call Refresh
    /// whenever what it depends on changes; it is also refreshed on every enable.
    /// </summary>
    public abstract class BadgeComponentHelper : MonoBehaviour
    {
        public GameObject badge;

        protected virtual void OnEnable()
        {
            Refresh();
        }

        protected abstract bool ShouldShowBadge();

        protected virtual void Refresh()
        {
            if (badge != null)
            {
                badge.SetActive(ShouldShowBadge());
            }
        }
    }
}
