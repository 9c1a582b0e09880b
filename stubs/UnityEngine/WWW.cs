// Stand-in for the Unity engine's WWW and WWWForm. WWW is a real GET: file:// addresses read the file,
// other addresses are fetched with HttpClient in the background; a coroutine can `yield return` it and
// goes on once it is done, with `text` or `error` set. WWWForm keeps its fields (stand-in-only `fields`:
// a string or the bytes of each field); it is not encoded or sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        private static readonly HttpClient client = new HttpClient();
        private volatile bool done;

        public string text { get; private set; }
        public string error { get; private set; }

        public override bool keepWaiting
        {
            get { return !done; }
        }

        public WWW(string url)
        {
            text = "";
            if (url.StartsWith("file://"))
            {
                string path = Uri.UnescapeDataString(url.Substring("file://".Length));
                try
                {
                    text = File.ReadAllText(path);
                }
                catch (Exception)
                {
                    error = "Couldn't open file " + path;
                }
                done = true;
                return;
            }
            Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage response = await client.GetAsync(url);
                    text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
                done = true;
            });
        }
    }

    public class WWWForm
    {
        public Dictionary<string, object> fields = new Dictionary<string, object>();

        public void AddField(string fieldName, string value)
        {
            fields[fieldName] = value;
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName)
        {
            fields[fieldName] = contents;
        }
    }
}
