using System;
using System.IO;
using System.Net;
using System.Security;

namespace VALMEBEX
{
    public abstract class HttpTransfer
    {
        public static event SingleAction<HttpSendStartArgs> OnSendStart;
        public static event SingleAction<HttpSendFinishArgs> OnSendFinish;

        /// <summary>
        /// The caller's callback is stored on the request args under this key while the async send
        /// is in flight, and removed when it completes.
        /// </summary>
        private string HttpTransferCallbackKey = "fm.httpTransfer.callback";

        protected HttpTransfer()
        {
        }

        /// <summary>
        /// Synchronous method for sending an HTTP request.
        /// </summary>
        public HttpResponseArgs Send(HttpRequestArgs requestArgs)
        {
            // OnSendStart is raised before any transport call, and OnSendFinish always follows,
            // even when sending throws.
            StartRequest(requestArgs);

            HttpResponseArgs responseArgs;
            try
            {
                if (requestArgs.BinaryContent == null)
                {
                    responseArgs = SendText(requestArgs);
                }
                else
                {
                    responseArgs = SendBinary(requestArgs);
                }
            }
            catch (Exception exception)
            {
                // Exceptions are not thrown to the caller. They are returned in the response's
                // Exception field.
                responseArgs = new HttpResponseArgs(requestArgs) { Exception = exception };
            }

            FinishRequest(responseArgs);

            return (responseArgs);
        }

        /// <summary>
        /// Perform this operation asynchronously.
        /// </summary>
        /// <param name="requestArgs">The HTTP request arguments.</param>
        /// <param name="callback">The function to call when the web request is complete.</param>
        public void SendAsync(HttpRequestArgs requestArgs, SingleAction<HttpResponseArgs> callback)
        {
            StartRequest(requestArgs);

            // Stored before the transport starts, because the transport's completion reads it back
            // in SendAsyncCallback.
            requestArgs.SetDynamicValue(HttpTransferCallbackKey, callback);

            try
            {
                if (requestArgs.BinaryContent == null)
                {
                    SendTextAsync(requestArgs, new SingleAction<HttpResponseArgs>(SendAsyncCallback));
                }
                else
                {
                    SendBinaryAsync(requestArgs, new SingleAction<HttpResponseArgs>(SendAsyncCallback));
                }
            }
            catch (Exception exception)
            {
                // A synchronous failure finishes the request as a completion does. Once the
                // stored callback is gone it has already run, so its own exception goes back to
                // the caller rather than calling it twice.
                if (requestArgs.GetDynamicValue(HttpTransferCallbackKey) == null)
                    throw;
                HttpResponseArgs responseArgs = new HttpResponseArgs(requestArgs) { Exception = exception };
                SendAsyncCallback(responseArgs);
            }
        }

        private void SendAsyncCallback(HttpResponseArgs responseArgs)
        {
            SingleAction<HttpResponseArgs> callback = (SingleAction<HttpResponseArgs>)responseArgs.RequestArgs.GetDynamicValue(HttpTransferCallbackKey);
            // Removed before invoking, so the request args can be reused for another send.
            responseArgs.RequestArgs.UnsetDynamicValue(HttpTransferCallbackKey);

            FinishRequest(responseArgs);

            callback(responseArgs);
        }

        private void StartRequest(HttpRequestArgs requestArgs)
        {
            RaiseOnSendStart(requestArgs);
        }

        private void FinishRequest(HttpResponseArgs responseArgs)
        {
            if (responseArgs.Exception != null)
            {
                // Replaces the error with the server's response body when there is one, keeping
                // the original as the inner exception. Failures while reading the body leave the
                // original error in place.
                WebException webException = responseArgs.Exception as WebException;
                if (webException != null)
                {
                    try
                    {
                        if (webException.Response != null)
                        {
                            using (Stream stream = webException.Response.GetResponseStream())
                            {
                                using (StreamReader reader = new StreamReader(stream))
                                {
                                    string message = reader.ReadToEnd();
                                    if (string.IsNullOrEmpty(message) == false)
                                    {
                                        responseArgs.Exception = new WebException(message, webException, webException.Status, webException.Response);
                                    }
                                }
                            }
                        }
                    }
                    catch(Exception)
                    {
                    }
                }
                else
                {
                    SecurityException securityException = responseArgs.Exception as SecurityException;
                    if (securityException != null)
                    {
                        try
                        {
                            // Security errors are rewrapped with a hint about cross-domain limits.
                            responseArgs.Exception = new Exception(string.Format("Security error (possible cross-domain restrictions). {0}", securityException.Message), securityException);
                        }
                        catch(Exception)
                        {
                            responseArgs.Exception = securityException;
                        }
                    }
                }
            }

            RaiseOnSendFinish(responseArgs);
        }

        private void RaiseOnSendStart(HttpRequestArgs requestArgs)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot cause a null invocation.
            SingleAction<HttpSendStartArgs> onSendStart = OnSendStart;
            if (onSendStart != null)
            {
                onSendStart(new HttpSendStartArgs()
                {
                    Sender = requestArgs.Sender,
                    RequestBinaryContent = requestArgs.BinaryContent,
                    RequestTextContent = requestArgs.TextContent,
                });
            }
        }

        private void RaiseOnSendFinish(HttpResponseArgs responseArgs)
        {
            SingleAction<HttpSendFinishArgs> onSendFinish = OnSendFinish;
            if (onSendFinish != null)
            {
                onSendFinish(new HttpSendFinishArgs()
                {
                    Sender = responseArgs.RequestArgs.Sender,
                    RequestBinaryContent = responseArgs.RequestArgs.BinaryContent,
                    RequestTextContent = responseArgs.RequestArgs.TextContent,
                    ResponseBinaryContent = responseArgs.BinaryContent,
                    ResponseTextContent = responseArgs.TextContent,
                    ResponseHeaders = responseArgs.Headers,
                });
            }
        }

        /// <summary>
        /// Add a query to an HTTP URL in an encoded format.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="key">The query key.</param>
        /// <returns>The URL with the query added.</returns>
        public static string AddQueryToUrl(string url, string key)
        {
            return (AddQueryToUrl(url, key, null));
        }

        /// <summary>
        /// Add a query to an HTTP URL in an encoded format.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="key">The query key.</param>
        /// <param name="value">The value for the query key.</param>
        /// <returns>The URL with the query added.</returns>
        public static string AddQueryToUrl(string url, string key, string value)
        {
            // A null or empty key leaves the URL unchanged. A null value becomes an empty value,
            // giving "key=".
            if (string.IsNullOrEmpty(key) == true)
            {
                return(url);
            }

            if (value == null)
            {
                value = string.Empty;
            }

            key = Uri.EscapeDataString(key);
            value = Uri.EscapeDataString(value);

            return (url + (url.IndexOf("?", StringComparison.Ordinal) == -1 ? "?" : "&") + key + "=" + value);
        }

        /// <summary>
        /// The characters used when substituting wildcard characters.
        /// </summary>
        public static string WildcardCharacters
        {
            get
            {
                return (_WildcardCharacters);
            }
            set
            {
                _WildcardCharacters = value;
            }
        }
        private static string _WildcardCharacters = "abcdefghijklmnopqrstuvwxyz";

        /// <summary>
        /// Select a random wildcard character to be substituted for a wildcard character.
        /// </summary>
        /// <returns>A random wildcard character.</returns>
        public static string GetRandomWildcardCharacter()
        {
            string characters = WildcardCharacters;
            Randomizer randomizer = new Randomizer();
            int pos = randomizer.Next(characters.Length);
            return (characters.Substring(pos, 1));
        }

        /// <summary>
        /// Take a URL with wildcard characters in it and select random characters to substitute the wildcard characters.
        /// </summary>
        /// <param name="url">The URL to fill in with random characters.</param>
        /// <returns>The URL with wildcards substituted with random characters.</returns>
        public static string ReplaceWildcards(string url)
        {
            // One random character is chosen per call, so every "*" in the URL gets the same
            // replacement character.
            return (url.Replace("*", GetRandomWildcardCharacter()));
        }

        public abstract HttpResponseArgs SendBinary(HttpRequestArgs requestArgs);
        public abstract HttpResponseArgs SendText(HttpRequestArgs requestArgs);
        public abstract void SendBinaryAsync(HttpRequestArgs requestArgs, SingleAction<HttpResponseArgs> callback);
        public abstract void SendTextAsync(HttpRequestArgs requestArgs, SingleAction<HttpResponseArgs> callback);
        public abstract void Shutdown();
    }
}
