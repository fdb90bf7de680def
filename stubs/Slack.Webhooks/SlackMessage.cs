/*
 * Stand-in for the Slack.Webhooks package (not served here): the message, attachment and field
 * shapes of Slack's incoming-webhook JSON, with Slack's snake_case names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Slack.Webhooks
{
    /// <summary>
    /// Only attachments are carried here; the Slack.Webhooks SlackMessage also has top-level
    /// properties such as Text, Channel and Username, which this stub cannot send.
    /// </summary>
    public class SlackMessage
    {
        [JsonProperty("attachments")]
        public List<SlackAttachment> Attachments { get; set; }
    }

    public class SlackAttachment
    {
        [JsonProperty("pretext")]
        public string Pretext { get; set; }

        [JsonProperty("author_name")]
        public string AuthorName { get; set; }

        [JsonProperty("author_link")]
        public string AuthorLink { get; set; }

        [JsonProperty("author_icon")]
        public string AuthorIcon { get; set; }

        [JsonProperty("color")]
        public string Color { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("fields")]
        public List<SlackField> Fields { get; set; }

        [JsonProperty("footer")]
        public string Footer { get; set; }

        [JsonProperty("footer_icon")]
        public string FooterIcon { get; set; }

        // Unix time in seconds.
        [JsonProperty("ts")]
        public int? Timestamp { get; set; }
    }

    public class SlackField
    {
        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }

        [JsonProperty("short")]
        public bool Short { get; set; }
    }
}
