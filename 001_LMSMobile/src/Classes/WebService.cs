/*
 * A static gateway between the Android app and a JSON web API: each method takes screen-level
 * arguments, adds the session and usually the current location read from MainActivity.CurrentUser,
 * sends the request through one lazily created shared HttpClient, and turns the response body into
 * shared model types with Json.NET. Reads are GETs whose parameters travel either as path segments
 * or as a JSON object in a jsondatastring query value. Writes POST a JSON body. Request failures
 * are caught inside each method and replaced by a per-method default, such as an empty list or
 * object, null, or a fixed integer code. CurrentUser must be populated (SessionID, and
 * LastLocationId where .Value is used) and MainActivity.strWebURL set before the shared client is
 * first used.
 */
using Android;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Widget;
using LMSShared;
using static LMSShared.Classes.Enums;
using LMSShared.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace LMSMobile.Classes
{
    /// <summary>
    /// Every member is static, so one client and one set of defaults serve the whole process.
    /// Callers never create an instance.
    /// </summary>
    public class WebService
    {
        /// <summary>
        /// Backing store for client. It stays null until the first read of client builds it, and it
        /// returns to that state whenever null is assigned through the setter, so the next read
        /// rebuilds the client from the current strWebURL.
        /// </summary>
        static HttpClient _client;
        /// <summary>
        /// Shared client for every call that goes to the main API. strWebURL is read only when the
        /// client is created, so changing MainActivity.strWebURL later has no effect until null is
        /// assigned here. Endpoint strings in this class are relative and resolve against
        /// BaseAddress by standard Uri rules, which keep the last path segment of the base only
        /// when it ends with a slash.
        /// </summary>
        public static HttpClient client
        {
            get
            {
                if (_client == null)
                {
                    _client = new HttpClient();
                    // MainActivity.strWebURL must hold an absolute URI at this point, or the Uri
                    // constructor throws. Callers read client inside their try blocks, so that
                    // exception becomes each method's default result.
                    _client.BaseAddress = new Uri(MainActivity.strWebURL);
                    // Accept is cleared and then set to JSON once. Default headers set here go out
                    // with every request made through this client for its whole lifetime.
                    _client.DefaultRequestHeaders.Accept.Clear();
                    _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                }
                return _client;
            }
            // A client assigned here is returned as is: no base address or Accept header is
            // applied to it, unlike the lazy path above.
            set { _client = value; }
        }
        /// <summary>
        /// Fetches the reject codes of one principal, with getenabled fixed to true. The parameters
        /// go as a JSON object in the jsondatastring query value. The result is an empty list
        /// unless a success response deserializes into a list.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<DatabaseEntity>> GetRejectCodes(int principalid)
        {
            List<DatabaseEntity> rejectCodes = new List<DatabaseEntity>();
            try
            {
                // The JObject is concatenated into the URL without HttpUtility encoding. Its
                // ToString output is indented JSON, and escaping its braces, quotes and whitespace
                // is left to Uri handling inside HttpClient. Later methods that use
                // HttpUtility.UrlEncode send the same JSON already percent-encoded.
                JObject _object = JObject.FromObject(new { sessionid = MainActivity.CurrentUser.SessionID, principalid = principalid, getenabled = true });

                string endpoint = "company/GetRejectCodes?jsondatastring=" + _object;
                // GetAsync completes normally for any HTTP status and throws only for transport
                // failures or timeouts. That is why the status is checked explicitly, while the
                // catch covers network errors.
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    // A body holding the JSON literal null makes DeserializeObject return null,
                    // and that null replaces the empty list given to the caller.
                    rejectCodes = JsonConvert.DeserializeObject<List<DatabaseEntity>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
            }

            return rejectCodes;
        }

        /// <summary>
        /// Sends session, last location and company type as one URL-encoded path segment.
        /// HttpUtility.UrlEncode turns each '/' into %2f, so SessionID abc, location 5 and type 2
        /// produce GetLocationEnabledCompany/abc%2f5%2f2. An unset LastLocationId formats as an
        /// empty string between the separators instead of throwing.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<DatabaseEntity>> GetLocationEnabledCompany(int CompanyTypeId)
        {
            List<DatabaseEntity> companylist = new List<DatabaseEntity>();
            try
            {               
                string sessionId = HttpUtility.UrlEncode(MainActivity.CurrentUser.SessionID + "/" + MainActivity.CurrentUser.LastLocationId.ToString() + "/" + CompanyTypeId.ToString());
                string endpoint = "company/GetLocationEnabledCompany/" + sessionId;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    companylist = JsonConvert.DeserializeObject<List<DatabaseEntity>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
            }

            return companylist;
        }

        /// <summary>
        /// Requests the companies of a principal at the current location, with the company type
        /// fixed to BUYER. By default Json.NET writes the enum as its underlying integer. An unset
        /// LastLocationId makes .Value throw before any request is made, and the empty list is
        /// returned.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<DatabaseEntity>> GetPrincipalCompanies(int principalid)
        {
            List<DatabaseEntity> companylist = new List<DatabaseEntity>();
            try
            {
                JObject _object = JObject.FromObject(new { sessionid = MainActivity.CurrentUser.SessionID, principalid = principalid, locationid = MainActivity.CurrentUser.LastLocationId.Value, companytypeid = LMSShared.Classes.Enums.COMPANY_TYPE.BUYER });

                string endpoint = "company/GetPrincipalCompanies?jsondatastring=" + _object;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    companylist = JsonConvert.DeserializeObject<List<DatabaseEntity>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
            }

            return companylist;
        }

        #region Container Methods

        /// <summary>
        /// Lists container details for the current location, filtered by the toinspect and seal
        /// flags, which are sent as toInspect and toSeal. Unlike GetRejectCodes, the JSON is
        /// URL-encoded before it is placed in jsondatastring.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<ContainerByOrder>> GetContainersDetailMobile(bool toinspect, bool seal)
        {
            List<ContainerByOrder> data = new List<ContainerByOrder>();
            try
            {
                string sessionId = HttpUtility.UrlEncode(JObject.FromObject(new { SessionID = MainActivity.CurrentUser.SessionID, LocationID = MainActivity.CurrentUser.LastLocationId.Value, toInspect = toinspect, toSeal = seal}).ToString());
                string endpoint = "container/GetContainersDetailMobile?jsondatastring=" + sessionId;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    data = JsonConvert.DeserializeObject<List<ContainerByOrder>>(dataObjects);
                }
            }
            catch (Exception ex1)
            {
                // The message is copied into a local and then dropped. Nothing is logged or
                // rethrown, so the caller sees only the empty list and cannot tell a failure from
                // an empty result.
                var str = ex1.Message;
            }
            return data;
        }

        /// <summary>
        /// Returns the server's JSON object so callers can pick fields by name. Null stands for any
        /// failure, including a non-success status. Session and location are formatted into the
        /// path by string.Format, without encoding.
        /// </summary>
        public async static System.Threading.Tasks.Task<JObject> GetContainersYardTypeRelease()
        {            
            try
            {
                string endpoint = string.Format("container/GetContainersYardTypeRelease/{0}/{1}", MainActivity.CurrentUser.SessionID, MainActivity.CurrentUser.LastLocationId.Value);
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<JObject>(dataObjects);
                }
            }
            catch (Exception ex1)
            {
                var str = ex1.Message;
            }
            return null;
        }

        /// <summary>
        /// Fetches the release records of one container at the current location. A null containerid
        /// is sent as a JSON null property rather than left out, because Json.NET writes null
        /// members by default.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<ContainerRelease>> GetContainerReleases(int? containerid)
        {
            List<ContainerRelease> data = new List<ContainerRelease>();
            try
            {
                string sessionId = HttpUtility.UrlEncode(JObject.FromObject(new { SessionID = MainActivity.CurrentUser.SessionID, LocationID = MainActivity.CurrentUser.LastLocationId.Value, containerID = containerid }).ToString());
                string endpoint = "container/GetContainerReleases?jsondatastring=" + sessionId;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    data = JsonConvert.DeserializeObject<List<ContainerRelease>>(dataObjects);
                }
            }
            catch (Exception ex1)
            {
                var str = ex1.Message;
            }
            return data;
        }

        /// <summary>
        /// Path-based read with two segments, session and order ID. No location is sent and nothing
        /// is encoded, so the session ID appears verbatim in the path.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<ContainerByOrder>> GetContainersByOrderMobile(int OrderId)
        {
            List<ContainerByOrder> data = new List<ContainerByOrder>();
            try
            {
                string endpoint = string.Format("container/GetContainersByOrderMobile/{0}/{1}", MainActivity.CurrentUser.SessionID, OrderId);
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    data = JsonConvert.DeserializeObject<List<ContainerByOrder>>(dataObjects);
                }
            }
            catch (Exception ex1)
            {
                var str = ex1.Message;
            }
            return data;
        }

       
        /// <summary>
        /// LastLocationId is formatted without .Value, so an unset location gives an empty last
        /// segment instead of an exception. For example, session abc, container 9 and no location
        /// produce container/GetLoadedLogsByContainer/abc/9/.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<LogsInOrderToLoad>> GetLoadedLogsByContainer(int containerId)
        {
            List<LogsInOrderToLoad> data = new List<LogsInOrderToLoad>();
            try
            {
                string endpoint = string.Format("container/GetLoadedLogsByContainer/{0}/{1}/{2}", MainActivity.CurrentUser.SessionID, containerId, MainActivity.CurrentUser.LastLocationId);                
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    data = JsonConvert.DeserializeObject<List<LogsInOrderToLoad>>(dataObjects);
                }
            }
            catch (Exception ex1)
            {
                var str = ex1.Message;
            }
            return data;
        }

        /// <summary>
        /// The segment order is session, order, location, barcode. The barcode is the last segment
        /// and is not encoded, so it goes out exactly as scanned. An unset location throws at
        /// .Value and the empty list is returned.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<LogsInOrderToLoad>> GetLogsInOrderToLoad(int OrderId, string barcode)
        {
            List<LogsInOrderToLoad> data = new List<LogsInOrderToLoad>();
            try
            {
                string endpoint = string.Format("container/GetLogsInOrderToLoad/{0}/{1}/{2}/{3}", MainActivity.CurrentUser.SessionID, OrderId, MainActivity.CurrentUser.LastLocationId.Value, barcode);
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    data = JsonConvert.DeserializeObject<List<LogsInOrderToLoad>>(dataObjects);
                }
            }
            catch (Exception ex1)
            {
                var str = ex1.Message;
            }
            return data;
        }

        /// <summary>
        /// The segments are session, location, container, which differs from
        /// GetLoadedLogsByContainer where the container comes before the location. Any change must
        /// keep each order in step with its server route.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<ContainerfaceImage>> GetContainerFaceImagesThumbNails(int containerId)
        {
            List<ContainerfaceImage> data = new List<ContainerfaceImage>();
            try
            {
                string endpoint = string.Format("container/GetContainerFaceImagesThumbNails/{0}/{1}/{2}", MainActivity.CurrentUser.SessionID, MainActivity.CurrentUser.LastLocationId, containerId);                
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    data = JsonConvert.DeserializeObject<List<ContainerfaceImage>>(dataObjects);
                }
            }
            catch (Exception ex1)
            {
                var str = ex1.Message;
            }
            return data;
        }

        /// <summary>
        /// Creates or updates a container by wrapping a ContainerModel built from the arguments in
        /// _data, next to the session and location. A null Id is passed into the model unchanged.
        /// Returns the server's JSON object, or null when the post fails or the status is not
        /// success.
        /// </summary>
        public async static System.Threading.Tasks.Task<JObject> AddUpdateContainer(int? Id, int? YardId, string containerNumber, int? sizecodeid, int? containerreleaseid, bool? passedinspection, float? tareWeight, float? maxGrossWeight, float? targetWeight, bool? mixedloads, string rejectReason, string sealnumber)
        {
            try
            {  
                string endpoint = "container/AddUpdateContainer";
                DateTime? sealdate = null;
                // A seal date is stamped only when a non-blank seal number is given, and it is
                // taken in UTC. A null, empty or whitespace-only seal number leaves SealDate null.
                if (!string.IsNullOrWhiteSpace(sealnumber)) { sealdate = DateTime.UtcNow; }                
                    // A null mixedloads is sent as false, while every other nullable argument is
                    // copied as given. LocationID inside the model repeats the outer locationID,
                    // and both require LastLocationId to have a value.
                    ContainerModel _obj = new ContainerModel { ID = Id, YardID = YardId, ContainerNumber = containerNumber, SizeCodeID = sizecodeid, ContainerReleaseID = containerreleaseid, PassedInspection = passedinspection, TareWeight = tareWeight, MaxGrossWeight = maxGrossWeight, TargetWeight = targetWeight, MixedLoads = mixedloads!=null?mixedloads.Value:false, RejectReason = rejectReason, SealNumber = sealnumber, LocationID = MainActivity.CurrentUser.LastLocationId.Value, SealDate =sealdate};
                JObject data = JObject.FromObject(new { SessionID = MainActivity.CurrentUser.SessionID, locationID = MainActivity.CurrentUser.LastLocationId.Value, _data = _obj });

                var json = data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                
                HttpResponseMessage response = await client.PostAsync(endpoint, content);
                if (response.IsSuccessStatusCode)
                {
                    string d = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<JObject>(d);
                }
            }
            catch (Exception ex1)
            {
                var str = ex1.Message;
            }
            return null;
        }
        /// <summary>
        /// Uploads one photo of a container face. Json.NET writes the byte array as a base64 string
        /// inside the JSON body. datetaken is the device's local time formatted yyyy-MM-dd
        /// HH:mm:ss, and test is fixed to false. On failure the caller receives a
        /// default-constructed result object rather than null.
        /// </summary>
        public async static System.Threading.Tasks.Task<UploadLogContainerfaceImageResult> UploadContainerFaceImage(int containerid, string containernumber, int facenumber, byte[] photo, int logcount = 0)
        {
            UploadLogContainerfaceImageResult rslt= new UploadLogContainerfaceImageResult();
            try
            {
                string endpoint = "container/UploadContainerFaceImage";
                var data = JObject.FromObject(new
                {
                    SessionID = MainActivity.CurrentUser.SessionID,
                    containernumber = containernumber,
                    userName = MainActivity.CurrentUser.UserName,
                    datetaken = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    containerid = containerid,
                    locationID = MainActivity.CurrentUser.LastLocationId.Value,
                    facenumber = facenumber,
                    photo = photo,
                    LogCount = logcount,
                    test = false,
                });

                var json = data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                HttpResponseMessage response = await client.PostAsync(endpoint, content);
                if (response.IsSuccessStatusCode)
                {
                    string d = await response.Content.ReadAsStringAsync();
                    rslt= JsonConvert.DeserializeObject<UploadLogContainerfaceImageResult>(d);
                }
            }
            catch (Exception ex1)
            {
                var str = ex1.Message;
            }
            return rslt;
        }
        /// <summary>
        /// Declared async void, so the caller cannot await it or observe the outcome, and the
        /// response body is read and discarded. Nothing is sent unless both containerid and
        /// facenumber are positive; for example, facenumber 0 makes the call a no-op.
        /// </summary>
        public async static void addnns(int containerid, int facenumber)
        {
            if (containerid > 0 && facenumber > 0)
            {
                try
                {
                    string endpoint = "container/addnns";
                    var data = JObject.FromObject(new { SessionID = MainActivity.CurrentUser.SessionID, containerid = containerid, locationid = MainActivity.CurrentUser.LastLocationId.Value, facenumber = facenumber });

                    var json = data.ToString();
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await client.PostAsync(endpoint, content);
                    if (response.IsSuccessStatusCode)
                    {
                        string d = await response.Content.ReadAsStringAsync();
                    }
                }
                catch (Exception ex1)
                {
                }
            }
        }
        /// <summary>
        /// Posts the given logs for dispatch to a container and returns the list the server sends
        /// back. On failure the result is a new empty list, not the input list.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<LogsInOrderToLoad>> DispatchLogstoContainerWorkerNew(List<LogsInOrderToLoad> logs)
        {
            List<LogsInOrderToLoad> data = new List<LogsInOrderToLoad>();
            try
            {
                var _data = JObject.FromObject(new { SessionID = MainActivity.CurrentUser.SessionID, LocationID = MainActivity.CurrentUser.LastLocationId.Value, logs = logs });
                var json = _data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                HttpResponseMessage response = await client.PostAsync("container/DispatchLogstoContainerWorkerNew", content);
                if (response.IsSuccessStatusCode)
                {
                    data = JsonConvert.DeserializeObject<List<LogsInOrderToLoad>>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex1)
            {

            }
            return data;
        }
        /// <summary>
        /// The session goes in the path, and the body carries container, location, barcode and face
        /// number. The result starts at 104 and is replaced only by a returnCode property found in
        /// the response object.
        /// </summary>
        public async static System.Threading.Tasks.Task<int> UnDispatchLogFromContainerMobile(int containerid, string barcode,int faceid)
        {
            int rc = 104;
            try
            {
                var data = JObject.FromObject(new { containerID = containerid, LocationID = MainActivity.CurrentUser.LastLocationId.Value, logbarcode = barcode,facenumber=faceid });
                
                var json = data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                HttpResponseMessage response = await client.PostAsync("container/UnDispatchLogFromContainerMobile/" + MainActivity.CurrentUser.SessionID, content);
                if (response.IsSuccessStatusCode)
                {                    
                    JObject _object = JsonConvert.DeserializeObject<JObject>(await response.Content.ReadAsStringAsync());
                    // Every property of the response is scanned, and only the key returnCode is
                    // used. A response without that key leaves rc at 104.
                    foreach (var item in _object)
                    {
                        if (item.Key == "returnCode")
                        {
                            // Convert.ToInt32 converts the token through JValue's IConvertible
                            // support. A value that cannot convert throws inside the try, so rc
                            // keeps 104.
                            if(item.Value!=null)
                            rc = Convert.ToInt32(item.Value);
                        }
                    }
                }
            }
            catch (Exception ex1)
            {
               
            }
            return rc;
        }
        /// <summary>
        /// Asks the server to dispatch logcount logs of one log specification to a container face
        /// for an order. The response must be a bare JSON integer. 104 is returned when the request
        /// throws, when the status is not success, or when the body is not an integer.
        /// </summary>
        public async static System.Threading.Tasks.Task<int> DispatchLogstoContainerByWeight(int containerid, int logcount, int logspecificationid, int facenumber, int orderid)
        {
            int data = 104;
            try
            {
                var _data = JObject.FromObject(new { sessionId = MainActivity.CurrentUser.SessionID, locationId = MainActivity.CurrentUser.LastLocationId.Value, containerId = containerid, logCount = logcount, logspecificationId = logspecificationid, faceNumber = facenumber, orderId = orderid });
                var json = _data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                HttpResponseMessage response = await client.PostAsync("container/DispatchLogstoContainerByWeight", content);
                if (response.IsSuccessStatusCode)
                {
                    data = JsonConvert.DeserializeObject<int>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex1)
            {

            }
            return data;
        }
        #endregion

        #region Docket Methods
        /// <summary>
        /// Looks up a docket summary for a scanned barcode. The optional docketnumber is sent under
        /// the key ScanTypeDocket and is null when omitted. A same-named overload in the rail
        /// region takes a bool and calls the rail controller instead.
        /// </summary>
        public async static System.Threading.Tasks.Task<Docketsummary> GetDeliveryDocketSummaryMobile(string barcode, string docketnumber = null)
        {
            Docketsummary _docket = new Docketsummary();
            try
            {
                string sessionId = HttpUtility.UrlEncode(JObject.FromObject(new { SessionID = MainActivity.CurrentUser.SessionID, locationID = MainActivity.CurrentUser.LastLocationId.Value, Scannedbarcode = barcode, ScanTypeDocket = docketnumber }).ToString());
                string endpoint = "docket/GetDeliveryDocketSummaryMobile?jsondatastring=" + sessionId;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    _docket = JsonConvert.DeserializeObject<Docketsummary>(dataObjects);
                }
            }
            catch (Exception ex1)
            {
                string s = ex1.Message;
            }
            return _docket;
        }
        /// <summary>
        /// The server answers with a list, and only its first element is kept. A null or empty list
        /// leaves the default Docketsummary. loadRow and loadContainers are fixed to true, asking
        /// for the docket's row and container data together.
        /// </summary>
        public async static System.Threading.Tasks.Task<Docketsummary> GetDocketsFaster(int DocketId)
        {
            Docketsummary _docket = new Docketsummary();
            try
            {
                string sessionId = HttpUtility.UrlEncode(JObject.FromObject(new { SessionID = MainActivity.CurrentUser.SessionID, locationID = MainActivity.CurrentUser.LastLocationId.Value, docketid = DocketId, loadRow = true, loadContainers = true }).ToString());
                string endpoint = "docket/GetDocketsFaster?jsondatastring=" + sessionId;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    var docket = JsonConvert.DeserializeObject<List<Docketsummary>>(dataObjects);
                    if (docket != null && docket.Count > 0) _docket = docket[0];
                }
            }
            catch (Exception ex1)
            {
                var str = ex1.Message;
            }
            return _docket;
        }
        /// <summary>
        /// Session, row and location are joined with '/' and then URL-encoded as a whole, so they
        /// reach the server as one segment such as abc%2f12%2f5. The location uses .Value and must
        /// be set.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<DocketToLocate>> GetDocketsProgressiveDocketCheck(int RowId)
        {
            List<DocketToLocate> data = new List<DocketToLocate>();
            try
            {
                string sessionId = HttpUtility.UrlEncode(MainActivity.CurrentUser.SessionID+"/"+ RowId.ToString()+"/"+ MainActivity.CurrentUser.LastLocationId.Value.ToString());
                string endpoint = "docket/GetDocketsProgressiveDocketCheck/" + sessionId;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    data = JsonConvert.DeserializeObject<List<DocketToLocate>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
            }

            return data;
        }
        /// <summary>
        /// The segment order is session, barcode, docket, location, all encoded together. Reserved
        /// characters in the barcode are percent-encoded along with the separators.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<UnidentifiedLog>> GetUnidentifiedLogs(string Barcode, int DocketId)
        {
            List<UnidentifiedLog> data = new List<UnidentifiedLog>();
            try
            {
                string sessionId = HttpUtility.UrlEncode(MainActivity.CurrentUser.SessionID + "/" + Barcode + "/"+ DocketId.ToString() +"/"+ MainActivity.CurrentUser.LastLocationId.Value.ToString());
                string endpoint = "docket/GetUnidentifiedLogs/" + sessionId;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    data = JsonConvert.DeserializeObject<List<UnidentifiedLog>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
            }

            return data;
        }
        /// <summary>
        /// Reads the rows of one docket by session and docket ID in the path. No location is sent.
        /// On failure the result is an empty list.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<Row>> GetRowsByDocket(int docketid)
        {
            List<Row> rows = new List<Row>();
            try
            {               
                string endpoint = string.Format("docket/GetRowsByDocket/{0}/{1}", MainActivity.CurrentUser.SessionID, docketid);
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    rows = JsonConvert.DeserializeObject<List<Row>>(dataObjects);
                }
            }
            catch (Exception ex1)
            {
                var st = ex1.Message;
            }
            return rows;
        }
        /// <summary>
        /// Lists the dockets that take part in image capture at the current location. The JSON
        /// query value is URL-encoded. An unset location throws at .Value and yields the empty
        /// list.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<DocketImageCapture>> GetDocketImageCapture()
        {
            List<DocketImageCapture> dockets = new List<DocketImageCapture>();
            try
            {
                string sessionId = HttpUtility.UrlEncode(JObject.FromObject(new { SessionID = MainActivity.CurrentUser.SessionID, locationID = MainActivity.CurrentUser.LastLocationId.Value}).ToString());
                string endpoint = "docket/GetDocketImageCapture?jsondatastring=" + sessionId;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    dockets = JsonConvert.DeserializeObject<List<DocketImageCapture>>(dataObjects);
                }
            }
            catch (Exception ex1)
            {
                var str = ex1.Message;
            }
            return dockets;
        }
        /// <summary>
        /// Alongside the session, this query also carries the CurrentUser user name and password,
        /// and LoadImageDocket is fixed to true. The result is a single object with docket info and
        /// log ranges, default-constructed on failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<DocketInfoWithLogRanges> GetDocketImagesThumbNails(int docketid)
        {
            DocketInfoWithLogRanges docket = new DocketInfoWithLogRanges();
            try
            {
                string sessionId = HttpUtility.UrlEncode(JObject.FromObject(new { SessionID = MainActivity.CurrentUser.SessionID, userName = MainActivity.CurrentUser.UserName, password = MainActivity.CurrentUser.Password, locationID = MainActivity.CurrentUser.LastLocationId.Value, docketID = docketid, LoadImageDocket = true }).ToString()); 
                string endpoint = "docket/GetDocketImagesThumbNails?jsondatastring=" + sessionId;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    docket = JsonConvert.DeserializeObject<DocketInfoWithLogRanges>(dataObjects);
                }
            }
            catch (Exception ex1)
            {
                var str = ex1.Message;
            }
            return docket;
        }
        /// <summary>
        /// Lists the dockets at the current location through an encoded JSON query value. Returns
        /// the empty list on any failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<Docketsummary>> GetDockets()
        {
            List<Docketsummary> _dockets = new List<Docketsummary>();
            try
            {
                string sessionId = HttpUtility.UrlEncode(JObject.FromObject(new { SessionID = MainActivity.CurrentUser.SessionID, locationID = MainActivity.CurrentUser.LastLocationId.Value }).ToString());
                string endpoint = "docket/GetDockets?jsondatastring=" + sessionId;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    _dockets = JsonConvert.DeserializeObject<List<Docketsummary>>(dataObjects);
                }
            }
            catch (Exception ex1)
            {
                var str = ex1.Message;
            }
            return _dockets;
        }
        /// <summary>
        /// Fetches one docket's allocation view by session and docket ID in the path. Returns an
        /// empty Docketsummary on failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<Docketsummary> GetDocketMobileAllocation(int docketId)
        {
            Docketsummary _docket = new Docketsummary();
            try
            {
                string endpoint = string.Format("docket/GetDocketMobileAllocation/{0}/{1}", MainActivity.CurrentUser.SessionID, docketId);
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    _docket = JsonConvert.DeserializeObject<Docketsummary>(dataObjects);
                }
            }
            catch (Exception ex1)
            {
                var str = ex1.Message;
            }
            return _docket;
        }
        /// <summary>
        /// Serializes the whole QRCodeDocket under the key docket into the query string, unencoded.
        /// Returns the server's object, or null on any failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<JObject> GetDocketDataforQRCode(QRCodeDocket docket)
        {


            try
            {
                var data = JObject.FromObject(new { SessionID = MainActivity.CurrentUser.SessionID, docket = docket });
                string endpoint = "docket/GetDocketDataforQRCode?jsondatastring=" + data;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<JObject>(dataObjects);
                }
            }
            catch (Exception ex1)
            {
                var str = ex1.Message;
            }
            return null;
        }
        /// <summary>
        /// Posts an allocation change for a docket together with the newly scanned barcodes and an
        /// optional count of pseudo logs. newLogScanned is the inverse of RemoveTicket, so
        /// RemoveTicket true sends newLogScanned false. LogSpecificationID and PrincipalID on the
        /// docket must have values; otherwise .Value throws before sending and -1 is returned.
        /// </summary>
        public async static System.Threading.Tasks.Task<int> MobileAllocationDeallocation(Docketsummary docket, System.Collections.Generic.List<string> newbarcodes, bool RemoveTicket, int pseudologstoadd = 0)
        {
            int rc = -1;
            try
            {
                var data = JObject.FromObject(new { sessionId = MainActivity.CurrentUser.SessionID, docketId = docket.ID, logspecificationId = docket.LogSpecificationID.Value, principalid = docket.PrincipalID.Value, logcount = docket.LogCount, scalerate = docket.ScaleRate, lstbarcode = newbarcodes, locationid = MainActivity.CurrentUser.LastLocationId.Value, isDelivery = docket.IsDelivery, newLogScanned = !RemoveTicket, pseudologstoadd = pseudologstoadd });

                var json = data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                string endpoint = "docket/MobileAllocationDeallocation";
                HttpResponseMessage response = await client.PostAsync(endpoint, content);
                if (response.IsSuccessStatusCode)
                {
                    // The body must be a bare integer. Any other body throws in DeserializeObject,
                    // and rc stays at -1.
                    rc = JsonConvert.DeserializeObject<int>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex1)
            {
                var str = ex1.Message;
            }

            return rc;
        }
        /// <summary>
        /// Records a docket check of one barcode. targetrowid is the task's row and searchrowid is
        /// the row where LogFound was located, so the two may differ. DeliveryDocketID and
        /// LogSpecificationID on LogFound must be set; otherwise .Value throws before posting and
        /// the empty list is returned.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<DocketCheckClass>> AddDocketChecks(DocketToLocate LogFound, string barcode, int taskid, int taskrowid,bool multiplerows,bool scanned)
        {
            List<DocketCheckClass> data = new List<DocketCheckClass>();
            try
            {
                var _data = JObject.FromObject(new { sessionId = MainActivity.CurrentUser.SessionID, targetrowid = taskrowid, searchrowid = LogFound.RowID, locationID = MainActivity.CurrentUser.LastLocationId.Value, taskId = taskid, deliverydocketId = LogFound.DeliveryDocketID.Value, logbarcode = barcode, checkLogspecId = LogFound.LogSpecificationID.Value,multiplerows=multiplerows,scanned=scanned });
                var json = _data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                string endpoint = "docket/AddDocketChecks";
                HttpResponseMessage response = await client.PostAsync(endpoint, content);
                if (response.IsSuccessStatusCode)
                {
                    data = JsonConvert.DeserializeObject<List<DocketCheckClass>>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex1)
            {
                var str = ex1.Message;
            }
            return data;
        }
        /// <summary>
        /// Declared async void, so the caller carries on before the post finishes and never sees
        /// its result. The session is a path segment, and the body has no session or location.
        /// </summary>
        public async static void AddDocketCheckedLogs(string barcode, int taskid, int rowid, bool scanned)
        {
            try
            {
                var _data = JObject.FromObject(new { rowId = rowid, taskID = taskid, logBarcode = barcode, scanned = scanned });
                var json = _data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                string endpoint = "docket/AddDocketCheckedLogs/" + MainActivity.CurrentUser.SessionID;
                HttpResponseMessage response = await client.PostAsync(endpoint, content);
                if (response.IsSuccessStatusCode) { }
            }
            catch (Exception ex1)
            {
                var str = ex1.Message;
            }
        }
        /// <summary>
        /// Every parameter is a path segment, and the JSON body is empty. bool.ToString gives True
        /// or False, and an unset location gives an empty last segment. Session abc, row 4, task 7,
        /// closetask true and location 5 produce .../abc/4/7/True/5. Returns a Task, so unlike the
        /// void methods it can be awaited.
        /// </summary>
        public async static System.Threading.Tasks.Task CreateMissingDocketChecksMobile(int taskid, int rowid, bool closetask)
        {
            try
            {
                StringContent content = new StringContent("", Encoding.UTF8, "application/json");

                string endpoint = "docket/CreateMissingDocketChecksMobile/" + MainActivity.CurrentUser.SessionID + "/" + rowid.ToString() + "/" + taskid.ToString() + "/" + closetask.ToString() + "/" + MainActivity.CurrentUser.LastLocationId.ToString();
                HttpResponseMessage response = await client.PostAsync(endpoint, content);
                if (response.IsSuccessStatusCode) { }
            }
            catch (Exception ex1)
            {
                var str = ex1.Message;
            }
        }
        /// <summary>
        /// Regrades a docket into the row's log specification. changePrincipalName is the inverse
        /// of IsDelivery, moveLogs is fixed to true, and NewLinkedLogspecIds carries the row ID as
        /// text. The result is read from the rc property and stays -1 when the request fails or the
        /// property is absent.
        /// </summary>
        public async static System.Threading.Tasks.Task<int> RegradeDocket(Docketsummary Docket, Row row)
        {
            int rc = -1;
            try
            {
                var _data = JObject.FromObject(new
                {
                    SessionId = MainActivity.CurrentUser.SessionID,
                    locationId = MainActivity.CurrentUser.LastLocationId.Value,
                    docketId = Docket.ID,
                    rowId = row.ID,
                    principalId = Docket.PrincipalID,
                    logspecificationId = Docket.LogSpecificationID,
                    targetLogSpecificationId = row.LogSpecificationID,
                    targetRowName = row.RowName,
                    docketNumber = Docket.DocketNumber,
                    changePrincipalName = !Docket.IsDelivery,
                    moveLogs = true,
                    NewLinkedLogspecIds = row.ID.ToString()
                });
                var json = _data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                string endpoint = "docket/RegradeDocket";
                HttpResponseMessage response = await client.PostAsync(endpoint, content);
                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    JObject _object = JsonConvert.DeserializeObject<JObject>(dataObjects);
                    foreach (var item in _object)
                    {
                        // The explicit (int) cast throws when the token cannot convert. That
                        // exception lands in the catch and leaves rc at -1.
                        if (item.Key == "rc") { rc = (int)item.Value; }

                    }
                }
            }
            catch (Exception ex1)
            {
                var str = ex1.Message;
            }

            return rc;
        }
        /// <summary>
        /// Creates a docket from the summary object. packetid defaults to null and is then sent as
        /// a JSON null. Returns the server's object, or null on failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<JObject> AddDocket(Docketsummary docket, int? packetid = null)
        {
            try
            {                
                var _data = JObject.FromObject(new { sessionId = MainActivity.CurrentUser.SessionID, doc = docket, packetid = packetid});
                var json = _data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                string endpoint = "docket/AddDocket";
                HttpResponseMessage response = await client.PostAsync(endpoint, content);
                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<JObject>(dataObjects);
                }
            }
            catch (Exception ex1)
            {
                var str = ex1.Message;
            }           

            return null;
        }
        /// <summary>
        /// recordhistory is forwarded as given. -1 remains when the status is not success, while
        /// 101 is set only when an exception is thrown, so the two defaults tell a rejected
        /// response apart from a thrown failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<int> UpdateDocket(Docketsummary Docket, bool recordhistory)
        {
            int rc = -1;
            try
            {
                JObject _object = JObject.FromObject(new { sessionId = MainActivity.CurrentUser.SessionID, docket = Docket, recordhistory = recordhistory });
                string endpoint = "docket/UpdateDocket";
                var json = _object.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync(endpoint, content);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    rc = JsonConvert.DeserializeObject<int>(dataObjects);
                }
            }
            catch (Exception ex)
            {
                rc = 101;
            }
            return rc;
        }
        /// <summary>
        /// Posts a QRCodeDocket to create a docket from its data. Returns the server's object, or
        /// null when the post fails or the status is not success.
        /// </summary>
        public async static System.Threading.Tasks.Task<JObject> AddDocketfromjsondata(QRCodeDocket docket)
        {
            try
            {                
                var data = JObject.FromObject(new { sessionId = MainActivity.CurrentUser.SessionID, docket = docket });
                var json = data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                string endpoint = "docket/AddDocketfromjsondata";
                HttpResponseMessage response = await client.PostAsync(endpoint, content);
                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<JObject>(dataObjects);
                }
            }
            catch (Exception ex1)
            {
                var str = ex1.Message;
            }
            return null;
        }
        #endregion        

        #region Country Methods
        /// <summary>
        /// Uses its own short-lived HttpClient instead of the shared client, so it does not depend
        /// on strWebURL, and the using block disposes the client after one call. A null or
        /// whitespace _uri falls back to a fixed default base address. Returns null on failure, not
        /// an empty list.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<Countryservice>> GetCountryService(string _uri)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(_uri)) { _uri = "https://service.example/LMS/"; }

                using (HttpClient _client = new HttpClient())
                {
                    _client.BaseAddress = new Uri(_uri);
                    _client.DefaultRequestHeaders.Accept.Clear();
                    _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    
                    var response = await _client.GetAsync("lmscountryws/api/Country/getcountries");

                    if (response.IsSuccessStatusCode)
                    {
                        string dataObjects = await response.Content.ReadAsStringAsync();
                        var list = JsonConvert.DeserializeObject<List<Countryservice>>(dataObjects);
                        return list;
                    }
                }
            }
            catch (Exception ex1)
            {
                var str = ex1.Message;
            }
            return null;
        }
        #endregion

        #region Log Methods  
        /// <summary>
        /// Posts a subject and body to the server's email endpoint with a fixed recipient. It is
        /// async void and its bare catch discards every exception, so a failed report is silent and
        /// callers such as ScaleLogs cannot await it.
        /// </summary>
        public async static void SendErrorEmail(string subject, string body)
        {
            try
            {
                var data = JObject.FromObject(new
                {
                    EmailTo = "support@service.example",
                    Subject = subject,
                    Body = body
                });
                var json = data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync("user/SendEmail", content);
                if (response.IsSuccessStatusCode) { }
            }
            catch { }

        }

        /// <summary>
        /// Downloads the public store details page for PackageName through a separate, disposed
        /// HttpClient whose BaseAddress is the full page URL. GetAsync with an empty relative URI
        /// requests that address itself. Returns the raw page text, or an empty string on failure.
        /// </summary>
        public static async System.Threading.Tasks.Task<string> Getlatestversion(string PackageName)
        {
            string htmlstring = "";
            try
            {
                using (HttpClient _client = new HttpClient())
                {
                    _client.BaseAddress = new Uri("https://play.google.com/store/apps/details?id=" + PackageName + "&hl=en");
                    _client.DefaultRequestHeaders.Accept.Clear();
                    _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    var response = await _client.GetAsync("");

                    if (response.IsSuccessStatusCode)
                    {
                        htmlstring = await response.Content.ReadAsStringAsync();                        
                    }
                }
            }
            catch (Exception ex1)
            {
                var str = ex1.Message;
            }
            return htmlstring;
        }
        /// <summary>
        /// Only the session goes in the path. The result is an empty list on failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<SoureAndDestination>> GetDispatchAndSourceLocations()
        {
            List<SoureAndDestination> list = new List<SoureAndDestination>();
            try
            {
                string endpoint = "location/GetDispatchAndSourceLocations/" + MainActivity.CurrentUser.SessionID;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    list = JsonConvert.DeserializeObject<List<SoureAndDestination>>(dataObjects);
                }
            }
            catch (Exception)
            {
                
            }

            return list;
        }
        /// <summary>
        /// Loads full-size images for one item and item type (Loadimage true, LoadThumbNail false).
        /// Each returned photo then has Changed reset to false and NewId to an empty string, which
        /// gives freshly loaded images a uniform unchanged state.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<ItemPhoto>> GetItemImagesById(int itemid, int itemtype)
        {
            List<ItemPhoto> list = new List<ItemPhoto>();
            try
            {                
                JObject _data1 = JObject.FromObject(new { sessionId = MainActivity.CurrentUser.SessionID, locationId = MainActivity.CurrentUser.LastLocationId, itemid = itemid, ItemType = itemtype, Loadimage = true, LoadThumbNail = false});
                string endpoint = "Itemimage/GetItemImagesById?jsondatastring=" + _data1;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    list = JsonConvert.DeserializeObject<List<ItemPhoto>>(dataObjects);
                }
                // This loop runs after a non-success status too, and then walks only the initial
                // empty list.
                foreach (ItemPhoto im in list)
                {
                    im.Changed = false;
                    im.NewId = "";
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
            }

            return list;
        }
        /// <summary>
        /// Posts one docket photo with its packet count, with the session in the path. dateTaken
        /// holds only the local date (yyyy-MM-dd), while the face and lift uploads include the
        /// time. Returns -1 unless a success response carries an integer.
        /// </summary>
        public async static System.Threading.Tasks.Task<int> UploadLogDocketImage(int docketid,string docketnumber, int noofpackets, byte[] photo)
        {
            int rc = -1;
            try
            {               
                JObject _data1 = JObject.FromObject(new { LocationID = MainActivity.CurrentUser.LastLocationId.Value, DocketId = docketid, UserName = MainActivity.CurrentUser.UserName, DocketNumber = docketnumber, NoOfPackets = noofpackets, photo = photo, dateTaken = DateTime.Now.ToString("yyyy-MM-dd") });

                string endpoint = "Itemimage/UploadLogDocketImage/" + MainActivity.CurrentUser.SessionID;
                var json = _data1.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                HttpResponseMessage response = await client.PostAsync(endpoint, content);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    rc= JsonConvert.DeserializeObject<int>(dataObjects);
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
            }

            return rc;
        }

        /// <summary>
        /// Lists logs for the mobile worker by barcode, with an optional date string and docket ID.
        /// fDate and _DocketID are sent as JSON null when omitted. The JSON is URL-encoded into the
        /// query.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<LogsForMobileWorker>> GetLogsForMobileWorker(string brcode, string fDate = null, int? _DocketID = null)
        {
            List<LogsForMobileWorker> logs = new List<LogsForMobileWorker>();
            try
            {
                string sessionId = HttpUtility.UrlEncode(JObject.FromObject(new { SessionId = MainActivity.CurrentUser.SessionID, LocationID = MainActivity.CurrentUser.LastLocationId.Value, DocketID = _DocketID, Barcode = brcode, fromDate = fDate }).ToString());
                string endpoint = "log/GetLogsForMobileWorker?jsondatastring=" + sessionId;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    logs = JsonConvert.DeserializeObject<List<LogsForMobileWorker>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
                
            }
            return logs;
        }
        /// <summary>
        /// When a barcode matches several logs, picks one: the lowest StatusID first, and among
        /// equal statuses the latest ScaleDate. For entries (StatusID 3), (StatusID 1, older scale
        /// date) and (StatusID 1, newer scale date), the StatusID 1 entry with the newer date is
        /// chosen.
        /// </summary>
        public async static System.Threading.Tasks.Task<LogSearchResult> LogsSearchByBarcodeMobile(string barcode)
        {
            LogSearchResult log = new LogSearchResult();
            try
            {
                string sessionId = HttpUtility.UrlEncode(JObject.FromObject(new { SessionId = MainActivity.CurrentUser.SessionID, LocationID = MainActivity.CurrentUser.LastLocationId.Value, Barcode = barcode}).ToString());
                string endpoint = "log/LogsSearchByBarcodeMobile?jsondatastring=" + sessionId;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    List<LogSearchResult> logs = JsonConvert.DeserializeObject<List<LogSearchResult>>(dataObjects);
                    if (logs != null && logs.Count > 0)
                    {
                        if (logs.Count > 1) log = logs.OrderBy(l => l.StatusID).ThenByDescending(l => l.ScaleDate).FirstOrDefault();
                        else log = logs.FirstOrDefault();
                    }
                    // After a success status the result is never null. On failure the initial
                    // empty object is returned as well.
                    if (log == null) log = new LogSearchResult();
                }
            }
            catch (Exception ex)
            {
            }           

            return log;
        }
        /// <summary>
        /// Looks up a log by barcode for the given task type at the current location. The JSON goes
        /// unencoded into the query. Returns the server's object, or null.
        /// </summary>
        public async static System.Threading.Tasks.Task<JObject> LookuplogForBTPO(string brcode, int TaskType)
        {
            try
            {
                var data = JObject.FromObject(new { SessionID = MainActivity.CurrentUser.SessionID, locationID= MainActivity.CurrentUser.LastLocationId.Value,TaskType=TaskType, LogBarcode = brcode});
                string endpoint = "log/LookuplogForBTPO?jsondatastring=" + data;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<JObject>(dataObjects);
                }
            }
            catch (Exception ex)
            {
            }

            return null;
        }
        /// <summary>
        /// Session and barcode are joined and URL-encoded into one segment, so a '/' inside the
        /// barcode is encoded too. Returns an empty QCLog on failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<QCLog> GetQCLog(string barcode)
        {
            QCLog qcLog = new QCLog();
            try
            {
                string sessionId = HttpUtility.UrlEncode( MainActivity.CurrentUser.SessionID+"/"+ barcode);
                string endpoint = "log/GetQCLog/" + sessionId;
                var response = await client.GetAsync(endpoint);
                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    qcLog = JsonConvert.DeserializeObject<QCLog>(dataObjects);
                }
            }
            catch (Exception ex)
            {
            }
            return qcLog;
        }
        /// <summary>
        /// The server sends a JSON object keyed by integer IDs. Each pair becomes a DatabaseEntity
        /// with ID from the key and FullName from the value, so {"3":"X","8":"Y"} gives two
        /// entities, with IDs 3 and 8. A null dictionary leaves the empty list.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<DatabaseEntity>> GetQCConditions(int PrincipalId)
        {
            List<DatabaseEntity> listdata = new List<DatabaseEntity>();
            try
            {
                string sessionId = HttpUtility.UrlEncode(MainActivity.CurrentUser.SessionID+"/"+ PrincipalId.ToString());
                string endpoint = "log/GetQCConditions/" + sessionId;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    var data = JsonConvert.DeserializeObject<Dictionary<int,string>>(dataObjects);

                    if (data != null)
                    {
                        foreach(var item in data)
                        {
                            listdata.Add(new DatabaseEntity { ID= item.Key, FullName=item.Value});
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return listdata;
        }
        /// <summary>
        /// Uses the same dictionary-to-DatabaseEntity mapping as GetQCConditions, keyed here by a
        /// QC log ID in the encoded path segment.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<DatabaseEntity>> GetConditionsOnLog(int qcLogId)
        {
            List<DatabaseEntity> listdata = new List<DatabaseEntity>();
            try
            {
                string sessionId = HttpUtility.UrlEncode(MainActivity.CurrentUser.SessionID+"/"+ qcLogId.ToString());
                string endpoint = "log/GetConditionsOnLog/" + sessionId;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    var data = JsonConvert.DeserializeObject<Dictionary<int, string>>(dataObjects);

                    if (data != null)
                    {
                        foreach (var item in data)
                        {
                            listdata.Add(new DatabaseEntity { ID = item.Key, FullName = item.Value });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return listdata;
        }
        /// <summary>
        /// Unlike the two condition reads above, this server response is already a DatabaseEntity
        /// list and is used directly. Only the session, URL-encoded, forms the path segment.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<DatabaseEntity>> GetCheckScaleConditions()
        {
            List<DatabaseEntity> listdata = new List<DatabaseEntity>();
            try
            {
                string sessionId = HttpUtility.UrlEncode(MainActivity.CurrentUser.SessionID);
                string endpoint = "log/GetCheckScaleConditions/" + sessionId;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    listdata = JsonConvert.DeserializeObject<List<DatabaseEntity>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
            }
            return listdata;            
        }
        /// <summary>
        /// Posts a QC log ID with the docket object. Returns 104 unless a success response carries
        /// an integer.
        /// </summary>
        public async static System.Threading.Tasks.Task<int> CorrectQCActuallength(int? QcLogId, Docketsummary _docket)
        {
            int rc = 104;
            try
            {               
                var data = JObject.FromObject(new { sessionId = MainActivity.CurrentUser.SessionID, QcLogId = QcLogId, docket = _docket});
                var json = data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                string endpoint = "log/CorrectQCActuallength";
                HttpResponseMessage response = await client.PostAsync(endpoint, content);

                if (response.IsSuccessStatusCode)
                {
                    rc = JsonConvert.DeserializeObject<int>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
            }
            return rc;
        }
        /// <summary>
        /// Posts logs for scaling, and the server returns one integer per log. A non-success status
        /// fills the result with 100 for each input log and emails the reason phrase. An exception
        /// fills it with 101 for each log, or with nothing when logs is null, and emails the
        /// message. Three logs and a failing status give [100,100,100].
        /// </summary>
        public async static System.Threading.Tasks.Task<List<int>> ScaleLogs(List<LogsForMobileWorker> logs, int outofspeclogcount, bool scaleinrow)
        {
            List<int> rc = new List<int>();
            try
            {
                var data = JObject.FromObject(new { sessionId = MainActivity.CurrentUser.SessionID, locationId = MainActivity.CurrentUser.LastLocationId.Value, logs = logs, outofspeclogcount = outofspeclogcount, scaleinrow = scaleinrow });
                var json = data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                string endpoint = "log/ScaleLogs";
                HttpResponseMessage response = await client.PostAsync(endpoint, content);

                if (response.IsSuccessStatusCode)
                {
                    rc = JsonConvert.DeserializeObject<List<int>>(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    // The count equals logs.Count, so the fabricated results still line up with
                    // the inputs by index.
                    for (int i = 0; i < logs.Count; i++) { rc.Add(100); }
                    // SendErrorEmail is async void, so this call returns at once and its outcome
                    // is never observed here.
                    SendErrorEmail("ScaleLogs response.IsSuccessStatusCode is not true", response.ReasonPhrase);
                }
            }
            catch (Exception ex)
            {
                if (logs != null)
                {
                    for (int i = 0; i < logs.Count; i++) { rc.Add(101); }
                }
                SendErrorEmail("ScaleLogs", ex.Message);
            }
            return rc;
        }
        /// <summary>
        /// Sends the minimum and maximum effective size, a condition string and the QCCheckScale
        /// flag for one barcode. locationID is the nullable value itself, so an unset location goes
        /// as null instead of throwing. Returns 104 unless a success response carries an integer.
        /// </summary>
        public async static System.Threading.Tasks.Task<int> AddLogCheckScale(string Barcode, float min, float max, string condition, bool QCCheckScale)
        {
            int rc = 104;
            try
            {                
                var data = JObject.FromObject(new { sessionID = MainActivity.CurrentUser.SessionID, logBarcode = Barcode, effSizeMin = min, effSizeMax = max, checkCondition = condition, QCCheckScale = QCCheckScale, locationID = MainActivity.CurrentUser.LastLocationId });
                var json = data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                string endpoint = "log/AddLogCheckScale";
                HttpResponseMessage response = await client.PostAsync(endpoint, content);

                if (response.IsSuccessStatusCode)
                    rc = JsonConvert.DeserializeObject<int>(await response.Content.ReadAsStringAsync());
            }
            catch (Exception ex)
            {
            }
            return rc;
        }
        /// <summary>
        /// Regrades one log by its ID into a log specification and target row. No location is sent,
        /// and EffSED may be null. Returns 104 on any failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<int> RegradeLog(int ID, float? EffSED, int LogSpecID, int TargetRowID, bool MoveLog, bool Quality)
        {
            int rc = 104;
            try
            {
                var data = JObject.FromObject(new { SessionId = MainActivity.CurrentUser.SessionID, ID = ID, EffSED= EffSED, LogSpecID = LogSpecID, TargetRowID = TargetRowID, MoveLog = MoveLog, Quality = Quality});
                var json = data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                string endpoint = "log/RegradeLog";
                HttpResponseMessage response = await client.PostAsync(endpoint, content);

                if (response.IsSuccessStatusCode)
                    rc = JsonConvert.DeserializeObject<int>(await response.Content.ReadAsStringAsync());
            }
            catch (Exception ex)
            {
            }
            return rc;

        }
        /// <summary>
        /// Posts a QC log and condition pair. The response is never inspected, so an awaiting
        /// caller learns only that the call finished, not whether it succeeded.
        /// </summary>
        public async static System.Threading.Tasks.Task AddRemoveConditionsQCLog(int qclogid, int conditionid)
        {
            try
            {                
                var data = JObject.FromObject(new { sessionId = MainActivity.CurrentUser.SessionID, qcLogId= qclogid, conditionId = conditionid });
                var json = data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                string endpoint = "log/AddRemoveConditionsQCLog";
                HttpResponseMessage response = await client.PostAsync(endpoint, content);
            }
            catch (Exception ex)
            {
            }

        }
        /// <summary>
        /// rejectcodeid may be null and is then sent as a JSON null. The whole log object travels
        /// as logData. Returns 104 unless an integer comes back.
        /// </summary>
        public async static System.Threading.Tasks.Task<int> RejectUnrejectLog(LogsForMobileWorker log, int? rejectcodeid, int qclogid)
        {
            int rc = 104;
            try
            {
                var data = JObject.FromObject(new { sessionId = MainActivity.CurrentUser.SessionID, qcLogId = qclogid, rejectCodeId = rejectcodeid, logData = log});
                var json = data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                string endpoint = "log/RejectUnrejectLog";
                HttpResponseMessage response = await client.PostAsync(endpoint, content);

                if (response.IsSuccessStatusCode)
                    rc = JsonConvert.DeserializeObject<int>(await response.Content.ReadAsStringAsync());
            }
            catch (Exception ex)
            {
            }
            return rc;
        }
        /// <summary>
        /// Posts a batch of audit entries for the current location. The response is ignored, and an
        /// unset location throws at .Value before sending.
        /// </summary>
        public async static System.Threading.Tasks.Task AddUpdateLogAudit(System.Collections.Generic.List<AuditLog> logs)
        {
            try
            {
                var data = JObject.FromObject(new { sessionId = MainActivity.CurrentUser.SessionID, locationId = MainActivity.CurrentUser.LastLocationId.Value, logs = logs });
                var json = data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                string endpoint = "log/AddUpdateLogAudit";
                HttpResponseMessage response = await client.PostAsync(endpoint, content);
            }
            catch (Exception ex)
            {
            }
        }
        #endregion

        #region Logspecification Methods
        /// <summary>
        /// Joins session, principal, order and location as plain path segments without encoding.
        /// Principal 3, order 0 and location 5 give .../abc/3/0/5. An unset location throws at
        /// .Value and yields the empty list.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<LogSpecificationForMobile>> GetLogSpecificationsByPrincipal(int PrincipalId, int OrderId)
        {
            List<LogSpecificationForMobile> logspecs = new List<LogSpecificationForMobile>();
            try
            {
                string sessionId = MainActivity.CurrentUser.SessionID+"/" 
                    + PrincipalId.ToString()+"/"+ OrderId.ToString() + "/" + MainActivity.CurrentUser.LastLocationId.Value.ToString();

                string endpoint = "logspec/GetLogSpecificationsByPrincipal/" + sessionId;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    logspecs = JsonConvert.DeserializeObject<List<LogSpecificationForMobile>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
            }

            return logspecs;

        }
        /// <summary>
        /// locationId is the nullable value itself, so an unset location is sent as JSON null. The
        /// JSON goes unencoded into the query.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<LinkedLogspecs>> GetLinkedLogspecs()
        {
            List<LinkedLogspecs> data = new List<LinkedLogspecs>();
            try
            {                
                JObject _object = JObject.FromObject(new {sessionId = MainActivity.CurrentUser.SessionID, locationId = MainActivity.CurrentUser.LastLocationId});
                string endpoint = "Logspec/GetLinkedLogspecs?jsondatastring=" + _object;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    data = JsonConvert.DeserializeObject<List<LinkedLogspecs>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
            }

            return data;
        }
        #endregion

        #region Order Methods
        /// <summary>
        /// locationID is sent as a string ("5" rather than 5) because of .Value.ToString(). OrderId
        /// defaults to null and is then sent as a JSON null.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<OrderSummary>> GetOrdersSummary(int? OrderId = null)
        {
            List<OrderSummary> orders = new List<OrderSummary>();
            try
            {
                string sessionId = HttpUtility.UrlEncode(JObject.FromObject(new { SessionID = MainActivity.CurrentUser.SessionID, locationID = MainActivity.CurrentUser.LastLocationId.Value.ToString(), orderId = OrderId }).ToString());
                string endpoint = "order/GetOrdersSummary?jsondatastring=" + sessionId;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    orders = JsonConvert.DeserializeObject<List<OrderSummary>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
            }
            return orders;
        }
        /// <summary>
        /// closed is fixed to false, and no location is sent. Returns an empty list on failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<OrderSummary>> GetOrdersDetailToUnload()
        {
            List<OrderSummary> list = new List<OrderSummary>();
            try
            {
                JObject data = JObject.FromObject(new { sessionId = MainActivity.CurrentUser.SessionID, closed = false });
                var response = await client.GetAsync("order/GetOrdersDetailToUnload?jsondatastring=" + data);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    list = JsonConvert.DeserializeObject<List<OrderSummary>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
            }
            return list;
        }
        #endregion

        #region Rail Methods
        /// <summary>
        /// Rail variant of the docket lookup. All values are path segments formatted by
        /// string.Format, so location 5, barcode B1 and true give
        /// rail/GetDeliveryDocketSummaryMobile/abc/5/B1/True. An unset location gives an empty
        /// segment.
        /// </summary>
        public async static System.Threading.Tasks.Task<Docketsummary> GetDeliveryDocketSummaryMobile(string Scannedbarcode,bool ScanTypeDocket)
        {
            Docketsummary docket = new Docketsummary();
            try
            {
                string endpoint = "rail/GetDeliveryDocketSummaryMobile/" + MainActivity.CurrentUser.SessionID + "/"
                    + string.Format("{0}/{1}/{2}", MainActivity.CurrentUser.LastLocationId,Scannedbarcode, ScanTypeDocket);
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    docket = JsonConvert.DeserializeObject<Docketsummary>(dataObjects);
                }
            }
            catch (Exception ex)
            {
            }

            return docket;
        }
        /// <summary>
        /// Fixes active to true and closed to false for the current location. Returns an empty list
        /// on failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<TrainResult>> GetTrains()
        {
            List<TrainResult> list = new List<TrainResult>();
            try
            {
                JObject _object = JObject.FromObject(new { sessionId = MainActivity.CurrentUser.SessionID, locationId = MainActivity.CurrentUser.LastLocationId.Value, active = true, closed = false });
                string endpoint = "rail/GetTrains?jsondatastring=" + _object;
                var response = await client.GetAsync(endpoint);
                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    list = JsonConvert.DeserializeObject<List<TrainResult>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
            }

            return list;
        }
        /// <summary>
        /// Reads the rakes at the current location from two path segments. An unset location throws
        /// at .Value, giving the empty list.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<RakeResult>> GetRakes()
        {
            List<RakeResult> list = new List<RakeResult>();
            try
            {
                string endpoint = string.Format("rail/GetRakes/{0}/{1}", MainActivity.CurrentUser.SessionID, MainActivity.CurrentUser.LastLocationId.Value);
                var response = await client.GetAsync(endpoint);
                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    list = JsonConvert.DeserializeObject<List<RakeResult>>(dataObjects);
                }
            }
            catch(Exception ex)
            {
            }
            return list;
        }
        /// <summary>
        /// Returns three lists in fixed positions: [0] loaded packets, [1] available packets
        /// reduced to the first entry for each WagonLoadID, and [2] all available packets.
        /// Available IDs 5, 5 and 7 give two entries in [1] and three in [2]. A non-success status
        /// still returns three empty lists, while an exception returns an empty outer list.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<List<WagonPacket>>> GetWagonLoadedAndAvailablePacket(int WagonLoadID)
        {
            List<WagonPacket> PacketList = new List<WagonPacket>();
            List<WagonPacket> _EmptyWagonMasterList = new List<WagonPacket>();
            List<WagonPacket> EmptyWagonList = new List<WagonPacket>();
            List<List<WagonPacket>> Data = new List<List<WagonPacket>>();
            try
            {
                JObject _object = JObject.FromObject(new { SessionID = MainActivity.CurrentUser.SessionID, WagonLoadID = WagonLoadID });
                string endpoint = "rail/GetWagonLoadedAndAvailablePacket?jsondatastring=" + _object;
                var response = await client.GetAsync(endpoint);
                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    JObject _obj = JsonConvert.DeserializeObject<JObject>(dataObjects);
                    if (_obj != null)
                    {
                        string d;
                        // Only the two known keys are read, and any other property of the response
                        // is ignored.
                        foreach (var item in _obj)
                        {
                            switch (item.Key)
                            {
                                case "WagonLoadedlst":
                                    if (item.Value != null)
                                    {
                                        d = item.Value.ToString();
                                        PacketList = JsonConvert.DeserializeObject<List<WagonPacket>>(d);
                                    }
                                    break;
                                case "WagonAvailablelst":
                                    if (item.Value != null)
                                    {
                                        d = item.Value.ToString();
                                        // If this deserializes to null, position [2] of the result
                                        // is null and position [1] stays empty.
                                        _EmptyWagonMasterList = JsonConvert.DeserializeObject<List<WagonPacket>>(d);
                                        if (_EmptyWagonMasterList != null)
                                        {
                                            var wagons = new List<WagonPacket>();
                                            foreach (WagonPacket wgn in _EmptyWagonMasterList)
                                            {
                                                // Keeps the first entry seen for each WagonLoadID
                                                // and preserves the server's order.
                                                if (!wagons.Any(w => w.WagonLoadID == wgn.WagonLoadID)) wagons.Add(wgn);
                                            }
                                            EmptyWagonList = wagons;
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }
                Data.Add(PacketList); Data.Add(EmptyWagonList); Data.Add(_EmptyWagonMasterList);
            }
            catch (Exception ex)
            {
            }

            return Data;
        }
        /// <summary>
        /// Lists the free wagons of one rail operator. No location is sent. Returns an empty list
        /// on failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<WagonsResult>> GetFreeWagons(int railoperatorid)
        {
            List<WagonsResult> list = new List<WagonsResult>();
            try
            {
                JObject _object = JObject.FromObject(new { sessionId = MainActivity.CurrentUser.SessionID, railoperatorid = railoperatorid });
                string endpoint = "rail/GetFreeWagons?jsondatastring=" + _object;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    list = JsonConvert.DeserializeObject<List<WagonsResult>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
            }

            return list;
        }
        /// <summary>
        /// rakeids is written as a JSON array such as [4,9], or as null when the array is null.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<RakeWagons>> GetRakeWagons(int[] rakeids)
        {
            List<RakeWagons> list = new List<RakeWagons>();
            try
            {
                JObject _object = JObject.FromObject(new { sessionId = MainActivity.CurrentUser.SessionID, rakeids = rakeids});
                string endpoint = "rail/GetRakeWagons?jsondatastring=" + _object;
                var response = await client.GetAsync(endpoint);
                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    list = JsonConvert.DeserializeObject<List<RakeWagons>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
            }
            return list;
        }
        /// <summary>
        /// Only the session is sent, as a path segment. Returns an empty list on failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<WagonsForActiveRake>> GetWagonsForActiveRake()
        {
            List<WagonsForActiveRake> list = new List<WagonsForActiveRake>();
            try
            {
                string endpoint = "rail/GetWagonsForActiveRake/" + MainActivity.CurrentUser.SessionID;
                var response = await client.GetAsync(endpoint);
                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    list = JsonConvert.DeserializeObject<List<WagonsForActiveRake>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
            }
            return list;
        }
        /// <summary>
        /// AtDestination is formatted by string.Format as True or False in the last path segment.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<WagonLoadPackets>> GetWagonLoadPackets(int WagonLoadID, bool AtDestination)
        {
            List<WagonLoadPackets> list = new List<WagonLoadPackets>();
            try
            {
                string endpoint = string.Format("rail/GetWagonLoadPackets/{0}/{1}/{2}", MainActivity.CurrentUser.SessionID, WagonLoadID, AtDestination);
                var response = await client.GetAsync(endpoint);
                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    list = JsonConvert.DeserializeObject<List<WagonLoadPackets>>(dataObjects);
                }
            }
            catch(Exception ex)
            {
            }            
            return list;
        }
        /// <summary>
        /// Lists the empty packets on dispatched rakes at the current location. An unset location
        /// throws at .Value before the request.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<DispatchedRakeEmptyPackets>> GetDispatchedRakeEmptyPackets()
        {
            List<DispatchedRakeEmptyPackets> list = new List<DispatchedRakeEmptyPackets>();
            try
            {
                JObject _object = JObject.FromObject(new { sessionId = MainActivity.CurrentUser.SessionID, locationId = MainActivity.CurrentUser.LastLocationId.Value});
                string endpoint = "rail/GetDispatchedRakeEmptyPackets?jsondatastring=" + _object;
                var response = await client.GetAsync(endpoint);
                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    list = JsonConvert.DeserializeObject<List<DispatchedRakeEmptyPackets>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
            }            
            return list;
        }
        /// <summary>
        /// locationId is the nullable value itself, so an unset location is sent as JSON null
        /// rather than throwing.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<WagonAtDepot>> GetWagonsAtDepot()
        {
            List<WagonAtDepot> list = new List<WagonAtDepot>();
            try
            {
                JObject _object = JObject.FromObject(new { sessionId = MainActivity.CurrentUser.SessionID, locationId = MainActivity.CurrentUser.LastLocationId });
                string endpoint = "rail/GetWagonsAtDepot?jsondatastring=" + _object;
                var response = await client.GetAsync(endpoint);
                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    list = JsonConvert.DeserializeObject<List<WagonAtDepot>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
            }
            return list;
        }
        /// <summary>
        /// Finds a loaded docket by packet, by docket, or by both. docketid defaults to null, and
        /// nulls are sent as JSON null. Returns an empty LoadedDocket on failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<LoadedDocket> GetLoadedDocket(int? packetid, int? docketid = null)
        {
            LoadedDocket data = new LoadedDocket();
            try
            {
                JObject _object = JObject.FromObject(new { SessionID = MainActivity.CurrentUser.SessionID, PacketID = packetid, docketID = docketid });
                string endpoint = "rail/GetLoadedDocket?jsondatastring=" +_object;
                var response = await client.GetAsync(endpoint);
                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    data = JsonConvert.DeserializeObject<LoadedDocket>(dataObjects);
                }
            }
            catch (Exception ex)
            {
            }

            return data;
        }
        /// <summary>
        /// fetchdate is a nullable DateTime that Json.NET writes as an ISO 8601 string, or null.
        /// string.Format calls the JObject's ToString, so the JSON goes unencoded into the query.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<LoadableLogsAtdepot>> GetloadableLogsAtdepot(string barcode, DateTime? fetchdate, int LogspecificationId, int? loadlocationdocketid)
        {
            List<LoadableLogsAtdepot> list = new List<LoadableLogsAtdepot>();
            try
            {
                var _object = JObject.FromObject(new { SessionId = MainActivity.CurrentUser.SessionID, LogspecificationId = LogspecificationId, barcode = barcode, fetchdate = fetchdate, loadlocationdocketid = loadlocationdocketid });
                
                string endpoint = string.Format("rail/GetloadableLogsAtdepot?jsondatastring={0}", _object);
                var response = await client.GetAsync(endpoint);
                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    list = JsonConvert.DeserializeObject<List<LoadableLogsAtdepot>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
            }

            return list;
        }
        /// <summary>
        /// A server reply of 104 is rewritten to 0 before returning, and other codes pass through:
        /// a reply of 3 returns 3. -1 remains when the status is not success, and 101 is set when
        /// an exception is thrown.
        /// </summary>
        public async static System.Threading.Tasks.Task<int> ManifestTrain(string emailto, RakeResult rake, int trainid, bool afterscaled)
        {
            int rc = -1;
            try
            {
                var data = JObject.FromObject(new { sessionId = MainActivity.CurrentUser.SessionID, emailTo = emailto, _rake = rake, trainid = trainid, LocationID = MainActivity.CurrentUser.LastLocationId.Value, afterscaled = afterscaled });

                var json = data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                string endpoint = "rail/ManifestTrain";
                HttpResponseMessage response =  await client.PostAsync(endpoint, content);
                if (response.IsSuccessStatusCode)
                {
                    rc = JsonConvert.DeserializeObject<int>(await response.Content.ReadAsStringAsync());
                    if (rc == 104) { rc = 0; }
                }
            }
            catch (Exception ex)
            {
                
                rc = 101;
            }
            return rc;
        }
        /// <summary>
        /// Sets the destination location, principal and recipient marshaller for a rake's wagons.
        /// Each nullable value may go as null. -1 means a rejected response, and 101 means an
        /// exception.
        /// </summary>
        public async static System.Threading.Tasks.Task<int> SetRakeWagonDestinationPrincipal(int? destinationlocationid, int? principalid, int rakeid, int? recipientmarshallerid)
        {
            int rc = -1;
            try
            {
                var data = JObject.FromObject(new { SessionID = MainActivity.CurrentUser.SessionID, DestinationLocationid = destinationlocationid, principalid = principalid, rakeId = rakeid, recipientmarshallerid=recipientmarshallerid });
                var json = data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                string endpoint = "rail/SetRakeWagonDestinationPrincipal";
                HttpResponseMessage response = await client.PostAsync(endpoint, content);

                if (response.IsSuccessStatusCode)
                {
                    rc = JsonConvert.DeserializeObject<int>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                rc = 101;
            }
            return rc;
        }
        /// <summary>
        /// Creates a rake at the current location for a recipient marshaller. LocationId is sent as
        /// the nullable value itself. Returns a default RakeResult on failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<RakeResult> AddRake(int recipientmarshallerid)
        {
            RakeResult rake = new RakeResult();
            try
            {
                JObject _object = JObject.FromObject(new { SessionID = MainActivity.CurrentUser.SessionID, LocationId= MainActivity.CurrentUser.LastLocationId, recipientmarshallerid= recipientmarshallerid});

                var json = _object.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                string endpoint = "rail/AddRake";
                HttpResponseMessage response = await client.PostAsync(endpoint, content);
                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    rake = JsonConvert.DeserializeObject<RakeResult>(dataObjects);
                }
            }
            catch (Exception ex)
            {
            }
            return rake;
        }
        /// <summary>
        /// Adds a wagon to a rake with active fixed to true. Returns the server's object, or null
        /// on failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<JObject> AddWagonToRake(int railoperatorid, int wagonid, int rakeid, int maxpackets, int destinationlocationid, int principalid)
        {
            try
            {
                var data = JObject.FromObject(new
                {
                    SessionID = MainActivity.CurrentUser.SessionID,
                    Principalid = principalid,
                    DestinationLocationid = destinationlocationid,
                    RakeId = rakeid,
                    LocationId=MainActivity.CurrentUser.LastLocationId.Value,
                    RailOperatorId = railoperatorid,
                    WagonID = wagonid,
                    MaxNoOfPackets = maxpackets,
                    active=true
                });

                var json = data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                string endpoint = "rail/AddWagonToRake";
                HttpResponseMessage response = await client.PostAsync(endpoint, content);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<JObject>(dataObjects);
                }
            }
            catch (Exception ex)
            {
            }
            return null;
        }
        /// <summary>
        /// Moves an existing wagon load to another rake. The destination and principal may be null.
        /// Returns -1 or 101 on failure, like the other rail writes.
        /// </summary>
        public async static System.Threading.Tasks.Task<int> MovewagonToRake(int wagonloadid, int rakeid, int maxpackets, int? destinationlocationid, int? principalid)
        {
            int rc = -1;
            try
            {
                var data = JObject.FromObject(new { SessionId = MainActivity.CurrentUser.SessionID, wagonloadid = wagonloadid, principalid = principalid, destinationlocationid = destinationlocationid, rakeId = rakeid, maxpackets = maxpackets });
                var json = data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                string endpoint = "rail/MovewagonToRake";
                HttpResponseMessage response = await client.PostAsync(endpoint, content);

                if (response.IsSuccessStatusCode)
                {
                    rc = JsonConvert.DeserializeObject<int>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
              rc = 101;
            }
            return rc;
        }
        /// <summary>
        /// Deletes one wagon load by ID. Returns -1 when the status is not success and 101 on an
        /// exception.
        /// </summary>
        public async static System.Threading.Tasks.Task<int> DeleteWagonLoad(int wagonloadid)
        {
            int rc = -1;
            try
            {
                JObject _object = JObject.FromObject(new { SessionId = MainActivity.CurrentUser.SessionID, wagonloadid = wagonloadid });

                var json = _object.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                string endpoint = "rail/DeleteWagonLoad";
                HttpResponseMessage response = await client.PostAsync(endpoint, content);
                if (response.IsSuccessStatusCode)
                {
                    rc = JsonConvert.DeserializeObject<int>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                rc = 101;
            }
            return rc;
        }
        /// <summary>
        /// Short form that delegates with an empty logging crew, no forest owner, no fell date and
        /// an average piece size of 0.
        /// </summary>
        public async static System.Threading.Tasks.Task<JObject> AddUpdateWagonDocket(string DocketNumber, int packetid, int packetlogspecificationid, int logcount, int? docketid, bool isdelivery = false)
        {
            return await AddUpdateWagonDocket(DocketNumber, "", packetid, packetlogspecificationid, logcount, null, docketid, null, isdelivery, 0);
        }
        /// <summary>
        /// DocketNumber is uppercased before sending, so docket ab12 goes as AB12. A null
        /// DocketNumber throws inside the try and yields null. Returns the server's object.
        /// </summary>
        public async static System.Threading.Tasks.Task<JObject> AddUpdateWagonDocket(string DocketNumber,string loggingcrew, int packetid, int packetlogspecificationid, int logcount, int? forestownerid, int? docketid, DateTime? felldate, bool isdelivery, float avgpiecesize)
        {
            try
            {
                
                var data = JObject.FromObject(new { SessionId = MainActivity.CurrentUser.SessionID, DocketNumber = DocketNumber.ToUpper(),
                    LoggingCrew = loggingcrew, PacketID = packetid, PacketLogSpecificationID = packetlogspecificationid, logcount = logcount,ForestOwnerID=forestownerid,
                    locationId= MainActivity.CurrentUser.LastLocationId.Value,DocketID= docketid,FellDate=felldate,IsDelivery=isdelivery,AvgPieceSize=avgpiecesize
                });

                var json = data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                string endpoint = "rail/AddUpdateWagonDocket";
                HttpResponseMessage response = await client.PostAsync(endpoint, content);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<JObject>(dataObjects);
                }
            }
            catch (Exception ex)
            {
            }
            return null;
        }
        /// <summary>
        /// Posts one log, by ID and barcode, to a load-location docket. Returns -1 when the status
        /// is not success and 101 on an exception.
        /// </summary>
        public async static System.Threading.Tasks.Task<int> LoadlogtoDispatch(int LogspecificationId, string barcode, int LoadLocationDocketId, int logid)
        {
            int rc = -1;
            try
            {
                var data = JObject.FromObject(new { SessionId = MainActivity.CurrentUser.SessionID, LogspecificationId = LogspecificationId,
                    barcode = barcode, LoadLocationDocketId = LoadLocationDocketId, logid = logid
                });

                var json = data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                string endpoint = "rail/LoadlogtoDispatch";
                HttpResponseMessage response = await client.PostAsync(endpoint, content);
                if (response.IsSuccessStatusCode)
                {
                    rc = JsonConvert.DeserializeObject<int>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                rc = 101;
            }
            return rc;
        }
        /// <summary>
        /// Declared async void. The integer reply is parsed and then discarded, so the caller gets
        /// no completion signal and no result.
        /// </summary>
        public async static void CompleteOutDocket(int loadlocationdocketid)
        {
            try
            {
                var data = JObject.FromObject(new
                {
                    SessionId = MainActivity.CurrentUser.SessionID,
                    loadlocationdocketid = loadlocationdocketid,
                    locationId=MainActivity.CurrentUser.LastLocationId
                });

                var json = data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                string endpoint = "rail/CompleteOutDocket";
                HttpResponseMessage response = await client.PostAsync(endpoint, content);
                if (response.IsSuccessStatusCode)
                {
                    JsonConvert.DeserializeObject<int>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Overwrites the caller's docket.LocationID with the current location before serializing,
        /// so the object passed in is changed even when the post then fails. A null docket throws
        /// and returns 101.
        /// </summary>
        public async static System.Threading.Tasks.Task<int> DispatchOutTruckDocket(Docketsummary docket, int marshallerid)
        {
            int rc = -1;
            try
            {
                docket.LocationID = MainActivity.CurrentUser.LastLocationId.Value;
                var data = JObject.FromObject(new { sessionId = MainActivity.CurrentUser.SessionID, docket = docket, marshallerid = marshallerid });

                var json = data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                string endpoint = "docket/DispatchOutTruckDocket";
                HttpResponseMessage response = await client.PostAsync(endpoint, content);
                if (response.IsSuccessStatusCode)
                {
                    rc = JsonConvert.DeserializeObject<int>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                rc = 101;
            }
            return rc;
        }
        /// <summary>
        /// Declared async void. The IDs string is forwarded exactly as given, and the parsed reply
        /// is discarded.
        /// </summary>
        public async static void ReorderWagonOrRake(string IDs)
        {
            try
            {
                var data = JObject.FromObject(new { SessionID = MainActivity.CurrentUser.SessionID, LocationId=MainActivity.CurrentUser.LastLocationId, IDs=IDs });

                var json = data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                string endpoint = "rail/ReorderWagonOrRake";
                HttpResponseMessage response = await client.PostAsync(endpoint, content);
                if (response.IsSuccessStatusCode)
                {
                    JsonConvert.DeserializeObject<int>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Moves a packet's load to another packet, optionally for one docket. LocationId is sent
        /// as the nullable value. Returns -1 or 101 on failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<int> MovePacketLoad(int currentpacketid, int targetpacketid, int? docketid)
        {
            int rc = -1;
            try
            {
                var data = JObject.FromObject(new
                {
                    SessionId = MainActivity.CurrentUser.SessionID,
                    currentpacketid = currentpacketid,
                    targetpacketid = targetpacketid,
                    docketid = docketid,
                    LocationId=MainActivity.CurrentUser.LastLocationId
                });

                var json = data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                string endpoint = "rail/MovePacketLoad";
                HttpResponseMessage response = await client.PostAsync(endpoint, content);
                if (response.IsSuccessStatusCode)
                {
                    rc = JsonConvert.DeserializeObject<int>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                rc = 101;
            }
            return rc;
        }
        #endregion

        #region Row Methods
        /// <summary>
        /// Joins session, yard and log specification as unencoded path segments. Returns an empty
        /// list on failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<Row>> GetRowsToMoveInto(int yardId, int LogSpecificationID)
        {
            List<Row> rows = new List<Row>();
            try
            {
                string sessionId = MainActivity.CurrentUser.SessionID+"/"+ yardId.ToString()+"/"+ LogSpecificationID.ToString();
                string endpoint = "row/GetRowsToMoveInto/" + sessionId;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    rows = JsonConvert.DeserializeObject<List<Row>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
            }

            return rows;
        }
        /// <summary>
        /// Searches progressive docket check rows by row name at the current location. The JSON
        /// goes unencoded into the query.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<DocketcheckRow>> GetProgressiveDocketCheckRows(string rowname)
        {
            List<DocketcheckRow> data = new List<DocketcheckRow>();
            try
            {
                JObject _object = JObject.FromObject(new {SessionID= MainActivity.CurrentUser.SessionID,locationID= MainActivity.CurrentUser.LastLocationId.Value, rowName= rowname });
                string endpoint = "row/GetProgressiveDocketCheckRows?jsondatastring=" + _object;
                var response = await client.GetAsync(endpoint);
                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    data = JsonConvert.DeserializeObject<List<DocketcheckRow>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
            }

            return data;
        }
        /// <summary>
        /// Labels each row's Status and then keeps only the rows that are open or hold volume.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<Row>> GetRowsMobile(int YardId)
        {
            List<Row> rows = new List<Row>();
            try
            {
                string sessionId = string.Format("{0}/{1}/{2}", MainActivity.CurrentUser.SessionID, YardId, MainActivity.CurrentUser.LastLocationId.Value);
                                
                string endpoint = "row/GetRowsMobile/" + sessionId;
                
                var response = await client.GetAsync(endpoint);
                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    rows = JsonConvert.DeserializeObject<List<Row>>(dataObjects);
                    foreach(var r in rows)
                    {
                        // Empty takes precedence, so a row that is both Empty and Open is labelled
                        // Empty.
                        if(r.Empty) r.Status = "Empty"; else r.Status = r.Open ? "Open" : "Closed";
                    }
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
            }

            // The filter runs after the try block, on whatever rows holds. A closed row with
            // RowVolume 0 is dropped, while a closed row with volume 12 is kept.
            return rows.Where(r => r.Open || r.RowVolume > 0).ToList();
        }
        /// <summary>
        /// Session and log specification form the path, with no location. Returns an empty list on
        /// failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<Row>> GetYardsForLogSpecWithClosedRows(int logspecId)
        {
            List<Row> rows = new List<Row>();
            try
            {
                string sessionId = MainActivity.CurrentUser.SessionID+"/"+ logspecId.ToString();               
                string endpoint = "row/GetYardsForLogSpecWithClosedRows/" + sessionId;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    rows = JsonConvert.DeserializeObject<List<Row>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
            }

            return rows;
        }
        #endregion

        #region QCInspection Methods
        /// <summary>
        /// Only the session is sent, inside an unencoded JSON query value. Returns an empty list on
        /// failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<InspectionOrders>> GetOrdersForInspection()
        {
            List<InspectionOrders> data = new List<InspectionOrders>();
            try
            {
                var _object = JObject.FromObject(new { sessionId = MainActivity.CurrentUser.SessionID });
                string endpoint = "order/GetOrdersForInspection?jsondatastring=" + _object;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    data = JsonConvert.DeserializeObject<List<InspectionOrders>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
            }

            return data;
        }

        /// <summary>
        /// Calls the server's GetOrdersDetailForMobile route with the order ID. Returns an empty
        /// list on failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<InspectionOrderDetail>> GetOrderDetail(int orderid)
        {
            List<InspectionOrderDetail> data = new List<InspectionOrderDetail>();
            try
            {
                var _object = JObject.FromObject(new { SessionId = MainActivity.CurrentUser.SessionID, OrderId = orderid });
                string endpoint = "order/GetOrdersDetailForMobile?jsondatastring=" + _object;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    data = JsonConvert.DeserializeObject<List<InspectionOrderDetail>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
            }

            return data;
        }

        /// <summary>
        /// Lists the rows to inspect for one order. Returns an empty list on failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<InspectionRows>> GetRowsForInspection(int orderid)
        {
            List<InspectionRows> data = new List<InspectionRows>();
            try
            {
                var _object = JObject.FromObject(new { SessionId = MainActivity.CurrentUser.SessionID, OrderId = orderid });
                string endpoint = "row/GetRowsForInspection?jsondatastring=" + _object;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    data = JsonConvert.DeserializeObject<List<InspectionRows>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
            }

            return data;
        }

        /// <summary>
        /// Fetches one inspection row by ID. Returns a default-constructed InspectionRow on
        /// failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<InspectionRow> GetInspectionRow(int rowid)
        {
            InspectionRow data = new InspectionRow();
            try
            {
                var _object = JObject.FromObject(new { SessionId = MainActivity.CurrentUser.SessionID, rowId = rowid });
                string endpoint = "row/GetInspectionRow?jsondatastring=" + _object;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    data = JsonConvert.DeserializeObject<InspectionRow>(dataObjects);
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
            }

            return data;
        }

        /// <summary>
        /// The row name is uppercased and trimmed, so " r12 " is sent as R12. The result comes from
        /// the returnCode property, and -1 remains when the status is not success, the key is
        /// absent, or the value is null.
        /// </summary>
        public async static System.Threading.Tasks.Task<int> AddRow(string rowname, int logspecificationid, int yardId)
        {
            int rc = -1;
            try
            {                
                var _object = JObject.FromObject(new { SessionId = MainActivity.CurrentUser.SessionID, YardId=yardId, LocationId = MainActivity.CurrentUser.LastLocationId.Value, LogSpecificationId=logspecificationid, RowName = rowname.ToUpper().Trim() });

                string endpoint = "row/AddRow/";
                var json = _object.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                HttpResponseMessage response = await client.PostAsync(endpoint, content);
                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    JObject _obj = JsonConvert.DeserializeObject<JObject>(dataObjects);
                    if (_obj != null)
                    {
                        foreach (var item in _obj)
                        {
                            if (item.Key == "returnCode")
                            {
                                // The token is converted through its string form, so both 5 and
                                // "5" parse. A non-numeric value throws and rc keeps -1.
                                rc = item.Value == null ? -1 : Convert.ToInt32(item.Value.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
            }
            return rc;
        }

        /// <summary>
        /// Uses the bulk UpdateRows route for a single row by sending the ID followed by a comma,
        /// so row 42 becomes "42,". changetype is forwarded as given, and the session is in the
        /// path.
        /// </summary>
        public async static System.Threading.Tasks.Task<int> UpdateRow(int RowID, string changetype)
        {
            int rc = -1;
            try
            {
                var _object = JObject.FromObject(new { Rows = RowID.ToString() + ",", ChangeType = changetype, locationId = MainActivity.CurrentUser.LastLocationId.Value });

                string endpoint = "row/UpdateRows/" + MainActivity.CurrentUser.SessionID;
                var json = _object.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                HttpResponseMessage response = await client.PostAsync(endpoint, content);
                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    JObject _obj = JsonConvert.DeserializeObject<JObject>(dataObjects);
                    if (_obj != null)
                    {
                        foreach (var item in _obj)
                        {
                            if (item.Key == "returnCode")
                            {
                                rc = item.Value == null ? -1 : Convert.ToInt32(item.Value.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
            }
            return rc;
        }
        
        /// <summary>
        /// Posts the inspection result of one row with its images. Each byte array becomes a base64
        /// string in the images array. The body also carries the CurrentUser user name and
        /// password, the email address and job details. Returns -1 unless an integer comes back.
        /// </summary>
        public async static System.Threading.Tasks.Task<int> AddIVARowResult(InspectionRow row, List<byte[]> imgs)
        {
            int rc = -1;
            try
            {                
                // rowInfo copies the inspection fields into a RowInspectionResult. Inspected is
                // fixed to true whatever the row held.
                JObject data = JObject.FromObject(new
                {
                    SessionID = MainActivity.CurrentUser.SessionID,
                    EmailAddress = row.EmailAddress,
                    AuthorisedBy = MainActivity.CurrentUser.UserName,
                    Password = MainActivity.CurrentUser.Password,
                    jobno = row.JobNumber,
                    customername = row.CustomerName,
                    failreason = row.FailReason,
                    LocationId = MainActivity.CurrentUser.LastLocationId,
                    rowInfo = new RowInspectionResult
                    {
                        Vessel = row.Vessel,
                        Voyage = row.Voyage,
                        Destination = row.Destination,
                        Port = row.Port,
                        Customer = row.Customer,
                        Row = row.Row,
                        Lot = row.Lot,
                        Species = row.Species,
                        Volume = row.Volume,
                        Grade = row.Grade,
                        Length = row.Length,
                        Surface = row.Surface,
                        Status = row.Status,
                        Comments = row.Comments,
                        Inspected = true,
                        WashRequired = row.WashRequired,
                        inspection = row.inspection,
                        Result = row.Result
                    },
                    images = imgs
                });

                var json = data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                string endpoint = "row/ReceiveInspectionData";                
                HttpResponseMessage response = await client.PostAsync(endpoint, content);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    rc = JsonConvert.DeserializeObject<int>(dataObjects);
                }
            }   
            catch (Exception ex)
            {
                var str = ex.Message;
            }
            return rc;
        }
        #endregion

        #region Lot Methods
        /// <summary>
        /// Fetches the lots with vessel space for an order, then filters them on the device before
        /// returning.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<LotPartial>> GetLotsVesselSpace(int Orderid)
        {
            var LotsVesselSpacelist = new List<LotPartial>();
            try
            {
                var _object = JObject.FromObject(new { sessionId = MainActivity.CurrentUser.SessionID, Orderid = Orderid });
                string endpoint = "order/GetLotsVesselSpace?jsondatastring=" + _object;
                var response = await client.GetAsync(endpoint);
                if (response.IsSuccessStatusCode)
                {
                    var list = JsonConvert.DeserializeObject<List<LotPartial>>(await response.Content.ReadAsStringAsync());
                    // Keeps only lots whose StatusID is 2 or 3 and whose Paused is null or false.
                    // A null list from the server throws here, and the empty list is returned.
                    LotsVesselSpacelist =
                     list.Where(lp => (lp.StatusID == 2 || lp.StatusID == 3) && (lp.Paused == null || lp.Paused == false)).ToList();
                }
            }
            catch (Exception ex)
            {
            }

            return LotsVesselSpacelist;
        }

        /// <summary>
        /// vesselspaceid may be null and is then sent as a JSON null. Returns an empty list on
        /// failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<VesselLift>> GetVesselLiftsByLot(int? vesselspaceid, int lotid)
        {
            var vesselLiftList = new List<VesselLift>();
            try
            {
                var _object = JObject.FromObject(new { SessionId = MainActivity.CurrentUser.SessionID, lotId = lotid, vesselspaceId = vesselspaceid });
                string endpoint = "order/GetVesselLiftsByLot?jsondatastring=" + _object;
                var response = await client.GetAsync(endpoint);
                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    vesselLiftList = JsonConvert.DeserializeObject<List<VesselLift>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
            }

            return vesselLiftList;
        }

        /// <summary>
        /// Reads the loaded logs of an order. Each optional filter (lift, fetch date, lot, hatch,
        /// level, lift number) is sent as a JSON null when absent.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<GetLoadedLogs>> GetLoadedLogs(int OrderId, int? vesselliftid, DateTime? FetchDate,
            string lotnumber, string hatch, string level, int? liftnumber)
        {
            List<GetLoadedLogs> data = new List<GetLoadedLogs>();
            try
            {
                var _data1 = JObject.FromObject(new { SessionID = MainActivity.CurrentUser.SessionID, OrderID = OrderId, VesselLiftID = vesselliftid, FetchDate = FetchDate, Lotnumber = lotnumber, Hatch = hatch, Level = level, LiftNumber = liftnumber });
                string endpoint = "order/GetLoadedLogs?jsondatastring=" + _data1;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    data = JsonConvert.DeserializeObject<List<GetLoadedLogs>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
            }

            return data;
        }

        /// <summary>
        /// Lists the logs to load for one lot, matched by barcode at the current location. The JSON
        /// goes unencoded into the query.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<LogsInOrderToLoad>> GetLogsInOrderToLoadByLot(string barcode, int lotid)
        {
            List<LogsInOrderToLoad> data = new List<LogsInOrderToLoad>();
            try
            {
                var _data1 = JObject.FromObject(new { sessionId = MainActivity.CurrentUser.SessionID, barcode= barcode,lotId = lotid, locationId = MainActivity.CurrentUser.LastLocationId.Value });
                string endpoint = "lot/GetLogsInOrderToLoadByLot?jsondatastring=" + _data1;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    data = JsonConvert.DeserializeObject<List<LogsInOrderToLoad>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
            }

            return data;
        }

        /// <summary>
        /// active and loadDelayTypes are fixed to true. Returns an empty list on failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<DelayTypeDefinition>> GetDelayTypeDefinition()
        {
            List<DelayTypeDefinition> data = new List<DelayTypeDefinition>();
            try
            {
                var _object = JObject.FromObject(new { sessionId = MainActivity.CurrentUser.SessionID, active = true, loadDelayTypes = true });
                string endpoint = "stos/GetDelayTypeDefinition?jsondatastring=" + _object;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    data = JsonConvert.DeserializeObject<List<DelayTypeDefinition>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
            }

            return data;
        }

        /// <summary>
        /// Posts a new vessel lift and returns the server's version. On failure the result is a
        /// default-constructed VesselLift rather than null.
        /// </summary>
        public async static System.Threading.Tasks.Task<VesselLift> AddVesselLift(VesselLift vessellift)
        {
            VesselLift _VesselLift = new VesselLift();
            try
            {
                var _object = JObject.FromObject(new { SessionID = MainActivity.CurrentUser.SessionID, Vessellift = vessellift});
                string endpoint = "lot/AddVesselLift";
                var json = _object.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                HttpResponseMessage response = await client.PostAsync(endpoint, content);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    _VesselLift = JsonConvert.DeserializeObject<VesselLift>(dataObjects);
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
            }

            return _VesselLift;
        }

        /// <summary>
        /// Uploads a lift photo, with the bytes sent as base64. DateTaken is the local date and
        /// time, yyyy-MM-dd HH:mm:ss. Returns 104 when the status is not success and 101 on an
        /// exception.
        /// </summary>
        public async static System.Threading.Tasks.Task<int> UploadLogLiftImage(int vesselliftid, string Lotnumber, int liftnumber, int logcount, byte[] photo)
        {
            int result = 104;
            try
            {
                string endpoint = "lot/UploadLogLiftImage";
                var _data1 = JObject.FromObject(new { SessionID = MainActivity.CurrentUser.SessionID, Lotnumber = Lotnumber,
                    UserName = MainActivity.CurrentUser.UserName, DateTaken = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    VesselLiftID = vesselliftid, LocationID= MainActivity.CurrentUser.LastLocationId.Value,
                    LiftNumber = liftnumber, LogCount = logcount, photo = photo});

                var json = _data1.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync(endpoint, content);
                
                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    result = JsonConvert.DeserializeObject<int>(dataObjects);
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
                result = 101;
            }

            return result;
        }

        /// <summary>
        /// Sets the caller's vessellift.LocationID before serializing, so the passed object changes
        /// even if the post fails. LogIds is a preformatted string, and btstarttime is forwarded as
        /// text. Returns the server's object, or null.
        /// </summary>
        public async static System.Threading.Tasks.Task<JObject> DispatchLogsInLiftToVessel(string LogIds, string btstarttime, int scannedcount, List<string> barcodes, DateTime? FetchDate, VesselLift vessellift, string emailTo)
        {
            try
            {
                vessellift.LocationID = MainActivity.CurrentUser.LastLocationId.Value;
                var jsonobj = JObject.FromObject(new
                {
                    sessionId = MainActivity.CurrentUser.SessionID,
                    LogIds = LogIds,
                    _data = vessellift,
                    UserName = MainActivity.CurrentUser.UserName,
                    EmailTo = emailTo,
                    btstarttime = btstarttime,
                    scannedcount = scannedcount,
                    barcodes = barcodes,
                    FetchDate = FetchDate
                });
                var json = jsonobj.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                string endpoint = "order/DispatchLogsInLiftToVessel";

                HttpResponseMessage response = await client.PostAsync(endpoint, content);
                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<JObject>(dataObjects); 
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
            }

            return null;
        }

        /// <summary>
        /// Posts recent scans for a vessel lift only when the inputs pass the guard. Returns 104
        /// without any request otherwise, and 101 on an exception.
        /// </summary>
        public async static System.Threading.Tasks.Task<int> DispatchLogsInLiftToVesselNew(List<RecentScan> logs, VesselLift vessellift)
        {
            int rc = 104;
            try
            {
                // The guard dereferences vessellift, so a null lift throws and returns 101, while
                // a null or empty log list or a non-positive VesselSpaceID or OrderID returns 104.
                if(logs!=null && logs.Count >0 && vessellift.VesselSpaceID > 0 && vessellift.OrderID > 0)
                {
                    vessellift.LocationID = MainActivity.CurrentUser.LastLocationId.Value;                    
                    var jsonobj = JObject.FromObject(new { sessionId = MainActivity.CurrentUser.SessionID, logs = logs, _data = vessellift });
                    var json = jsonobj.ToString();
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                    string endpoint = "order/DispatchLogsInLiftToVesselNew";

                    HttpResponseMessage response = await client.PostAsync(endpoint, content);
                    if (response.IsSuccessStatusCode)
                    {
                        string dataObjects = await response.Content.ReadAsStringAsync();
                        rc = JsonConvert.DeserializeObject<int>(dataObjects);
                    }
                }
            }
            catch (Exception ex)
            {
                rc = 101;
            }

            return rc;
        }

        /// <summary>
        /// actionid is fixed to 2 for this lift update. Returns 104 when the status is not success
        /// and 101 on an exception.
        /// </summary>
        public async static System.Threading.Tasks.Task<int> UpdateLift(int vesselliftid)
        {
            int rc = 104;
            try
            {
                var jsonobj = JObject.FromObject(new { sessionId = MainActivity.CurrentUser.SessionID, locationId=MainActivity.CurrentUser.LastLocationId.Value, vesselliftID = vesselliftid, actionid = 2 });
                var json = jsonobj.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                string endpoint = "lot/UpdateLift";

                HttpResponseMessage response = await client.PostAsync(endpoint, content);
                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    rc=JsonConvert.DeserializeObject<int>(dataObjects);
                }
            }
            catch (Exception ex)
            {
                rc = 101;
            }

            return rc;
        }

        /// <summary>
        /// Declared async void. A null log throws inside the try and is swallowed, so no record is
        /// sent and the caller is not told.
        /// </summary>
        public async static void SaveScanError(LogsInOrderToLoad log, string errmsg, int liftnumber)
        {
            try
            {
                var _data = JObject.FromObject(new { SessionID = MainActivity.CurrentUser.SessionID, barcode = log.Barcode, errormessage = errmsg, logid = log.LogID, lotid = log.LotID, liftnumber= liftnumber });
                var json = _data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                string endpoint = "order/SaveScanError";
                HttpResponseMessage response = await client.PostAsync(endpoint, content);
                if (response.IsSuccessStatusCode) { }
            }
            catch (Exception ex1)
            {

            }
        }
        /// <summary>
        /// Declared async void, so the caller cannot await the job delay post. The response and any
        /// exception are discarded.
        /// </summary>
        public async static void AddUpdateJobDelay(JobDelay jobdelay)
        {
            try
            {
                var _data = JObject.FromObject(new { SessionId = MainActivity.CurrentUser.SessionID, jobdelay = jobdelay});
                var json = _data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                string endpoint = "order/AddUpdateJobDelay";
                HttpResponseMessage response = await client.PostAsync(endpoint, content);
                if (response.IsSuccessStatusCode) { }
            }
            catch (Exception ex1)
            {
                string x = ex1.Message;
            }

        }
        #endregion

        #region Unload Methods
        /// <summary>
        /// Uses plain query parameters instead of jsondatastring, with the session and order ID
        /// formatted in directly, unencoded.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<LotPartial>> GetUnloadLotsVesselSpace(int Orderid)
        {
            var LotsVesselSpacelist = new List<LotPartial>();
            try
            {
                string endpoint = string.Format("order/GetUnloadLotsVesselSpace?sessionId={0}&orderid={1}", MainActivity.CurrentUser.SessionID, Orderid);
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    LotsVesselSpacelist = JsonConvert.DeserializeObject<List<LotPartial>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
            }

            return LotsVesselSpacelist;
        }

        /// <summary>
        /// Null IDs format as empty values, so only lot 7 gives &amp;VesselSpaceId=&amp;LotId=7.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<VesselLift>> GetUnloadLiftsByLot(int? vesselspaceid, int? lotid)
        {
            var vesselLiftList = new List<VesselLift>();
            try
            {
                string endpoint = "order/GetUnloadLiftsByLot?sessionid=" + MainActivity.CurrentUser.SessionID + string.Format("&VesselSpaceId={0}&LotId={1}",vesselspaceid, lotid);
                var response = await client.GetAsync(endpoint);
                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    vesselLiftList = JsonConvert.DeserializeObject<List<VesselLift>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
            }

            return vesselLiftList;
        }

        /// <summary>
        /// Creates an unload lift for a lot, vessel space and order. The conveyance text is
        /// forwarded as given. Returns a default VesselLift on failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<VesselLift> AddUnloadLift(int lotid, int vesselspaceid, int orderid, string conveyance)
        {
            VesselLift _VesselLift = new VesselLift();
            try
            {
                string endpoint = "lot/AddUnloadLift";
                var jsondata = JObject.FromObject(new { SessionID = MainActivity.CurrentUser.SessionID, conveyance = conveyance, orderid = orderid, vesselspaceid = vesselspaceid, lotid= lotid});
                var json = jsondata.ToString();

                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync(endpoint, content);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    _VesselLift = JsonConvert.DeserializeObject<VesselLift>(dataObjects);
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
            }

            return _VesselLift;
        }
        #endregion

        #region Task Methods
        /// <summary>
        /// Requests tasks, closed ones included, in a window from seven days before today's local
        /// date to the day after it, both formatted yyyy-MM-dd.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<TaskModel>> GetTasks()
        {
            var tasks = new List<TaskModel>();
            try
            {
                var endpoint = "task/GetTasks?jsondatastring=" + JObject.FromObject(new { sessionId = MainActivity.CurrentUser.SessionID, locationId= MainActivity.CurrentUser.LastLocationId.Value, closed = true, fromDate = DateTime.Now.Date.AddDays(-7).ToString("yyyy-MM-dd"), toDate = DateTime.Now.Date.AddDays(1).ToString("yyyy-MM-dd") });
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    tasks = JsonConvert.DeserializeObject<List<TaskModel>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
                
            }

            return tasks;
        }

        /// <summary>
        /// Fetches the information for one task by ID. Returns a default-constructed object on
        /// failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<GetPOTaskInfo> GetPOTaskInfo(int taskId)
        {
            GetPOTaskInfo POTaskInfo = new GetPOTaskInfo();
            try
            {
                JObject _data1 = JObject.FromObject(new { sessionId = MainActivity.CurrentUser.SessionID, taskId = taskId });
                string endpoint = "task/GetPOTaskInfo?jsondatastring=" + _data1;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    POTaskInfo = JsonConvert.DeserializeObject<GetPOTaskInfo>(dataObjects);
                }
            }
            catch (Exception ex)
            {
            }

            return POTaskInfo;
        }

        /// <summary>
        /// Unlike the other list reads, this returns null, not an empty list, when the request
        /// fails or the status is not success. lastupdated is sent as JSON null when absent.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<LogsForPulloutBTWorker>> GetLogsForPulloutBTWorker(string RowIDs, string barcode, DateTime? LastUpdated, int _targetlogspecId)
        {
            List<LogsForPulloutBTWorker> logs = null;
            try
            {
                JObject _data1 = JObject.FromObject(new
                {
                    sessionId = MainActivity.CurrentUser.SessionID,
                    locationId=MainActivity.CurrentUser.LastLocationId.Value,
                    RowIDs = RowIDs,
                    Barcode = barcode,
                    lastupdated = LastUpdated,
                    _targetlogspecId = _targetlogspecId
                });

                string endpoint = "task/GetLogsForPulloutBTWorker?jsondatastring=" + _data1;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    logs = JsonConvert.DeserializeObject<List<LogsForPulloutBTWorker>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
            }

            return logs;
        }

        /// <summary>
        /// Session and task ID are URL-encoded together into one segment. Returns the server's
        /// object, or null.
        /// </summary>
        public async static System.Threading.Tasks.Task<JObject> GetScanAndNNCounts(int _taskID)
        {            
            try
            {
                string sessionId = HttpUtility.UrlEncode(MainActivity.CurrentUser.SessionID+"/"+ _taskID.ToString());
                string endpoint = "task/GetScanAndNNCounts/" + sessionId;
                var response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<JObject>(dataObjects);
                }
            }
            catch (Exception ex)
            {
            }

            return null;
        }

        /// <summary>
        /// taskTypeId is fixed to 1. Each returned task is rebuilt into a new model rather than
        /// returned as received.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<LoadoutTaskModel>> GetLoadoutTasks()
        {
            var tasks = new List<LoadoutTaskModel>();
            try
            {
                int TaskTypeId = 1;
                JObject _data1 = JObject.FromObject(new { sessionId = MainActivity.CurrentUser.SessionID, taskTypeId = TaskTypeId });
                var endpoint = "task/GetLoadoutTasks?jsondatastring=" + _data1;
                var response = await client.GetAsync(endpoint);
                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    // A null list from the server makes the foreach throw, and the catch returns
                    // the tasks gathered so far, which are none.
                    foreach (LoadoutTaskModel m in JsonConvert.DeserializeObject<List<LoadoutTaskModel>>(dataObjects))
                    {
                        // Only the properties listed here are copied, and any others stay at their
                        // defaults. Comments becomes the ID, two spaces, "C/L - " and the original
                        // text, so ID 15 with comments North gives "15  C/L - North".
                        LoadoutTaskModel _model = new LoadoutTaskModel
                        {
                            ID = m.ID,
                            TaskTypeID = m.TaskTypeID,
                            TaskType = m.TaskType,
                            LocationID = m.LocationID,
                            OrderID = m.OrderID,
                            Comments = m.ID.ToString() + "  C/L - " + m.Comments,
                            UOMID = m.UOMID
                        };
                        tasks.Add(_model);
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return tasks;
        }

        /// <summary>
        /// Session, task ID, task type and location form the path, while the close date, change
        /// type, start date, piece count and NN count go in the body. Returns -1 unless an integer
        /// comes back.
        /// </summary>
        public async static System.Threading.Tasks.Task<int> UpdateTask(TaskModel task)
        {
            int rc = -1;
            try
            {               
                string sessionId = MainActivity.CurrentUser.SessionID + "/" + task.ID.ToString() + "/" + task.TaskTypeID.ToString() + "/ " + MainActivity.CurrentUser.LastLocationId.Value.ToString();
                JObject ob = JObject.FromObject(new { CloseDate = task.CloseDate, ChangeType = task.ChangeType, StartDate = task.StartDate, pieces = task.Pieces, nncount = task.NNCount });
                
                string endpoint = "task/UpdateTask/" +sessionId;
                var json = ob.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                HttpResponseMessage response = await client.PostAsync(endpoint, content);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    rc = JsonConvert.DeserializeObject<int>(dataObjects);
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
            }
            return rc;
        }

        /// <summary>
        /// Creates a BT or pull-out task depending on TaskType. The nullable row, new row, yard and
        /// order IDs are sent as JSON null when absent. Returns the server's object, or null.
        /// </summary>
        public async static System.Threading.Tasks.Task<JObject> AddBTOrPullOutTask(int? TaskType, int? RowID, int? NewRowID, int? YardID, int LogSpecificationID, string NewRowName, int? _OrderID)
        {
            try
            {
                var _data1 = JObject.FromObject(new
                {
                    SessionId = MainActivity.CurrentUser.SessionID,
                    TaskType = TaskType,
                    locationId = MainActivity.CurrentUser.LastLocationId.Value,
                    RowId = RowID,
                    NewRowId = NewRowID,
                    YardId = YardID,
                    LogspecificationId = LogSpecificationID,
                    NewRowName = NewRowName,
                    OrderId = _OrderID
                });
                string endpoint = "task/AddBTOrPullOutTask";
                var json = _data1.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                var response = await client.PostAsync(endpoint, content);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<JObject>(dataObjects);
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
            }            

            return null;
        }

        /// <summary>
        /// A null logIds throws at ToString inside the try and yields null. The other values are
        /// forwarded as given.
        /// </summary>
        public async static System.Threading.Tasks.Task<JObject> MoveLogsPulloutBackTally(string logIds, int taskID, int _targetRowID, int TaskTypeId)
        {
            try
            {                
                var _data1 = JObject.FromObject(new
                {
                    SessionId = MainActivity.CurrentUser.SessionID,
                    logIds = logIds.ToString(),
                    taskID = taskID,
                    _targetRowID = _targetRowID,
                    TaskTypeId = TaskTypeId
                });
                
                string endpoint = "task/MoveLogsPulloutBackTally";
                var json = _data1.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                var response = await client.PostAsync(endpoint, content);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<JObject>(dataObjects);
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
            }

            return null;
        }

        /// <summary>
        /// Posts the caller's JObject unchanged as the body. The success flag is read into a local
        /// and not used, so awaiting callers get no outcome.
        /// </summary>
        public async static System.Threading.Tasks.Task SendBTEmail(JObject _jobject)
        {
            try
            {
                string endpoint = "task/SendEmailBackTally";
                var json = _jobject.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                var response = await client.PostAsync(endpoint, content);
                var login = response.IsSuccessStatusCode;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Wraps the images with task, target row, location, user name and session in a
        /// BacktallyImageCollection under _data. The same ItemPhoto objects are added to a new
        /// list, not copied.
        /// </summary>
        public async static System.Threading.Tasks.Task<JObject> UploadBacktallyImage(List<ItemPhoto> Imgs, int targetrowid, int taskid)
        {
            try
            {               
                BacktallyImageCollection _obj = new BacktallyImageCollection { TaskId = taskid, TargetRowId = targetrowid, RowImages = new List<ItemPhoto>(), LocationID = MainActivity.CurrentUser.LastLocationId.Value, UserName = MainActivity.CurrentUser.UserName, SessionId= MainActivity.CurrentUser.SessionID };
                foreach(var i in Imgs)
                {
                    _obj.RowImages.Add(i);
                }
                JObject data = JObject.FromObject(new { _data = _obj });

                string endpoint = "Row/UploadBacktallyImage";
                var json = data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                var response = await client.PostAsync(endpoint, content);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<JObject>(dataObjects);
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
            }

            return null;
        }

        /// <summary>
        /// Sets Photo to null on each image object passed in before sending, so the caller's
        /// objects lose their image bytes even if the post fails. Returns 104 when the status is
        /// not success and 101 on an exception.
        /// </summary>
        public async static System.Threading.Tasks.Task<int> UpdateLogBacktallyImages(List<ItemPhoto> images)
        {
            int rc = 104;
            try
            {                
                foreach(var image in images)
                {
                    image.Photo = null;
                }

                JObject _jobject = JObject.FromObject(new { sessionId = MainActivity.CurrentUser.SessionID, images= images });
                

                string endpoint = "Row/UpdateLogBacktallyImages";
                var json = _jobject.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                var response = await client.PostAsync(endpoint, content);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    rc = JsonConvert.DeserializeObject<int>(dataObjects);
                }
            }
            catch (Exception ex)
            {
                rc = 101;
            }

            return rc;
        }
        #endregion

        #region User Methods
        /// <summary>
        /// Sends the user name, password, app version and fixed device name and platform strings as
        /// URL-encoded JSON in the query. No session is needed. Returns a default LocalUser when
        /// login fails or the status is not success.
        /// </summary>
        public async static System.Threading.Tasks.Task<LocalUser> LoginUserMobileEight(string username, string Password, string version)
        {
            LocalUser CurrentUser = new LocalUser();
            try
            {
                string sessionid = HttpUtility.UrlEncode(JObject.FromObject(new { username = username, password = Password, devicename = "LMSMobile", appversion = version, deviceplatform = "LMSMobileAndroid" }).ToString());
                var endpoint = "user/LoginUserMobileEight?jsondatastring=" + sessionid;
                var response = await client.GetAsync(endpoint);
                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    CurrentUser = JsonConvert.DeserializeObject<LocalUser>(dataObjects);
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
            }

            return CurrentUser;
        }

        /// <summary>
        /// Asks the server for the current time at the location. The device's local DateTime.Now is
        /// returned when the call fails. An unset location gives an empty path segment.
        /// </summary>
        public async static System.Threading.Tasks.Task<DateTime> GetDateTimeNowAtLocation()
        {
            DateTime dt = DateTime.Now;
            try
            {
                var endpoint = "user/GetDateTimeNowAtLocation/" + MainActivity.CurrentUser.SessionID + "/" + MainActivity.CurrentUser.LastLocationId.ToString();
                var response = await client.GetAsync(endpoint);
                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    dt = JsonConvert.DeserializeObject<DateTime>(dataObjects);
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
            }
            return dt;
        }

        /// <summary>
        /// Posts the session and last location. The reply is parsed but not returned, so callers
        /// only learn that the call finished.
        /// </summary>
        public async static System.Threading.Tasks.Task AddUserData()
        {
            int rc = -1;
            try
            {               
                var data = JObject.FromObject(new { sessionid = MainActivity.CurrentUser.SessionID, lastLocationId = MainActivity.CurrentUser.LastLocationId });
                var json = data.ToString();
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                string endpoint = "user/AddUserData";
                HttpResponseMessage response = await client.PostAsync(endpoint, content);
                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    Int32.TryParse(dataObjects, out rc);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The user name and both passwords are path segments. result stays -1 when the status is
        /// not success, while a success body that is not an integer makes Int32.TryParse set it to
        /// 0; for example, "1" returns 1 and "ok" returns 0.
        /// </summary>
        public async static System.Threading.Tasks.Task<int> ChangeUserPassword(string oldpassword, string NewPassword)
        {
            int result = -1;
            try
            {
                string endpoint = "user/ChangeUserPasswordMobleEight/" + MainActivity.CurrentUser.UserName + "/" + oldpassword + "/" + NewPassword;

                StringContent content = new StringContent("", Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync(endpoint, content);
                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    Int32.TryParse(dataObjects, out result);
                }
            }
            catch (Exception ex)
            {
            }

            return result;
        }

        /// <summary>
        /// Declared async void, with the session in the path and an empty JSON body. The parsed
        /// reply is discarded.
        /// </summary>
        public async static void Logout()
        {
            try
            {               
                var endpoint = "user/LogoutUser/" + MainActivity.CurrentUser.SessionID;

                StringContent content = new StringContent("", Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync(endpoint, content);
                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    JsonConvert.DeserializeObject<int>(dataObjects);
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
            }
        }
        #endregion

        #region Yard Methods
        /// <summary>
        /// Builds a path of session, a fixed 0, the log specification, an open flag and location.
        /// open is written as lowercase true, false or the text null, so spec 12, open false and
        /// location 5 give .../abc/0/12/false/5. A null LogSpecificationID leaves that segment
        /// empty.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<Yard>> GetYardsForLogSpec(int? LogSpecificationID,bool? open=null)
        {
            List<Yard> yards = new List<Yard>();
            try
            {
                string _open = "null";
                if (open != null) { _open = open.Value ? "true" : "false"; }
                string sessionId = "yard/GetYardsForLogSpec/"+ MainActivity.CurrentUser.SessionID+"/0/"+ LogSpecificationID + "/"+ _open + "/"+ MainActivity.CurrentUser.LastLocationId.Value.ToString();
                HttpResponseMessage response = await client.GetAsync(sessionId);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    yards = JsonConvert.DeserializeObject<List<Yard>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
            }

            return yards;
        }
        /// <summary>
        /// The JSON query is URL-encoded, and Id defaults to null. Yards whose Active is not true
        /// are dropped after the try block, and that filter also runs on the empty list left by a
        /// failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<Yard>> GetYards(int? Id = null)
        {
            List<Yard> yards = new List<Yard>(); ;
            try
            {
                var data = JObject.FromObject(new { sessionId = MainActivity.CurrentUser.SessionID, locationID = MainActivity.CurrentUser.LastLocationId.Value, id = Id });

                string jsondatastring = HttpUtility.UrlEncode(data.ToString());
                string endpoint = "yard/GetYards?jsondatastring=" + jsondatastring;
                HttpResponseMessage response = await client.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    string dataObjects = await response.Content.ReadAsStringAsync();
                    yards = JsonConvert.DeserializeObject<List<Yard>>(dataObjects);
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
            }
            return yards.Where(y => y.Active == true).ToList();
        }
        #endregion
    }
}
