/*
 * Tests HTTPHelper against a local HttpListener that answers a single request. The tests cover GET
 * and POST responses and headers, the safe variant's error report, form encoding, and HMAC
 * signatures in both output formats.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using BrineLia;
using Xunit;

namespace VisualLibrary.Tests
{
    public class HttpHelperTests
    {
        /// <summary>
        /// Serves one request on 127.0.0.1; the handler gets the request and returns the status and body.
        /// </summary>
        static string Serve(Func<HttpListenerRequest, (int, string)> handler, Func<string, string> client)
        {
            // Binding port 0 lets the system choose a free port. The probe is then stopped so that
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var url = $"http://127.0.0.1:{port}/";
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                // GetContext blocks until a request arrives, so the server runs on a task while
                // the client call runs on the test thread.
                var served = Task.Run(() =>
                {
                    var context = listener.GetContext();
                    var (status, body) = handler(context.Request);
                    context.Response.StatusCode = status;
                    // A custom header lets the tests check that response headers reach the caller.
                    context.Response.AddHeader("X-Served", "yes");
                    var data = Encoding.UTF8.GetBytes(body);
                    context.Response.OutputStream.Write(data, 0, data.Length);
                    context.Response.Close();
                });
                var result = client(url);
                // Waiting makes sure the handler has finished, and that anything it captured is
                // set before the test asserts.
                Assert.True(served.Wait(10000));
                return result;
            }
        }

        [Fact]
        public void GetReturnsBodyAndHeaders()
        {
            IEnumerable<KeyValuePair<string, string>> headers = null;
            var body = Serve(r => (200, "hello " + r.HttpMethod),
                url => EHTTPRequestType.GET.GetHTTPResponse(url, null, null, EHTTPContentType.None, EHTTPContentType.None, out headers));
            Assert.Equal("hello GET", body);
            Assert.Contains(headers, h => h.Key == "X-Served" && h.Value == "yes");
        }

        [Fact]
        public void PostCarriesBodyContentTypeAcceptAndHeader()
        {
            string seen = null;
            var body = Serve(r =>
            {
                using (var reader = new StreamReader(r.InputStream))
                    seen = string.Join("|", r.HttpMethod, reader.ReadToEnd(), r.ContentType, string.Join(",", r.AcceptTypes), r.Headers["X-Signature"]);
                return (200, "ok");
            }, url => EHTTPRequestType.POST.GetHTTPResponse(url, new[] { new KeyValuePair<string, string>("X-Signature", "abc") },
                "a=1", EHTTPContentType.AppWWWUrlencoded, EHTTPContentType.AppJson));
            Assert.Equal("ok", body);
            // The first content type argument becomes Content-Type and the second becomes Accept.
            Assert.Equal("POST|a=1|application/x-www-form-urlencoded|application/json|abc", seen);
        }

        [Fact]
        public void SafeResponseReportsRefusal()
        {
            bool hasError = false;
            string error = null;
            var body = Serve(r => (403, "denied"),
                url => EHTTPRequestType.GET.GetHTTPResponseSafe(url, null, null, EHTTPContentType.None, EHTTPContentType.None, out hasError, out error));
            // On a 403 response, the safe variant returns an empty string, sets hasError, and puts
            // the server's body text into the error.
            Assert.Equal(string.Empty, body);
            Assert.True(hasError);
            Assert.Contains("denied", error);
        }

        [Fact]
        public void FormContentAndSignature()
        {
            // Spaces are encoded as '+' and '&' as "%26", and a null value gives an empty value
            // after its '='.
            Assert.Equal("a=1&b=x+y%26z&c=", HTTPHelper.GetStandartHTTPContent(new Dictionary<string, object> { { "a", 1 }, { "b", "x y&z" }, { "c", null } }));
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes("key")))
            {
                var expected = "F7BC83F430538424B13298E6AA6FB143EF4D59A14946175997479DBC2D1A3CD8";
                // Both signature formats must give the same upper-case hex digest.
                Assert.Equal(expected, hmac.GetHTTPSignature("The quick brown fox jumps over the lazy dog", EHTTPSignatureType.BitConverter));
                Assert.Equal(expected, hmac.GetHTTPSignature("The quick brown fox jumps over the lazy dog", EHTTPSignatureType.ByteArrayToString));
                // Input of only whitespace gives an empty signature rather than a digest.
                Assert.Equal(string.Empty, hmac.GetHTTPSignature(" ", EHTTPSignatureType.BitConverter));
            }
        }
    }
}
