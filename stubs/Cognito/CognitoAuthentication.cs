/*
 * Stand-in for Amazon.Extensions.CognitoAuthentication (not served here): a user of a user pool
 * starts a sign-in with a password; the stand-in service client checks it at once, with no SRP
 * exchange.
 */
using System.Threading.Tasks;
using Amazon.CognitoIdentityProvider;

namespace Amazon.Extensions.CognitoAuthentication
{
    public class CognitoUserPool
    {
        public CognitoUserPool(string poolID, string clientID, AmazonCognitoIdentityProviderClient provider, string clientSecret)
        {
        }
    }

    public class CognitoUser
    {
        private readonly string userName;
        private readonly AmazonCognitoIdentityProviderClient provider;

        public CognitoUser(string userID, string clientID, CognitoUserPool pool, AmazonCognitoIdentityProviderClient provider, string clientSecret)
        {
            userName = userID;
            this.provider = provider;
        }

        // Completes when the service accepts the user name and password; faults with the
        // service's exception when it refuses them.
        public Task<AuthFlowResponse> StartWithSrpAuthAsync(InitiateSrpAuthRequest srpRequest)
        {
            return Task.Run(() =>
            {
                provider.SignIn(userName, srpRequest.Password);
                return new AuthFlowResponse();
            });
        }
    }

    public class InitiateSrpAuthRequest
    {
        public string Password { get; set; }
    }

    // The outcome of a sign-in; the callers read nothing from it.
    public class AuthFlowResponse
    {
    }
}
