/*
 * Drives the send flow end to end through the app shell: a receiver link is scanned, a credential
 * is chosen, and the tests then check the route, the captured output lines, the stored use count
 * and the transmission state. One EndpointServer, started on port 0, is held in a static field and
 * shared by every test. Each test instance's constructor resets the install, points the default
 * endpoint host at that server, starts the app, waits for the scan view and seeds two credentials.
 * Scanning and choosing can come in either order: receiver first, or credential first.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using CalteRix.Endpoint;
using CalteRix.Mobile.Enums;
using CalteRix.Mobile.Models;
using CalteRix.Mobile.Services;
using CalteRix.Mobile.ViewModels;
using SimpleOTP.Models;
using Xamarin.Forms;
using Xunit;
using static CalteRix.Mobile.Tests.AppHarness;

namespace CalteRix.Mobile.Tests
{
    public class SendTests
    {
        /// <summary>
        /// Static, so one listener on a port the OS picks serves all tests; .Result blocks type
        /// initialization until the server is started.
        /// </summary>
        private static readonly EndpointServer _endpoint = EndpointServer.StartAsync(0).Result;
        /// <summary>
        /// The password holds a dollar sign, spaces and quotes, so the asserted "Received" line
        /// shows they reach the receiver exactly as typed.
        /// </summary>
        private readonly CredentialModel _credential = new CredentialModel { Name = "Example mail", TargetResource = "example.com", Login = "alice", Password = "pa$$ \"word\"" };

        public SendTests()
        {
            FreshInstall();
            // Set between FreshInstall and Start so the app that starts reads the local server's
            // host.
            SettingsService.DefaultEndpointHost = _endpoint.Host;
            Start();
            WaitUntil(() => Location == "//ScanView");
            var store = DependencyService.Get<IDataStore<CredentialModel>>();
            // Archive's target resource differs, so a search for example.com filters it out; once
            // the search is cleared it is the second item.
            store.AddItemAsync(new CredentialModel { Name = "Archive", TargetResource = "archive.org", Password = "x" }).Wait();
            store.AddItemAsync(_credential).Wait();
        }

        [Fact]
        public void ScannedReceiverThenSwipedCredentialIsSent()
        {
            // The link names login.example.com, yet the next asserts expect the search query
            // "example.com" and only the credential whose TargetResource matches.
            Scan(_endpoint.ReceiverLink("login.example.com"));

            WaitUntil(() => Location == "//CredentialListView");
            var list = ViewModel<CredentialListViewModel>();
            Assert.Equal("example.com", list.SearchQuery);
            Assert.Equal(new[] { "Example mail" }, list.Credentials.Select(c => c.Name));

            // Single() also asserts that exactly one credential survived the filter.
            list.SendCommand.Execute(list.Credentials.Single());

            WaitUntil(() => Location.EndsWith("/ResultView"));
            Assert.Contains("Received login 'alice' and password 'pa$$ \"word\"'", Output);
            Assert.Contains("Analytics: DataTransmissionOK Response=OK OK", Output);
            Assert.False(ViewModel<ResultViewModel>().ShowCode);
            // Reads the stored copy back by the Id set when it was added; one send gives UseCount
            // 1.
            Assert.Equal(1, DependencyService.Get<IDataStore<CredentialModel>>().GetItemAsync(_credential.Id).Result.UseCount);

            ViewModel<ResultViewModel>().GoBack.Execute(null);
            // With the search cleared and the MostUsed sort, the sent credential (UseCount 1)
            // comes before Archive (UseCount 0).
            list.SearchQuery = string.Empty;
            Assert.Equal(SortBy.MostUsed, list.SortMode);
            Assert.Equal(new[] { "Example mail", "Archive" }, list.Credentials.Select(c => c.Name));
        }

        [Fact]
        public void ChosenCredentialIsSentOnScanAndResultShowsItsCode()
        {
            // The configuration's AccountName equals the credential's Login, and the result view
            // is expected to pick this configuration for its code.
            DependencyService.Get<IDataStore<OTPConfiguration>>().AddItemAsync(
                new OTPConfiguration { IssuerLabel = "Example", AccountName = "alice", Secret = "GEZDGNBVGY3TQOJQGEZDGNBVGY3TQOJQ" }).Wait();
            // Opens the credential details directly by id; the view model loads the credential
            // asynchronously, hence the wait.
            ViewModel<ScanViewModel>().Navigate.Execute($"CredentialView?id={_credential.Id}");
            var details = ViewModel<CredentialViewModel>();
            WaitUntil(() => details.Credential != null);

            // Choosing the credential first sends the app back to the scan view, and the scan that
            // follows completes the send.
            details.SendCommand.Execute(null);
            WaitUntil(() => Location == "//ScanView");
            Scan(_endpoint.ReceiverLink("example.com"));

            WaitUntil(() => Location.EndsWith("/ResultView"));
            Assert.Contains("Received login 'alice' and password", Output);
            var result = ViewModel<ResultViewModel>();
            // Waited for rather than asserted at once, because ShowCode turns true after the
            // result view is already showing.
            WaitUntil(() => result.ShowCode);
            Assert.Equal("alice", result.Generator.Configuration.AccountName);
            result.CopyCodeCommand.Execute(null);
            Assert.Contains("Toast: Code copied to the clipboard", Output);
        }

        [Fact]
        public void UnreachableEndpointGoesBackAndClearsThePair()
        {
            // Binding to port 0 and stopping at once yields a port with nothing listening, so the
            // connection is refused without hard-coding a port number.
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            // Overrides the host the constructor set, before the scan.
            SettingsService.DefaultEndpointHost = "localhost:" + ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            Scan(_endpoint.ReceiverLink("example.com"));
            WaitUntil(() => Location == "//CredentialListView");

            ViewModel<CredentialListViewModel>().SendCommand.Execute(_credential);

            WaitUntil(() => Output.Contains("Toast: Something went wrong. We couldn't send the data"));
            WaitUntil(() => Location == "//CredentialListView");
            Assert.Contains("Crashes: HttpRequestException", Output);
            // After the failure the pending target and credential on TransmissionService are both
            // expected to be null.
            Assert.Null(TransmissionService.Target);
            Assert.Null(TransmissionService.Credential);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void UnknownConnectionEndsOnResultAndIsTrackedOnlyWithAnalytics(bool allowAnalytics)
        {
            SettingsService.AllowAnalytics = allowAnalytics;
            // Inserting "unknown" into the link's path makes the server answer Not Found, as the
            // asserted crash line shows.
            var link = _endpoint.ReceiverLink("example.com").Replace("ezl://send/", "ezl://send/unknown");

            Scan(link);
            WaitUntil(() => Location == "//CredentialListView");
            ViewModel<CredentialListViewModel>().SendCommand.Execute(_credential);

            WaitUntil(() => Location.EndsWith("/ResultView"));
            // The crash report appears exactly when analytics are allowed; in both cases the flow
            // still ends on the result view and nothing is received.
            Assert.Equal(allowAnalytics, Output.Contains("Crashes: HttpRequestException: Failed to send data Response=NotFound Not Found"));
            Assert.DoesNotContain("Received login", Output);
        }
    }
}
