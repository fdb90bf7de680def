/*
 * Stand-in for the Amazon Cognito user pool service client (AWSSDK.CognitoIdentityProvider, not
 * served here): checks a user name and password against a local user list, one user:password a
 * line, in the file named by the setting CognitoUsersFile (default users.txt, relative to the
 * current directory).
 */
using System;
using System.Configuration;
using System.IO;
using Amazon.CognitoIdentityProvider.Model;
using Amazon.Runtime;

namespace Amazon.CognitoIdentityProvider
{
    public class AmazonCognitoIdentityProviderClient
    {
        public AmazonCognitoIdentityProviderClient(AWSCredentials credentials, RegionEndpoint region)
        {
        }

        // Returns when the list holds this user with this password; throws otherwise, and when
        // the list file is missing.
        internal void SignIn(string userName, string password)
        {
            string file = ConfigurationManager.AppSettings["CognitoUsersFile"];
            if (string.IsNullOrEmpty(file))
            {
                file = "users.txt";
            }
            foreach (string line in File.ReadAllLines(Path.GetFullPath(file)))
            {
                int colon = line.IndexOf(':');
                if (colon > 0 && line.Substring(0, colon) == userName)
                {
                    if (line.Substring(colon + 1) != password)
                    {
                        throw new NotAuthorizedException("Incorrect username or password.");
                    }
                    return;
                }
            }
            throw new UserNotFoundException("User does not exist.");
        }
    }
}
