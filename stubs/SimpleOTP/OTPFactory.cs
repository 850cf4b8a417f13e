// Stand-in for SimpleOTP's OTPFactory (the package is not served here): RFC 6238 codes
// (HMAC-SHA1, 6 digits, 30-second window) from the entry's Base32 secret, computed by Otp.NET,
// with change notices at the refresh interval.
using System;
using System.ComponentModel;
using System.Threading;
using OtpNet;
using SimpleOTP.Models;

namespace SimpleOTP
{
    public class OTPFactory : INotifyPropertyChanged
    {
        private const int Period = 30;

        private readonly Totp _totp;
        private readonly Timer _timer;

        public OTPFactory(OTPConfiguration configuration, int refreshMilliseconds)
        {
            Configuration = configuration;
            _totp = new Totp(Base32Encoding.ToBytes(configuration.Secret.Replace(" ", string.Empty)), Period);
            _timer = new Timer(_ => Refresh(), null, refreshMilliseconds, refreshMilliseconds);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public OTPConfiguration Configuration { get; }

        public OTPCode CurrentCode => new OTPCode { Code = int.Parse(_totp.ComputeTotp(DateTime.UtcNow)) };

        /// <summary>
        /// Time until the current code expires.
        /// </summary>
        public TimeSpan TimeLeft =>
            TimeSpan.FromSeconds(Period) - TimeSpan.FromMilliseconds(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() % (Period * 1000));

        private void Refresh()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentCode)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TimeLeft)));
        }
    }
}
