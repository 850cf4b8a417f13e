// Stand-in for the service's endpoint and the receiving computer (neither can be had here): a
// small HTTPS server on localhost that makes one connection id and key, shows the receiver link a
// computer would show as a QR code, and prints the login and password the phone sends for it.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace CalteRix.Endpoint
{
    public sealed class EndpointServer : IAsyncDisposable
    {
        private readonly WebApplication _app;
        private readonly string _connectionId = Guid.NewGuid().ToString("N");
        private readonly byte[] _key = RandomNumberGenerator.GetBytes(32);

        private EndpointServer(int port)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.ConfigureKestrel(options =>
                options.Listen(IPAddress.Loopback, port, listen => listen.UseHttps(TrustedCertificate())));

            _app = builder.Build();
            _app.MapPost("/api/send", Receive);
        }

        /// <summary>
        /// Host and port for SettingsService.DefaultEndpointHost.
        /// </summary>
        public string Host { get; private set; }

        /// <summary>
        /// Starts on the port; 0 takes a free one.
        /// </summary>
        public static async Task<EndpointServer> StartAsync(int port)
        {
            var server = new EndpointServer(port);
            await server._app.StartAsync();
            server.Host = $"localhost:{new Uri(server._app.Urls.First()).Port}";
            return server;
        }

        /// <summary>
        /// The link the receiving computer shows, for the site it wants to log in to.
        /// </summary>
        public string ReceiverLink(string site) =>
            $"ezl://send/{_connectionId}?key={Uri.EscapeDataString(Convert.ToBase64String(_key))}&target={site}";

        public ValueTask DisposeAsync() => _app.DisposeAsync();

        private async Task<IResult> Receive(HttpRequest request)
        {
            if (request.Query["id"] != _connectionId)
                return Results.NotFound();

            var body = JsonSerializer.Deserialize<string>(await new StreamReader(request.Body).ReadToEndAsync());
            var data = Convert.FromBase64String(body);

            using var aes = Aes.Create();
            aes.Key = _key;
            var plaintext = aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16), PaddingMode.PKCS7);
            var credential = JsonSerializer.Deserialize<JsonElement>(plaintext);

            Console.WriteLine($"Received login '{credential.GetProperty("Login")}' and password '{credential.GetProperty("Password")}'");
            return Results.Ok();
        }

        /// <summary>
        /// A certificate for localhost from a self-signed authority that is trusted for the
        /// current user; both are made once.
        /// </summary>
        private static X509Certificate2 TrustedCertificate()
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".calterix-endpoint", "localhost.pfx");
            if (File.Exists(path))
                return X509CertificateLoader.LoadPkcs12FromFile(path, null);

            using var authorityKey = RSA.Create(2048);
            var authorityRequest = new CertificateRequest("CN=CalteRix endpoint stand-in", authorityKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            authorityRequest.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            authorityRequest.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign, true));
            using var authority = authorityRequest.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));

            using var key = RSA.Create(2048);
            var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            names.AddDnsName("localhost");
            request.CertificateExtensions.Add(names.Build());
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
            using var certificate = request.Create(authority, DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(2), RandomNumberGenerator.GetBytes(8));

            using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                store.Add(X509CertificateLoader.LoadCertificate(authority.RawData));
            }

            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, certificate.CopyWithPrivateKey(key).Export(X509ContentType.Pfx));
            return X509CertificateLoader.LoadPkcs12FromFile(path, null);
        }
    }
}
