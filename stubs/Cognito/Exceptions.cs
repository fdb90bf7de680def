/*
 * Stand-in for the Amazon Cognito user pool service's errors (AWSSDK.CognitoIdentityProvider, not
 * served here): the two a sign-in with a wrong password or an unknown user throws.
 */
using Amazon.Runtime;

namespace Amazon.CognitoIdentityProvider.Model
{
    public class NotAuthorizedException : AmazonServiceException
    {
        public NotAuthorizedException(string message)
            : base(message)
        {
        }
    }

    public class UserNotFoundException : AmazonServiceException
    {
        public UserNotFoundException(string message)
            : base(message)
        {
        }
    }
}
