/*
 * Reads the rows of a Google Sheets spreadsheet through the Sheets API values endpoint. The base
 * address, the API key and the range are settings.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace DNQUtilities
{
    public class DocsGoogleAPI
    {
        // Returns the rows of the range, each a list of the cells' strings; an empty range gives
        // an empty list. An unknown file id makes the request throw.
        public IList<IList<object>> getKey(string fileId)
        {
            string baseAddress = Settings.Get("GoogleSheetsApiBaseAddress", "https://sheets.googleapis.com").TrimEnd('/');
            string range = Settings.Get("GoogleSheetsRange", "A2:I");
            string key = Settings.Get("GoogleSheetsApiKey", "");
            string url = baseAddress + "/v4/spreadsheets/" + Uri.EscapeDataString(fileId) + "/values/"
                + Uri.EscapeDataString(range) + "?key=" + Uri.EscapeDataString(key);
            string json;
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                json = client.DownloadString(url);
            }
            List<IList<object>> rows = new List<IList<object>>();
            JArray values = JObject.Parse(json)["values"] as JArray;
            if (values != null)
            {
                foreach (JToken row in values)
                {
                    List<object> cells = new List<object>();
                    foreach (JToken cell in row)
                    {
                        cells.Add(cell.ToString());
                    }
                    rows.Add(cells);
                }
            }
            return rows;
        }
    }
}
