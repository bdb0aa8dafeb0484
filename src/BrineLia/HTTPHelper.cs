/*
 * Builds, sends and reads HTTP requests through HttpWebRequest, and supplies the helpers that
 * shape their parts: form-encoded bodies, content-type strings, hex HMAC signatures and proxies.
 * Control runs from the GetHTTPResponse and GetHTTPResponseSafe overloads into the CreateRequest
 * chain. That chain resolves content types and credentials, attaches a proxy and writes any body,
 * then hands the request to the WebRequest overloads that fetch and read the reply. The static
 * constructor sets the process-wide security protocol before first use. InitProxyDefault sets a
 * shared default proxy that later requests pick up unless a proxy is passed or isUseHelperDefProxy
 * is false.
 */
namespace BrineLia
{
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Security;
    using System.Runtime.Serialization.Json;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;

    // Helper Class to HTTP work
    public static class HTTPHelper
    {
        // Загружать библиотеку под SSL-TSL2 - only for Windows 7, Windows Server 2008 or higher.
        public static bool IsSslTsl2Provide { get { return Environment.OSVersion.Version.Major > 5; } }

        // Init default Proxy setting for web request
        static string _proxyHost = null;
        /// <summary>
        /// Together with _proxyHost these are the shared default proxy settings, written only by
        /// InitProxyDefault; a null or whitespace _proxyHost keeps CreateRequest from using them.
        /// </summary>
        static int _proxyPort = 0;
        static string _proxyUsername = null;
        static string _proxyUserPassword = null;

        /// <summary>
        /// Runs once, before any member is first used. IsSslTsl2Provide is true when the OS major
        /// version is above 5. Assigning Tls12 replaces the process-wide ServicePointManager value
        /// rather than adding to it, so later connections offer only TLS 1.2. Any exception is
        /// swallowed and the setting is left as it was.
        /// </summary>
        static HTTPHelper()
        {
            try
            {
                if (IsSslTsl2Provide)
                {
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Overwrites all four shared fields together, and the values apply to every request
        /// created afterwards by any caller. Passing a null or whitespace host turns the default
        /// proxy off.
        /// </summary>
        public static void InitProxyDefault(string proxyHost, int proxyPort, string proxyUsername, string proxyUserPassword)
        {
            _proxyHost = proxyHost;
            _proxyPort = proxyPort;
            _proxyUsername = proxyUsername;
            _proxyUserPassword = proxyUserPassword;
        }

        /// <summary>
        /// Any value other than the two listed yields null, which CreateRequest treats as leaving
        /// Accept or ContentType unset.
        /// </summary>
        public static string ContentTypeToRequest(this EHTTPContentType type)
        {
            switch (type)
            {
                case EHTTPContentType.AppJson: return @"application/json";
                case EHTTPContentType.AppWWWUrlencoded: return @"application/x-www-form-urlencoded";
            }
            return null;
        }
        /// <summary>
        /// Keys are written as given, while values are percent-escaped with %20 turned into +, and
        /// null or empty values leave the right side empty. For example {("q","a b"),("n",null)}
        /// gives "q=a+b&amp;n=". A null or empty sequence gives an empty string.
        /// </summary>
        public static string GetStandartHTTPContent(IEnumerable<KeyValuePair<string, object>> contentParams)
        {
            return contentParams?.Any() ?? false ? string.Join(@"&", contentParams.Select(s => string.Format(@"{0}={1}", s.Key, string.IsNullOrEmpty(s.Value?.ToString()) ? @"" : Uri.EscapeDataString(s.Value.ToString()).Replace(@"%20", @"+") ))) : string.Empty;
        }
        /// <summary>
        /// Two uppercase hex digits per byte, so {0x0A, 0xFF} gives "0AFF"; null or empty input
        /// gives an empty string.
        /// </summary>
        public static string ByteArrayToString(this byte[] ba)
        {
            if (ba?.Any() ?? false)
            {
                StringBuilder hex = new StringBuilder(ba.Length * 2);
                foreach (byte b in ba)
                    hex.AppendFormat(@"{0:X2}", b);
                return hex.ToString();
            }
            return string.Empty;
        }
        /// <summary>
        /// Hashes the UTF-8 bytes of content and returns uppercase hex. Both branches produce the
        /// same text, since BitConverter's "0A-FF" loses its dashes to become "0AFF". A null hmac
        /// or blank content returns an empty string, and an unlisted type throws ArgumentException.
        /// </summary>
        public static string GetHTTPSignature(this HMAC hmac, string content, EHTTPSignatureType type)
        {
            if ((hmac != null) && (!string.IsNullOrWhiteSpace(content)))
            { 
                switch (type)
                {
                    case EHTTPSignatureType.BitConverter:
                        return BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(content))).Replace(@"-", string.Empty);
                    case EHTTPSignatureType.ByteArrayToString:
                        return ByteArrayToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(content)));
                    default:
                        throw new ArgumentException();
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Built fresh on each call from the current shared fields, so a later InitProxyDefault
        /// changes what it returns.
        /// </summary>
        public static System.Net.IWebProxy CreateProxyDefault() { return CreateProxy(_proxyHost, _proxyPort, _proxyUsername, _proxyUserPassword); }
        public static System.Net.IWebProxy CreateProxy(string host, int port) { return CreateProxy(host, port, null, null); }
        /// <summary>
        /// Credentials are attached only when username is not blank; a null password is passed
        /// through as it is.
        /// </summary>
        public static System.Net.IWebProxy CreateProxy(string host, int port, string username, string password)
        {
            var proxy = new WebProxy(host, port);
            if (!string.IsNullOrWhiteSpace(username))
                proxy.Credentials = new NetworkCredential(username, password);
            return proxy;
        }
        /// <summary>
        /// Maps the enums through ContentTypeToRequest, then goes through the string overload,
        /// which supplies CredentialCache.DefaultCredentials, to the overload below.
        /// </summary>
        public static System.Net.WebRequest CreateRequest(this EHTTPRequestType requestType, string url, KeyValuePair<string, string>[] headerParams, string postParams, EHTTPContentType contentType, EHTTPContentType accept, System.Net.IWebProxy proxy = null, bool isUseHelperDefProxy = true)
        {
            return CreateRequest(requestType, url, headerParams, postParams, ContentTypeToRequest(contentType), ContentTypeToRequest(accept), proxy, isUseHelperDefProxy);
        }
        public static System.Net.WebRequest CreateRequest(this EHTTPRequestType requestType, string url, KeyValuePair<string, string>[] headerParams, string postParams, string contentType, string accept, System.Net.IWebProxy proxy = null, bool isUseHelperDefProxy = true)
        {
            return CreateRequest(requestType, url, headerParams, postParams, contentType, accept, CredentialCache.DefaultCredentials, proxy, isUseHelperDefProxy);
        }
        /// <summary>
        /// When there is a body it is already sent on return, so the caller only needs GetResponse.
        /// The URL must produce an HttpWebRequest, because the cast result is used with no null
        /// check. An explicit proxy wins. Otherwise the shared default is used when a host is set
        /// and isUseHelperDefProxy is true, and failing both the request keeps its own default.
        /// </summary>
        public static System.Net.WebRequest CreateRequest(this EHTTPRequestType requestType, string url, KeyValuePair<string, string>[] headerParams, string postParams, string contentType, string accept, ICredentials credentials, System.Net.IWebProxy proxy = null, bool isUseHelperDefProxy = true)
        {
            var req = WebRequest.Create(url) as HttpWebRequest;
            if (credentials == null)
                credentials = CredentialCache.DefaultCredentials;
            req.Credentials = credentials;
            // The enum name becomes the HTTP verb, so EHTTPRequestType.GET sends "GET".
            req.Method = requestType.ToString();
            
            if (proxy != null)
                req.Proxy = proxy;
            else if(!string.IsNullOrWhiteSpace(_proxyHost) && isUseHelperDefProxy)
                req.Proxy = CreateProxyDefault();

            if (accept != null)
                req.Accept = accept;
            if (headerParams != null && headerParams.Any())
                foreach (var h in headerParams)
                    req.Headers.Add(h.Key, h.Value);

            // A blank postParams sends no body. The GET check comes before any stream is opened,
            // so the ArgumentException leaves nothing sent.
            if (!string.IsNullOrWhiteSpace(postParams))
            {
                if(requestType == EHTTPRequestType.GET) throw new ArgumentException(@"Request Type can'not be ""GET"" if contains ""PostParams""");
                var data = Encoding.UTF8.GetBytes(postParams);
                if (contentType != null)
                    req.ContentType = contentType;
                // ContentLength counts UTF-8 bytes, not characters: "é" is one character but two
                // bytes.
                req.ContentLength = data.Length;
                // GetRequestStream opens the connection, so network errors surface here rather
                // than at GetResponse, and every header must be set before it.
                using (Stream stream = req.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
            }
            return req;
        }
        /// <summary>
        /// GetResponse throws on failure, including non-success status codes for HttpWebRequest,
        /// and those exceptions reach the caller. The body is read to its end as text. headers
        /// stays null when the response has none, and otherwise becomes a name/value array.
        /// </summary>
        public static string GetHTTPResponse(WebRequest request, out IEnumerable<KeyValuePair<string, string>> headers)
        {
            string response = null;
            headers = null;
            WebResponse wResponse = request.GetResponse();
            using (Stream stream = wResponse.GetResponseStream())
            {
                using (StreamReader sr = new StreamReader(stream))
                {
                    response = sr.ReadToEnd();
                }
            }
            if (wResponse.Headers?.AllKeys?.Any() ?? false)
                headers = wResponse.Headers.AllKeys.Select(k => new KeyValuePair<string, string>(k, wResponse.Headers[k])).ToArray();
            return response;
        }
        public static string GetHTTPResponse(WebRequest request) 
        {
            IEnumerable<KeyValuePair<string, string>> headers;
            return GetHTTPResponse(request, out headers); 
        }
        /// <summary>
        /// These extension overloads only create the request through CreateRequest and pass it to
        /// the WebRequest overloads above.
        /// </summary>
        public static string GetHTTPResponse(this EHTTPRequestType requestType, string url, KeyValuePair<string, string>[] headerParams, string postParams, string contentType, string accept, out IEnumerable<KeyValuePair<string, string>> headers, System.Net.IWebProxy proxy = null, bool isUseHelperDefProxy = true)
        {
            return GetHTTPResponse(requestType.CreateRequest(url, headerParams, postParams, contentType, accept, proxy, isUseHelperDefProxy), out headers);
        }
        public static string GetHTTPResponse(this EHTTPRequestType requestType, string url, KeyValuePair<string, string>[] headerParams, string postParams, EHTTPContentType contentType, EHTTPContentType accept, out IEnumerable<KeyValuePair<string, string>> headers, System.Net.IWebProxy proxy = null, bool isUseHelperDefProxy = true)
        {
            return GetHTTPResponse(requestType.CreateRequest(url, headerParams, postParams, contentType, accept, proxy, isUseHelperDefProxy), out headers);
        }
        public static string GetHTTPResponse(this EHTTPRequestType requestType, string url, KeyValuePair<string, string>[] headerParams, string postParams, string contentType, string accept, System.Net.IWebProxy proxy = null, bool isUseHelperDefProxy = true)
        {
            return GetHTTPResponse(requestType.CreateRequest(url, headerParams, postParams, contentType, accept, proxy, isUseHelperDefProxy));
        }
        public static string GetHTTPResponse(this EHTTPRequestType requestType, string url, KeyValuePair<string, string>[] headerParams, string postParams, EHTTPContentType contentType, EHTTPContentType accept, System.Net.IWebProxy proxy = null, bool isUseHelperDefProxy = true)
        {
            return GetHTTPResponse(requestType.CreateRequest(url, headerParams, postParams, contentType, accept, proxy, isUseHelperDefProxy));
        }
        /// <summary>
        /// Turns failures into out values instead of exceptions. On success hasError is false,
        /// error is empty and the body is returned. On any caught exception hasError is true and an
        /// empty string is returned.
        /// </summary>
        public static string GetHTTPResponseSafe(WebRequest request, out IEnumerable<KeyValuePair<string, string>> headers, out bool hasError, out string error)
        {
            hasError = false;
            error = string.Empty;
            headers = null;
            try
            {
                return GetHTTPResponse(request, out headers);
            }
            catch (System.Net.WebException e)
            {
                hasError = true;

                // An HTTP error reply still carries a body and headers, which are read so the
                // message shows the server's text as "Error: <message>, Response: <body>".
                // Failures while reading them are swallowed, which leaves the body part empty.
                if (e.Response is HttpWebResponse)
                {
                    string response = "";
                    try
                    {
                        using (Stream stream = e.Response.GetResponseStream())
                        {
                            using (StreamReader sr = new StreamReader(stream))
                            {
                                response = sr.ReadToEnd();
                            }
                        }
                        if (e.Response.Headers?.AllKeys?.Any() ?? false)
                            headers = e.Response.Headers.AllKeys.Select(k => new KeyValuePair<string, string>(k, e.Response.Headers[k])).ToArray();
                    }
                    catch (Exception) { }
                    error = @"Error: " + e.Message + @", Response: " + response;
                }
                else
                    error = e.Message;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                hasError = true;
            }
            return string.Empty;
        }
        public static string GetHTTPResponseSafe(WebRequest request, out bool hasError, out string error)
        {
            IEnumerable<KeyValuePair<string, string>> headers;
            return GetHTTPResponseSafe(request, out headers, out hasError, out error);
        }
        /// <summary>
        /// These overloads call CreateRequest before reaching the try above, so a GET with a body
        /// or a connection error while writing the body throws rather than setting hasError.
        /// </summary>
        public static string GetHTTPResponseSafe(this EHTTPRequestType requestType, string url, KeyValuePair<string, string>[] headerParams, string postParams, string contentType, string accept, out IEnumerable<KeyValuePair<string, string>> headers, out bool hasError, out string error, System.Net.IWebProxy proxy = null, bool isUseHelperDefProxy = true)
        {
            return GetHTTPResponseSafe(requestType.CreateRequest(url, headerParams, postParams, contentType, accept, proxy, isUseHelperDefProxy), out headers, out hasError, out error);
        }
        public static string GetHTTPResponseSafe(this EHTTPRequestType requestType, string url, KeyValuePair<string, string>[] headerParams, string postParams, EHTTPContentType contentType, EHTTPContentType accept, out IEnumerable<KeyValuePair<string, string>> headers, out bool hasError, out string error, System.Net.IWebProxy proxy = null, bool isUseHelperDefProxy = true)
        {
            return GetHTTPResponseSafe(requestType.CreateRequest(url, headerParams, postParams, contentType, accept, proxy, isUseHelperDefProxy), out headers, out hasError, out error);
        }
        public static string GetHTTPResponseSafe(this EHTTPRequestType requestType, string url, KeyValuePair<string, string>[] headerParams, string postParams, string contentType, string accept, out bool hasError, out string error, System.Net.IWebProxy proxy = null, bool isUseHelperDefProxy = true)
        {
            return GetHTTPResponseSafe(requestType.CreateRequest(url, headerParams, postParams, contentType, accept, proxy, isUseHelperDefProxy), out hasError, out error);
        }
        public static string GetHTTPResponseSafe(this EHTTPRequestType requestType, string url, KeyValuePair<string, string>[] headerParams, string postParams, EHTTPContentType contentType, EHTTPContentType accept, out bool hasError, out string error, System.Net.IWebProxy proxy = null, bool isUseHelperDefProxy = true)
        {
            return GetHTTPResponseSafe(requestType.CreateRequest(url, headerParams, postParams, contentType, accept, proxy, isUseHelperDefProxy), out hasError, out error);
        }
    }
}
