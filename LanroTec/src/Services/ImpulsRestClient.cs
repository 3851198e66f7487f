using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LanroTec.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LanroTec.Services
{
    /// <summary>
    /// Client of the Impuls content server. The server's address is read from the setting
    /// IMPULS_BASE_URL.
    /// </summary>
    public class ImpulsRestClient
    {
        static readonly HttpClient client = new HttpClient();

        public static string BaseUrl => Environment.GetEnvironmentVariable("IMPULS_BASE_URL") ?? "http://localhost:5080";

        /// <summary>
        /// Changes whenever the server's content changes.
        /// </summary>
        public async Task<string> GetDataVersionAsync() => (string)(await GetAsync<JObject>("api/version"))["Version"];

        public Task<List<ImpulsObject>> GetObjectsAsync() => GetAsync<List<ImpulsObject>>("api/objects");

        /// <summary>
        /// The object with its pictures, references and videos; null when the server does not know it.
        /// </summary>
        public Task<ImpulsObject> GetObjectAsync(string id) => GetAsync<ImpulsObject>("api/objects/" + Uri.EscapeDataString(id));

        /// <summary>
        /// All tours with their stations.
        /// </summary>
        public Task<List<ImpulsTour>> GetToursAsync() => GetAsync<List<ImpulsTour>>("api/tours");

        public Task<List<ImpulsWebview>> GetWebviewsAsync() => GetAsync<List<ImpulsWebview>>("api/webviews");

        /// <summary>
        /// All audio items with their pictures.
        /// </summary>
        public Task<List<ImpulsMediaAudio>> GetAudiosAsync() => GetAsync<List<ImpulsMediaAudio>>("api/audios");

        /// <summary>
        /// Writes the file at url to targetFile, reporting the bytes of each chunk.
        /// </summary>
        public async Task DownloadAsync(string url, string targetFile, IProgress<int> progress, CancellationToken token)
        {
            using (var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, token))
            {
                response.EnsureSuccessStatusCode();
                using (var source = await response.Content.ReadAsStreamAsync())
                using (var target = File.Create(targetFile))
                {
                    var buffer = new byte[81920];
                    int read;
                    while ((read = await source.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                    {
                        await target.WriteAsync(buffer, 0, read, token);
                        progress?.Report(read);
                    }
                }
            }
        }

        async Task<T> GetAsync<T>(string relPath) where T : class
        {
            using (var response = await client.GetAsync(relPath.AddBaseUrl()))
            {
                if (response.StatusCode == HttpStatusCode.NotFound)
                    return null;
                response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
            }
        }
    }

    public static class UrlExtensions
    {
        /// <summary>
        /// Turns a path relative to the content server into its URL; null stays null and a URL
        /// stays as it is.
        /// </summary>
        public static string AddBaseUrl(this string relPath)
        {
            if (string.IsNullOrEmpty(relPath) || Uri.IsWellFormedUriString(relPath, UriKind.Absolute))
                return relPath;
            return ImpulsRestClient.BaseUrl.TrimEnd('/') + "/" + relPath.TrimStart('/');
        }
    }
}
