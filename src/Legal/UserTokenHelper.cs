/*
 * The shape of the credentials JSON: a token plus a user id holding a uuid, a version and a type
 * name; the nested objects start non-null.
 */
using System;

namespace Legal
{
    [Serializable]
    public class UserTokenHelper
    {
        [Serializable]
        public class HelperType
        {
            public string name;
        }

        [Serializable]
        public class HelperUserId
        {
            public string uuid;
            public int version;
            public HelperType type = new HelperType();
        }

        public string token;
        public HelperUserId user_id = new HelperUserId();
    }
}
