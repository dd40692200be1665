/*
 * Builds the WSE 3.0 client security setup for service calls: a policy that requires a username
 * token over a secured transport plus an action header, and the matching username token.
 */
using Microsoft.Web.Services3.Security.Tokens;
using Microsoft.Web.Services3.Design;

namespace Midalin.MW.OM.Business.Common.SCCommunication
{
    /// <summary>
    /// Creates the WseSecurity policy and corresponding tokens
    /// </summary>
    public class WseSecurityProvider
    {
        public static Policy GetPolicy()
        {
            Microsoft.Web.Services3.Design.PolicyAssertion[] policyAssertions =
                new Microsoft.Web.Services3.Design.PolicyAssertion[2];

            policyAssertions[0] = new UsernameOverTransportAssertion();
            policyAssertions[1] = new RequireActionHeaderAssertion();

            return new Policy(policyAssertions);
        }

        public static UsernameToken GetToken()
        {
            // Each call returns a new token with a fixed user name; its password is sent hashed
            // rather than as plain text.
            return new UsernameToken("OM", "<om-service-password>", PasswordOption.SendHashed);
        }
    }
}
