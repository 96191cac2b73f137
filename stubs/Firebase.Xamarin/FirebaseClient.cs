// Replacement for the Firebase.Xamarin client: writes JSON to a Realtime Database over its REST API.
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Firebase.Xamarin.Database
{
    public class FirebaseClient
    {
        internal readonly string BaseUrl;
        public FirebaseClient(string baseUrl) { BaseUrl = baseUrl.TrimEnd('/'); }
    }
}

namespace Firebase.Xamarin.Database.Query
{
    public class ChildQuery
    {
        readonly string url;
        internal ChildQuery(string url) { this.url = url; }

        public async Task PutAsync(object data)
        {
            using (var http = new HttpClient())
            using (var response = await http.PutAsync(url, new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json")))
                response.EnsureSuccessStatusCode();
        }
    }

    public static class QueryExtensions
    {
        public static ChildQuery Child(this FirebaseClient client, string path)
        {
            path = path.Trim('/');
            // The URL never gets an auth parameter, unlike the library, which can add a token
            // taken from its client options.
            return new ChildQuery(client.BaseUrl + (path == "" ? "" : "/" + path) + "/.json");
        }
    }
}
