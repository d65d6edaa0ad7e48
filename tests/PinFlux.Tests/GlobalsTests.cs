/*
 * Tests of the shared helpers in Globals and RandomGenerator: proxy lines, the free-use limits kept
 * in the database, fetching a web page, reading JSON and picking a random gap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PinFlux.Classes;
using Xunit;

namespace PinFlux.Tests
{
    /// <summary>
    /// Derives from FreshDatabase, so each test runs on an empty database in its own folder; the
    /// free-use counts that IsFeatureAllowed writes therefore start at zero every time.
    /// </summary>
    public class GlobalsTests : FreshDatabase
    {
        [Fact]
        public void GetProxyReadsHostPortAndCredentialsFromALine()
        {
            // A proxy line has the form host:port(user|password); the part in parentheses is
            // expected to be split at the bar into the credential's user name and password.
            WebProxy proxy = Globals.GetProxy("proxyhost:8080(user|secret)");
            NetworkCredential credential = (NetworkCredential)proxy.Credentials;
            Assert.Equal(("proxyhost", 8080, "user", "secret"), (proxy.Address.Host, proxy.Address.Port, credential.UserName, credential.Password));

            // With two lines separated by CR LF, either entry may be chosen, so the assertion
            // accepts both. A line with no parenthesised part is expected to leave Credentials
            // null.
            WebProxy picked = Globals.GetProxy("a.example:1\r\nb.example:2");
            Assert.Contains(picked.Address.Authority, new[] { "a.example:1", "b.example:2" });
            Assert.Null(picked.Credentials);

            // Twenty empty lines come before the only real entry, so blank lines must be skipped
            // rather than picked.
            Assert.Equal("c.example", Globals.GetProxy(new string('\n', 20) + "c.example:3").Address.Host);
        }

        [Fact]
        public void FeatureIsAllowedUpToTheDaysCountAndAgainOnANewDay()
        {
            // With a daily count of 2, the first two calls are allowed and the third is refused.
            // The refused call must not raise the stored UseCount above 2. Each feature name keeps
            // its own count, so AutoRePin is still allowed, and a count of 0 refuses even the
            // first call.
            Assert.True(Globals.IsFeatureAllowed("AutoPin", 2));
            Assert.True(Globals.IsFeatureAllowed("AutoPin", 2));
            Assert.False(Globals.IsFeatureAllowed("AutoPin", 2));
            Assert.True(Globals.IsFeatureAllowed("AutoRePin", 2));
            Assert.False(Globals.IsFeatureAllowed("AutoLike", 0));
            Assert.Equal(2, FreeUseManager.GetFreeUse("AutoPin").UseCount);

            // Backdating the row by a day with UseCount 2 mimics yesterday's spent limit. The next
            // call must be allowed and must restart the row at UseCount 1 with today's date.
            FreeUseManager.Update(new FreeUseManager.FreeUse { Feature = "AutoPin", DateUsed = DateTime.Now.AddDays(-1), UseCount = 2 });
            Assert.True(Globals.IsFeatureAllowed("AutoPin", 2));
            FreeUseManager.FreeUse use = FreeUseManager.GetFreeUse("AutoPin");
            Assert.Equal((1, DateTime.Today), (use.UseCount, use.DateUsed.Date));
        }

        [Fact]
        public void GetWebPageDataReturnsTheBodyOrAFailure()
        {
            // Binding to port 0 makes the OS choose a free port; the port is read and then
            // released so HttpListener can take it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                Thread server = new Thread(() =>
                {
                    // The server answers exactly two requests, one for each GetWebPageData call
                    // inside the using block; any further request would leave GetContext waiting.
                    for (int i = 0; i < 2; i++)
                    {
                        HttpListenerContext context = listener.GetContext();
                        // The page body has spaces and a newline around it, and the assertion
                        // below expects "hello page", so the returned content must be trimmed.
                        byte[] body = Encoding.UTF8.GetBytes(context.Request.Url.AbsolutePath == "/page" ? "  hello page \n" : "gone");
                        context.Response.StatusCode = context.Request.Url.AbsolutePath == "/page" ? 200 : 404;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                });
                server.Start();

                Dictionary<string, object> page = Globals.GetWebPageData("http://127.0.0.1:" + port + "/page");
                Dictionary<string, object> missing = Globals.GetWebPageData("http://127.0.0.1:" + port + "/missing");
                // The join confirms both requests were served before the results are checked.
                Assert.True(server.Join(5000));
                Assert.Equal((true, "hello page"), ((bool)page["result"], (string)page["content"]));
                Assert.False((bool)missing["result"]);
                // A 404 is expected to give result false and this fixed error text rather than the
                // response body.
                Assert.Equal("There was an error fetching data from the network.", missing["error"]);
            }
            // Once the listener is disposed nothing answers on the port, and the same URL must now
            // report result false instead of throwing.
            Assert.False((bool)Globals.GetWebPageData("http://127.0.0.1:" + port + "/page")["result"]);
        }

        [Fact]
        public void SerializeJsonGivesADictionaryAndTrueGivesAnEmptyOne()
        {
            // JSON numbers are expected to come back as int, nested objects as Dictionary<string,
            // object> and arrays as object[].
            Dictionary<string, object> json = Globals.SerializeJSON("{\"id\": 7, \"board\": {\"name\": \"recipes\"}, \"tags\": [\"a\", \"b\"]}");
            Assert.Equal(7, json["id"]);
            Assert.Equal("recipes", ((Dictionary<string, object>)json["board"])["name"]);
            Assert.Equal(new object[] { "a", "b" }, (object[])json["tags"]);
            // "true" is valid JSON but not an object, and the expected result is an empty
            // dictionary rather than null or an exception.
            Assert.Empty(Globals.SerializeJSON("true"));
        }

        [Fact]
        public void RandomTimeFallsInStartToBeforeEndAndFallsBackTo70()
        {
            // Across 50 draws from 30 to 60, every value lies between 30 and 59, so the end is
            // exclusive.
            Assert.All(Enumerable.Range(0, 50).Select(_ => 30.RandomTime(60)), pick => Assert.InRange(pick, 30, 59));
            // With the end one above the start, 30 is the only possible value.
            Assert.Equal(30, 30.RandomTime(31));
            Assert.Equal(5, 5.RandomTime(5));
            // A start above the end gives the fixed fallback of 70.
            Assert.Equal(70, 60.RandomTime(30));
        }
    }
}
