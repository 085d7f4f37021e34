// Stand-in web server for the outside servers the libraries call (backend API, licence service, Paddle,
// fixer.io, media sites, time service ...). It answers only from files in its input folder, refuses every
// licence request and records each request. Listens on 127.0.0.1 over a TcpListener; plain-http proxy
// requests (absolute URI, as Mono sends them under http_proxy) are served from the same folder, and so
// are https requests sent through it as a proxy (https_proxy): it answers CONNECT and speaks TLS with the
// certificate that make-cert.sh makes (STANDIN_CERT_DIR, else ~/.standin).
// Mono's http_proxy also catches requests to 127.0.0.1: set no_proxy=127.0.0.1,localhost alongside it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace StandIn
{
    public sealed class RecordedRequest
    {
        public string Method;
        public string Host;
        public string Path;
        public string Query;
        public string Body;
        public IDictionary<string, string> Headers;
    }

    public sealed class StandInServer : IDisposable
    {
        private const string RefusedLicence = "{\"isActive\":false}";
        private static readonly string[] LicencePaths = { "license/getStatusByDeviceGuid", "license/activateLicense" };

        private readonly string _folder;
        private readonly TcpListener _listener;
        private readonly List<RecordedRequest> _requests = new List<RecordedRequest>();
        private static readonly Lazy<X509Certificate2> Certificate = new Lazy<X509Certificate2>(LoadCertificate);

        public StandInServer(string inputFolder, int port = 0)
        {
            _folder = Path.GetFullPath(inputFolder);
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            BaseUrl = "http://127.0.0.1:" + Port + "/";
            Task.Run(AcceptLoopAsync);
        }

        public int Port { get; }

        public string BaseUrl { get; }

        public IReadOnlyList<RecordedRequest> Requests
        {
            get { lock (_requests) return _requests.ToArray(); }
        }

        public void Dispose() => _listener.Stop();

        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: mono StandInServer.exe <inputFolder> [port]");
                Environment.Exit(2);
            }
            var server = new StandInServer(args[0], args.Length > 1 ? int.Parse(args[1], CultureInfo.InvariantCulture) : 0);
            Console.WriteLine("Serving " + server._folder + " on " + server.BaseUrl);
            Thread.Sleep(Timeout.Infinite);
        }

        private async Task AcceptLoopAsync()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return; // stopped
                }
                var _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                Serve(client.GetStream(), null);
            }
        }

        /// <summary>
        /// Only one request is served per connection, which is then closed, though HTTP/1.1 lets a
        /// client send more on the same connection. The Connection: close header of each response
        /// tells the client so.
        /// </summary>
        private void Serve(Stream connection, string tunnelHost)
        {
            using (var stream = new BufferedStream(connection))
            {
                try
                {
                    var requestLine = ReadLine(stream);
                    if (string.IsNullOrEmpty(requestLine))
                    {
                        return;
                    }
                    var parts = requestLine.Split(' ');
                    if (parts[0] == "CONNECT" && parts.Length > 1)
                    {
                        while (!string.IsNullOrEmpty(ReadLine(stream)))
                        {
                        }
                        Write(stream, "HTTP/1.1 200 Connection established\r\n\r\n");
                        var tls = new SslStream(stream);
                        // Only TLS 1.2 is offered, and no client certificate is asked for.
                        tls.AuthenticateAsServer(Certificate.Value, false, System.Security.Authentication.SslProtocols.Tls12, false);
                        Serve(tls, parts[1].Split(':')[0]);
                        return;
                    }
                    if (tunnelHost != null && parts.Length > 1 && parts[1].StartsWith("/", StringComparison.Ordinal))
                    {
                        parts[1] = "https://" + tunnelHost + parts[1];
                    }
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    string line;
                    while (!string.IsNullOrEmpty(line = ReadLine(stream)))
                    {
                        var colon = line.IndexOf(':');
                        if (colon > 0)
                        {
                            var name = line.Substring(0, colon).Trim();
                            var value = line.Substring(colon + 1).Trim();
                            headers[name] = headers.TryGetValue(name, out var previous) ? previous + ", " + value : value;
                        }
                    }
                    if (headers.TryGetValue("Expect", out var expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                    {
                        Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
                    }
                    var body = Encoding.UTF8.GetString(ReadBody(stream, headers));
                    var response = Answer(parts[0], parts.Length > 1 ? parts[1] : "/", headers, body);
                    stream.Write(response, 0, response.Length);
                    stream.Flush();
                }
                catch (Exception e) when (e is IOException || e is System.Security.Authentication.AuthenticationException)
                {
                    // the client went away
                }
            }
        }

        private byte[] Answer(string method, string target, Dictionary<string, string> headers, string body)
        {
            headers.TryGetValue("Host", out var host);
            var keyPrefix = "";
            var fileFolder = _folder;
            if ((target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || target.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                && Uri.TryCreate(target, UriKind.Absolute, out var absolute))
            {
                host = host ?? absolute.Authority;
                target = absolute.PathAndQuery;
                // A proxied request to this server itself is served as a direct one.
                if (!(absolute.IsLoopback && absolute.Port == Port))
                {
                    keyPrefix = absolute.Scheme + "://" + absolute.Authority;
                    fileFolder = Path.Combine(_folder, absolute.Host);
                }
            }
            var q = target.IndexOf('?');
            var path = q < 0 ? target : target.Substring(0, q);
            var query = q < 0 ? "" : target.Substring(q + 1);
            lock (_requests)
            {
                _requests.Add(new RecordedRequest { Method = method, Host = host, Path = path, Query = query, Body = body, Headers = headers });
            }
            Console.WriteLine(method + " " + keyPrefix + target);

            if (LicencePaths.Any(p => path.EndsWith(p, StringComparison.OrdinalIgnoreCase)))
            {
                return Response(200, "OK", "application/json", Encoding.UTF8.GetBytes(RefusedLicence), method, null);
            }

            var status = 200;
            string file = null, location = null, contentType = null;
            var route = FindRoute(method, keyPrefix + path, query);
            if (route != null)
            {
                if (route.Type == JTokenType.String)
                {
                    file = (string)route;
                }
                else
                {
                    file = (string)route["file"];
                    status = (int?)route["status"] ?? 200;
                    location = (string)route["location"];
                    contentType = (string)route["contentType"];
                }
                file = file == null ? null : Path.Combine(_folder, file);
            }
            else
            {
                file = Path.Combine(fileFolder, Uri.UnescapeDataString(path.TrimStart('/')));
            }

            byte[] content = new byte[0];
            if (file != null)
            {
                var full = Path.GetFullPath(file);
                if (!full.StartsWith(_folder, StringComparison.Ordinal) || !File.Exists(full))
                {
                    return Response(404, "Not Found", "text/plain", Encoding.UTF8.GetBytes("not found"), method, null);
                }
                content = File.ReadAllBytes(full);
                contentType = contentType ?? ContentTypeOf(full);
            }
            else if (route == null)
            {
                return Response(404, "Not Found", "text/plain", Encoding.UTF8.GetBytes("not found"), method, null);
            }

            var extra = new StringBuilder();
            if (location != null)
            {
                extra.Append("Location: ").Append(location).Append("\r\n");
            }
            if (file != null && status == 200)
            {
                extra.Append("Accept-Ranges: bytes\r\n");
                if (headers.TryGetValue("Range", out var range))
                {
                    if (!TryParseRange(range, content.Length, out var from, out var to))
                    {
                        extra.Append("Content-Range: bytes */").Append(content.Length).Append("\r\n");
                        return Response(416, "Range Not Satisfiable", "text/plain", new byte[0], method, extra.ToString());
                    }
                    extra.Append("Content-Range: bytes ").Append(from).Append('-').Append(to).Append('/').Append(content.Length).Append("\r\n");
                    var slice = new byte[to - from + 1];
                    Array.Copy(content, from, slice, 0, slice.Length);
                    return Response(206, "Partial Content", contentType, slice, method, extra.ToString());
                }
            }
            return Response(status, ((HttpStatusCode)status).ToString(), contentType ?? "application/octet-stream", content, method, extra.ToString());
        }

        private static X509Certificate2 LoadCertificate()
        {
            var folder = Environment.GetEnvironmentVariable("STANDIN_CERT_DIR");
            folder = string.IsNullOrEmpty(folder) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".standin") : folder;
            var pfx = Path.Combine(folder, "stand-in.pfx");
            if (!File.Exists(pfx))
            {
                var script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "make-cert.sh");
                using (var process = Process.Start(new ProcessStartInfo("bash", "\"" + script + "\" \"" + folder + "\"") { UseShellExecute = false }))
                {
                    process.WaitForExit();
                }
            }
            return new X509Certificate2(pfx, "");
        }

        private JToken FindRoute(string method, string path, string query)
        {
            var routesFile = Path.Combine(_folder, "routes.json");
            if (!File.Exists(routesFile))
            {
                return null;
            }
            var routes = JObject.Parse(File.ReadAllText(routesFile));
            var keys = query.Length > 0
                ? new[] { method + " " + path + "?" + query, path + "?" + query, method + " " + path, path }
                : new[] { method + " " + path, path };
            return keys.Select(k => routes[k]).FirstOrDefault(t => t != null);
        }

        private static bool TryParseRange(string range, long length, out long from, out long to)
        {
            from = 0;
            to = length - 1;
            if (!range.StartsWith("bytes=", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            // Only the first range of a multi-range request is served, where a full server may
            // answer with multipart/byteranges.
            var bounds = range.Substring(6).Split(',')[0].Split('-');
            if (bounds.Length != 2)
            {
                return false;
            }
            if (!long.TryParse(bounds[0], out from))
            {
                return false;
            }
            if (long.TryParse(bounds[1], out var last))
            {
                to = Math.Min(last, length - 1);
            }
            return from <= to && from < length;
        }

        private static string ContentTypeOf(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".json": return "application/json";
                case ".html": return "text/html";
                case ".js": return "text/javascript";
                default: return "application/octet-stream";
            }
        }

        private static byte[] Response(int status, string reason, string contentType, byte[] content, string method, string extraHeaders)
        {
            var head = "HTTP/1.1 " + status + " " + reason + "\r\n"
                       + "Content-Type: " + contentType + "\r\n"
                       + "Content-Length: " + content.Length + "\r\n"
                       + (extraHeaders ?? "")
                       + "Connection: close\r\n\r\n";
            var headBytes = Encoding.ASCII.GetBytes(head);
            if (method == "HEAD")
            {
                return headBytes;
            }
            var all = new byte[headBytes.Length + content.Length];
            headBytes.CopyTo(all, 0);
            content.CopyTo(all, headBytes.Length);
            return all;
        }

        private static byte[] ReadBody(Stream stream, Dictionary<string, string> headers)
        {
            var body = new MemoryStream();
            if (headers.TryGetValue("Transfer-Encoding", out var encoding) && encoding.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                int size;
                while ((size = int.Parse(ReadLine(stream).Split(';')[0].Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture)) > 0)
                {
                    Copy(stream, body, size);
                    ReadLine(stream);
                }
                // Trailer fields after the last chunk are read and dropped.
                while (!string.IsNullOrEmpty(ReadLine(stream)))
                {
                }
            }
            else if (headers.TryGetValue("Content-Length", out var length))
            {
                Copy(stream, body, long.Parse(length, CultureInfo.InvariantCulture));
            }
            return body.ToArray();
        }

        private static void Copy(Stream from, Stream to, long count)
        {
            var buffer = new byte[8192];
            while (count > 0)
            {
                var read = from.Read(buffer, 0, (int)Math.Min(buffer.Length, count));
                if (read <= 0)
                {
                    throw new IOException("body cut short");
                }
                to.Write(buffer, 0, read);
                count -= read;
            }
        }

        private static string ReadLine(Stream stream)
        {
            var bytes = new List<byte>();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
            {
                bytes.Add((byte)b);
            }
            if (b < 0 && bytes.Count == 0)
            {
                return null;
            }
            return Encoding.UTF8.GetString(bytes.ToArray()).TrimEnd('\r');
        }

        private static void Write(Stream stream, string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }
    }
}
