/*
 * Stand-in for the Slack.Webhooks package (not served here): posts a message as Slack's
 * incoming-webhook JSON to the webhook address.
 */
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace Slack.Webhooks
{
    public class SlackClient
    {
        private readonly string webhookUrl;

        public SlackClient(string webhookUrl)
        {
            this.webhookUrl = webhookUrl;
        }

        // True when the webhook answers "ok", as Slack does for an accepted message; false when
        // it answers anything else or cannot be reached.
        public bool Post(SlackMessage slackMessage)
        {
            string json = JsonConvert.SerializeObject(slackMessage, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    return client.UploadString(webhookUrl, json) == "ok";
                }
            }
            catch (WebException)
            {
                return false;
            }
        }
    }
}
