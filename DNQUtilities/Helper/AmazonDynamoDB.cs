/*
 * Keeps one item per record in a DynamoDB table whose hash key is the string attribute Id. The
 * endpoint (DynamoDBServiceUrl, empty for the ap-southeast-1 region endpoint) and the access keys
 * (AWSAccessKey, AWSSecretKey) are settings.
 */
using System.Collections.Generic;
using Amazon;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DocumentModel;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime;

namespace DNQUtilities.Helper
{
    public class AmazonDynamoDB
    {
        public const string HashKey = "Id";

        private readonly string tableName;

        public AmazonDynamoDB(string tableName)
        {
            this.tableName = tableName;
        }

        // True when an item with this id exists and its Oid attribute equals oid.
        public bool CheckExistBook(string id, string oid)
        {
            using (AmazonDynamoDBClient client = CreateClient())
            {
                GetItemResponse response = client.GetItem(new GetItemRequest
                {
                    TableName = tableName,
                    Key = Key(id),
                    ConsistentRead = true
                });
                AttributeValue value;
                return response.Item != null && response.Item.TryGetValue("Oid", out value) && value.S == oid;
            }
        }

        // Writes the item's attributes on the item with this id, keeping its other attributes.
        public void UpdateItemStringID(string id, Document item)
        {
            Dictionary<string, AttributeValueUpdate> updates = new Dictionary<string, AttributeValueUpdate>();
            foreach (KeyValuePair<string, AttributeValue> attribute in item.ToAttributeMap())
            {
                if (attribute.Key != HashKey)
                {
                    updates[attribute.Key] = new AttributeValueUpdate(attribute.Value, AttributeAction.PUT);
                }
            }
            using (AmazonDynamoDBClient client = CreateClient())
            {
                client.UpdateItem(new UpdateItemRequest
                {
                    TableName = tableName,
                    Key = Key(id),
                    AttributeUpdates = updates
                });
            }
        }

        // Puts the item under this id, replacing any item that has it.
        public void CreateItemStringID(string id, Document item)
        {
            Dictionary<string, AttributeValue> attributes = item.ToAttributeMap();
            attributes[HashKey] = new AttributeValue { S = id };
            using (AmazonDynamoDBClient client = CreateClient())
            {
                client.PutItem(new PutItemRequest
                {
                    TableName = tableName,
                    Item = attributes
                });
            }
        }

        private static Dictionary<string, AttributeValue> Key(string id)
        {
            return new Dictionary<string, AttributeValue> { { HashKey, new AttributeValue { S = id } } };
        }

        private static AmazonDynamoDBClient CreateClient()
        {
            AmazonDynamoDBConfig config = new AmazonDynamoDBConfig();
            string serviceUrl = Settings.Get("DynamoDBServiceUrl", "");
            if (serviceUrl.Length == 0)
            {
                config.RegionEndpoint = RegionEndpoint.APSoutheast1;
            }
            else
            {
                config.ServiceURL = serviceUrl;
                config.AuthenticationRegion = RegionEndpoint.APSoutheast1.SystemName;
            }
            BasicAWSCredentials credentials = new BasicAWSCredentials(Settings.Get("AWSAccessKey", "local"), Settings.Get("AWSSecretKey", "local"));
            return new AmazonDynamoDBClient(credentials, config);
        }
    }
}
