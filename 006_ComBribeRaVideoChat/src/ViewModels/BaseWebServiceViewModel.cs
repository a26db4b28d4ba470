/*
 * Performs the HTTP calls for the view models derived from it. Each public method logs the call,
 * checks for internet access, sets a bearer token header, sends the request through a retry policy
 * and logs the reply. It then turns that reply into a result object, so most failures reach the
 * caller as data rather than as exceptions. Single-object methods unwrap a WebServiceResponse<T>
 * envelope and return its Result, list methods copy the envelope's list into a ListResponse<T>,
 * and GetInt returns its int envelope whole. Failures are encoded as a connection-error flag when
 * offline, or a Timeout flag plus the SessionTimeout event when the server reports an expired
 * token. Any other failure gives a Code and Message, with 500 used for exceptions and for error
 * replies without a message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Com.BribeRa.VideoChat.Analytics;
using Com.BribeRa.VideoChat.Models.Core;
using Newtonsoft.Json;
using Polly;
using Xamarin.Essentials;

namespace Com.BribeRa.VideoChat.ViewModels
{
    /// <summary>
    /// Every request method follows the same sequence: log, check connectivity, call
    /// appendAuthHeader, send with retries, log the reply, then map it to success, expired session
    /// or error. The deserialize helpers and checkForTimeout are shared by all of them, and the Log
    /// helper by all but Delete, which logs its call directly.
    /// </summary>
    public abstract class BaseWebServiceViewModel : ObservableObject
    {
        /// <summary>
        /// Raised with this view model as sender and empty EventArgs whenever checkForTimeout
        /// identifies an expired token. It fires synchronously inside the request method, so
        /// handlers run before the caller receives the Timeout-flagged result; with no subscribers
        /// the timeout is reported only through that flag.
        /// </summary>
        public event EventHandler SessionTimeout;

        /// <summary>
        /// Read together with ApplicationVersion only in the constructor, to obtain both HTTP
        /// clients from HttpClientProvider; later changes to either value do not affect the clients
        /// already held.
        /// </summary>
        public abstract string ApplicationName { get; }
        public abstract int ApplicationVersion { get; }
        /// <summary>
        /// Read by appendAuthHeader before every request, so a replaced token takes effect on the
        /// next call without rebuilding the clients.
        /// </summary>
        public abstract AuthToken Token { get; }

        private bool isLoading;

        /// <summary>
        /// The setter raises PropertyChanged for IsLoading on every assignment, including when the
        /// value is unchanged. None of the request methods in this class set it, so it changes only
        /// when callers set it around their calls.
        /// </summary>
        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// Client used for every JSON, form, GET and DELETE request. Its default authorization
        /// header is rewritten before each request, so the header it carries is the one set by the
        /// most recent call to appendAuthHeader.
        /// </summary>
        private HttpClient SharedClient;
        /// <summary>
        /// Client used only by PostFile and PutFile for multipart uploads; it gets its
        /// authorization header the same way as SharedClient.
        /// </summary>
        private HttpClient SharedFileClient;
        /// <summary>
        /// One Newtonsoft serializer with default settings, reused by every deserialization in this
        /// class.
        /// </summary>
        private JsonSerializer SharedSerializer;

        /// <summary>
        /// Runs before any subclass constructor body, yet reads the abstract ApplicationName and
        /// ApplicationVersion, so those overrides must return values that do not depend on state
        /// the subclass constructor sets.
        /// </summary>
        public BaseWebServiceViewModel()
        {
            SharedSerializer = new JsonSerializer();
            SharedClient = HttpClientProvider.GetClient(ApplicationName, ApplicationVersion);
            SharedFileClient = HttpClientProvider.GetFileClient(ApplicationName, ApplicationVersion);
        }

        /// <summary>
        /// Runs the given action only when AnalyticsHelper reports a logger is available, so the
        /// dictionaries and body reads inside it are skipped otherwise. Async lambdas passed here
        /// become async void delegates, so Log returns at their first await and the request method
        /// goes on without waiting for the logged body read to finish.
        /// </summary>
        private void Log(Action action)
        {
            if (AnalyticsHelper.LoggerAvailable())
            {
                action();
            }
        }

        /// <summary>
        /// An empty body yields a new default WebServiceIntResponse rather than null. A non-empty
        /// body is parsed as JSON, so a body consisting of the literal null returns null, which
        /// GetInt's error branch then replaces.
        /// </summary>
        private async Task<WebServiceIntResponse> DeserializeWebServiceIntResponse(HttpResponseMessage response)
        {
            WebServiceIntResponse result = null;
            using (var stream = await response.Content.ReadAsStreamAsync())
            {
                // Checked so that a reply without a body, such as a 204, becomes an empty envelope
                // instead of going through the JSON reader.
                if (stream.Length == 0)
                {
                    result = new WebServiceIntResponse();
                }
                else
                {
                    using (var sr = new StreamReader(stream))
                    using (var reader = new JsonTextReader(sr))
                    {
                        result = SharedSerializer.Deserialize<WebServiceIntResponse>(reader);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Same routine as DeserializeWebServiceIntResponse, for envelopes whose Result is a
        /// WebServiceError subtype. An empty body gives a fresh envelope with Result as its
        /// constructor leaves it. That is why Put and Delete replace a missing Result with a new T
        /// while the other single-object methods pass it on unchanged.
        /// </summary>
        private async Task<WebServiceResponse<T>> DeserializeWebServiceResponse<T>(HttpResponseMessage response)
            where T : WebServiceError
        {
            WebServiceResponse<T> result = null;
            using (var stream = await response.Content.ReadAsStreamAsync())
            {
                if (stream.Length == 0)
                {
                    result = new WebServiceResponse<T>();
                }
                else
                {
                    using (var sr = new StreamReader(stream))
                    using (var reader = new JsonTextReader(sr))
                    {
                        // With default serializer settings, JSON fields map onto the envelope by
                        // name, unknown fields are ignored and missing ones keep their constructor
                        // values.
                        result = SharedSerializer.Deserialize<WebServiceResponse<T>>(reader);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Parses a successful list reply. The list is read from the Result field of a
        /// WebServiceResponse&lt;List&lt;T&gt;&gt; envelope and copied into a new
        /// ObservableRangeCollection on Items. Only Items is filled: the envelope's Code and
        /// Message are dropped. An empty body returns a ListResponse with Items as its constructor
        /// leaves them.
        /// </summary>
        private async Task<ListResponse<T>> DeserializeListResponse<T>(HttpResponseMessage response)
        {
            ListResponse<T> responseWrapper = new ListResponse<T>();
            using (var stream = await response.Content.ReadAsStreamAsync())
            {
                if (stream.Length == 0)
                {
                    responseWrapper = new ListResponse<T>();
                }
                else
                {
                    using (var sr = new StreamReader(stream))
                    using (var reader = new JsonTextReader(sr))
                    {
                        var list = SharedSerializer.Deserialize<WebServiceResponse<List<T>>>(reader);
                        // A missing or null Result in the body becomes an empty collection, so a
                        // reply of {"Result":null} gives zero items rather than a null Items.
                        responseWrapper.Items = new ObservableRangeCollection<T>(list.Result ?? new List<T>());
                    }
                }
            }

            return responseWrapper;
        }

        /// <summary>
        /// Sends a GET and returns the envelope's Result as T. Success gives the server's object,
        /// an expired token a new T with Timeout set, and any other error status a new T carrying
        /// the body's Code and Message. An exception gives a new T with Code 500, and no internet a
        /// new T with IsConnectionError set. The compiler fills caller with the calling member's
        /// name, and every analytics event is prefixed by it: a call from LoadProfile logs
        /// LoadProfile, then LoadProfileCompleted.
        /// </summary>
        public virtual async Task<T> Get<T>(string url, [System.Runtime.CompilerServices.CallerMemberName]string caller = null)
            where T : WebServiceError, new()
        {
            WebServiceResponse<T> responseWrapper = new WebServiceResponse<T>();
            // Logged before the connectivity check, so offline calls also record their URL when a
            // logger is available.
            Log(() => AnalyticsHelper.JustLog(caller, new Dictionary<string, string>() { { "URL", url } }));
            // Only full internet access counts; any other NetworkAccess value, such as Local,
            // ConstrainedInternet or Unknown, skips the request entirely and reports a connection
            // error.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    // Must run before sending, because the token lives in the shared client's
                    // default headers rather than on this request.
                    appendAuthHeader(SharedClient);
                    // Polly retries only when HttpClient throws HttpRequestException, waiting 2^n
                    // seconds before retry n: 2, 4, 8, 16 and 32 seconds, for up to six attempts
                    // and 62 seconds of waiting. A reply with an error status does not throw and
                    // is never retried. Other exceptions, such as the cancellation raised by a
                    // client timeout, go straight to the catch block.
                    var response = await Policy
                          .Handle<HttpRequestException>()
                          .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                          .ExecuteAsync(async () => await SharedClient.GetAsync(url));
                    // Logs the status code, the request description and the raw body under caller
                    // plus Completed, for successful and failed replies alike.
                    Log(async () =>
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        AnalyticsHelper.JustLog(caller + "Completed", new Dictionary<string, string>() {
                            { "StatusCode", response.StatusCode.ToString() },
                            { "RequestMessage", response.RequestMessage != null ? response.RequestMessage.ToString() : null },
                            { "Response", content }
                        });
                    });
                    // IsSuccessStatusCode covers 200 to 299. An expired-token 401 is tested next,
                    // and every other status, including other 401s, falls to the generic error
                    // branch.
                    if (response.IsSuccessStatusCode)
                    {
                        // The server's Result is returned as parsed, and no substitute T is
                        // created here, unlike in Put and Delete.
                        responseWrapper = await DeserializeWebServiceResponse<T>(response);
                    }
                    else if (checkForTimeout(response))
                    {
                        // A new T is created because the caller receives only Result; just its
                        // Timeout flag is set, leaving Code and Message at their defaults.
                        responseWrapper.Result = new T();
                        responseWrapper.Result.Timeout = true;
                        SessionTimeout?.Invoke(this, new EventArgs());
                    }
                    else
                    {
                        // Error bodies are parsed with the same envelope type; a body of literal
                        // null returns null, hence the check that follows.
                        responseWrapper = await DeserializeWebServiceResponse<T>(response);
                        if (responseWrapper == null)
                        {
                            responseWrapper = new WebServiceResponse<T>();
                        }

                        // Without a message the code becomes 500 whatever the body said. For
                        // example, a 404 reply with body {"Code":404} yields Code 500, while
                        // {"Code":404,"Message":"Not found"} keeps 404. The HTTP status itself is
                        // never copied; only the body's Code is used.
                        if (String.IsNullOrWhiteSpace(responseWrapper.Message))
                        {
                            responseWrapper.Code = (int)HttpStatusCode.InternalServerError;
                        }

                        // The error moves from the envelope onto a fresh T because callers only
                        // ever see Result.
                        responseWrapper.Result = new T();
                        responseWrapper.Result.Code = responseWrapper.Code;
                        responseWrapper.Result.Message = responseWrapper.Message;
                    }
                }
                catch (Exception e)
                {
                    // Any exception in the try block is reported and turned into a new T with Code
                    // 500 and no message. This includes a network failure after the last retry and
                    // a JSON parse error.
                    AnalyticsHelper.Report(caller + "Exception", e);
                    responseWrapper.Result = new T();
                    responseWrapper.Result.Code = (int)HttpStatusCode.InternalServerError;
                }
            }
            else
            {
                // Called directly rather than through Log, so this event bypasses the
                // LoggerAvailable check.
                AnalyticsHelper.JustLog(caller + "ConnectionError");
                responseWrapper.Result = new T();
                responseWrapper.Result.IsConnectionError = true;
            }

            return responseWrapper.Result;
        }

        /// <summary>
        /// Like Get, but returns the whole WebServiceIntResponse envelope. Success data is in
        /// Result, while failure details go into its Error object and Result is set to 0 on every
        /// failure path. A caller therefore cannot tell a real 0 from a failure by Result alone and
        /// must inspect Error.
        /// </summary>
        public virtual async Task<WebServiceIntResponse> GetInt(string url, [System.Runtime.CompilerServices.CallerMemberName]string caller = null)
        {
            WebServiceIntResponse responseWrapper = new WebServiceIntResponse();
            Log(() => AnalyticsHelper.JustLog(caller, new Dictionary<string, string>() { { "URL", url } }));
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    appendAuthHeader(SharedClient);
                    var response = await Policy
                          .Handle<HttpRequestException>()
                          .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                          .ExecuteAsync(async () => await SharedClient.GetAsync(url));
                    Log(async () =>
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        AnalyticsHelper.JustLog(caller + "Completed", new Dictionary<string, string>() {
                            { "StatusCode", response.StatusCode.ToString() },
                            { "RequestMessage", response.RequestMessage != null ? response.RequestMessage.ToString() : null },
                            { "Response", content }
                        });
                    });
                    if (response.IsSuccessStatusCode)
                    {
                        // On success the parsed envelope replaces the pre-built one, so Error is
                        // whatever the body or the envelope's constructor provides.
                        responseWrapper = await DeserializeWebServiceIntResponse(response);
                    }
                    else if (checkForTimeout(response))
                    {
                        // Failure branches write Timeout, Code, Message and IsConnectionError onto
                        // Error, which relies on a freshly constructed WebServiceIntResponse
                        // having a non-null Error.
                        responseWrapper.Result = 0;
                        responseWrapper.Error.Timeout = true;
                        SessionTimeout?.Invoke(this, new EventArgs());
                    }
                    else
                    {
                        responseWrapper = await DeserializeWebServiceIntResponse(response);
                        if (responseWrapper == null)
                        {
                            responseWrapper = new WebServiceIntResponse();
                        }

                        if (String.IsNullOrWhiteSpace(responseWrapper.Message))
                        {
                            responseWrapper.Code = (int)HttpStatusCode.InternalServerError;
                        }

                        // The body's Code and Message are copied onto Error, under the same rule
                        // as Get: a blank Message forces Code to 500.
                        responseWrapper.Result = 0;
                        responseWrapper.Error.Code = responseWrapper.Code;
                        responseWrapper.Error.Message = responseWrapper.Message;
                    }
                }
                catch (Exception e)
                {
                    AnalyticsHelper.Report(caller + "Exception", e);
                    // Same outcome as Get's catch block, but recorded on Error: Code 500, no
                    // message, Result 0.
                    responseWrapper.Result = 0;
                    responseWrapper.Error.Code = (int)HttpStatusCode.InternalServerError;
                }
            }
            else
            {
                AnalyticsHelper.JustLog(caller + "ConnectionError");
                responseWrapper.Result = 0;
                responseWrapper.Error.IsConnectionError = true;
            }


            // Returned as the envelope itself, unlike the generic single-object methods, which
            // unwrap Result.
            return responseWrapper;
        }

        /// <summary>
        /// GET for a list, returning a ListResponse&lt;T&gt;. Success fills Items. Failures are
        /// marked on the ListResponse itself through Timeout, IsConnectionError, or Code and
        /// Message, and Items then stays as the constructor left it.
        /// </summary>
        public virtual async Task<ListResponse<T>> GetList<T>(string url, [System.Runtime.CompilerServices.CallerMemberName]string caller = null)
        {
            ListResponse<T> responseWrapper = new ListResponse<T>();
            Log(() => AnalyticsHelper.JustLog(caller, new Dictionary<string, string>() { { "URL", url } }));
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    appendAuthHeader(SharedClient);
                    var response = await Policy
                          .Handle<HttpRequestException>()
                          .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                          .ExecuteAsync(async () => await SharedClient.GetAsync(url));
                    // Unlike the other methods, the body is read and the Completed event logged
                    // directly, outside the LoggerAvailable check, and this read is awaited before
                    // the status is examined.
                    var content = await response.Content.ReadAsStringAsync();
                    AnalyticsHelper.JustLog(caller + "Completed", new Dictionary<string, string>() {
                        { "StatusCode", response.StatusCode.ToString() },
                        { "RequestMessage", response.RequestMessage != null ? response.RequestMessage.ToString() : null },
                        { "Response", content }
                    });
                    if (response.IsSuccessStatusCode)
                    {
                        responseWrapper = await DeserializeListResponse<T>(response);
                        // Logs the number of parsed items under caller plus Count, inside the Log
                        // check.
                        Log(() => AnalyticsHelper.JustLog(caller + "Count", new Dictionary<string, string>() { { "Count", responseWrapper.Items.Count.ToString() ?? "" } }));
                    }
                    else if (checkForTimeout(response))
                    {
                        // Only the flag is set on the list wrapper; Code and Message stay at their
                        // defaults.
                        responseWrapper.Timeout = true;
                        SessionTimeout?.Invoke(this, new EventArgs());
                    }
                    else
                    {
                        // Error bodies are parsed inline as a WebServiceResponse<List<T>> envelope
                        // so that its Code and Message can be copied; any list it contains is
                        // discarded.
                        WebServiceResponse<List<T>> errorResult = null;
                        using (var stream = await response.Content.ReadAsStreamAsync())
                        {
                            if (stream.Length == 0)
                            {
                                // With an empty body the wrapper is replaced by a fresh one and
                                // errorResult stays null. The next step then supplies an empty
                                // envelope, so the result ends with Code 500 and no message.
                                responseWrapper = new ListResponse<T>();
                            }
                            else
                            {
                                using (var sr = new StreamReader(stream))
                                using (var reader = new JsonTextReader(sr))
                                {
                                    errorResult = SharedSerializer.Deserialize<WebServiceResponse<List<T>>>(reader);
                                }
                            }
                        }

                        if (errorResult == null)
                        {
                            errorResult = new WebServiceResponse<List<T>>();
                        }

                        if (String.IsNullOrWhiteSpace(errorResult.Message))
                        {
                            errorResult.Code = (int)HttpStatusCode.InternalServerError;
                        }

                        // Only Code and Message reach the caller. For example, a 400 reply with
                        // body {"Code":400,"Message":"Bad filter"} gives Code 400 and that
                        // message, with Items left at their constructor value.
                        responseWrapper.Code = errorResult.Code;
                        responseWrapper.Message = errorResult.Message;
                    }
                }
                catch (Exception e)
                {
                    // An exception only sets Code to 500; Message stays empty, and the wrapper is
                    // the one created at the start because no assignment to it completed.
                    AnalyticsHelper.Report(caller + "Exception", e);
                    responseWrapper.Code = (int)HttpStatusCode.InternalServerError;
                }
            }
            else
            {
                AnalyticsHelper.JustLog(caller + "ConnectionError");
                // No request is sent, so Code and Message keep their defaults and only this flag
                // marks the failure.
                responseWrapper.IsConnectionError = true;
            }

            return responseWrapper;
        }

        /// <summary>
        /// POSTs args as application/x-www-form-urlencoded and unwraps the reply like Get. args
        /// must not be null: the form content is built before the try block, so a null array throws
        /// to the caller instead of becoming a coded result.
        /// </summary>
        public virtual async Task<T> Post<T>(string url, KeyValuePair<string, string>[] args, [System.Runtime.CompilerServices.CallerMemberName]string caller = null)
         where T : WebServiceError, new()
        {
            WebServiceResponse<T> responseWrapper = new WebServiceResponse<T>();

            // The logged dictionary starts with URL and adds each arg except one keyed exactly
            // password. The comparison is ordinal and case-sensitive, so a key of Password is
            // logged. Dictionary.Add throws on a repeated key or an arg named URL, and this
            // happens outside the try block whenever a logger is available.
            Log(() =>
            {
                var dict = new Dictionary<string, string>() { { "URL", url } };
                foreach (var item in args)
                {
                    if (!String.Equals("password", item.Key))
                    {
                        dict.Add(item.Key, item.Value);
                    }
                }
                AnalyticsHelper.JustLog(caller, dict);
            });

            // Built once and handed to every retry attempt of the policy below.
            var formArgs = new FormUrlEncodedContent(args);
            // This if has no braces: the whole try/catch is its body, and the else further down
            // pairs with it.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                try
                {
                    appendAuthHeader(SharedClient);
                    var response = await Policy
                          .Handle<HttpRequestException>()
                          .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                          .ExecuteAsync(async () => await SharedClient.PostAsync(url, formArgs));
                    Log(async () =>
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        AnalyticsHelper.JustLog(caller + "Completed", new Dictionary<string, string>() {
                            { "StatusCode", response.StatusCode.ToString() },
                            { "RequestMessage", response.RequestMessage != null ? response.RequestMessage.ToString() : null },
                            { "Response", content }
                        });
                    });
                    if (response.IsSuccessStatusCode)
                    {
                        // As in Get, no substitute T is created on success, so an empty or
                        // Result-less body is passed on as the envelope's constructor left it.
                        responseWrapper = await DeserializeWebServiceResponse<T>(response);
                    }
                    else if (checkForTimeout(response))
                    {
                        responseWrapper.Result = new T();
                        responseWrapper.Result.Timeout = true;
                        SessionTimeout?.Invoke(this, new EventArgs());
                    }
                    else
                    {
                        responseWrapper = await DeserializeWebServiceResponse<T>(response);
                        if (responseWrapper == null)
                        {
                            responseWrapper = new WebServiceResponse<T>();
                        }

                        if (String.IsNullOrWhiteSpace(responseWrapper.Message))
                        {
                            responseWrapper.Code = (int)HttpStatusCode.InternalServerError;
                        }

                        responseWrapper.Result = new T();
                        responseWrapper.Result.Code = responseWrapper.Code;
                        responseWrapper.Result.Message = responseWrapper.Message;
                    }
                }
                catch (Exception e)
                {
                    AnalyticsHelper.Report(caller + "Exception", e);
                    responseWrapper.Result = new T();
                    responseWrapper.Result.Code = (int)HttpStatusCode.InternalServerError;
                }
            else
            {
                AnalyticsHelper.JustLog(caller + "ConnectionError");
                responseWrapper.Result = new T();
                responseWrapper.Result.IsConnectionError = true;
            }
            return responseWrapper.Result;
        }

        public delegate void UploadProgressCallback(double progress);

        /// <summary>
        /// Uploads one file plus optional form fields as multipart/form-data through
        /// SharedFileClient, then maps the reply exactly as Post does. Unlike Post, args may be
        /// null here. The file is sent from the stream's current position. Disposing the
        /// StreamContent at the end also disposes fileStream, so the caller cannot reuse that
        /// stream afterwards.
        /// </summary>
        public virtual async Task<T> PostFile<T>(string url, string fileName, Stream fileStream, string fileContentType, KeyValuePair<string, string>[] args, [System.Runtime.CompilerServices.CallerMemberName]string caller = null)
        where T : WebServiceError, new()
        {
            WebServiceResponse<T> responseWrapper = new WebServiceResponse<T>();

            // Every arg is logged, with no password filter, alongside the file name and content
            // type. A duplicate key, or an arg named URL, fileName or fileType, makes
            // Dictionary.Add throw outside the try block.
            Log(() =>
            {
                var dict = new Dictionary<string, string>() { { "URL", url }, { "fileName", fileName }, { "fileType", fileContentType } };
                if (args != null)
                {
                    foreach (var item in args)
                    {
                        dict.Add(item.Key, item.Value);
                    }
                }
                AnalyticsHelper.JustLog(caller, dict);
            });

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    appendAuthHeader(SharedFileClient);
                    // A new GUID is appended to the boundary prefix on each call, so every upload
                    // uses its own boundary string.
                    using (var uploadContent = new MultipartFormDataContent("------MobileFormBoundary" + Guid.NewGuid().ToString()))
                    {
                        using (var streamContent = new StreamContent(fileStream))
                        {
                            // Headers.Add validates the value, so a malformed content type throws
                            // here and the catch block reports it as Code 500.
                            streamContent.Headers.Add("Content-Type", fileContentType);
                            // The file part is named file and carries fileName in its
                            // Content-Disposition; the server reads the upload from that field.
                            uploadContent.Add(streamContent, "file", fileName);
                            if (args != null)
                            {
                                foreach (var item in args)
                                {
                                    // Each arg becomes its own text part named by its key, added
                                    // after the file part.
                                    uploadContent.Add(new StringContent(item.Value), item.Key);
                                }
                            }

                            // Retries follow the same 2, 4, 8, 16, 32 second schedule as the other
                            // methods and send the same uploadContent object on each attempt.
                            var response = await Policy
                            .Handle<HttpRequestException>()
                            .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                            .ExecuteAsync(async () => await SharedFileClient.PostAsync(url, uploadContent));
                            Log(async () =>
                            {
                                var content = await response.Content.ReadAsStringAsync();
                                AnalyticsHelper.JustLog(caller + "Completed", new Dictionary<string, string>() {
                                    { "StatusCode", response.StatusCode.ToString() },
                                    { "RequestMessage", response.RequestMessage != null ? response.RequestMessage.ToString() : null },
                                    { "Response", content }
                                });
                            });
                            if (response.IsSuccessStatusCode)
                            {
                                responseWrapper = await DeserializeWebServiceResponse<T>(response);
                            }
                            else if (checkForTimeout(response))
                            {
                                responseWrapper.Result = new T();
                                responseWrapper.Result.Timeout = true;
                                SessionTimeout?.Invoke(this, new EventArgs());
                            }
                            else
                            {
                                responseWrapper = await DeserializeWebServiceResponse<T>(response);
                                if (responseWrapper == null)
                                {
                                    responseWrapper = new WebServiceResponse<T>();
                                }

                                if (String.IsNullOrWhiteSpace(responseWrapper.Message))
                                {
                                    responseWrapper.Code = (int)HttpStatusCode.InternalServerError;
                                }

                                responseWrapper.Result = new T();
                                responseWrapper.Result.Code = responseWrapper.Code;
                                responseWrapper.Result.Message = responseWrapper.Message;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    AnalyticsHelper.Report(caller + "Exception", e);
                    responseWrapper.Result = new T();
                    responseWrapper.Result.Code = (int)HttpStatusCode.InternalServerError;
                }
            }
            else
            {
                AnalyticsHelper.JustLog(caller + "ConnectionError");
                responseWrapper.Result = new T();
                responseWrapper.Result.IsConnectionError = true;
            }


            return responseWrapper.Result;
        }

        /// <summary>
        /// Same as PostFile but sends the multipart body with PUT; the rules on nullable args,
        /// unfiltered logging and disposal of fileStream are the same.
        /// </summary>
        public virtual async Task<T> PutFile<T>(string url, string fileName, Stream fileStream, string fileContentType, KeyValuePair<string, string>[] args, [System.Runtime.CompilerServices.CallerMemberName]string caller = null)
               where T : WebServiceError, new()
        {
            WebServiceResponse<T> responseWrapper = new WebServiceResponse<T>();

            Log(() =>
            {
                var dict = new Dictionary<string, string>() { { "URL", url }, { "fileName", fileName }, { "fileType", fileContentType } };
                if (args != null)
                {
                    foreach (var item in args)
                    {
                        dict.Add(item.Key, item.Value);
                    }
                }
                AnalyticsHelper.JustLog(caller, dict);
            });

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    appendAuthHeader(SharedFileClient);
                    using (var uploadContent = new MultipartFormDataContent("------MobileFormBoundary" + Guid.NewGuid().ToString()))
                    {
                        using (var streamContent = new StreamContent(fileStream))
                        {
                            streamContent.Headers.Add("Content-Type", fileContentType);
                            uploadContent.Add(streamContent, "file", fileName);
                            if (args != null)
                            {
                                foreach (var item in args)
                                {
                                    uploadContent.Add(new StringContent(item.Value), item.Key);
                                }
                            }

                            var response = await Policy
                            .Handle<HttpRequestException>()
                            .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                            .ExecuteAsync(async () => await SharedFileClient.PutAsync(url, uploadContent));
                            Log(async () =>
                            {
                                var content = await response.Content.ReadAsStringAsync();
                                AnalyticsHelper.JustLog(caller + "Completed", new Dictionary<string, string>() {
                                    { "StatusCode", response.StatusCode.ToString() },
                                    { "RequestMessage", response.RequestMessage != null ? response.RequestMessage.ToString() : null },
                                    { "Response", content }
                                });
                            });
                            if (response.IsSuccessStatusCode)
                            {
                                responseWrapper = await DeserializeWebServiceResponse<T>(response);
                            }
                            else if (checkForTimeout(response))
                            {
                                responseWrapper.Result = new T();
                                responseWrapper.Result.Timeout = true;
                                SessionTimeout?.Invoke(this, new EventArgs());
                            }
                            else
                            {
                                responseWrapper = await DeserializeWebServiceResponse<T>(response);
                                if (responseWrapper == null)
                                {
                                    responseWrapper = new WebServiceResponse<T>();
                                }

                                if (String.IsNullOrWhiteSpace(responseWrapper.Message))
                                {
                                    responseWrapper.Code = (int)HttpStatusCode.InternalServerError;
                                }

                                responseWrapper.Result = new T();
                                responseWrapper.Result.Code = responseWrapper.Code;
                                responseWrapper.Result.Message = responseWrapper.Message;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    AnalyticsHelper.Report(caller + "Exception", e);
                    responseWrapper.Result = new T();
                    responseWrapper.Result.Code = (int)HttpStatusCode.InternalServerError;
                }
            }
            else
            {
                AnalyticsHelper.JustLog(caller + "ConnectionError");
                responseWrapper.Result = new T();
                responseWrapper.Result.IsConnectionError = true;
            }


            return responseWrapper.Result;
        }

        /// <summary>
        /// POSTs the text from contentArg.ToJsonContent() as UTF-8 application/json and maps the
        /// reply as Post does. contentArg must be non-null. Its JSON is produced once for the log
        /// when a logger is available, and again for the request.
        /// </summary>
        public virtual async Task<T> PostJson<T>(string url, IJsonWebServiceContent contentArg, [System.Runtime.CompilerServices.CallerMemberName]string caller = null)
          where T : WebServiceError, new()
        {
            WebServiceResponse<T> responseWrapper = new WebServiceResponse<T>();

            Log(() => AnalyticsHelper.JustLog(caller, new Dictionary<string, string>() { { "URL", url }, { "Content", contentArg.ToJsonContent() } }));

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                try
                {
                    // Built inside the try block, so a failure in ToJsonContent here is reported
                    // as Code 500; the earlier call in the log lambda sits outside the try.
                    var jsonContent = new StringContent(contentArg.ToJsonContent(), Encoding.UTF8, "application/json");
                    appendAuthHeader(SharedClient);
                    var response = await Policy
                          .Handle<HttpRequestException>()
                          .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                          .ExecuteAsync(async () => await SharedClient.PostAsync(url, jsonContent));
                    Log(async () =>
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        AnalyticsHelper.JustLog(caller + "Completed", new Dictionary<string, string>() {
                            { "StatusCode", response.StatusCode.ToString() },
                            { "RequestMessage", response.RequestMessage != null ? response.RequestMessage.ToString() : null },
                            { "Response", content }
                        });
                    });
                    if (response.IsSuccessStatusCode)
                    {
                        responseWrapper = await DeserializeWebServiceResponse<T>(response);
                    }
                    else if (checkForTimeout(response))
                    {
                        responseWrapper.Result = new T();
                        responseWrapper.Result.Timeout = true;
                        SessionTimeout?.Invoke(this, new EventArgs());
                    }
                    else
                    {
                        responseWrapper = await DeserializeWebServiceResponse<T>(response);
                        if (responseWrapper == null)
                        {
                            responseWrapper = new WebServiceResponse<T>();
                        }

                        if (String.IsNullOrWhiteSpace(responseWrapper.Message))
                        {
                            responseWrapper.Code = (int)HttpStatusCode.InternalServerError;
                        }

                        responseWrapper.Result = new T();
                        responseWrapper.Result.Code = responseWrapper.Code;
                        responseWrapper.Result.Message = responseWrapper.Message;
                    }
                }
                catch (Exception e)
                {
                    AnalyticsHelper.Report(caller + "Exception", e);
                    responseWrapper.Result = new T();
                    responseWrapper.Result.Code = (int)HttpStatusCode.InternalServerError;
                }
            else
            {
                AnalyticsHelper.JustLog(caller + "ConnectionError");
                responseWrapper.Result = new T();
                responseWrapper.Result.IsConnectionError = true;
            }
            return responseWrapper.Result;
        }

        /// <summary>
        /// Form POST that returns a list. The request side matches Post, including the password
        /// filter and the non-null args rule, and the reply side matches GetList. Unlike GetList,
        /// it logs the Completed event through the Log check and records no item count.
        /// </summary>
        public virtual async Task<ListResponse<T>> PostList<T>(string url, KeyValuePair<string, string>[] args, [System.Runtime.CompilerServices.CallerMemberName]string caller = null)
        {
            ListResponse<T> responseWrapper = new ListResponse<T>();
            Log(() =>
            {
                var dict = new Dictionary<string, string>() { { "URL", url } };
                foreach (var item in args)
                {
                    if (!String.Equals("password", item.Key))
                    {
                        dict.Add(item.Key, item.Value);
                    }
                }
                AnalyticsHelper.JustLog(caller, dict);
            });
            // As in Post, created before the connectivity check, so a null args array throws here
            // even when offline.
            var formArgs = new FormUrlEncodedContent(args);
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    appendAuthHeader(SharedClient);
                    var response = await Policy
                          .Handle<HttpRequestException>()
                          .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                          .ExecuteAsync(async () => await SharedClient.PostAsync(url, formArgs));
                    Log(async () =>
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        AnalyticsHelper.JustLog(caller + "Completed", new Dictionary<string, string>() {
                            { "StatusCode", response.StatusCode.ToString() },
                            { "RequestMessage", response.RequestMessage != null ? response.RequestMessage.ToString() : null },
                            { "Response", content }
                        });
                    });
                    if (response.IsSuccessStatusCode)
                    {
                        responseWrapper = await DeserializeListResponse<T>(response);
                    }
                    else if (checkForTimeout(response))
                    {
                        responseWrapper.Timeout = true;
                        SessionTimeout?.Invoke(this, new EventArgs());
                    }
                    else
                    {
                        WebServiceResponse<List<T>> errorResult = null;
                        using (var stream = await response.Content.ReadAsStreamAsync())
                        {
                            if (stream.Length == 0)
                            {
                                responseWrapper = new ListResponse<T>();
                            }
                            else
                            {
                                using (var sr = new StreamReader(stream))
                                using (var reader = new JsonTextReader(sr))
                                {
                                    errorResult = SharedSerializer.Deserialize<WebServiceResponse<List<T>>>(reader);
                                }
                            }
                        }

                        if (errorResult == null)
                        {
                            errorResult = new WebServiceResponse<List<T>>();
                        }

                        if (String.IsNullOrWhiteSpace(errorResult.Message))
                        {
                            errorResult.Code = (int)HttpStatusCode.InternalServerError;
                        }

                        responseWrapper.Code = errorResult.Code;
                        responseWrapper.Message = errorResult.Message;
                    }
                }
                catch (Exception e)
                {
                    AnalyticsHelper.Report(caller + "Exception", e);
                    responseWrapper.Code = (int)HttpStatusCode.InternalServerError;
                }
            }
            else
            {
                AnalyticsHelper.JustLog(caller + "ConnectionError");
                responseWrapper.IsConnectionError = true;
            }

            return responseWrapper;
        }

        /// <summary>
        /// Form PUT returning a single object. It differs from Post on the success path: a missing
        /// Result is replaced by a new T, so a 204 with no body yields a default T. Every path of
        /// this method returns a non-null T.
        /// </summary>
        public virtual async Task<T> Put<T>(string url, KeyValuePair<string, string>[] args, [System.Runtime.CompilerServices.CallerMemberName]string caller = null)
            where T : WebServiceError, new()
        {
            WebServiceResponse<T> responseWrapper = new WebServiceResponse<T>();
            Log(() =>
            {
                var dict = new Dictionary<string, string>() { { "URL", url } };
                foreach (var item in args)
                {
                    if (!String.Equals("password", item.Key))
                    {
                        dict.Add(item.Key, item.Value);
                    }

                }
                AnalyticsHelper.JustLog(caller, dict);
            });

            var formArgs = new FormUrlEncodedContent(args);
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                try
                {
                    appendAuthHeader(SharedClient);
                    var response = await Policy
                          .Handle<HttpRequestException>()
                          .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                          .ExecuteAsync(async () => await SharedClient.PutAsync(url, formArgs));
                    Log(async () =>
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        AnalyticsHelper.JustLog(caller + "Completed", new Dictionary<string, string>() {
                            { "StatusCode", response.StatusCode.ToString() },
                            { "RequestMessage", response.RequestMessage != null ? response.RequestMessage.ToString() : null },
                            { "Response", content }
                        });
                    });
                    if (response.IsSuccessStatusCode)
                    {
                        responseWrapper = await DeserializeWebServiceResponse<T>(response);
                        // This check is what makes success always return an object; Post, PostJson
                        // and PutJson have no such check.
                        if (responseWrapper.Result == null)
                        {
                            responseWrapper.Result = new T();
                        }
                    }
                    else if (checkForTimeout(response))
                    {
                        responseWrapper.Result = new T();
                        responseWrapper.Result.Timeout = true;
                        SessionTimeout?.Invoke(this, new EventArgs());
                    }
                    else
                    {
                        responseWrapper = await DeserializeWebServiceResponse<T>(response);
                        if (responseWrapper == null)
                        {
                            responseWrapper = new WebServiceResponse<T>();
                        }

                        if (String.IsNullOrWhiteSpace(responseWrapper.Message))
                        {
                            responseWrapper.Code = (int)HttpStatusCode.InternalServerError;
                        }

                        responseWrapper.Result = new T();
                        responseWrapper.Result.Code = responseWrapper.Code;
                        responseWrapper.Result.Message = responseWrapper.Message;
                    }
                }
                catch (Exception e)
                {
                    AnalyticsHelper.Report(caller + "Exception", e);
                    responseWrapper.Result = new T();
                    responseWrapper.Result.Code = (int)HttpStatusCode.InternalServerError;
                }
            else
            {
                AnalyticsHelper.JustLog(caller + "ConnectionError");
                responseWrapper.Result = new T();
                responseWrapper.Result.IsConnectionError = true;
            }

            return responseWrapper.Result;
        }

        /// <summary>
        /// PUT with a JSON body, otherwise the same as PostJson, including the two calls to
        /// ToJsonContent and the absence of a null-Result check on success.
        /// </summary>
        public virtual async Task<T> PutJson<T>(string url, IJsonWebServiceContent contentArg, [System.Runtime.CompilerServices.CallerMemberName]string caller = null)
              where T : WebServiceError, new()
        {
            WebServiceResponse<T> responseWrapper = new WebServiceResponse<T>();

            Log(() =>
            {
                var dict = new Dictionary<string, string>() { { "URL", url }, { "Content", contentArg.ToJsonContent() } };
                AnalyticsHelper.JustLog(caller, dict);
            });

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                try
                {
                    // Content is created inside the try block, so a serialization failure at this
                    // point becomes Code 500 rather than an exception to the caller.
                    var jsonContent = new StringContent(contentArg.ToJsonContent(), Encoding.UTF8, "application/json");
                    appendAuthHeader(SharedClient);
                    var response = await Policy
                          .Handle<HttpRequestException>()
                          .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                          .ExecuteAsync(async () => await SharedClient.PutAsync(url, jsonContent));
                    Log(async () =>
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        AnalyticsHelper.JustLog(caller + "Completed", new Dictionary<string, string>() {
                            { "StatusCode", response.StatusCode.ToString() },
                            { "RequestMessage", response.RequestMessage != null ? response.RequestMessage.ToString() : null },
                            { "Response", content }
                        });
                    });
                    if (response.IsSuccessStatusCode)
                    {
                        responseWrapper = await DeserializeWebServiceResponse<T>(response);
                    }
                    else if (checkForTimeout(response))
                    {
                        responseWrapper.Result = new T();
                        responseWrapper.Result.Timeout = true;
                        SessionTimeout?.Invoke(this, new EventArgs());
                    }
                    else
                    {
                        responseWrapper = await DeserializeWebServiceResponse<T>(response);
                        if (responseWrapper == null)
                        {
                            responseWrapper = new WebServiceResponse<T>();
                        }

                        if (String.IsNullOrWhiteSpace(responseWrapper.Message))
                        {
                            responseWrapper.Code = (int)HttpStatusCode.InternalServerError;
                        }

                        responseWrapper.Result = new T();
                        responseWrapper.Result.Code = responseWrapper.Code;
                        responseWrapper.Result.Message = responseWrapper.Message;
                    }
                }
                catch (Exception e)
                {
                    AnalyticsHelper.Report(caller + "Exception", e);
                    responseWrapper.Result = new T();
                    responseWrapper.Result.Code = (int)HttpStatusCode.InternalServerError;
                }
            else
            {
                AnalyticsHelper.JustLog(caller + "ConnectionError");
                responseWrapper.Result = new T();
                responseWrapper.Result.IsConnectionError = true;
            }
            return responseWrapper.Result;
        }

        /// <summary>
        /// PUT with a JSON body that returns a list: the request side matches PutJson, and the
        /// reply handling matches PostList, with Items filled only on success.
        /// </summary>
        public virtual async Task<ListResponse<T>> PutJsonList<T>(string url, IJsonWebServiceContent contentArg, [System.Runtime.CompilerServices.CallerMemberName]string caller = null)
        {
            ListResponse<T> responseWrapper = new ListResponse<T>();
            Log(() =>
            {
                var dict = new Dictionary<string, string>();
                dict.Add("URL", url);
                // Only two fixed keys go into this dictionary, so Add cannot collide here, but
                // ToJsonContent still runs outside the try block when a logger is available.
                dict.Add("Content", contentArg.ToJsonContent());
                AnalyticsHelper.JustLog(caller, dict);
            });

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    var jsonContent = new StringContent(contentArg.ToJsonContent(), Encoding.UTF8, "application/json");
                    appendAuthHeader(SharedClient);
                    var response = await Policy
                          .Handle<HttpRequestException>()
                          .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                          .ExecuteAsync(async () => await SharedClient.PutAsync(url, jsonContent));
                    Log(async () =>
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        AnalyticsHelper.JustLog(caller + "Completed", new Dictionary<string, string>() {
                            { "StatusCode", response.StatusCode.ToString() },
                            { "RequestMessage", response.RequestMessage != null ? response.RequestMessage.ToString() : null },
                            { "Response", content }
                        });
                    });
                    if (response.IsSuccessStatusCode)
                    {
                        responseWrapper = await DeserializeListResponse<T>(response);
                    }
                    else if (checkForTimeout(response))
                    {
                        responseWrapper.Timeout = true;
                        SessionTimeout?.Invoke(this, new EventArgs());
                    }
                    else
                    {
                        WebServiceResponse<List<T>> errorResult = null;
                        using (var stream = await response.Content.ReadAsStreamAsync())
                        {
                            if (stream.Length == 0)
                            {
                                responseWrapper = new ListResponse<T>();
                            }
                            else
                            {
                                using (var sr = new StreamReader(stream))
                                using (var reader = new JsonTextReader(sr))
                                {
                                    errorResult = SharedSerializer.Deserialize<WebServiceResponse<List<T>>>(reader);
                                }
                            }
                        }

                        if (errorResult == null)
                        {
                            errorResult = new WebServiceResponse<List<T>>();
                        }

                        if (String.IsNullOrWhiteSpace(errorResult.Message))
                        {
                            errorResult.Code = (int)HttpStatusCode.InternalServerError;
                        }

                        responseWrapper.Code = errorResult.Code;
                        responseWrapper.Message = errorResult.Message;
                    }
                }
                catch (Exception e)
                {
                    AnalyticsHelper.Report(caller + "Exception", e);
                    responseWrapper.Code = (int)HttpStatusCode.InternalServerError;
                }
            }
            else
            {
                AnalyticsHelper.JustLog(caller + "ConnectionError");
                responseWrapper.IsConnectionError = true;
            }

            return responseWrapper;

        }

        /// <summary>
        /// DELETE with no request body. Like Put, a successful reply without a Result still yields
        /// a new T, so a 204 with an empty body returns a default T rather than null.
        /// </summary>
        public virtual async Task<T> Delete<T>(string url, [System.Runtime.CompilerServices.CallerMemberName]string caller = null)
            where T : WebServiceError, new()
        {
            WebServiceResponse<T> responseWrapper = new WebServiceResponse<T>();
            // The URL is logged through AnalyticsHelper directly, not through the Log check that
            // the other methods use for this first event.
            var dict = new Dictionary<string, string>() { { "URL", url } };
            AnalyticsHelper.JustLog(caller, dict);
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                try
                {
                    appendAuthHeader(SharedClient);
                    var response = await Policy
                          .Handle<HttpRequestException>()
                          .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                          .ExecuteAsync(async () => await SharedClient.DeleteAsync(url));
                    Log(async () =>
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        AnalyticsHelper.JustLog(caller + "Completed", new Dictionary<string, string>() {
                            { "StatusCode", response.StatusCode.ToString() },
                            { "RequestMessage", response.RequestMessage != null ? response.RequestMessage.ToString() : null },
                            { "Response", content }
                        });
                    });
                    if (response.IsSuccessStatusCode)
                    {
                        responseWrapper = await DeserializeWebServiceResponse<T>(response);
                        // Guarantees a non-null T on success, matching Put.
                        if (responseWrapper.Result == null)
                        {
                            responseWrapper.Result = new T();
                        }
                    }
                    else if (checkForTimeout(response))
                    {
                        responseWrapper.Result = new T();
                        responseWrapper.Result.Timeout = true;
                        SessionTimeout?.Invoke(this, new EventArgs());
                    }
                    else
                    {
                        responseWrapper = await DeserializeWebServiceResponse<T>(response);
                        if (responseWrapper == null)
                        {
                            responseWrapper = new WebServiceResponse<T>();
                        }

                        if (String.IsNullOrWhiteSpace(responseWrapper.Message))
                        {
                            responseWrapper.Code = (int)HttpStatusCode.InternalServerError;
                        }

                        responseWrapper.Result = new T();
                        responseWrapper.Result.Code = responseWrapper.Code;
                        responseWrapper.Result.Message = responseWrapper.Message;
                    }
                }
                catch (Exception e)
                {
                    AnalyticsHelper.Report(caller + "Exception", e);
                    responseWrapper.Result = new T();
                    responseWrapper.Result.Code = (int)HttpStatusCode.InternalServerError;
                }
            else
            {
                AnalyticsHelper.JustLog(caller + "ConnectionError");
                responseWrapper.Result = new T();
                responseWrapper.Result.IsConnectionError = true;
            }
            return responseWrapper.Result;
        }

        /// <summary>
        /// Identifies an expired session. The status must be 401, and the TF-Unauthorized-Reason
        /// header must be present with its first value exactly auth-token-expired, compared
        /// case-sensitively. A 401 without the header, or with any other reason, returns false and
        /// is handled as an ordinary error.
        /// </summary>
        private bool checkForTimeout(HttpResponseMessage response)
        {
            bool result = false;
            // Contains is tested first because GetValues throws when the header is absent; if the
            // header repeats, only its first value is examined.
            if (HttpStatusCode.Unauthorized.Equals(response.StatusCode) && response.Headers.Contains("TF-Unauthorized-Reason") && "auth-token-expired".Equals(response.Headers.GetValues("TF-Unauthorized-Reason").First()))
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Writes the bearer token into the client's default headers, which then apply to every
        /// later request on that client until rewritten.
        /// </summary>
        private void appendAuthHeader(HttpClient client)
        {
            // Removing first is required, since Add would otherwise put a second authorization
            // value beside the old one. Header names are case-insensitive, so this also clears an
            // Authorization header set elsewhere.
            client.DefaultRequestHeaders.Remove("authorization");
            // Token is read at this moment. With a null Token or a null token string, the
            // interpolation produces the word Bearer followed by a space and nothing else.
            client.DefaultRequestHeaders.Add("authorization", $"Bearer {Token?.Token}");
        }
    }
}
