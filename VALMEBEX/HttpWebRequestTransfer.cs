using System;
using System.Net;
using System.Text;
using System.Threading;
using System.IO;
using System.Collections.Specialized;
using System.IO.Compression;

namespace VALMEBEX
{
	/// <summary>
	/// HTTP transport over HttpWebRequest; error status codes come back as response args rather
	/// than exceptions whenever the error carries an HttpWebResponse.
	/// </summary>
	public class HttpWebRequestTransfer : HttpTransfer
	{
		public HttpWebRequestTransfer()
			: base()
		{
		}
		
		public static string GetPlatformCode()
		{
			return "dn";
		}

		/// <summary>
		/// Blocking send: request body is written before the response is read, and Timeout applies
		/// to the whole synchronous exchange.
		/// </summary>
		public override HttpResponseArgs SendBinary(HttpRequestArgs requestArgs)
		{
			// create the web request from the request args
			HttpWebRequest webRequest = CreateRequest(requestArgs);

			// apply timeout
			webRequest.Timeout = requestArgs.Timeout;

			if (requestArgs.BinaryContent != null)
			{
				// if we are sending content do that first
				using (Stream requestStream = webRequest.GetRequestStream())
				{
					WriteContent(requestStream, requestArgs.BinaryContent);
				}
			}
			
			// HttpWebRequest throws WebException for non-success status codes, so the error body
			// and status are recovered from e.Response below.
			try
			{
				// then get our response as a binary blob
				using (HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse())
				{
					// convert the web response into our own HttpResponseArgs object
					return this.ProcessBinaryResponse(webResponse, requestArgs);
				}
			}
			catch (WebException e)
			{
				// we try to convert the exception's response object back into our HttpResponseArgs
				// object, and if we succeed we return that to the caller rather than throwing the exception
				try
				{
					var response = e.Response;
					// A timeout or connection failure leaves Response null, in which case the
					// original exception is rethrown.
					if (response != null && response is HttpWebResponse)
					{
						var webResponse = (HttpWebResponse)response;
						return this.ProcessBinaryResponse(webResponse, requestArgs);	
					}
				}
				catch (Exception)
				{
				}
				
				// if we can't convert the web response, rethrow the exception
				throw;
			}
		}
		
		/// <summary>
		/// Text is converted to UTF-8 bytes and overwrites any BinaryContent already on the request
		/// args.
		/// </summary>
		public override HttpResponseArgs SendText(HttpRequestArgs requestArgs)
		{
			if (requestArgs.TextContent != null)
			{
				// .net just wants bytes; to handle encoding concerns we convert strings using UTF8
				requestArgs.BinaryContent = Encoding.UTF8.GetBytes(requestArgs.TextContent);
			}

			return this.SendBinary(requestArgs);
		}
		
		/// <summary>
		/// Async send: the callback is called once from whichever step finishes, fails or times
		/// out; it may run on a timer or I/O thread.
		/// </summary>
		public override void SendBinaryAsync(HttpRequestArgs requestArgs, SingleAction<HttpResponseArgs> callback)
		{
			// create the web request from the request args
			HttpWebRequest webRequest = CreateRequest(requestArgs);
			
			HttpWebRequestTransferState state = new HttpWebRequestTransferState(webRequest, requestArgs, callback);
			
			if (requestArgs.BinaryContent == null)
			{
				// if we don't have to send anything just move onto getting the response stream
				this.BeginGetResponse(state);
			}
			else
			{
				this.BeginGetRequestStream(state);
			}
		}

		public override void SendTextAsync(HttpRequestArgs requestArgs, SingleAction<HttpResponseArgs> callback)
		{
			if (requestArgs.TextContent != null)
			{
				// .net just wants bytes; to handle encoding concerns we convert strings using UTF8
				requestArgs.BinaryContent = Encoding.UTF8.GetBytes(requestArgs.TextContent);
			}
			
			// we temporarily store the callback we were given on the request args and call it later
			requestArgs.SetDynamicValue(CallbackKey, callback);
			
			// The caller's callback travels on the request args under CallbackKey, so
			// SendTextAsyncCallback can retrieve and remove it.
			this.SendBinaryAsync(requestArgs, this.SendTextAsyncCallback);
		}
		
		private void SendTextAsyncCallback(HttpResponseArgs responseArgs)
		{
			SingleAction<HttpResponseArgs> callback = (SingleAction<HttpResponseArgs>)responseArgs.RequestArgs.GetDynamicValue(CallbackKey);
			// Removed before invoking so the request args can be reused without a stale callback.
			responseArgs.RequestArgs.UnsetDynamicValue(CallbackKey);
			callback(responseArgs);
		}
		
		// this key is used to temporarily store the actual callback on the HttpRequestArgs object
		// while we're waiting on the HttpResponseArgs object to get sent back to the caller
		private string CallbackKey = "fm.httpWebRequestTransfer.callback";
		
		void BeginGetRequestStream(HttpWebRequestTransferState state)
		{
			HttpWebRequest webRequest = state.Request;
			HttpRequestArgs requestArgs = state.RequestArgs;
			
			// set up a timer for the timeout
			state.Timer = new TimeoutTimer(this.BeginGetRequestStreamTimeout, state);
			state.Timer.Start(requestArgs.Timeout);
			
			webRequest.BeginGetRequestStream(this.EndGetRequestStream, state);
		}
		
		void BeginGetRequestStreamTimeout(object s)
		{
			HttpWebRequestTransferState state = (HttpWebRequestTransferState)s;
			if (state.Request != null)
			{
				// abort the outstanding request
				try
				{
					state.Request.Abort();
				}
				catch
				{
				}
			}
			// Aborting makes the pending End call throw, but its Timer.Stop() returns false then,
			// so the callback is raised only here.
			state.Callback(new HttpResponseArgs(state.RequestArgs){Exception = new Exception("HTTP request timed out.")});
		}
		
		void EndGetRequestStream(IAsyncResult result)
		{
			HttpWebRequestTransferState state = (HttpWebRequestTransferState)result.AsyncState;
			
			HttpWebRequest webRequest = state.Request;
			HttpRequestArgs requestArgs = state.RequestArgs;
			SingleAction<HttpResponseArgs> callback = state.Callback;
			
			// stop the timer; the caller is ready to proceed now
			if (state.Timer.Stop())
			{
				try
				{
					// complete the async request
					using (Stream requestStream = webRequest.EndGetRequestStream(result))
					{
						this.WriteContent(requestStream,requestArgs.BinaryContent);
					}
	
					// get the response
					this.BeginGetResponse(state);
				}
				catch (Exception e)
				{
					// report exceptions
					callback(new HttpResponseArgs(requestArgs){Exception = e});
				}
			}
		}
		
		void BeginGetResponse(HttpWebRequestTransferState state)
		{
			HttpWebRequest webRequest = state.Request;
			HttpRequestArgs requestArgs = state.RequestArgs;
			
			// set up a timer for the timeout
			state.Timer = new TimeoutTimer(this.BeginGetResponseTimeout, state);
			state.Timer.Start(requestArgs.Timeout);
			
			webRequest.BeginGetResponse(this.EndGetResponse, state);
		}
		
		void BeginGetResponseTimeout(object s)
		{
			HttpWebRequestTransferState state = (HttpWebRequestTransferState)s;
			if (state.Request != null)
			{
				// abort the outstanding request
				try
				{
					state.Request.Abort();
				}
				catch
				{
				}
			}
			state.Callback(new HttpResponseArgs(state.RequestArgs){Exception = new Exception("HTTP request timed out waiting for response.")});
		}
		
		void EndGetResponse(IAsyncResult result)
		{
			HttpWebRequestTransferState state = (HttpWebRequestTransferState)result.AsyncState;
			
			HttpWebRequest webRequest = state.Request;
			HttpRequestArgs requestArgs = state.RequestArgs;
			SingleAction<HttpResponseArgs> callback = state.Callback;
			
			// stop the timer; the caller is ready to proceed now
			if (state.Timer.Stop())
			{
				HttpResponseArgs responseArgs = null;
				try
				{
					// get the response and complete the request
					using (HttpWebResponse webResponse = (HttpWebResponse)webRequest.EndGetResponse(result))
					{
						// convert the web response into our own HttpResponseArgs object
						responseArgs = this.ProcessBinaryResponse(webResponse, requestArgs);
					}
				}
				catch (WebException e)
				{
					// we try to convert the exception's response object back into our HttpResponseArgs
					// object, and if we succeed we return that to the caller rather than the exception
	
					responseArgs = null;
					try
					{
						var response = e.Response;
						if (response != null && response is HttpWebResponse)
						{
							var webResponse = (HttpWebResponse)response;
							// Same recovery as the synchronous path: an error status with a body
							// is delivered as a normal response.
							responseArgs = this.ProcessBinaryResponse(webResponse, requestArgs);	
						}
					}
					catch
					{
					}

					// Falls back to reporting the WebException if the error response was absent or
					// could not be read.
					if (responseArgs == null)
					{
						responseArgs = new HttpResponseArgs(requestArgs){Exception = e};
					}
				}
				catch (Exception e)
				{
					// report exceptions
					responseArgs = new HttpResponseArgs(requestArgs){Exception = e};
				}

				// report back to the caller
				callback(responseArgs);
			}
		}
		
		private HttpResponseArgs ProcessBinaryResponse(HttpWebResponse response, HttpRequestArgs requestArgs)
		{
			HttpResponseArgs responseArgs = new HttpResponseArgs(requestArgs);

			// copy off the status
			responseArgs.StatusCode = (int)response.StatusCode;

			// copy off headers from the response
			NameValueCollection headerCollection = response.Headers;
			string[] allKeys = headerCollection.AllKeys;
			for (int i = 0;i < allKeys.Length; ++i)
			{
				string key = allKeys[i];
				responseArgs.Headers[key] = headerCollection[key];
			}

			// Reading closes the response, so it comes after the status and headers above.
			responseArgs.BinaryContent = ReadContent(response, requestArgs);
			
			// if this is text, process the text content
			if (responseArgs.BinaryContent != null && responseArgs.Headers["Content-Type"] != "application/octet-stream")
			{
				try
				{
					// .net just provides bytes; to handle encoding concerns we convert strings using UTF8
					responseArgs.TextContent = Encoding.UTF8.GetString(responseArgs.BinaryContent, 0, responseArgs.BinaryContent.Length);
				}
				catch (Exception)
				{
				}
			}
			
			return responseArgs;
		}
		
		public override void Shutdown()
		{
			// This is handled by HTTPWebRequest
		}

		private void WriteContent(Stream requestStream, byte[] content)
		{
			try
			{
				// Throws NullReferenceException if content is null; callers only call this when
				// BinaryContent is set.
				requestStream.Write(content, 0, content.Length);
			}
			finally
			{
				try
				{
					requestStream.Close();
				}
				catch
				{
				}
			}
			
		}
		
		private byte[] ReadContent(HttpWebResponse response, HttpRequestArgs args)
		{
			byte[] content = null;
			
			Stream responseStream = null;
			try
			{
				// get the response stream
				responseStream = response.GetResponseStream();

				// Matched case-insensitively by substring, so "x-gzip" also selects GZip; an empty
				// encoding leaves the stream as is.
				string encoding = response.ContentEncoding.ToLower();
				if (encoding.Contains("gzip"))
				{
					// Reassigning responseStream means the finally closes the decompressor, which
					// also closes the inner stream.
					responseStream = new GZipStream(responseStream, CompressionMode.Decompress);
				}
				else if (encoding.Contains("deflate"))
				{
					responseStream = new DeflateStream(responseStream, CompressionMode.Decompress);
				}

				// now read the whole stream
				
				byte[] buffer = new byte[16384];
				
				using (MemoryStream output = new MemoryStream())
				{
					try
					{
						int bytesRead;
						while ((bytesRead = responseStream.Read(buffer, 0, buffer.Length)) > 0)
						{
							output.Write(buffer, 0, bytesRead);
						}
						content = output.ToArray();
					}
					finally
					{
						// close the MemoryStream
						try
						{
							output.Close();
						}
						catch
						{
						}
					}
				}
				
				// call out to the request args if there is a OnResponseReceived function
				if (args.OnResponseReceived != null)
				{
					// The callback gets the raw response before it is closed in the finally below.
					args.OnResponseReceived(new HttpResponseReceivedArgs{RequestArgs = args, Sender = args.Sender, Response = response});
				}
					
				return content;
			}
			finally
			{
				// close streams
				try
				{
					if (responseStream != null)
					{
						responseStream.Close();
						responseStream.Dispose();
					}

					response.Close();
				}
				catch
				{
				}
			}
		}

		static bool _UseProxy = true;
		
		private static HttpWebRequest CreateRequest(HttpRequestArgs args)
		{
			bool useProxy = HttpWebRequestTransfer.UseProxy;
			
			HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(args.Url);
			
			// A null Proxy bypasses the system proxy; leaving it unset keeps the default proxy.
			if (useProxy == false)
				webRequest.Proxy = null;
						
			// copy off the method
			switch (args.Method)
			{
			case HttpMethod.Get:
				webRequest.Method = "GET";
				break;
			case HttpMethod.Head:
				webRequest.Method = "HEAD";
				break;
			case HttpMethod.Post:
				webRequest.Method = "POST";
				break;
			case HttpMethod.Put:
				webRequest.Method = "PUT";
				break;
			case HttpMethod.Patch:
				webRequest.Method = "PATCH";
				break;
			case HttpMethod.Delete:
				webRequest.Method = "DELETE";
				break;
			}
			
			// Content-Type and Referer are restricted headers on HttpWebRequest and must be set
			// via properties, hence skipped in the copy loop.
			if (args.BinaryContent != null && args.Headers["Content-Type"] != null)
			{
				// Content-Type must be set to a legal value in some circumstances
				webRequest.ContentType = args.Headers["Content-Type"];
			}
			
			if (args.Headers["Referer"] != null)
			{
				webRequest.Referer = args.Headers["Referer"];
			}
			
			// copy off headers
			NameValueCollection headerCollection = args.Headers;
			string[] allKeys = headerCollection.AllKeys;
			for (int i = 0;i < allKeys.Length; ++i)
			{
				string key = allKeys[i];
				if (key == "Referer" || key == "Content-Type")
					continue;
				webRequest.Headers[key] = headerCollection[key];
			}
			
			// Added after the copy, so a caller-supplied Accept-Encoding key ends up with this
			// value appended.
			webRequest.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip,deflate");
			
			// Disabling Expect: 100-continue avoids an extra round trip before the body; disabling
			// Nagle sends small requests without delay.
			webRequest.ServicePoint.Expect100Continue = false;
			webRequest.ServicePoint.UseNagleAlgorithm = false;
			
			if (args.BinaryContent != null)
			{
				webRequest.ContentLength = args.BinaryContent.LongLength;
			}
			else
			{
				if (args.Method == HttpMethod.Post)
				{
					// newer versions of .NET break when calling EndGetRequestStream after
					// BeginGetRequestStream if there was no request data to send;
					// setting ContentLength to 0 works around this
					webRequest.ContentLength = 0;
				}
			}

			if (args.OnRequestCreated != null)
			{
				args.OnRequestCreated(new HttpRequestCreatedArgs{RequestArgs = args, Sender = args.Sender, Request = webRequest});
			}
			
			return webRequest;
		}
		
		/// <summary>
		/// Process-wide setting read at request creation; changing it affects only requests created
		/// afterwards.
		/// </summary>
		public static bool UseProxy
		{
			get
			{
				return _UseProxy;
			}
			set
			{
				_UseProxy = value;
			}
		}
	}
}
