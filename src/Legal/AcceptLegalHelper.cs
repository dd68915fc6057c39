/*
 * A serializable record of advertising IDs, a uuid and a list of accepted EULA numbers; the list
 * starts empty rather than null.
 */
using System.Collections.Generic;

namespace Legal
{
    [System.Serializable]
    public class AcceptLegalHelper
    {
        public string googlePlayAdvertisingId;
        public string appleStoreAdvertisingId;
        public string uuid;
        public List<int> accepted_eula = new List<int>();
    }
}
