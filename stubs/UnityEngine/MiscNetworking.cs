// Stand-in for UnityEngine.Networking's UnityWebRequest, WWWForm and AsyncOperation (engine not available
// here): a form POST sent with HttpClient when the request is sent; plus the namespaces
// UnityEngine.ParticleSystemJobs and UnityEngine.Serialization, which scripts import without using a type.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction { }

    public class WWWForm
    {
        // Unity returns a fresh copy each time, so adding to it changes nothing.
        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        readonly string url;

        UnityWebRequest(string url) { this.url = url; }

        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;

        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri);

        // Runs to completion here, so the returned operation is already done.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                if (Application.internetReachability == NetworkReachability.NotReachable) throw new HttpRequestException("Cannot resolve destination host");
                using var http = new HttpClient();
                var response = http.PostAsync(url, new FormUrlEncodedContent(new Dictionary<string, string>())).Result;
                responseCode = (long)response.StatusCode;
                if (isHttpError) error = $"HTTP/1.1 {responseCode} {response.ReasonPhrase}";
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.GetBaseException().Message;
            }
            return new UnityWebRequestAsyncOperation();
        }

        public void Dispose() { }
    }
}

namespace UnityEngine.ParticleSystemJobs
{
    internal static class NamespaceAnchor { }
}

namespace UnityEngine.Serialization
{
    internal static class NamespaceAnchor { }
}
