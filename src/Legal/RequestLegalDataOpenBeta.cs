/*
 * Open-beta counterpart of RequestLegalData, built on HttpRequest_WWW: it flags itself as open
 * beta, adds no default headers, and picks the method and URL from the matching RequestsDataAsset
 * entry.
 */
using UnityEngine;

namespace Legal
{
    /// <summary>
    /// Request for Server
    /// </summary>
    public class RequestLegalDataOpenBeta : HttpRequest_WWW
    {
        #region Public
        /// <summary>
        /// Read in Init, so set it before Init runs; it defaults to fetching the EULA.
        /// </summary>
        public LegalHandler.LegalRequestType legalRequestType = LegalHandler.LegalRequestType.Get_Eula;
        #endregion // Public


        #region Lifecycle
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="_controller"></param>
        public RequestLegalDataOpenBeta(RequestManager _controller)
            : base(_controller)
        {

        }

        //--------------------------------------
        public override void Init(RequestBase.MethodEnum _method, object _value)
        {
            RequestsDataAsset requestAsset = RequestManagerController.Instance.GetRequestAsset();

            // Unlike the non-beta request, repeatRequest is not changed here, so acceptance keeps
            // whatever repeat setting the request already has.
            isOpenBeta = true;

            switch (legalRequestType)
            {
                case LegalHandler.LegalRequestType.Get_Eula:

                    method = requestAsset.getEula.method;
                    url = requestAsset.GetUrl(requestAsset.getEula);
                    // Here the EULA fetch also sends _value as its body: the string itself, or
                    // null if _value is not a string.
                    payload = _value as string;
                    break;

                case LegalHandler.LegalRequestType.Accept_Legal:

                    method = requestAsset.acceptEula.method;
                    url = requestAsset.GetUrl(requestAsset.acceptEula);
                    payload = _value as string;
                    break;


                // Registration and the two GDPR requests send no body from _value.
                case LegalHandler.LegalRequestType.User_Auth:

                    method = requestAsset.userRegistration.method;
                    url = requestAsset.GetUrl(requestAsset.userRegistration);
                    break;

                case LegalHandler.LegalRequestType.Gdpr_Link:

                    method = requestAsset.gdprLink.method;
                    url = requestAsset.GetUrl(requestAsset.gdprLink);
                    break;

                case LegalHandler.LegalRequestType.Gdpr_Info:

                    method = requestAsset.gdprInfo.method;
                    url = requestAsset.GetUrl(requestAsset.gdprInfo);
                    break;
            }
        }
        #endregion // Methods
    }
}
