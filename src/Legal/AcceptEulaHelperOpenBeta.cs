/*
 * Holds the fields that OnGetConfirmationOpenBeta reads from the reply to an agreement acceptance
 * request.
 */
namespace Legal
{
    public class AcceptEulaHelperOpenBeta
    {
        public string user;
        public string eula_version;
        public string gdpr_link;
        public string eula_link;
    }
}
