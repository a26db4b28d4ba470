using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using BribeRa.Mobile.Analytics.Helper;
using BribeRa.Mobile.Helpers.Collections;
using BribeRa.Mobile.Helpers.Models;
using BribeRa.Mobile.WebServices.Models;
using Newtonsoft.Json;
using Xamarin.Forms;
using Polly;
using Plugin.Connectivity;
using System.IO;

namespace BribeRa.Mobile.WebServices.ViewModels
{
    public abstract class BaseWebServiceViewModel : ObservableObject
    {
        private bool isLoading;

        /// <summary>
        /// Name of application to pass to web service.
        /// </summary>
        /// <value>The name of the application.</value>
        public abstract string ApplicationName { get; }

        /// <summary>
        /// Version of application to pass to web service.
        /// </summary>
        /// <value>The application version.</value>
        public abstract int ApplicationVersion { get; }

        /// <summary>
        /// JWT authorization token to pass to web service.
        /// </summary>
        /// <value>The token.</value>
        public abstract AuthToken Token { get; }

        /// <summary>
        /// Occurs when session timeout.
        /// </summary>
        public event EventHandler SessionTimeout;

        /// <summary>
        /// True if a network request is in progress.
        /// </summary>
        /// <value><c>true</c> if this instance is loading; otherwise, <c>false</c>.</value>
        public bool IsLoading
        {
            get
            {
                return isLoading;
            }
            set
            {
                isLoading = value;

                OnPropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BribeRa.Mobile.WebServices.ViewModels.BaseWebServiceViewModel"/> class.
        /// </summary>
        public BaseWebServiceViewModel()
        {
        }

        /// <summary>
        /// Perform HTTP GET against <paramref name="url"/>. Must supply valid credentials.
        /// </summary>
        /// <returns>The get.</returns>
        /// <param name="url">URL.</param>
        /// <param name="caller">Caller.</param>
        /// <typeparam name="T">Web Service model type.</typeparam>
        public virtual async Task<T> Get<T>(string url, [CallerMemberName] string caller = null)
            where T : WebServiceError, new()
        {
            WebServiceResponse<T> responseWrapper = new WebServiceResponse<T>();

            AnalyticsHelper.JustLog(caller, new Dictionary<string, string>
                {
                    { "URL", url }
                });

            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    // wrap HTTP call in Poly policy to retry if it fails
                    using (var client = new HttpClient())
                    {
                        //add header params:
                        appendHeaders(client);

                        //Make the request(using polly):
                        var response = await Polly.Policy.Handle<HttpRequestException>()
                            .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                            .ExecuteAsync(async () => await client.GetAsync(url));
                        var jsonResponse = await response.Content.ReadAsStringAsync();

                        AnalyticsHelper.JustLog(caller + "Completed", new Dictionary<string, string>
                            {
                                { "StatusCode", response.StatusCode.ToString() },
                                { "RequestMessage", response.RequestMessage != null ? response.RequestMessage.Method + " " + response.RequestMessage.RequestUri : null },
                                { "Response", jsonResponse }
                            });

                        //Evaluate the result:
                        if (response.IsSuccessStatusCode)
                        {
                            //if content is empty, just return an empty wrapper
                            if (String.IsNullOrWhiteSpace(jsonResponse))
                            {
                                responseWrapper = new WebServiceResponse<T>();
                            }
                            else
                            {
                                //request is successful
                                responseWrapper = JsonConvert.DeserializeObject<WebServiceResponse<T>>(jsonResponse);
                            }
                        }
                        else
                        {
                            if (checkForTimeout(response))
                            {
                                //timeout detected, return an empty response which should be handled by the retrieving object
                                responseWrapper.Result = new T();
                                responseWrapper.Result.Timeout = true;

                                if (SessionTimeout != null)
                                    SessionTimeout(this, new EventArgs());
                            }
                            else
                            {
                                //request failed, kept wrapper but set empty result
                                responseWrapper = JsonConvert.DeserializeObject<WebServiceResponse<T>>(jsonResponse);

                                if (responseWrapper == null)
                                {
                                    //if we cannot get a valid response from the service, substitute an empty one so we can manage it ourselves, typically haddle a 500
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

                    //web request failed, set an empty result so we can handle a 500 response, if necessary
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
        /// Perform HTTP GET against <paramref name="url"/>. Must supply valid credentials. For list returns.
        /// </summary>
        /// <returns>The list.</returns>
        /// <param name="url">URL.</param>
        /// <param name="caller">Caller.</param>
        /// <typeparam name="T">Web Service model type.</typeparam>
        public virtual async Task<ListResponse<T>> GetList<T>(string url, [CallerMemberName] string caller = null)
        {
            ListResponse<T> responseWrapper = new ListResponse<T>();

            AnalyticsHelper.JustLog(caller, new Dictionary<string, string>
                {
                    { "URL", url }
                });

            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    //wrap HTTP call in Poly policy to retry if it fails
                    using (var client = new HttpClient())
                    {
                        //add header params:
                        appendHeaders(client);

                        //Make the request(using polly):
                        var response = await Polly.Policy.Handle<HttpRequestException>()
                            .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                            .ExecuteAsync(async () => await client.GetAsync(url));
                        var jsonResponse = await response.Content.ReadAsStringAsync();

                        AnalyticsHelper.JustLog(caller + "Completed", new Dictionary<string, string>
                            {
                                { "StatusCode", response.StatusCode.ToString() },
                                { "RequestMessage", response.RequestMessage != null ? response.RequestMessage.Method + " " + response.RequestMessage.RequestUri : null },
                                { "Response", jsonResponse }
                            });

                        //Evaluate the result:
                        if (response.IsSuccessStatusCode)
                        {
                            if (String.IsNullOrWhiteSpace(jsonResponse))
                            {
                                //if content is empty, just return an empty wrapper
                                responseWrapper = new ListResponse<T>();
                            }
                            else
                            {
                                //request is successful
                                var result = JsonConvert.DeserializeObject<WebServiceResponse<List<T>>>(jsonResponse);
                                responseWrapper.Items = new ObservableRangeCollection<T>(result.Result ?? new List<T>());

                                AnalyticsHelper.JustLog(caller + "Count", new Dictionary<string, string>
                                    {
                                        { "Count", responseWrapper.Items.Count.ToString() }
                                    });
                            }
                        }
                        else
                        {
                            if (checkForTimeout(response))
                            {
                                //timeout detected, return an empty response which should be handled by the retrieving object
                                responseWrapper.Timeout = true;

                                if (SessionTimeout != null)
                                    SessionTimeout(this, new EventArgs());
                            }
                            else
                            {
                                //request failed, kept wrapper but set empty result
                                var result = JsonConvert.DeserializeObject<WebServiceResponse<List<T>>>(jsonResponse);

                                if (result == null)
                                {
                                    //if we cannot get a valid response from the service, substitute an empty one so we can manage it ourselves, typically haddle a 500
                                    result = new WebServiceResponse<List<T>>();
                                }
                                if (String.IsNullOrWhiteSpace(result.Message))
                                {
                                    result.Code = (int)HttpStatusCode.InternalServerError;
                                }

                                responseWrapper.Code = result.Code;
                                responseWrapper.Message = result.Message;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    AnalyticsHelper.Report(caller + "Exception", e);

                    //web request failed, set a 500 code so we can handle it, if necessary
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
        /// Peform a HTTP POST against <paramref name="url"/> with given <paramref name="args"/>. Must supply valid credentials.
        /// </summary>
        /// <returns>The post.</returns>
        /// <param name="url">URL.</param>
        /// <param name="args">Arguments.</param>
        /// <param name="caller">Caller.</param>
        /// <typeparam name="T">Web Service model type.</typeparam>
        public virtual async Task<T> Post<T>(string url, KeyValuePair<string, string>[] args, [CallerMemberName] string caller = null)
            where T : WebServiceError, new()
        {
            WebServiceResponse<T> responseWrapper = new WebServiceResponse<T>();

            Dictionary<string, string> analyticsArgs = new Dictionary<string, string>
            {
                {
                    "URL", url
                }
            };
            foreach (var arg in args)
            {
                //don't log password
                if (!string.Equals("password", arg.Key))
                {
                    analyticsArgs.Add(arg.Key, arg.Value);
                }
            }
            AnalyticsHelper.JustLog(caller, analyticsArgs);

            var formArgs = new FormUrlEncodedContent(args);

            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    //wrap HTTP call in Poly policy to retry if it fails
                    using (var client = new HttpClient())
                    {
                        //add header params:
                        appendHeaders(client);

                        //Make the request(using polly):
                        var response = await Polly.Policy.Handle<HttpRequestException>()
                            .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                            .ExecuteAsync(async () => await client.PostAsync(url, formArgs));
                        var jsonResponse = await response.Content.ReadAsStringAsync();

                        AnalyticsHelper.JustLog(caller + "Completed", new Dictionary<string, string>
                            {
                                { "StatusCode", response.StatusCode.ToString() },
                                { "RequestMessage", response.RequestMessage != null ? response.RequestMessage.Method + " " + response.RequestMessage.RequestUri : null },
                                { "Response", jsonResponse }
                            });

                        //Evaluate the result:
                        if (response.IsSuccessStatusCode)
                        {
                            if (String.IsNullOrWhiteSpace(jsonResponse))
                            {
                                //if content is empty, just return an empty wrapper
                                responseWrapper = new WebServiceResponse<T>();
                            }
                            else
                            {
                                //request is successful
                                responseWrapper = JsonConvert.DeserializeObject<WebServiceResponse<T>>(jsonResponse);
                            }
                        }
                        else
                        {
                            if (checkForTimeout(response))
                            {
                                //timeout detected, return an empty response which should be handled by the retrieving object
                                responseWrapper.Result = new T();
                                responseWrapper.Result.Timeout = true;

                                if (SessionTimeout != null)
                                    SessionTimeout(this, new EventArgs());
                            }
                            else
                            {
                                //request failed, kept wrapper but set empty result
                                responseWrapper = JsonConvert.DeserializeObject<WebServiceResponse<T>>(jsonResponse);

                                if (responseWrapper == null)
                                {
                                    //if we cannot get a valid response from the service, substitute an empty one so we can manage it ourselves, typically haddle a 500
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

                    //web request failed, set an empty result so we can handle a 500 response, if necessary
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
        /// Performs and HTTP POST against <paramref name="url"/> with an attached file.
        /// </summary>
        /// <returns>The POST file.</returns>
        /// <param name="url">URL.</param>
        /// <param name="fileName">File name.</param>
        /// <param name="fileStream">File stream.</param>
        /// <param name="fileContentType">File content type.</param>
        /// <param name="args">Arguments.</param>
        /// <param name="caller">Caller.</param>
        /// <typeparam name="T">Web Service model type.</typeparam>
        public virtual async Task<T> PostFile<T>(string url, string fileName, Stream fileStream, string fileContentType, KeyValuePair<string, string>[] args, [CallerMemberName] string caller = null)
            where T : WebServiceError, new()
        {
            WebServiceResponse<T> responseWrapper = new WebServiceResponse<T>();

            Dictionary<string, string> analyticsArgs = new Dictionary<string, string>
            {
                {
                    "URL", url
                },
                {
                    "fileName", fileName
                },
                {
                    "fileType", fileContentType
                }
            };
            if (args != null)
            {
                foreach (var arg in args)
                {
                    analyticsArgs.Add(arg.Key, arg.Value);
                }
            }

            AnalyticsHelper.JustLog(caller, analyticsArgs);

            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    //wrap HTTP call in Poly policy to retry if it fails
                    using (var client = new HttpClient())
                    {
                        //add header params:
                        appendHeaders(client);

                        //build content
                        using (var uploadContent = new MultipartFormDataContent("------MobileFormBoundary" + Guid.NewGuid()))
                        {
                            using (var streamContent = new StreamContent(fileStream))
                            {

                                streamContent.Headers.Add("Content-Type", fileContentType);
                                //would do "file" form key or msut be "file"?
                                uploadContent.Add(streamContent, "file", fileName);

                                if (args != null)
                                {
                                    foreach (var arg in args)
                                    {
                                        uploadContent.Add(new StringContent(arg.Value), arg.Key);
                                    }
                                }

                                //Make the request(using polly):
                                var response = await Polly.Policy.Handle<HttpRequestException>()
                                    .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                                    .ExecuteAsync(async () => await client.PostAsync(url, uploadContent));
                                var jsonResponse = await response.Content.ReadAsStringAsync();

                                AnalyticsHelper.JustLog(caller + "Completed", new Dictionary<string, string>
                                {
                                    { "StatusCode", response.StatusCode.ToString() },
                                    { "RequestMessage", response.RequestMessage != null ? response.RequestMessage.Method + " " + response.RequestMessage.RequestUri : null },
                                    { "Response", jsonResponse }
                                });

                                //Evaluate the result:
                                if (response.IsSuccessStatusCode)
                                {
                                    if (String.IsNullOrWhiteSpace(jsonResponse))
                                    {
                                        //if content is empty, just return an empty wrapper
                                        responseWrapper = new WebServiceResponse<T>();
                                    }
                                    else
                                    {
                                        //request is successful
                                        responseWrapper = JsonConvert.DeserializeObject<WebServiceResponse<T>>(jsonResponse);
                                    }
                                }
                                else
                                {
                                    if (checkForTimeout(response))
                                    {
                                        //timeout detected, return an empty response which should be handled by the retrieving object
                                        responseWrapper.Result = new T();
                                        responseWrapper.Result.Timeout = true;

                                        if (SessionTimeout != null)
                                            SessionTimeout(this, new EventArgs());
                                    }
                                    else
                                    {
                                        //request failed, kept wrapper but set empty result
                                        responseWrapper = JsonConvert.DeserializeObject<WebServiceResponse<T>>(jsonResponse);

                                        if (responseWrapper == null)
                                        {
                                            //if we cannot get a valid response from the service, substitute an empty one so we can manage it ourselves, typically haddle a 500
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
                    }
                }
                catch (Exception e)
                {
                    AnalyticsHelper.Report(caller + "Exception", e);

                    //web request failed, set an empty result so we can handle a 500 response, if necessary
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
        /// Performs and HTTP put against <paramref name="url"/> with an attached file.
        /// </summary>
        /// <returns>The POST file.</returns>
        /// <param name="url">URL.</param>
        /// <param name="fileName">File name.</param>
        /// <param name="fileStream">File stream.</param>
        /// <param name="fileContentType">File content type.</param>
        /// <param name="args">Arguments.</param>
        /// <param name="caller">Caller.</param>
        /// <typeparam name="T">Web Service model type.</typeparam>
        public virtual async Task<T> PutFile<T>(string url, string fileName, Stream fileStream, string fileContentType, KeyValuePair<string, string>[] args, [CallerMemberName] string caller = null)
            where T : WebServiceError, new()
        {
            WebServiceResponse<T> responseWrapper = new WebServiceResponse<T>();

            Dictionary<string, string> analyticsArgs = new Dictionary<string, string>
            {
                {
                    "URL", url
                },
                {
                    "fileName", fileName
                },
                {
                    "fileType", fileContentType
                }
            };
            if (args != null)
            {
                foreach (var arg in args)
                {
                    analyticsArgs.Add(arg.Key, arg.Value);
                }
            }

            AnalyticsHelper.JustLog(caller, analyticsArgs);

            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    //wrap HTTP call in Poly policy to retry if it fails
                    using (var client = new HttpClient())
                    {
                        //add header params:
                        appendHeaders(client);

                        //build content
                        using (var uploadContent = new MultipartFormDataContent("------MobileFormBoundary" + Guid.NewGuid()))
                        {
                            using (var streamContent = new StreamContent(fileStream))
                            {
                                streamContent.Headers.Add("Content-Type", fileContentType);
                                //would do "file" form key or msut be "file"?
                                uploadContent.Add(streamContent, "file", fileName);

                                if (args != null)
                                {
                                    foreach (var arg in args)
                                    {
                                        uploadContent.Add(new StringContent(arg.Value), arg.Key);
                                    }
                                }

                                //Make the request(using polly):
                                var response = await Polly.Policy.Handle<HttpRequestException>()
                                    .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                                    .ExecuteAsync(async () => await client.PutAsync(url, uploadContent));
                                var jsonResponse = await response.Content.ReadAsStringAsync();

                                AnalyticsHelper.JustLog(caller + "Completed", new Dictionary<string, string>
                                {
                                    { "StatusCode", response.StatusCode.ToString() },
                                    { "RequestMessage", response.RequestMessage != null ? response.RequestMessage.Method + " " + response.RequestMessage.RequestUri : null },
                                    { "Response", jsonResponse }
                                });

                                //Evaluate the result:
                                if (response.IsSuccessStatusCode)
                                {
                                    if (String.IsNullOrWhiteSpace(jsonResponse))
                                    {
                                        //if content is empty, just return an empty wrapper
                                        responseWrapper = new WebServiceResponse<T>();
                                    }
                                    else
                                    {
                                        //request is successful
                                        responseWrapper = JsonConvert.DeserializeObject<WebServiceResponse<T>>(jsonResponse);
                                    }
                                }
                                else
                                {
                                    if (checkForTimeout(response))
                                    {
                                        //timeout detected, return an empty response which should be handled by the retrieving object
                                        responseWrapper.Result = new T();
                                        responseWrapper.Result.Timeout = true;

                                        if (SessionTimeout != null)
                                            SessionTimeout(this, new EventArgs());
                                    }
                                    else
                                    {
                                        //request failed, kept wrapper but set empty result
                                        responseWrapper = JsonConvert.DeserializeObject<WebServiceResponse<T>>(jsonResponse);

                                        if (responseWrapper == null)
                                        {
                                            //if we cannot get a valid response from the service, substitute an empty one so we can manage it ourselves, typically haddle a 500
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
                    }
                }
                catch (Exception e)
                {
                    AnalyticsHelper.Report(caller + "Exception", e);

                    //web request failed, set an empty result so we can handle a 500 response, if necessary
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
        /// Performs a HTTP Post against <paramref name="url"/> with content;
        /// </summary>
        /// <returns>The json.</returns>
        /// <param name="url">URL.</param>
        /// <param name="contentArg">Content argument.</param>
        /// <param name="caller">Caller.</param>
        /// <typeparam name="T">Web Service model type.</typeparam>
        public virtual async Task<T> PostJson<T>(string url, IJsonWebServiceContent contentArg, [CallerMemberName] string caller = null)
            where T : WebServiceError, new()
        {
            WebServiceResponse<T> responseWrapper = new WebServiceResponse<T>();

            AnalyticsHelper.JustLog(caller, new Dictionary<string, string>
                {
                    { "URL", url },
                    { "Content", contentArg.ToJsonContent() }
                });

            var jsonContent = new StringContent(contentArg.ToJsonContent(), Encoding.UTF8, "application/json");

            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    //wrap HTTP call in Poly policy to retry if it fails
                    using (var client = new HttpClient())
                    {
                        //add header params:
                        appendHeaders(client);

                        //Make the request(using polly):
                        var response = await Polly.Policy.Handle<HttpRequestException>()
                            .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                            .ExecuteAsync(async () => await client.PostAsync(url, jsonContent));
                        var jsonResponse = await response.Content.ReadAsStringAsync();

                        AnalyticsHelper.JustLog(caller + "Completed", new Dictionary<string, string>
                            {
                                { "StatusCode", response.StatusCode.ToString() },
                                { "RequestMessage", response.RequestMessage != null ? response.RequestMessage.Method + " " + response.RequestMessage.RequestUri : null },
                                { "Response", jsonResponse }
                            });

                        //Evaluate the result:
                        if (response.IsSuccessStatusCode)
                        {
                            if (String.IsNullOrWhiteSpace(jsonResponse))
                            {
                                responseWrapper = new WebServiceResponse<T>();
                            }
                            else
                            {
                                //request is successful
                                responseWrapper = JsonConvert.DeserializeObject<WebServiceResponse<T>>(jsonResponse);
                            }
                        }
                        else
                        {
                            if (checkForTimeout(response))
                            {
                                //timeout detected, return an empty response which should be handled by the retrieving object
                                responseWrapper.Result = new T();
                                responseWrapper.Result.Timeout = true;

                                if (SessionTimeout != null)
                                    SessionTimeout(this, new EventArgs());
                            }
                            else
                            {
                                //request failed, kept wrapper but set empty result
                                responseWrapper = JsonConvert.DeserializeObject<WebServiceResponse<T>>(jsonResponse);

                                if (responseWrapper == null)
                                {
                                    //if we cannot get a valid response from the service, substitute an empty one so we can manage it ourselves, typically haddle a 500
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

                    //web request failed, set an empty result so we can handle a 500 response, if necessary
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
        /// Perform a HTTP POST against <paramref name="url"/> with given <paramref name="args"/>. Must supply valid credentials. For list returns.
        /// </summary>
        /// <returns>The list.</returns>
        /// <param name="url">URL.</param>
        /// <param name="args">Arguments.</param>
        /// <param name="caller">Caller.</param>
        /// <typeparam name="T">Web Service model type.</typeparam>
        public virtual async Task<ListResponse<T>> PostList<T>(string url, KeyValuePair<string, string>[] args, [CallerMemberName] string caller = null)
        {
            ListResponse<T> responseWrapper = new ListResponse<T>();

            Dictionary<string, string> analyticsArgs = new Dictionary<string, string>
            {
                {
                    "URL", url
                }
            };
            foreach (var arg in args)
            {
                //don't log password
                if (!string.Equals("password", arg.Key))
                {
                    analyticsArgs.Add(arg.Key, arg.Value);
                }
            }
            AnalyticsHelper.JustLog(caller, analyticsArgs);

            var formArgs = new FormUrlEncodedContent(args);

            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    //wrap HTTP call in Poly policy to retry if it fails
                    using (var client = new HttpClient())
                    {
                        //add header params:
                        appendHeaders(client);

                        //Make the request(using polly):
                        var response = await Polly.Policy.Handle<HttpRequestException>()
                            .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                            .ExecuteAsync(async () => await client.PostAsync(url, formArgs));
                        var jsonResponse = await response.Content.ReadAsStringAsync();

                        AnalyticsHelper.JustLog(caller + "Completed", new Dictionary<string, string>
                            {
                                { "StatusCode", response.StatusCode.ToString() },
                                { "RequestMessage", response.RequestMessage != null ? response.RequestMessage.Method + " " + response.RequestMessage.RequestUri : null },
                                { "Response", jsonResponse }
                            });

                        //Evaluate the result:
                        if (response.IsSuccessStatusCode)
                        {
                            //request is successful
                            if (String.IsNullOrWhiteSpace(jsonResponse))
                            {
                                //if content is empty, just return an empty wrapper
                                responseWrapper = new ListResponse<T>();
                            }
                            else
                            {
                                var result = JsonConvert.DeserializeObject<WebServiceResponse<List<T>>>(jsonResponse);
                                responseWrapper.Items = new ObservableRangeCollection<T>(result.Result ?? new List<T>());
                            }
                        }
                        else
                        {
                            if (checkForTimeout(response))
                            {
                                //timeout detected, return an empty response which should be handled by the retrieving object
                                responseWrapper.Timeout = true;

                                if (SessionTimeout != null)
                                    SessionTimeout(this, new EventArgs());
                            }
                            else
                            {
                                //request failed, kept wrapper but set empty result
                                var result = JsonConvert.DeserializeObject<WebServiceResponse<List<T>>>(jsonResponse);

                                if (result == null)
                                {
                                    //if we cannot get a valid response from the service, substitute an empty one so we can manage it ourselves, typically haddle a 500
                                    result = new WebServiceResponse<List<T>>();
                                }
                                if (String.IsNullOrWhiteSpace(result.Message))
                                {
                                    result.Code = (int)HttpStatusCode.InternalServerError;
                                }

                                responseWrapper.Code = result.Code;
                                responseWrapper.Message = result.Message;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    AnalyticsHelper.Report(caller + "Exception", e);

                    //web request failed, set a 500 code so we can handle it, if necessary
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
        /// Perform a HTTP PUT against <paramref name="url"/> with given <paramref name="args"/>. Must supply valid credentials.
        /// </summary>
        /// <returns>The put.</returns>
        /// <param name="url">URL.</param>
        /// <param name="args">Arguments.</param>
        /// <param name="caller">Caller.</param>
        /// <typeparam name="T">Web Service model type.</typeparam>
        public virtual async Task<T> Put<T>(string url, KeyValuePair<string, string>[] args, [CallerMemberName] string caller = null)
            where T : WebServiceError, new()
        {
            WebServiceResponse<T> responseWrapper = new WebServiceResponse<T>();

            Dictionary<string, string> analyticsArgs = new Dictionary<string, string>
            {
                {
                    "URL", url
                }
            };
            foreach (var arg in args)
            {
                //don't log password
                if (!string.Equals("password", arg.Key))
                {
                    analyticsArgs.Add(arg.Key, arg.Value);
                }
            }
            AnalyticsHelper.JustLog(caller, analyticsArgs);

            var formArgs = new FormUrlEncodedContent(args);

            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    //wrap HTTP call in Poly policy to retry if it fails
                    using (var client = new HttpClient())
                    {
                        //add header params:
                        appendHeaders(client);

                        //Make the request(using polly):
                        var response = await Polly.Policy.Handle<HttpRequestException>()
                            .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                            .ExecuteAsync(async () => await client.PutAsync(url, formArgs));
                        var jsonResponse = await response.Content.ReadAsStringAsync();

                        AnalyticsHelper.JustLog(caller + "Completed", new Dictionary<string, string>
                            {
                                { "StatusCode", response.StatusCode.ToString() },
                                { "RequestMessage", response.RequestMessage != null ? response.RequestMessage.Method + " " + response.RequestMessage.RequestUri : null },
                                { "Response", jsonResponse }
                            });

                        //Evaluate the result:
                        if (response.IsSuccessStatusCode)
                        {
                            if (String.IsNullOrWhiteSpace(jsonResponse))
                            {
                                responseWrapper = new WebServiceResponse<T>();
                                responseWrapper.Result = new T();
                            }
                            else
                            {
                                //request is successful
                                responseWrapper = JsonConvert.DeserializeObject<WebServiceResponse<T>>(jsonResponse);

                                //this webservice seems to come back with 200 but empty result 
                                if (responseWrapper.Result == null)
                                {
                                    responseWrapper.Result = new T();
                                }
                            }
                        }
                        else
                        {
                            if (checkForTimeout(response))
                            {
                                //timeout detected, return an empty response which should be handled by the retrieving object
                                responseWrapper.Result = new T();
                                responseWrapper.Result.Timeout = true;

                                if (SessionTimeout != null)
                                    SessionTimeout(this, new EventArgs());
                            }
                            else
                            {
                                //request failed, kept wrapper but set empty result
                                responseWrapper = JsonConvert.DeserializeObject<WebServiceResponse<T>>(jsonResponse);

                                if (responseWrapper == null)
                                {
                                    //if we cannot get a valid response from the service, substitute an empty one so we can manage it ourselves, typically haddle a 500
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

                    //web request failed, set an empty result so we can handle a 500 response, if necessary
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
        /// Perform a HTTP PUT against <paramref name="url"/> with given JSON content.
        /// </summary>
        /// <returns>The put.</returns>
        /// <param name="url">URL.</param>
        /// <param name="contentArg">Content argument.</param>
        /// <param name="caller">Caller.</param>
        /// <typeparam name="T">Web Service model type.</typeparam>
        public virtual async Task<T> PutJson<T>(string url, IJsonWebServiceContent contentArg, [CallerMemberName] string caller = null)
            where T : WebServiceError, new()
        {
            WebServiceResponse<T> responseWrapper = new WebServiceResponse<T>();

            AnalyticsHelper.JustLog(caller, new Dictionary<string, string>
                {
                    { "URL", url },
                    { "Content", contentArg.ToJsonContent() }
                });

            var jsonContent = new StringContent(contentArg.ToJsonContent(), Encoding.UTF8, "application/json");

            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    //wrap HTTP call in Poly policy to retry if it fails
                    using (var client = new HttpClient())
                    {
                        //add header params:
                        appendHeaders(client);

                        //Make the request(using polly):
                        var response = await Polly.Policy.Handle<HttpRequestException>()
                            .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                            .ExecuteAsync(async () => await client.PutAsync(url, jsonContent));
                        var jsonResponse = await response.Content.ReadAsStringAsync();

                        AnalyticsHelper.JustLog(caller + "Completed", new Dictionary<string, string>
                            {
                                { "StatusCode", response.StatusCode.ToString() },
                                { "RequestMessage", response.RequestMessage != null ? response.RequestMessage.Method + " " + response.RequestMessage.RequestUri : null },
                                { "Response", jsonResponse }
                            });

                        //Evaluate the result:
                        if (response.IsSuccessStatusCode)
                        {
                            if (String.IsNullOrWhiteSpace(jsonResponse))
                            {
                                responseWrapper = new WebServiceResponse<T>();
                            }
                            else
                            {
                                //request is successful
                                responseWrapper = JsonConvert.DeserializeObject<WebServiceResponse<T>>(jsonResponse);
                            }
                        }
                        else
                        {
                            if (checkForTimeout(response))
                            {
                                //timeout detected, return an empty response which should be handled by the retrieving object
                                responseWrapper.Result = new T();
                                responseWrapper.Result.Timeout = true;

                                if (SessionTimeout != null)
                                    SessionTimeout(this, new EventArgs());
                            }
                            else
                            {
                                //request failed, kept wrapper but set empty result
                                responseWrapper = JsonConvert.DeserializeObject<WebServiceResponse<T>>(jsonResponse);

                                if (responseWrapper == null)
                                {
                                    //if we cannot get a valid response from the service, substitute an empty one so we can manage it ourselves, typically haddle a 500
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

                    //web request failed, set an empty result so we can handle a 500 response, if necessary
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
        /// Perform a HTTP PUT against <paramref name="url"/> with given JSON content. For list returns.
        /// </summary>
        /// <returns>The json list.</returns>
        /// <param name="url">URL.</param>
        /// <param name="contentArg">Content argument.</param>
        /// <param name="caller">Caller.</param>
        /// <typeparam name="T">Web Service model type.</typeparam>
        public virtual async Task<ListResponse<T>> PutJsonList<T>(string url, IJsonWebServiceContent contentArg, [CallerMemberName] string caller = null)
        {
            ListResponse<T> responseWrapper = new ListResponse<T>();

            AnalyticsHelper.JustLog(caller, new Dictionary<string, string>
                {
                    { "URL", url },
                    { "Content", contentArg.ToJsonContent() }
                });

            var jsonContent = new StringContent(contentArg.ToJsonContent(), Encoding.UTF8, "application/json");

            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    //wrap HTTP call in Poly policy to retry if it fails
                    using (var client = new HttpClient())
                    {
                        //add header params:
                        appendHeaders(client);

                        //Make the request(using polly):
                        var response = await Polly.Policy.Handle<HttpRequestException>()
                            .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                            .ExecuteAsync(async () => await client.PutAsync(url, jsonContent));
                        var jsonResponse = await response.Content.ReadAsStringAsync();

                        AnalyticsHelper.JustLog(caller + "Completed", new Dictionary<string, string>
                            {
                                { "StatusCode", response.StatusCode.ToString() },
                                { "RequestMessage", response.RequestMessage != null ? response.RequestMessage.Method + " " + response.RequestMessage.RequestUri : null },
                                { "Response", jsonResponse }
                            });

                        //Evaluate the result:
                        if (response.IsSuccessStatusCode)
                        {
                            if (String.IsNullOrWhiteSpace(jsonResponse))
                            {
                                //if content is empty, just return an empty wrapper
                                responseWrapper = new ListResponse<T>();
                            }
                            else
                            {
                                //request is successful
                                var result = JsonConvert.DeserializeObject<WebServiceResponse<List<T>>>(jsonResponse);
                                responseWrapper.Items = new ObservableRangeCollection<T>(result.Result ?? new List<T>());
                            }
                        }
                        else
                        {
                            if (checkForTimeout(response))
                            {
                                //timeout detected, return an empty response which should be handled by the retrieving object
                                responseWrapper.Timeout = true;

                                if (SessionTimeout != null)
                                    SessionTimeout(this, new EventArgs());
                            }
                            else
                            {
                                //request failed, kept wrapper but set empty result
                                var result = JsonConvert.DeserializeObject<WebServiceResponse<List<T>>>(jsonResponse);

                                if (result == null)
                                {
                                    //if we cannot get a valid response from the service, substitute an empty one so we can manage it ourselves, typically haddle a 500
                                    result = new WebServiceResponse<List<T>>();
                                }
                                if (String.IsNullOrWhiteSpace(result.Message))
                                {
                                    result.Code = (int)HttpStatusCode.InternalServerError;
                                }

                                responseWrapper.Code = result.Code;
                                responseWrapper.Message = result.Message;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    AnalyticsHelper.Report(caller + "Exception", e);

                    //web request failed, set a 500 code so we can handle it, if necessary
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
        /// Perform a HTTP DELETE against <paramref name="url"/>. Must supply valid credentials.
        /// </summary>
        /// <returns>The delete.</returns>
        /// <param name="url">URL.</param>
        /// <param name="caller">Caller.</param>
        /// <typeparam name="T">Web Service model type.</typeparam>
        public virtual async Task<T> Delete<T>(string url, [CallerMemberName] string caller = null)
            where T : WebServiceError, new()
        {
            WebServiceResponse<T> responseWrapper = new WebServiceResponse<T>();

            Dictionary<string, string> analyticsArgs = new Dictionary<string, string>
            {
                {
                    "URL", url
                }
            };
            AnalyticsHelper.JustLog(caller, analyticsArgs);

            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    //wrap HTTP call in Poly policy to retry if it fails
                    using (var client = new HttpClient())
                    {
                        //add header params:
                        appendHeaders(client);

                        //Make the request(using polly):
                        var response = await Polly.Policy.Handle<HttpRequestException>()
                            .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                            .ExecuteAsync(async () => await client.DeleteAsync(url));
                        var jsonResponse = await response.Content.ReadAsStringAsync();

                        AnalyticsHelper.JustLog(caller + "Completed", new Dictionary<string, string>
                            {
                                { "StatusCode", response.StatusCode.ToString() },
                                { "RequestMessage", response.RequestMessage != null ? response.RequestMessage.Method + " " + response.RequestMessage.RequestUri : null },
                                { "Response", jsonResponse }
                            });

                        //Evaluate the result:
                        if (response.IsSuccessStatusCode)
                        {
                            if (String.IsNullOrWhiteSpace(jsonResponse))
                            {
                                responseWrapper = new WebServiceResponse<T>();
                                responseWrapper.Result = new T();
                            }
                            else
                            {
                                //request is successful
                                responseWrapper = JsonConvert.DeserializeObject<WebServiceResponse<T>>(jsonResponse);

                                //this webservice seems to come back with 200 but empty result 
                                if (responseWrapper.Result == null)
                                {
                                    responseWrapper.Result = new T();
                                }
                            }
                        }
                        else
                        {
                            if (checkForTimeout(response))
                            {
                                //timeout detected, return an empty response which should be handled by the retrieving object
                                responseWrapper.Result = new T();
                                responseWrapper.Result.Timeout = true;

                                if (SessionTimeout != null)
                                    SessionTimeout(this, new EventArgs());
                            }
                            else
                            {
                                //request failed, kept wrapper but set empty result
                                responseWrapper = JsonConvert.DeserializeObject<WebServiceResponse<T>>(jsonResponse);

                                if (responseWrapper == null)
                                {
                                    //if we cannot get a valid response from the service, substitute an empty one so we can manage it ourselves, typically handle a 500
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

                    //web request failed, set an empty result so we can handle a 500 response, if necessary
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
        /// Checks a response for an expired jwt token. This is to be used to determine when a session has timed.
        /// </summary>
        /// <returns><c>true</c>, if session is timed out <c>false</c> otherwise.</returns>
        /// <param name="response">Response.</param>
        bool checkForTimeout(HttpResponseMessage response)
        {
            var result = false;

            if (HttpStatusCode.Unauthorized.Equals(response.StatusCode) && response.Headers.Contains("TF-Unauthorized-Reason") && string.Equals(response.Headers.GetValues("TF-Unauthorized-Reason").First(), "auth-token-expired"))
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Ads the header params for HTTP requests.
        /// </summary>
        /// <param name="client">Client to append header params to.</param>
        void appendHeaders(HttpClient client)
        {
            client.DefaultRequestHeaders.Add("authorization", string.Format("Bearer {0}", Token?.Token));
            client.DefaultRequestHeaders.Add("x-platform", Device.RuntimePlatform.ToLower());
            client.DefaultRequestHeaders.Add("x-application", ApplicationName);
            client.DefaultRequestHeaders.Add("x-application-version", ApplicationVersion + "");
            client.DefaultRequestHeaders.Add("TF-Authorization-Type", "V4");
        }
    }
}
