/*
 * Builds a legal-related request by picking the HTTP method and URL from the shared
 * RequestsDataAsset entry that matches legalRequestType.
 */
using UnityEngine;

namespace Legal
{
    /// <summary>
    /// Request for Legal
    /// </summary>
    public class RequestLegalData : NetRequestBase
    {
        #region Public
        /// <summary>
        /// Read in Init, so it has to be set before Init runs; it defaults to fetching the EULA.
        /// </summary>
        public LegalHandler.LegalRequestType legalRequestType = LegalHandler.LegalRequestType.Get_Eula;
        #endregion // Public


        #region Lifecycle
        public RequestLegalData(RequestManager _controller)
            : base(_controller)
        {

        }

        //--------------------------------------
        public override void Init(RequestBase.MethodEnum _method, object _value)
        {
            RequestsDataAsset requestAsset = RequestManagerController.Instance.GetRequestAsset();

            // Marks this as the non-open-beta path and adds the default headers before the
            // type-specific settings.
            isOpenBeta = false;
            AddDefaultHeaders();

            // The method and URL come from the asset entry for the request type; a type without a
            // case leaves them untouched.
            switch (legalRequestType)
            {
                case LegalHandler.LegalRequestType.Get_Eula:
                    method = requestAsset.getEula.method;
                    url = requestAsset.GetUrl(requestAsset.getEula);
                    break;

                case LegalHandler.LegalRequestType.Accept_Legal:
                    method = requestAsset.acceptEula.method;
                    url = requestAsset.GetUrl(requestAsset.acceptEula);
                    // Only acceptance turns off repeating and carries a body; _value becomes null
                    // if it is not a string.
                    repeatRequest = false;
                    payload = _value as string;
                    break;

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
