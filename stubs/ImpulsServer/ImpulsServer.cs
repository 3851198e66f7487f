// Stand-in for the Impuls content server, the app's backend: a small HTTP server on 127.0.0.1
// that serves the API ImpulsRestClient calls from the JSON and media files of its data folder.
// The sizes it reports are those of the files, and its data version changes with the files.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace ImpulsServer
{
    public sealed class ContentServer : IDisposable
    {
        static readonly string[] DetailMembers = { "Images", "References", "Videos" };

        readonly HttpListener listener = new HttpListener();
        readonly string dataFolder;

        public ContentServer(string dataFolder, int port)
        {
            this.dataFolder = Path.GetFullPath(dataFolder);
            BaseUrl = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(BaseUrl);
        }

        public string BaseUrl { get; }

        /// <summary>The data folder that ships with the server.</summary>
        public static string DefaultDataFolder => Path.Combine(AppContext.BaseDirectory, "data");

        public void Start()
        {
            listener.Start();
            Task.Run(AcceptLoop);
        }

        public void Dispose() => listener.Close();

        async Task AcceptLoop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath.Trim('/');
            try
            {
                if (path == "api/version")
                    WriteJson(context, new JsonObject { ["Version"] = DataVersion() });
                else if (path == "api/objects")
                    WriteJson(context, new JsonArray(ReadList("objects.json").Select(o => (JsonNode)WithoutDetails(o)).ToArray()));
                else if (path.StartsWith("api/objects/"))
                {
                    var id = Uri.UnescapeDataString(path.Substring("api/objects/".Length));
                    var found = ReadList("objects.json").FirstOrDefault(o => (string)o["Id"] == id);
                    if (found == null)
                        context.Response.StatusCode = 404;
                    else
                        WriteJson(context, found);
                }
                else if (path == "api/tours")
                    WriteJson(context, ReadJson("tours.json"));
                else if (path == "api/webviews")
                    WriteJson(context, ReadJson("webviews.json"));
                else if (path == "api/audios")
                    WriteJson(context, ReadJson("audios.json"));
                else if (path.StartsWith("media/") && File.Exists(MediaPath(path)))
                    WriteFile(context, MediaPath(path));
                else
                    context.Response.StatusCode = 404;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("ImpulsServer: " + ex);
                context.Response.StatusCode = 500;
            }
            context.Response.Close();
        }

        JsonNode ReadJson(string file) => WithSizes(JsonNode.Parse(File.ReadAllText(Path.Combine(dataFolder, file))));

        JsonObject[] ReadList(string file) => ReadJson(file).AsArray().Select(o => o.AsObject()).ToArray();

        static JsonObject WithoutDetails(JsonObject impulsObject)
        {
            var copy = impulsObject.DeepClone().AsObject();
            foreach (var member in DetailMembers)
                copy.Remove(member);
            return copy;
        }

        /// <summary>Adds the file size to every entry that names a media file.</summary>
        JsonNode WithSizes(JsonNode node)
        {
            if (node is JsonArray array)
            {
                foreach (var item in array)
                    WithSizes(item);
            }
            else if (node is JsonObject obj)
            {
                if (obj["RelPath"] is JsonValue relPath)
                    obj["Size"] = FileSize((string)relPath);
                if (obj["ThumbRelPath"] is JsonValue thumbRelPath)
                    obj["ThumbSize"] = FileSize((string)thumbRelPath);
                foreach (var child in obj.Select(p => p.Value).ToList())
                    WithSizes(child);
            }
            return node;
        }

        long FileSize(string relPath)
        {
            var file = new FileInfo(MediaPath(relPath));
            return file.Exists ? file.Length : 0;
        }

        string MediaPath(string relPath)
        {
            var full = Path.GetFullPath(Path.Combine(dataFolder, relPath.TrimStart('/')));
            if (!full.StartsWith(dataFolder + Path.DirectorySeparatorChar))
                throw new UnauthorizedAccessException(relPath);
            return full;
        }

        /// <summary>A hash of the names, sizes and times of all files of the data folder.</summary>
        string DataVersion()
        {
            var files = Directory.GetFiles(dataFolder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal);
            var text = string.Join("\n", files.Select(f => new FileInfo(f)).Select(f => $"{f.FullName}|{f.Length}|{f.LastWriteTimeUtc.Ticks}"));
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text)));
        }

        static void WriteJson(HttpListenerContext context, JsonNode node)
        {
            var bytes = Encoding.UTF8.GetBytes(node.ToJsonString());
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        static void WriteFile(HttpListenerContext context, string file)
        {
            using (var stream = File.OpenRead(file))
            {
                context.Response.ContentLength64 = stream.Length;
                stream.CopyTo(context.Response.OutputStream);
            }
        }
    }
}
