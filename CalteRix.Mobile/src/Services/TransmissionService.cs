/*
 * Pairs a scanned receiver with a chosen credential and posts the credential, encrypted with the
 * receiver's key, to the API. Whichever of Target and Credential is set second starts the send;
 * setting the first raises DataRequested naming the type still missing. The send runs
 * fire-and-forget, raising TransmissionStarted and TransmissionCompleted, optionally attaching a
 * bearer token, then bumping and saving the credential's use count. Both properties are cleared
 * afterwards whatever the outcome, so the next pairing starts empty.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using CalteRix.Mobile.Helpers;
using CalteRix.Mobile.Models;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace CalteRix.Mobile.Services
{
    public static class TransmissionService
    {
        private static ReceiverInfo _target;
        private static CredentialModel _credential;

        /// <summary>
        /// The argument is the missing half: CredentialModel when a target arrives first,
        /// ReceiverInfo when a credential does; the sender is always null since the class is
        /// static.
        /// </summary>
        public static event EventHandler<Type> DataRequested;
        public static event EventHandler TransmissionStarted;
        public static event EventHandler<CredentialModel> TransmissionCompleted;

        public static ReceiverInfo Target
        {
            get => _target;
            set
            {
                _target = value;

                // Assigning null sends nothing and raises nothing; SendData relies on this when it
                // resets both fields in its finally block.
                if (value is null)
                    return;

                if (Credential is null)
                {
                    DataRequested?.Invoke(null, typeof(CredentialModel));
                    return;
                }

                // Reached only when both halves are present, e.g. a credential picked after
                // scanning; SendData is async void, so the setter returns at its first await.
                SendData();
            }
        }
        
        public static CredentialModel Credential
        {
            get => _credential;
            set
            {
                _credential = value;

                if (value is null)
                    return;

                if (Target is null)
                {
                    DataRequested?.Invoke(null, typeof(ReceiverInfo));
                    return;
                }

                SendData();
            }
        }

         
        /// <summary>
        /// Async void, so a failed send is handled here rather than by the setter that called it.
        /// </summary>
        private static async void SendData()
        {
            var client = new HttpClient();

            try
            {
                TransmissionStarted?.Invoke(null, null);
                
                var encryptedData = EncryptionService.EncryptData(Credential, Target.EncryptionKey);

                // Resolving "?id=…" against ApiEndpoint keeps its api/send path and sets only the
                // query, so connection abc gives …/api/send?id=abc.
                var request =
                    new HttpRequestMessage(HttpMethod.Post, new Uri(Endpoints.ApiEndpoint, $"?id={Target.ConnectionId}"));


                if (SettingsService.UseAzureAuthentication)
                {
                    try
                    {
                        var token = await AuthenticateEnvironmentAsync();

                        request.Headers.Authorization = new ("Bearer", token);
                    }
                    catch(Exception ex)
                    {
                        // If getting the token fails, the request still goes out with no
                        // Authorization header; the failure is tracked only when the endpoint
                        // address contains this hosting suffix.
                        if (Endpoints.ApiEndpoint.AbsoluteUri.Contains("azurewebsites.net"))
                        {
                            AnalyticsService.TrackError(ex, properties: new[] {
                                ("Target endpoint", Endpoints.ApiEndpoint.AbsoluteUri)
                            });
                        }
                    }
                }

                // Wrapping the encrypted text in quotes makes the body a JSON string literal.
                request.Content = new StringContent("\"" + encryptedData + "\"", Encoding.UTF8,
                    "application/json");

                var response = await client.SendAsync(request);
              
                // A non-success status is tracked but not thrown, so the flow still raises
                // TransmissionCompleted; the error toast comes only from exceptions.
                if (response.IsSuccessStatusCode)
                {
                    AnalyticsService.AddEvent($"DataTransmissionOK", properties: new[]
                    {
                        ("Response", $"{response.StatusCode} {response.ReasonPhrase}")
                    });
                }
                else
                {
                    AnalyticsService.TrackError(new HttpRequestException("Failed to send data"), properties: new[]
                    {
                        ("Response", $"{response.StatusCode} {response.ReasonPhrase}")
                    });
                }

                TransmissionCompleted?.Invoke(null, Credential);

                // Failures counting or saving the use stay inside this block, so they never reach
                // the outer catch or its toast.
                try
                {
                    Credential.UseCount++;

                    await DependencyService.Get<IDataStore<CredentialModel>>().UpdateItemAsync(Credential);
                }
                catch {}
            }
            catch (Exception ex)
            {
                // The send failed before any answer came (no network, server unreachable): the
                // error is tracked and the user is taken back from the processing page.
                AnalyticsService.TrackError(ex);
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    AppService.Current.SendToast("Something went wrong. We couldn't send the data");
                    await Shell.Current.GoToAsync("..");
                });
            }
            finally
            {
                client?.Dispose();

                // Credential is cleared before Target; each setter returns early on null, so this
                // reset raises no DataRequested and starts no new send.
                Credential = null;
                Target = null;
            }
        }

        /// <summary>
        /// Gets an access token through the OAuth2 client-credentials grant at the configured
        /// tenant's token endpoint, throwing when GatewayConfig is null, when the status is not a
        /// success, or when the returned access_token is blank.
        /// </summary>
        private static async Task<string> AuthenticateEnvironmentAsync()
        {
            if (Config.GatewayConfig is null)
                throw new ArgumentNullException("Trying to call authentication in non-debug mode");

            var client = new HttpClient();

            try
            {
                var request = new HttpRequestMessage(HttpMethod.Post,
                    $"https://login.microsoftonline.com/{Config.GatewayConfig.TenantId}/oauth2/token");

                request.Content = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "grant_type", "client_credentials" },
                    { "client_id", Config.GatewayConfig.ApplicationId },
                    { "client_secret", Config.GatewayConfig.Secret },
                    { "resource", Config.GatewayConfig.ApplicationIdUri },
                });

                var response = await client.SendAsync(request);

                var stringResponse = await response.Content.ReadAsStringAsync();

                if (!response.IsSuccessStatusCode)
                    throw new HttpRequestException(
                        $"Something went wrong (response from server: {response.StatusCode}\n{stringResponse})");

                var serialized =
                    JsonConvert.DeserializeObject<Dictionary<string, string>>(stringResponse);

                if (string.IsNullOrWhiteSpace(serialized?["access_token"]))
                    throw new HttpRequestException(
                        $"No access token were received (response from server: {response.StatusCode}\n{stringResponse})");

                return serialized["access_token"];
            }
            finally
            {
                client?.Dispose();
            }
        }
    }
}
