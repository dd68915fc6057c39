using System;

namespace Legal
{
    /// <summary>
    /// One agreement of the server's Get_Eula reply, kept in legal.data through HelperOpenBeta.
    /// new_eula is 1 when the user still has new_eula_version to accept and 0 when the accepted
    /// eula_version is current; user is the id the server gave this device.
    /// </summary>
    [Serializable]
    public class LegalDataOpenBeta
    {
        /// <summary>
        /// The agreement screen's texts and the links that the settings window opens.
        /// </summary>
        [Serializable]
        public class Texts
        {
            public string short_eula;
            public string agree;
            public string agreement;
            public string play;
            public string eula_link;
            public string privacy_policy_link;
        }

        public string user;
        public string eula_version;
        public int new_eula;
        public string new_eula_version;
        public Texts texts = new Texts();

        /// <summary>
        /// Escapes the texts and links (URI escaping), so that they are stored as plain ASCII on one
        /// line; Decode gives them back unchanged.
        /// </summary>
        public void Encode()
        {
            ConvertTexts(Uri.EscapeDataString);
        }

        public void Decode()
        {
            ConvertTexts(Uri.UnescapeDataString);
        }

        void ConvertTexts(Func<string, string> convert)
        {
            Func<string, string> safe = s => string.IsNullOrEmpty(s) ? s : convert(s);
            texts.short_eula = safe(texts.short_eula);
            texts.agree = safe(texts.agree);
            texts.agreement = safe(texts.agreement);
            texts.play = safe(texts.play);
            texts.eula_link = safe(texts.eula_link);
            texts.privacy_policy_link = safe(texts.privacy_policy_link);
        }

        /// <summary>
        /// Lists each field on its own line with its name.
        /// </summary>
        public override string ToString()
        {
            return "user: " + user + "\n" +
                    "eula_version: " + eula_version + "\n" +
                    "new_eula: " + new_eula + "\n" +
                    "new_eula_version: " + new_eula_version + "\n" +
                    "eula_link: " + texts.eula_link + "\n" +
                    "privacy_policy_link: " + texts.privacy_policy_link + "\n";
        }
    }
}
