/*
 * Checks the generated SOAP client end to end against an HttpListener on a free loopback port. A
 * background task accepts one request, records its SOAPAction header and body, and answers with
 * the canned Reply. The test then checks both directions: the outgoing envelope names the method
 * and carries the site GUID, and the reply's result, error messages and out parameters are read
 * back into objects.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.Web.Services3.Security.Tokens;
using Midalin.MW.OM.Business.Common.SCCommunication;
using MWInstallManager.WebReference.SCCommunication;
using Xunit;

namespace MWInstallManager.Tests
{
    public class ScWebServicesTests
    {
        /// <summary>
        /// The SOAP namespace of the service: the SOAPAction header is this value plus the method
        /// name in quotes, and the request's method and parameter elements are qualified with it.
        /// </summary>
        private const string Ns = "http://www.quaveno.com/managedworkplace/servicecenter/3.0/";

        /// <summary>
        /// Canned GetSiteInfo reply with Success false, IsHosted true and two error messages. The
        /// empty siteInfo element must still produce a non-null token, and the separate isHosted
        /// element fills the out parameter.
        /// </summary>
        private const string Reply =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
            "<GetSiteInfoResponse xmlns=\"" + Ns + "\"><GetSiteInfoResult><Success>false</Success><IsHosted>true</IsHosted>" +
            "<ErrorMessages><string>Site is on hold.</string><string>Call your provider.</string></ErrorMessages></GetSiteInfoResult>" +
            "<siteInfo /><isHosted>true</isHosted></GetSiteInfoResponse></soap:Body></soap:Envelope>";

        [Fact]
        public async Task WseProxyPostsSoapRequestAndDeserializesReply()
        {
            int port = TestSupport.FreePort();
            string prefix = "http://127.0.0.1:" + port + "/SCMessaging/";

            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                string soapAction = null, body = null;
                // Serves exactly one request; closing the response ends the client's call, so a
                // second request from the proxy would hang until the 10 second timeout.
                Task server = Task.Run(() =>
                {
                    HttpListenerContext ctx = listener.GetContext();
                    soapAction = ctx.Request.Headers["SOAPAction"];
                    using (StreamReader reader = new StreamReader(ctx.Request.InputStream))
                    {
                        body = reader.ReadToEnd();
                    }
                    byte[] reply = Encoding.UTF8.GetBytes(Reply);
                    ctx.Response.ContentType = "text/xml; charset=utf-8";
                    ctx.Response.OutputStream.Write(reply, 0, reply.Length);
                    ctx.Response.Close();
                });

                // configured as RegisterOM.NeedToModifyExpect100Continue does
                ScWebServicesWse scws = new ScWebServicesWse();
                scws.Timeout = 10000;
                scws.SetPolicy(WseSecurityProvider.GetPolicy());
                scws.SetClientCredential<UsernameToken>(WseSecurityProvider.GetToken());
                scws.Url = prefix + "ScWebServices.asmx";
                // A WebProxy without an address sends the request straight to the loopback
                // listener instead of through any machine-wide proxy.
                scws.Proxy = new WebProxy();
                Guid siteGuid = Guid.NewGuid();
                SiteInfoToken token;
                bool isHosted;
                SCRegistrationResponse rr = scws.GetSiteInfo(siteGuid, out token, out isHosted);

                // Awaiting the task before asserting makes the captured soapAction and body
                // visible here, and rethrows anything the listener side threw.
                await server;
                Assert.Equal("\"" + Ns + "GetSiteInfo\"", soapAction);
                XElement envelope = XDocument.Parse(body).Root;
                Assert.Equal(XName.Get("Envelope", "http://schemas.xmlsoap.org/soap/envelope/"), envelope.Name);
                // Envelope, then its single Body child, then the single method element inside it.
                XElement call = envelope.Elements().Single().Elements().Single();
                Assert.Equal(XName.Get("GetSiteInfo", Ns), call.Name);
                // The GUID is expected in its default 36-character hyphenated form.
                Assert.Equal(siteGuid.ToString(), (string)call.Element(XName.Get("siteGuid", Ns)));

                Assert.False(rr.Success);
                Assert.True(rr.IsHosted);
                Assert.Equal(new[] { "Site is on hold.", "Call your provider." }, rr.ErrorMessages);
                Assert.NotNull(token);
                Assert.True(isHosted);
            }
        }
    }
}
