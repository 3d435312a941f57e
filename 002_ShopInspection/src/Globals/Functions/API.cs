/*
 * Talks to the inspection web service. BASE_URI picks a server from the selected company and
 * stage, the path builders turn vehicle and login values into relative URIs, and the request
 * methods send them with a fresh HttpClient carrying Basic authorization. GET_INSPECTION_DATA also
 * sets Constants.TRAILER_ONLY. SubmitShopInspectionAsync later reads that flag to pick both the
 * payload model and the endpoint, so the fetch has to run before the submission for the two to
 * agree.
 */
using ShopInspection.Models.InspectionModels;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using ShopInspection.Models.PostModels;
using TordeRa;
using ShopInspection.Enums;
using System.Diagnostics;
using System.Net;

namespace ShopInspection.Globals.Functions
{
    public static class API
    {
        /// <summary>
        /// Recomputed on every read. A company or stage outside the handled pairs gives an empty
        /// base, leaving only the relative path.
        /// </summary>
        public static string BASE_URI {
            get {
                var baseUri = "";
                if (Constants.SELECTED_COMPANY == Company.Knight)
                {
                    if (Constants.STAGE_STATE == Stage.DEV)
                    {
                        baseUri = "http://dev-api.example/InspectionAppAPI/api";
                    }
                    else if (Constants.STAGE_STATE == Stage.PROD)
                    {
                        baseUri = "http://prod-api.example/InspectionAppAPI/api";
                    }
                }
                else if(Constants.SELECTED_COMPANY == Company.Swift)
                {
                    if (Constants.STAGE_STATE == Stage.DEV)
                    {
                        baseUri = "CONTOSO DEV API";
                    }
                    else if (Constants.STAGE_STATE == Stage.PROD)
                    {
                        baseUri = "CONTOSO PROD API";
                    }
                }

                return baseUri;
                
            }
            }

        #region URI ENDPOINTS
        /// <summary>
        /// Each path starts with a slash because it is appended directly to BASE_URI, which has no
        /// trailing slash.
        /// </summary>
        public static readonly string GET_SYSTEM_COMPONENT_CODES = "/GetComponentCodes";
        public static readonly string GET_SHOP_LIST = "/GetShopList";
        public static readonly string SUBMIT_INSPECTION_DATA = "/PutInspectionData";
        public static readonly string SUBMIT_TRAILER_INSPECTION_DATA = "/PutTrailerInspectionData";
        public static readonly string GET_REPLAY_INSPECTION_DATA = "/ReplayInspection";

        #endregion
        #region URI PATH BUILDERS
        /// <summary>
        /// Reuses the component-codes endpoint with a baseCode query; systemCode is inserted as
        /// given, so it must already be URL-safe.
        /// </summary>
        public static string GET_ASSMEBLY_COMPONENT_CODES(string systemCode)
        {
            return GET_SYSTEM_COMPONENT_CODES + @"?baseCode=" + systemCode;
        }

        /// <summary>
        /// Both values go through Uri.EscapeDataString, and null becomes an empty parameter; for
        /// example, username "a b" gives "username=a%20b".
        /// </summary>
        public static string GET_LOGIN_INFO(string username, string password)
        {
            return "/GetLoginInfo?" + "username=" + Uri.EscapeDataString(username ?? "") + "&password=" + Uri.EscapeDataString(password ?? "");
        }

        private static string GET_TRAILER_INSPECTION_DATA(string trailerNumber)
        {
            return "/GetTrailerInspectionData?trailer=" + trailerNumber;
        }
        /// <summary>
        /// Uppercases each non-empty number. An empty truck with a trailer selects the trailer-only
        /// endpoint, sets TRAILER_ONLY and ignores trailers 2 and 3. Anything else clears
        /// TRAILER_ONLY and builds the combined query, adding only non-empty trailers. For example,
        /// ("", "t7", null, null) gives "/GetTrailerInspectionData?trailer=T7", and ("ab1", "t7",
        /// "", "x") gives "/GetInspectionData?vehicle=AB1&amp;trailer1=T7&amp;trailer3=X". All
        /// empty gives "/GetInspectionData?vehicle=".
        /// </summary>
        public static string GET_INSPECTION_DATA(string truckNumber, string trailerNumber, string trailer2Number, string trailer3Number)
        {
            truckNumber = String.IsNullOrEmpty(truckNumber) ? "" : truckNumber.ToUpper();
            trailerNumber = String.IsNullOrEmpty(trailerNumber) ? "" : trailerNumber.ToUpper();
            trailer2Number = String.IsNullOrEmpty(trailer2Number) ? "" : trailer2Number.ToUpper();
            trailer3Number = String.IsNullOrEmpty(trailer3Number) ? "" : trailer3Number.ToUpper();
            if (truckNumber == "" && !String.IsNullOrEmpty(trailerNumber))
            {
                Constants.TRAILER_ONLY = true;
                return GET_TRAILER_INSPECTION_DATA(trailerNumber);
            }
            else
            {
                Constants.TRAILER_ONLY = false;
                var path = "/GetInspectionData?vehicle=" + truckNumber;
                if (!String.IsNullOrEmpty(trailerNumber))
                {
                    path += "&trailer1=" + trailerNumber.ToUpper();
                }

                if (!String.IsNullOrEmpty(trailer2Number))
                {
                    path += "&trailer2=" + trailer2Number.ToUpper();
                }


                if (!String.IsNullOrEmpty(trailer3Number))
                {
                    path += "&trailer3=" + trailer3Number.ToUpper();
                }

                return path;
            }
            
        }

        #endregion

        #region GET REQUESTS
        /// <summary>
        /// Returns the body on a success status and an empty string otherwise. The empty result
        /// covers TEST_MODE on, no internet, a thrown request and a failed status, so callers can
        /// detect failure only by the empty result.
        /// </summary>
        public static async Task<string> GetRequestAsync(string relativeUri, Page p)
        {
            var client = GetClientWithHeaders();
            HttpResponseMessage response = null;

            var json = "";
            if (!Constants.TEST_MODE)
            {
                if (await General.HasInternetAsync(p))
                {
                    try
                    {
                        // A request exception is shown in an alert with its message and stack
                        // trace, and the method then returns an empty string.
                        response = await client.GetAsync(BASE_URI + relativeUri);
                    }
                    catch (Exception e)
                    {
                        await p.DisplayAlert(Constants.REQUEST_ERROR_TITLE, $"Something went wrong with the {relativeUri} request. {e.StackTrace}.* {e.Message}", Constants.DISPLAY_ALERT_OK_BUTTON_TEXT);
                        Console.Write(e);
                        return "";
                    }

                    if (response == null || !response.IsSuccessStatusCode)
                    {
                        if (response.Content == null)
                        {
                            await p.DisplayAlert(Constants.REQUEST_ERROR_TITLE, "Content is null.", Constants.DISPLAY_ALERT_OK_BUTTON_TEXT);
                        }
                        else
                        {
                            // For a failed status, the server's body becomes the alert text when
                            // it is non-empty.
                            var errorContent = await response.Content.ReadAsStringAsync();
                            if (string.IsNullOrEmpty(errorContent))
                            {
                                await p.DisplayAlert(Constants.REQUEST_ERROR_TITLE, "Response content is empty.", Constants.DISPLAY_ALERT_OK_BUTTON_TEXT);
                            }
                            else
                            {
                                await p.DisplayAlert(Constants.REQUEST_ERROR_TITLE, errorContent, Constants.DISPLAY_ALERT_OK_BUTTON_TEXT);
                            }
                        }
                    }
                    else
                    {
                        json = await response.Content.ReadAsStringAsync();
                    }
                }
            }
            
            return json;
        }

        
        #endregion

        #region POST REQUESTS
        
        /// <summary>
        /// There are three outcomes. Without internet, it returns the preset 503 response without
        /// sending anything. If serialization throws, it returns null. Otherwise it returns the
        /// server's response, or the 503 placeholder again if PostAsync throws. TRAILER_ONLY, set
        /// by GET_INSPECTION_DATA, selects both the trailer payload model and its endpoint.
        /// </summary>
        public static async Task<HttpResponseMessage> SubmitShopInspectionAsync(InspectionModel model, Page p)
        {
            HttpResponseMessage response = new HttpResponseMessage() {StatusCode = HttpStatusCode.ServiceUnavailable};
            if (await General.HasInternetAsync(p))
            {  //if no Internet skip all this and jump to return response;
                var client = GetClientWithHeaders();
                string json;
                StringContent content = new StringContent("");
                PostInspectionModel stub = null;
                PostTrailerInspectionModel trailerStub = null;
                if(Constants.TRAILER_ONLY){
                    trailerStub = new PostTrailerInspectionModel(model);
                }else {
                    stub = new PostInspectionModel(model);
                }
                try
                {
                    if(Constants.TRAILER_ONLY) {
                        // ReferenceLoopHandling.Ignore skips references that lead back to an
                        // object already being serialized, instead of failing on the cycle.
                        json = JsonConvert.SerializeObject(trailerStub, Formatting.None,
                            new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
                    } else {
                        json = JsonConvert.SerializeObject(stub, Formatting.None,
                            new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
                    }
                    content = new StringContent(json, Encoding.UTF8, "application/json");
                }
                catch (Exception e)
                {
                    Console.Write(e);
                    return null;
                }
                string submitUrl;
                if(Constants.TRAILER_ONLY) {
                    submitUrl = BASE_URI + API.SUBMIT_TRAILER_INSPECTION_DATA;
                } else {
                    submitUrl = BASE_URI + API.SUBMIT_INSPECTION_DATA;
                }
                try
                {
                    response = await client.PostAsync(submitUrl, content);
                }
                catch (Exception e)
                {
                    Console.Write(e);
                }
                // The URL, the response and the JSON body are logged whether or not the post
                // succeeded.
                Log.WriteSubmissionLogFileAsync(submitUrl, response, json);
            }
            
            return response;
        }
        #endregion

        /// <summary>
        /// A new client is built per request. Its Basic Authorization header is made by passing a
        /// fixed user:password pair through Utils.Base64Encode.
        /// </summary>
        private static HttpClient GetClientWithHeaders()
        {
            return new HttpClient
            {
                DefaultRequestHeaders =
                {
                    Authorization = new AuthenticationHeaderValue("Basic", Utils.Base64Encode($"SERVICE_USER:SERVICE_PASSWORD"))
                }
            };
        }
    }
}
