/*
 * A serializable record of a game, a user and two link strings.
 */
using System;

namespace Legal
{
    [Serializable]
    public class GeGdprHelperOpenBeta
    {
        public string game;
        public string user;
        public string gdpr_link;
        public string eula_link;

        /// <summary>
        /// Prints one "name: value" line per field, with no newline after the last one.
        /// </summary>
        public override string ToString()
        {
            string s = string.Empty;
            s += "game: " + game + "\n" +
                    "user: " + user + "\n" +
                    "gdpr_link: " + gdpr_link + "\n" +
                    "eula_link: " + eula_link;
            return s;
        }
    }
}
