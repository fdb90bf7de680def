/*
 * Signs users in against an Amazon Cognito user pool and maps them to local XAF users. XAF hands
 * in the typed credentials through SetLogonParameters and then calls Authenticate. Authenticate
 * checks the password with Cognito's SRP flow and, on success, returns the local
 * PermissionPolicyUser of that name. When no such user exists it creates one with the Default
 * role. The local password is never checked; Cognito alone decides.
 */
using System.Security.Cryptography;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.BaseImpl.PermissionPolicy;
using System.Security.Policy;
using Amazon;
using Amazon.CognitoIdentityProvider;
using Amazon.Extensions.CognitoAuthentication;
using System;
using Amazon.Runtime;

namespace RENTEVEL.Module
{
    public class CustomAuthentication : AuthenticationBase, IAuthenticationStandard
    {
        private static RegionEndpoint Region = RegionEndpoint.APSoutheast1;
        
        private const string AppClient = "YOUR_APP_CLIENT_ID";
        private const string AppClientSecret = "YOUR_APP_CLIENT_SECRET";

        private const string PoolID = "YOUR_USER_POOL_ID";

        private AuthenticationStandardLogonParameters _authentication = new AuthenticationStandardLogonParameters();

        public CustomAuthentication()
        {

        }

        public override void Logoff()
        {
            base.Logoff();
        }

        /// <summary>
        /// Blanks the held password so the parameters object no longer carries it after logon.
        /// </summary>
        public override void ClearSecuredLogonParameters()
        {
            _authentication.Password = "";
            base.ClearSecuredLogonParameters();
        }

        /// <summary>
        /// The user is looked up before the Cognito call but used only after it passes. A new user
        /// gets an empty local password and the Default role, and is committed at once so the
        /// returned object is saved.
        /// </summary>
        public override object Authenticate(IObjectSpace objectSpace)
        {
            OperandValue[] parameters;

            CriteriaOperator criteriaOperator = CriteriaOperator.Parse(
                "[UserName] = ?", out parameters);
            // The user name goes in as a criteria parameter rather than being spliced into the
            // criteria text.
            parameters[0].Value = _authentication.UserName;

            PermissionPolicyUser user = objectSpace.FindObject<PermissionPolicyUser>(criteriaOperator);
            // .Result blocks until the sign-in finishes; the ConfigureAwait(false) inside lets it
            // finish without the caller's synchronization context.
            if (!SignInAmazonCognito(_authentication.UserName, _authentication.Password).Result)
            {
                throw new AuthenticationException(_authentication.UserName, "User Or Password mismatch.");
            }
            if (user == null)
            {
                PermissionPolicyRole defaultRole = objectSpace.FindObject<PermissionPolicyRole>(new BinaryOperator("Name", "Default"));

                user = objectSpace.CreateObject<PermissionPolicyUser>();
                user.UserName = _authentication.UserName;
                user.SetPassword("");
                user.Roles.Add(defaultRole);
                objectSpace.CommitChanges(); 
            }
            return user;
        }

        /// <summary>
        /// Returns true whenever the SRP start completes without throwing, whatever challenge the
        /// response carries. It returns false on any exception, whether wrong credentials or a
        /// network failure. Anonymous AWS credentials are used, so only the pool's app client and
        /// secret identify the caller.
        /// </summary>
        private async static System.Threading.Tasks.Task<bool> SignInAmazonCognito(string userName, string password)
        {
            var provider = new Amazon.CognitoIdentityProvider.AmazonCognitoIdentityProviderClient(new Amazon.Runtime.AnonymousAWSCredentials(), Region);
            var userPool = new CognitoUserPool(PoolID, AppClient, provider, AppClientSecret);
            var cognitoUser =
              new CognitoUser(userName, AppClient, userPool, provider, AppClientSecret);
           

            InitiateSrpAuthRequest authRequest = new InitiateSrpAuthRequest()
            {
                Password = password
            };

            try
            {
                AuthFlowResponse context = await cognitoUser.StartWithSrpAuthAsync(authRequest).ConfigureAwait(false);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if XAF passes any other parameter type.
        /// </summary>
        public override void SetLogonParameters(object logonParameters)
        {
            _authentication = (AuthenticationStandardLogonParameters)logonParameters;
        }

        /// <summary>
        /// Registers the parameters type so XAF can build the logon view from it.
        /// </summary>
        public override System.Collections.Generic.IList<System.Type> GetBusinessClasses()
        {
            return new[] { typeof(AuthenticationStandardLogonParameters) };
        }

        public override bool AskLogonParametersViaUI
        {
            get { return true; }
        }

        public override object LogonParameters
        {
            get { return _authentication; }
        }

        public override bool IsLogoffEnabled
        {
            get { return true; }
        }
    }
}
