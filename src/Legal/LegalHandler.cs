/*
 * Runs the agreement flow against the server and keeps its results in files under the persistent
 * data path. LoadEULAData posts a Get_Eula request. OnGetEulaDelegateOpenBeta handles the reply
 * and records the returned user as the credential uuid. OnReceiveData then keeps the records in
 * tempHelper and either loads the game or opens the legal screen. RequestCompleteAgreement posts
 * the acceptance built from tempHelper's first record, and OnGetConfirmationOpenBeta saves
 * credentials and hands control to LegalManager. Each request method stores itself in
 * currentRequestDelegate, so OnRetry can repeat the last request after a communication error.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using DorlaBex.User;

namespace Legal
{
    public class LegalHandler : MonoBehaviour
    {
        /// <summary>
        /// The request kinds are numbered from 1: Get_Eula is 1, Accept_Legal 2, User_Auth 3,
        /// Gdpr_Link 4 and Gdpr_Info 5.
        /// </summary>
        public enum LegalRequestType
        {
            Get_Eula = 1,
            Accept_Legal,
            User_Auth,
            Gdpr_Link,
            Gdpr_Info
        }

        /// <summary>
        /// The locale string sent to the server for each system language; GetLocale falls back to
        /// the Unknown entry for languages not listed.
        /// </summary>
        internal static readonly Dictionary<SystemLanguage, string> CountryCodes = new Dictionary<SystemLanguage, string>() 
        {
            { SystemLanguage.Afrikaans, "af_ZA" },
            { SystemLanguage.Arabic, "ar_SA" },
            { SystemLanguage.Basque, "eu_ES" },
            { SystemLanguage.Belarusian, "be_BY" },
            { SystemLanguage.Bulgarian, "bg_BG" },
            { SystemLanguage.Catalan, "ca_ES" },
            { SystemLanguage.Chinese, "zh_CN" },
            { SystemLanguage.Czech, "cs_CZ" },
            { SystemLanguage.Danish, "da_DK" },
            { SystemLanguage.Dutch, "nl_NL" },
            { SystemLanguage.English, "en_US" },
            { SystemLanguage.Estonian, "et_EE" },
            { SystemLanguage.Faroese, "fo_FO" },
            { SystemLanguage.Finnish, "fi_FI" },
            { SystemLanguage.French, "fr_FR" },
            { SystemLanguage.German, "de_DE" },
            { SystemLanguage.Greek, "el_GR" },
            { SystemLanguage.Hebrew, "he_IL" },
            { SystemLanguage.Hungarian, "hu_HU" },
            { SystemLanguage.Icelandic, "is_IS" },
            { SystemLanguage.Indonesian, "id_ID" },
            { SystemLanguage.Italian, "it_IT" },
            { SystemLanguage.Japanese, "ja_JP" },
            { SystemLanguage.Korean, "ko_KR" },
            { SystemLanguage.Latvian, "lv_LV" },
            { SystemLanguage.Lithuanian, "lt_LT" },
            { SystemLanguage.Norwegian, "no_NO" },
            { SystemLanguage.Polish, "pl_PL" },
            { SystemLanguage.Portuguese, "pt_PT" },
            { SystemLanguage.Romanian, "ro_RO" },
            { SystemLanguage.Russian, "ru_RU" },
            { SystemLanguage.SerboCroatian, "sr_RS" },
            { SystemLanguage.Slovak, "sk_SK" },
            { SystemLanguage.Slovenian, "sl_SI" },
            { SystemLanguage.Spanish, "es_ES" },
            { SystemLanguage.Swedish, "sv_SE" },
            { SystemLanguage.Thai, "th_TH" },
            { SystemLanguage.Turkish, "tr_TR" },
            { SystemLanguage.Ukrainian, "uk_UA" },
            { SystemLanguage.Vietnamese, "vi_VN" },
            { SystemLanguage.Unknown, "zz_US" }
        };

        public delegate void RequestDelegate();

        /// <summary>
        /// saveFileName starts with a slash, which supplies the separator after persistentDataPath.
        /// </summary>
        public static string EulaFileName { get { return Application.persistentDataPath + saveFileName; } }
        public static string CredentialsFileName { get { return Application.persistentDataPath + credentialsFileName; } }

        /// <summary>
        /// Stays empty until OnGetAdvertisingID succeeds; while it is empty,
        /// RequestCompleteAgreement sends a fixed placeholder instead.
        /// </summary>
        private string advertisingID = string.Empty;

        public RequestManagerController reqManagerControllerPrefab;
        private RequestManagerController reqManagerController;
        private RequestManager reqManager;

        private User user;
        static string saveFileName = "/legal.data";
        static string credentialsFileName = "/credentials.data";

        /// <summary>
        /// The agreement records from the last fetch or load; RequestCompleteAgreement reads its
        /// first record.
        /// </summary>
        public HelperOpenBeta tempHelper;

        /// <summary>
        /// The last request method started, which OnRetry repeats.
        /// </summary>
        private RequestDelegate currentRequestDelegate;
        private string COMMUNICATION_ERROR = "Communication error: Cannot connect to the server";
        private string ADVERTISING_ID_NOT_FOUND = "Could not recover Advertising ID";

        /// <summary>
        /// Loaded from the credentials file, or created when the fetch reply arrives.
        /// SaveCredentials writes it back, or deletes the file when it is null.
        /// </summary>
        private UserTokenHelper credentialsData;

        /// <summary>
        /// Unity returns false when the platform cannot supply an advertising ID, and the error is
        /// then shown at once. The request controller is instantiated here, so reqManager and user
        /// are set before any request method runs.
        /// </summary>
        private void Awake()
        {
            if (!Application.RequestAdvertisingIdentifierAsync(OnGetAdvertisingID))
                LegalManager.Instance.DisplayError(ADVERTISING_ID_NOT_FOUND);
            reqManagerController = Instantiate(reqManagerControllerPrefab);
            reqManager = reqManagerController.reqManager;
            user = reqManagerController.user;
        }

        /// <summary>
        /// The ID is kept only when no error is reported; on error, advertisingID stays empty.
        /// </summary>
        private void OnGetAdvertisingID(string advertisingId, bool trackingEnabled, string errorMsg)
        {
            if (string.IsNullOrEmpty(errorMsg))
                advertisingID = advertisingId;
            else
                LegalManager.Instance.DisplayError(COMMUNICATION_ERROR);
        }

        /// <summary>
        /// Does nothing until the first request has been started.
        /// </summary>
        public void OnRetry()
        {
            if(currentRequestDelegate != null)
                currentRequestDelegate();
        }

        /// <summary>
        /// For example, Japanese gives ja_JP, and a language without an entry gets the Unknown
        /// entry's value.
        /// </summary>
        static string GetLocale(SystemLanguage language)
        {
            string locale;
            if (!CountryCodes.TryGetValue(language, out locale))
                locale = CountryCodes[SystemLanguage.Unknown];
            return locale;
        }

        /// <summary>
        /// Returns the EULA link of the first saved record, or an empty string when the file is
        /// missing or holds no records. The file must hold comma-separated JSON records, as
        /// SaveToString writes them, because LoadFromString wraps them in a collection array.
        /// </summary>
        public static string GetEulaURLOpenBeta()
        {
            string url = string.Empty;
            HelperOpenBeta helper = new HelperOpenBeta();

            if (File.Exists(EulaFileName))
            {
                string data = File.ReadAllText(EulaFileName);
                helper.LoadFromString(data);

                if (helper.collection.Count > 0)
                {
                    url = helper.collection[0].texts.eula_link;
                }
            }
            return url;
        }

        /// <summary>
        /// Does the same lookup as GetEulaURLOpenBeta but returns the privacy policy link.
        /// </summary>
        public static string GetPrivacyURLOpenBeta()
        {
            string url = string.Empty;
            HelperOpenBeta helper = new HelperOpenBeta();

            if(File.Exists(EulaFileName))
            {
                string data = File.ReadAllText(EulaFileName);
                helper.LoadFromString(data);

                if(helper.collection.Count > 0)
                {
                    url = helper.collection[0].texts.privacy_policy_link;
                }
            }
            return url;
        }

        /// <summary>
        /// Replaces tempHelper; when the file is missing, its collection stays null.
        /// </summary>
        public void LoadSavedData()
        {
            tempHelper = new HelperOpenBeta();
            if(File.Exists(EulaFileName))
            {
                string data = File.ReadAllText(EulaFileName);
                tempHelper.LoadFromString(data);
            }
        }

        public void LoadEULAData()
        {
            RequestNewDataOpenBeta();
        }

        /// <summary>
        /// Registers itself for OnRetry first, so a failed fetch can be repeated unchanged.
        /// </summary>
        void RequestNewDataOpenBeta()
        {
            currentRequestDelegate = RequestNewDataOpenBeta;

            GetEulaHelper helper = new GetEulaHelper();

            helper.locale = GetLocale(Application.systemLanguage);
            helper.timestamp = TimeManager.UtcTime;
            helper.game = reqManagerController.GetRequestAsset().androidGameID;
            helper.platform = "GooglePlay";

            RequestLegalDataOpenBeta request = new RequestLegalDataOpenBeta(reqManager);

            request.legalRequestType = LegalRequestType.Get_Eula;
            // The helper goes as a JSON body, and the same values also go in the query string
            // built below.
            request.Init(RequestBase.MethodEnum.post, JsonUtility.ToJson(helper));

            // LoadCredentials also replaces credentialsData from disk, and the user parameter is
            // added only when the credentials file exists. For example, game G, locale en_US and
            // uuid U give ?game=G&lang=en_US&user=U&platform=GooglePlay.
            if (LoadCredentials())
            {
                request.url = request.url + "?game=" + helper.game + "&lang=" + helper.locale + "&user=" + credentialsData.user_id.uuid + "&platform=" + helper.platform;
            }
            else
            {
                request.url = request.url + "?game=" + helper.game + "&lang=" + helper.locale + "&platform=" + helper.platform;
            }
            // Success goes to OnGetEulaDelegateOpenBeta. Failure only shows an error, which leaves
            // OnRetry to repeat the request.
            request.SetCallbacks(OnGetEulaDelegateOpenBeta, () => { LegalManager.Instance.DisplayError(COMMUNICATION_ERROR);});
            reqManager.MakeRequest(request);
        }

        /// <summary>
        /// Expects at least one record in the reply. It creates credentials when none were loaded
        /// and stores the user returned in the first record as the uuid, so SaveCredentials can
        /// persist it later. It then hands the records to OnReceiveData.
        /// </summary>
        public void OnGetEulaDelegateOpenBeta(RequestBase _request)
        {
            HelperOpenBeta helper = new HelperOpenBeta();
            string json = _request.GetResponsePayload();

            helper.LoadFromString(json);

            if (credentialsData == null)
            {
                credentialsData = new UserTokenHelper();
            }
            if (credentialsData.user_id == null)
            {
                credentialsData.user_id = new UserTokenHelper.HelperUserId();
            }
            credentialsData.user_id.uuid = helper.collection[0].user;
            OnReceiveData(helper);
        }

        /// <summary>
        /// Needs tempHelper to hold at least one record, from OnReceiveData or LoadSavedData.
        /// </summary>
        public void RequestCompleteAgreement()
        {
            currentRequestDelegate = RequestCompleteAgreement;

            GeEulaHelperOpenBeta helper = new GeEulaHelperOpenBeta();

            helper.lang = GetLocale(Application.systemLanguage);
            helper.game = reqManagerController.GetRequestAsset().androidGameID;
            helper.platform = "GooglePlay";
            helper.user = tempHelper.collection[0].user;
            // Sends new_eula_version when the record has new_eula 1, otherwise eula_version. For
            // example, new_eula 1 with new_eula_version "3" and eula_version "2" sends "3".
            helper.eula_version = tempHelper.collection[0].new_eula == 1 ? tempHelper.collection[0].new_eula_version : tempHelper.collection[0].eula_version;
            helper.external_id = "not connected";
            helper.idfa_id = helper.aaid_id = (string.IsNullOrEmpty(advertisingID) ? "editor-login" : advertisingID);

            RequestLegalDataOpenBeta request = new RequestLegalDataOpenBeta(MainGameObject.ReqManager);

            request.legalRequestType = LegalRequestType.Accept_Legal;
            // There is no JSON body; the values travel as form fields.
            request.Init(RequestBase.MethodEnum.post, null);

            request.AddFormField("game", helper.game);
            request.AddFormField("user", helper.user);
            request.AddFormField("platform", helper.platform);
            request.AddFormField("lang", helper.lang);
            request.AddFormField("eula_version", helper.eula_version);
            request.AddFormField("external_id", helper.external_id);
            request.AddFormField("idfa_id", helper.idfa_id);
            request.AddFormField("aaid_id", helper.aaid_id);


            request.SetCallbacks(OnGetConfirmationOpenBeta, () => { LegalManager.Instance.DisplayError(COMMUNICATION_ERROR);});

            reqManager.MakeRequest(request);
        }

        /// <summary>
        /// Runs once the server confirms acceptance. It queues the tracking event and sets the
        /// acceptance flag, then saves the credentials and the legal data before LoadGame, so both
        /// are stored before the game continues.
        /// </summary>
        public void OnGetConfirmationOpenBeta(RequestBase _request)
        {
            AcceptEulaHelperOpenBeta helper = new AcceptEulaHelperOpenBeta();
            string json = _request.GetResponsePayload();

            JsonUtility.FromJsonOverwrite(json, helper);
            AdjustSettings.pendingEvents.Add(new AdjustSettings.TrackEventData(Statistics.AdjustEventType.EULAAccepted, null));
            NWPDDNA.eulaAccepted = true;

            SaveCredentials();
            LegalManager.Instance.SaveData();
            LegalManager.Instance.LoadGame();
        }

        /// <summary>
        /// Rebuilds tempHelper with the received records. A first record with new_eula 0 goes
        /// straight to the game; any other value shows the legal screen.
        /// </summary>
        public void OnReceiveData(HelperOpenBeta newHelper)
        {
            tempHelper = new HelperOpenBeta();
            tempHelper.collection = new List<LegalDataOpenBeta>();

            foreach (var col in newHelper.collection)
            {
                tempHelper.collection.Add(col);
            }

            if(tempHelper.collection[0].new_eula == 0)
            {
                LegalManager.Instance.LoadGame();
            }
            else 
            {
                LegalManager.Instance.ActivateLegalScreen();
            }
        }

        /// <summary>
        /// Returns null when the credentials file does not exist; otherwise it returns a helper
        /// overwritten from the file's JSON.
        /// </summary>
        static public UserTokenHelper LoadCredentialsData()
        {
            UserTokenHelper credentialsData = null;

            if (File.Exists(CredentialsFileName))
            {
                credentialsData = new UserTokenHelper();
                string data = File.ReadAllText(CredentialsFileName);

                JsonUtility.FromJsonOverwrite(data, credentialsData);
            }

            return credentialsData;
        }

        /// <summary>
        /// Replaces credentialsData with the file's contents, or with null, and reports whether the
        /// file existed.
        /// </summary>
        public bool LoadCredentials()
        {
            credentialsData = LoadCredentialsData();

            return (credentialsData != null);
        }

        /// <summary>
        /// Writes pretty-printed JSON when credentials exist; with null credentials, an existing
        /// file is deleted instead.
        /// </summary>
        public void SaveCredentials()
        {
            if (credentialsData != null)
            {
                string json = JsonUtility.ToJson(credentialsData, true);
                File.WriteAllText(CredentialsFileName, json);
            }
            else if (File.Exists(CredentialsFileName))
            {
                File.Delete(CredentialsFileName);
            }
        }
    }
}
