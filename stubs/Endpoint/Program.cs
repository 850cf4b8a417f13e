// Runs the endpoint stand-in: dotnet run --project stubs/Endpoint -- [port] [site]
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CalteRix.Endpoint
{
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 5443;
            var site = args.Length > 1 ? args[1] : "example.com";

            await using var server = await EndpointServer.StartAsync(port);
            Console.WriteLine($"Endpoint host: {server.Host}");
            Console.WriteLine($"Receiver link: {server.ReceiverLink(site)}");

            using var stop = new CancellationTokenSource();
            Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Cancel(); };
            await Task.Delay(Timeout.Infinite, stop.Token).ContinueWith(_ => { });
        }
    }
}
