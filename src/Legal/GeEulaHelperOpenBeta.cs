/*
 * Gathers the values that LegalHandler.RequestCompleteAgreement sends as form fields when it posts
 * an agreement acceptance.
 */
using System;

namespace Legal
{
    [Serializable]
    public class GeEulaHelperOpenBeta
    {
        public string game;
        public string user;
        public string platform;
        public string lang;
        public string eula_version;
        public string external_id;
        public string idfa_id;
        public string aaid_id;
    }
}
