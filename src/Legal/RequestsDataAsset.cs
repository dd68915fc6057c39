/*
 * Editor-created asset holding the server address, the scheme choice, the game IDs and one
 * method-plus-path entry per legal request, from which the request classes build their URLs.
 */
using UnityEngine;

namespace Legal
{
    /// <summary>
    /// Request Asset Data
    /// </summary>
    [CreateAssetMenu(fileName = "RequestsDataAsset", menuName = "Legal/RequestsDataAsset", order = 0)]
    public class RequestsDataAsset : ScriptableObject
    {
        [System.Serializable]
        public class RequestData
        {
            public RequestBase.MethodEnum method;
            public string apiName;
        }

        public bool isOpenBeta;
        public string androidGameID;
        public string iosGameID;

        public string serverAddress;
        public bool useHttps;

        public RequestData getEula;
        public RequestData acceptEula;
        public RequestData gdprLink;
        public RequestData gdprInfo;
        public RequestData userRegistration;

        public string GetUrl(RequestData requestData)
        {
            // Plain concatenation with no separator added, so apiName must begin with any slash
            // the path needs.
            return (useHttps ? "https://" : "http://") + serverAddress + requestData.apiName;
        }
    }
}
