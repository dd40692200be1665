// Stand-in for Microsoft Web Services Enhancements (WSE) 3.0 (Microsoft.Web.Services3.dll), which NuGet does not serve.
// It holds only what MWInstallManager calls: a client protocol that keeps the policy and the client token it is given
// and sends its requests as SOAP 1.1 through SoapHttpClientProtocol; the policy assertions and the username token.
using System.Web.Services.Protocols;
using Microsoft.Web.Services3.Design;
using Microsoft.Web.Services3.Security.Tokens;

namespace Microsoft.Web.Services3
{
    public class WebServicesClientProtocol : SoapHttpClientProtocol
    {
        private Policy policy;
        private SecurityToken clientCredential;

        public void SetPolicy(Policy policy)
        {
            this.policy = policy;
        }

        public void SetClientCredential<TSecurityToken>(TSecurityToken clientToken) where TSecurityToken : SecurityToken
        {
            this.clientCredential = clientToken;
        }
    }
}

namespace Microsoft.Web.Services3.Design
{
    public abstract class PolicyAssertion
    {
    }

    public class UsernameOverTransportAssertion : PolicyAssertion
    {
    }

    public class RequireActionHeaderAssertion : PolicyAssertion
    {
    }

    public class Policy
    {
        private readonly PolicyAssertion[] assertions;

        public Policy(PolicyAssertion[] assertions)
        {
            this.assertions = assertions;
        }
    }
}

namespace Microsoft.Web.Services3.Security.Tokens
{
    public enum PasswordOption
    {
        SendHashed
    }

    public abstract class SecurityToken
    {
    }

    public class UsernameToken : SecurityToken
    {
        private readonly string username;
        private readonly string password;
        private readonly PasswordOption passwordOption;

        public UsernameToken(string username, string password, PasswordOption passwordOption)
        {
            this.username = username;
            this.password = password;
            this.passwordOption = passwordOption;
        }
    }
}
