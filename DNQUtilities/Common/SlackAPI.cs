/*
 * Slack webhook addresses the application posts to, taken from the settings.
 */
namespace DNQUtilities.Common
{
    public static class SlackAPI
    {
        // The webhook of the channel that receives the application's error reports.
        public static string UrlWebhookChannelAppDebug()
        {
            return Settings.Get("SlackWebhookAppDebug", "");
        }
    }
}
