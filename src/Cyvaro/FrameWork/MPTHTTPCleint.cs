/*
 * Sends HTTP requests with a byte body and collects the reply into a response object, either
 * blocking or through begin/end callbacks. Both paths first build the request in InitHttpObject,
 * copy the stored headers onto it and optionally attach a certificate check. The blocking path
 * then writes the body, reads the reply in ParseResponse and records errors in the CurrentResponse
 * field. The asynchronous path chains GetRequestStreamCallBack and GetResponseStreamCallBack and
 * reports to an IAsyncStatusNotifier. Method, headers and the SSL flag are instance state kept
 * across requests, while the static callbacks get everything through HttpStateObject.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Cyvaro.FrameWork.LogManagement;


namespace Cyvaro.FrameWork
{
    public class MPTHTTPCleint
    {

        #region "   Interface   "

        /// <summary>
        /// Receives the outcome of SendRequestAsync from the callbacks or from ProcessAsyncError,
        /// so its methods may run on a thread other than the one that started the request.
        /// </summary>
        public interface IAsyncStatusNotifier
        {
            void OnRequestSuccess(MPTHTTPCleintResponse Response);

            void OnRequestFailed(MPTHTTPCleintResponse Response);
        }

        #endregion

        #region "   Structures  "

        /// <summary>
        /// Result of one request. The defaults describe a failure with no reply: Status false,
        /// HttpStatusCode Unused, ErrorNumber 0, an empty message and headers, and ResponseData
        /// null until a body is read.
        /// </summary>
        public class MPTHTTPCleintResponse
        {
            public Hashtable Headers;
            public byte[] ResponseData;
            public bool Status = false;
            public HttpStatusCode HttpStatusCode = HttpStatusCode.Unused;
            /// <summary>
            /// Codes set in this class are 0 on success, 1 for a non-OK reply or a failed async
            /// setup, -1 to -3 for build, header and parse failures in the blocking path, and 2, -5
            /// and -11 in the asynchronous path.
            /// </summary>
            public int ErrorNumber = 0;
            public string ErrorMessage = string.Empty;

            public MPTHTTPCleintResponse()
            {
                ResponseData = null;
				Headers = new Hashtable();
            }
        }

        #endregion

        #region "   Member Variables    "

        #region "Public Members"

        /// <summary>
        /// Used as the request verb. The constructor sets POST, and InitHttpObject reads it on
        /// every request, so a change applies to the next send.
        /// </summary>
        public string HTTPMethod
        {
            get { return _HttpMethod; }
            set { _HttpMethod = value; }
        }

        /// <summary>
        /// Only decides whether ProcessForSSL attaches a certificate check. The scheme still comes
        /// from the URL that is passed in.
        /// </summary>
        public bool UseSSL
        {
            get { return _UseSSL; }
            set { _UseSSL = value; }
        }

        /// <summary>
        /// When true, a blocking send sets the process-wide ServicePointManager.Expect100Continue
        /// to false, and nothing here sets it back.
        /// </summary>
        public bool Ignore100Continue
        {
            get { return _bDontSend100Continue; }
            set { _bDontSend100Continue = value; }
        }

        #endregion

        #region "Protected Members"

        protected string _HttpMethod = string.Empty;
        protected bool _UseSSL = false;
        protected bool _bDontSend100Continue = false;
        /// <summary>
        /// Applied to every request of this instance until removed. Keys are matched exactly, and
        /// Hashtable throws on a second Add with the same key.
        /// </summary>
        protected Hashtable _RequestHeaders = new Hashtable();

        #endregion

        #region "Private Members"

        /// <summary>
        /// Result of the most recent blocking request. InitHttpObject replaces it at the start of
        /// each request, so an object already returned to a caller is not changed by later sends.
        /// </summary>
        private MPTHTTPCleintResponse CurrentResponse = null;

        #endregion

        #endregion

        #region "   Constructor/Destructor  "

        public MPTHTTPCleint()
        {
            _HttpMethod = "POST";
        }

        #endregion

        #region "   Public Methods    "
        /// <summary>
        /// Throws ArgumentException if Key is already present, so replacing a value needs
        /// RemoveRequestHeader first. A null Key also throws.
        /// </summary>
        public void AddRequestHeader(string Key, string Value)
        {
            _RequestHeaders.Add(Key, Value);
        }

        public bool RemoveRequestHeader(string Key)
        {
            if (_RequestHeaders.ContainsKey(Key))
            {
                _RequestHeaders.Remove(Key);
                return true;
            }
            return false;
        }
        #region Synchronous Calls
        /// <summary>
        /// Blocks until the reply is read. When a step fails, its error is already recorded, and
        /// CurrentResponse is returned at once. Only WebException is caught here, so any other
        /// exception from these steps reaches the caller.
        /// </summary>
        public MPTHTTPCleintResponse SendRequest(string url, byte[] data)
        {
            try
            {
                HttpWebRequest oWebRequest = InitHttpObject(url);
                if (oWebRequest == null)
                {
                    LogManager.Trace("SendRequest", TraceCategoryType.Error, "Failed to initalize the http object");
                    return CurrentResponse;
                }

                if (_bDontSend100Continue)
                {
                    ServicePointManager.Expect100Continue = false;
                }


                if (ProcessRequestHeaders(oWebRequest) == false)
                {
                    LogManager.Trace("SendRequest", TraceCategoryType.Error, "Failed to process headers");
                    return CurrentResponse;
                }

                int requestLength = 0;
                if (data != null && data.Length > 0)
                    requestLength = data.Length;

                // Set after the headers, so this overrides a stored Content-Length header. With
                // that header at 10 and a 4-byte body, 4 is sent; a null or empty body gives 0.
                oWebRequest.ContentLength = requestLength;
                ProcessForSSL(oWebRequest);
                // Turns off Expect: 100-continue on this host's ServicePoint on every blocking
                // send, whatever Ignore100Continue says. The ServicePoint is shared by requests to
                // the same endpoint.
                oWebRequest.ServicePoint.Expect100Continue = false;
                if (ProcessRequestData(data, oWebRequest))
                {
                    // GetResponse throws WebException for error codes such as 404 or 500, so
                    // ParseResponse only sees replies that arrive without an exception.
                    HttpWebResponse oWebResponse = (HttpWebResponse)oWebRequest.GetResponse();
                    ParseResponse(oWebResponse);
                }
            }
            catch (WebException ex)
            {
                LogManager.Trace("SendRequest",ex);
                CurrentResponse.Status = false;
                CurrentResponse.ErrorMessage = ex.Message;

                // ProtocolError means the server did reply, so the real status is taken from
                // ex.Response, which is then closed to free its connection. A connect failure has
                // no reply, so Gone is used as its marker.
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    HttpWebResponse oResponse = (HttpWebResponse)ex.Response;
                    CurrentResponse.HttpStatusCode = oResponse.StatusCode;
                    oResponse.Close();
                }
                else if (ex.Status == WebExceptionStatus.ConnectFailure)
                {
                    CurrentResponse.HttpStatusCode = HttpStatusCode.Gone;
                }
            }

            return CurrentResponse;
        }
        #endregion
        #region "Async Methods "
        /// <summary>
        /// Starts the request and returns without waiting for the reply. The body is written in
        /// GetRequestStreamCallBack and the reply is read in GetResponseStreamCallBack. Failures
        /// before submission go to the listener with codes 1, 2 or -5.
        /// </summary>
        public void SendRequestAsync(string url, byte[] data, IAsyncStatusNotifier pCallBackHandler)
        {
            try
            {
                HttpWebRequest oWebRequest = InitHttpObject(url);
                if (oWebRequest == null)
                {
                    LogManager.Trace("SendRequest", TraceCategoryType.Error, "Failed to initalize the http object");
                    ProcessAsyncError("Failed to create request object", pCallBackHandler, 1);
                    return;
                }


                if (ProcessRequestHeaders(oWebRequest) == false)
                {
                    LogManager.Trace("SendRequest", TraceCategoryType.Error, "Failed to process headers");
                    ProcessAsyncError("Failed to Process Request headers", pCallBackHandler, 2);
                    return;
                }

                ProcessForSSL(oWebRequest);
                // The callbacks are static, so the request, the body and the listener travel in
                // this object.
                HttpStateObject httpStateObj = new HttpStateObject(oWebRequest, data, pCallBackHandler);
                oWebRequest.BeginGetRequestStream(GetRequestStreamCallBack, httpStateObj);
                LogManager.Trace("SendRequestAsync", TraceCategoryType.Normal, "Request Submitted");
            }
            catch (Exception ex)
            {
                ProcessAsyncError(ex.Message, pCallBackHandler, -5);
                LogManager.Trace("SendRequestAsync", ex);
            }
        }
        #endregion
        #endregion

        #region "   Private Methods   "

        #region "Common Methods "

        /// <summary>
        /// Builds a request for Url with the current method and also starts a fresh
        /// CurrentResponse, which both paths use to record errors. DefaultCachePolicy is static, so
        /// each call resets it for the whole process, while this request gets NoCacheNoStore. Some
        /// URLs fail: a malformed one, or one whose scheme does not give an HttpWebRequest so the
        /// cast throws. These record ErrorNumber -1 and return null.
        /// </summary>
        private HttpWebRequest InitHttpObject(string Url)
        {
            HttpWebRequest oWebRequest = null;

            try
            {
                HttpRequestCachePolicy defaultCachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.Default);
                HttpWebRequest.DefaultCachePolicy = defaultCachePolicy;
                CurrentResponse = new MPTHTTPCleintResponse();
                oWebRequest = (HttpWebRequest)WebRequest.Create(Url);
                oWebRequest.Method = _HttpMethod;
                HttpRequestCachePolicy cachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                oWebRequest.CachePolicy = cachePolicy;
            }
            catch (Exception ex)
            {
                SetError(false, ex.Message, -1);
                LogManager.Trace("InitHttpObject", ex);
            }

            return oWebRequest;
        }

        /// <summary>
        /// Content-Type, Content-Length, User-Agent, Accept and Connection are restricted headers
        /// that WebHeaderCollection refuses through Add, so they go to the matching properties.
        /// Keys match exactly, so "content-type" falls through to Add and throws. Any exception
        /// records ErrorNumber -2 and returns false, and this includes a non-numeric
        /// Content-Length.
        /// </summary>
        private bool ProcessRequestHeaders(HttpWebRequest Request)
        {
            try
            {
                if (_RequestHeaders.Count > 0)
                {
                    string Key, Value;
                    foreach (DictionaryEntry item in _RequestHeaders)
                    {
                        Key = item.Key.ToString();
                        Value = item.Value.ToString();

                        if (Key == "Content-Type")
                        {
                            Request.ContentType = Value;
                        }
                        else if (Key == "Content-Length")
                        {
                            Request.ContentLength = Convert.ToInt32(Value);
                        }
                        else if (Key == "User-Agent")
                        {
                            Request.UserAgent = Value;
                        }
                        else if (Key == "Accept")
                        {
                            Request.Accept = Value;
                        }
                        else if (Key == "Connection")
                        {
                            Request.Connection = Value;
                        }
                        else
                        {
                            Request.Headers.Add(Key, Value);
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                SetError(false, ex.Message, -2);
                LogManager.Trace("ProcessRequestHeaders", ex);
            }

            return false;
        }
        /// <summary>
        /// Does nothing while CurrentResponse is null, so it can be called before any request has
        /// been built.
        /// </summary>
        private void SetError(bool Status, string Error, int ErrorNumber)
        {
            if (CurrentResponse != null)
            {
                CurrentResponse.Status = Status;
                CurrentResponse.ErrorMessage = Error;
                CurrentResponse.ErrorNumber = ErrorNumber;
            }
        }
        #endregion

        #region "Sync Methods "
        /// <summary>
        /// Writes the body in one call and disposes the request stream, which finishes the upload
        /// before GetResponse. A null or empty body writes nothing. On failure, Status becomes
        /// false and HttpStatusCode becomes Unused with the message kept, while ErrorNumber is left
        /// as it was.
        /// </summary>
        private bool ProcessRequestData(byte[] data, HttpWebRequest Request)
        {
            try
            {
                if (data != null && data.Length > 0)
                {
                    using (Stream requestStream = Request.GetRequestStream())
                        requestStream.Write(data, 0, data.Length);
                }

                return true;
            }
            catch (Exception ex)
            {
                CurrentResponse.Status = false;
                CurrentResponse.ErrorMessage = ex.Message;
                CurrentResponse.HttpStatusCode = HttpStatusCode.Unused;
                LogManager.Trace("ProcessRequestData", ex);
            }

            return false;
        }

        
        /// <summary>
        /// Fills CurrentResponse with the headers, the whole body and the status code. OK ends with
        /// Status true and ErrorNumber 0. Any other code arriving here, such as 201 Created, gives
        /// Status false, "Created" as the message and ErrorNumber 1. A read failure records -3 and
        /// keeps whatever was copied before.
        /// </summary>
        private void ParseResponse(HttpWebResponse Response)
        {
            Stream sResponseStream = null;
            MemoryStream bufferStream = null;
            
            try
            {
                if (Response == null)
                {
                    SetError(false, "Failed to connect to server", 1);
                    return;
                }
                if (Response.Headers != null)
                {
                    // Replaces the header table instead of merging into it. The collection's keys
                    // are unique, so Add meets no duplicates, and each value is the combined
                    // string for that name.
                    CurrentResponse.Headers = new Hashtable();
                    for (int i = 0; i < Response.Headers.Count; i++)
                    {
                        CurrentResponse.Headers.Add(Response.Headers.Keys[i], Response.Headers[i]);
                    }
                }
                sResponseStream = Response.GetResponseStream();
                bufferStream = new MemoryStream();
                byte[] buffer = new byte[g_ChunkSize];
                int responseBytes = 0;
                // Reads until Read returns 0, the end of the body. For a 10000-byte body with full
                // reads, this takes 4096, 4096, 1808, then 0, and writing 0 bytes adds nothing.
                do
                {
                    responseBytes = sResponseStream.Read(buffer, 0, buffer.Length);
                    bufferStream.Write(buffer, 0, responseBytes);
                }
                while (responseBytes != 0);

                CurrentResponse.ResponseData = bufferStream.ToArray();

                CurrentResponse.HttpStatusCode = Response.StatusCode;
                if (CurrentResponse.HttpStatusCode == HttpStatusCode.OK)
                {
                    SetError(true, string.Empty, 0);
                }
                else
                {
                    SetError(false, CurrentResponse.HttpStatusCode.ToString(), 1);
                }
                return;
            }
            catch (Exception ex)
            {
                SetError(false, ex.Message, -3);
                LogManager.Trace("ParseResponse", ex);
            }
            finally
            {
                // Closes both streams on every exit, including the early return for a null reply
                // where neither was opened.
                if (bufferStream != null)
                    bufferStream.Close();
                if (sResponseStream != null)
                    sResponseStream.Close();
            }
        }

        private void ProcessForSSL(HttpWebRequest Request)
        {
            if (_UseSSL)
            {
                // The handler goes on this request only and accepts only certificates with no
                // policy errors.
                Request.ServerCertificateValidationCallback = delegate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors policyErrors)
                {
                    return policyErrors == SslPolicyErrors.None;
                };
            }
        }
        #endregion
        #region "Async Methods "
        /// <summary>
        /// Builds a new response with Status false and the given code, and passes it to
        /// OnRequestFailed when a listener is given. An exception from the listener is logged here
        /// and not passed on.
        /// </summary>
        public static void ProcessAsyncError(string Error, IAsyncStatusNotifier pNotifier, int nErrorNumber)
        {
            try
            {
                MPTHTTPCleintResponse response = new MPTHTTPCleintResponse();
                response.ErrorMessage = Error;
                response.ErrorNumber = nErrorNumber;
                response.Status = false;
                if (pNotifier != null)
                    pNotifier.OnRequestFailed(response);
            }
            catch (Exception ex)
            {
                LogManager.Trace("ProcessAsyncError", ex);
            }
        }

        /// <summary>
        /// Size of each Read on a reply stream. It limits one read, not the size of the body.
        /// </summary>
        const int g_ChunkSize = 4096;

        /// <summary>
        /// Second async stage. The stream must be closed before BeginGetResponse, and a null body
        /// closes it with nothing written. Any failure here, including one from BeginGetResponse,
        /// goes to OnRequestFailed with -11, and the reply stage never starts.
        /// </summary>
        public static void GetRequestStreamCallBack(IAsyncResult oResult)
        {
            HttpStateObject stateObject = (HttpStateObject)oResult.AsyncState;
            try
            {
                Stream streamObj = stateObject.CurrentRequest.EndGetRequestStream(oResult);
                if (stateObject.ReqData != null)
                {
                    streamObj.Write(stateObject.ReqData, 0, stateObject.ReqData.Length);
                }
                streamObj.Close();
                stateObject.CurrentRequest.BeginGetResponse(GetResponseStreamCallBack, stateObject);
            }
            catch (Exception ex)
            {
                ProcessAsyncError(ex.Message, stateObject.pCallback, -11);
                LogManager.Trace("GetRequestStreamCallBack", ex);
            }
        }


        /// <summary>
        /// Last async stage. It reads the reply into a new response object and notifies the
        /// listener from finally. ErrorNumber stays 0 on every outcome here, so a failure shows
        /// only as Status, which stays false when an exception is caught.
        /// </summary>
        public static void GetResponseStreamCallBack(IAsyncResult oResult)
        {
            MPTHTTPCleintResponse response = new MPTHTTPCleintResponse();
            HttpStateObject stateObject = (HttpStateObject)oResult.AsyncState;
            HttpWebResponse oResponse = null;
            Stream responseStream = null;
            try
            {
                HttpWebRequest webRequest = stateObject.CurrentRequest;
                //Responsed Received 
                oResponse = (HttpWebResponse)webRequest.EndGetResponse(oResult);
                if (oResponse == null)
                {
                    response.Status = false;
                    response.ErrorMessage = "Invalid response from server";
                    response.HttpStatusCode = oResponse.StatusCode;
                    return;
                }
                responseStream = oResponse.GetResponseStream();
                MemoryStream bufferStream = new MemoryStream();
                byte[] buffer = new byte[g_ChunkSize];
                int responseBytes = 0;
                do
                {
                    responseBytes = responseStream.Read(buffer, 0, buffer.Length);
                    bufferStream.Write(buffer, 0, responseBytes);
                }
                while (responseBytes != 0);
                response.ResponseData = bufferStream.ToArray();
                bufferStream.Close();
                responseStream.Close();
                // Recorded only after the whole body is read, so a failed read leaves
                // HttpStatusCode at Unused.
                response.HttpStatusCode = oResponse.StatusCode;
                if (response.HttpStatusCode == HttpStatusCode.OK)
                {
                    response.Status = true;
                    response.ErrorMessage = string.Empty;
                }
                else
                {
                    response.Status = true;
                    response.ErrorMessage = response.HttpStatusCode.ToString();
                }
            }
            catch (Exception ex)
            {
                response.ErrorMessage = ex.Message;
                // An error status arrives as a WebException whose reply must still be closed.
                WebException webEx = ex as WebException;
                if (webEx != null && webEx.Response != null)
                    webEx.Response.Close();
                LogManager.Trace("GetResponseStreamCallBack", ex);
            }
            finally
            {
                // A read that throws midway leaves the stream and the reply open, so both are
                // closed here.
                if (responseStream != null)
                    responseStream.Close();
                if (oResponse != null)
                    oResponse.Close();
                // This runs in finally, so the listener hears of every outcome of this stage:
                // a reply read through goes to OnRequestSuccess, and a failure, such as the error
                // EndGetResponse throws for an error status, goes to OnRequestFailed.
                if (stateObject.pCallback != null)
                {
                    if (response.Status)
                        stateObject.pCallback.OnRequestSuccess(response);
                    else
                        stateObject.pCallback.OnRequestFailed(response);
                }
            }
        }

        /// <summary>
        /// Carries one async request between the two static callbacks. The body array is held by
        /// reference, so changes made to it before GetRequestStreamCallBack writes it are what get
        /// sent.
        /// </summary>
        private class HttpStateObject
        {
            public HttpWebRequest CurrentRequest;
            public IAsyncStatusNotifier pCallback;
            public byte[] ReqData = null;

            public HttpStateObject(HttpWebRequest req, byte[] data, IAsyncStatusNotifier pNotifier)
            {
                CurrentRequest = req;
                ReqData = data;
                pCallback = pNotifier;
            }
        }
        #endregion
        #endregion

    }
}
