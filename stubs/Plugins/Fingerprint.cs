// Stand-in for Plugin.Fingerprint, which is not served here; the sensor is a device feature. This one
// reports a fingerprint sensor and answers every request with CrossFingerprint.AuthenticationStatus
// (Succeeded unless a test sets another); a test may also set IsAvailable and Type.
using System;
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint.Abstractions
{
    public enum AuthenticationType
    {
        None,
        Fingerprint,
        Face
    }

    public enum FingerprintAuthenticationResultStatus
    {
        Unknown,
        Succeeded,
        FallbackRequested,
        Failed,
        Canceled,
        TooManyAttempts,
        NotAvailable
    }

    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }

        public string Title { get; }

        public string Reason { get; }

        public string FallbackTitle { get; set; }

        public bool AllowAlternativeAuthentication { get; set; }
    }

    public class FingerprintAuthenticationResult
    {
        public FingerprintAuthenticationResultStatus Status { get; set; }
    }

    public interface IFingerprint
    {
        Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false);

        Task<AuthenticationType> GetAuthenticationTypeAsync();

        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig);
    }
}

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        public static IFingerprint Current { get; } = new Sensor();

        /// <summary>What the next (and every later) AuthenticateAsync answers.</summary>
        public static FingerprintAuthenticationResultStatus AuthenticationStatus { get; set; } = FingerprintAuthenticationResultStatus.Succeeded;

        public static bool IsAvailable { get; set; } = true;

        public static AuthenticationType Type { get; set; } = AuthenticationType.Fingerprint;

        private class Sensor : IFingerprint
        {
            /// <summary>
            /// The allowAlternativeAuthentication argument is ignored: the answer is IsAvailable
            /// either way, unlike the plugin, which takes the argument into account.
            /// </summary>
            public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false)
            {
                return Task.FromResult(IsAvailable);
            }

            public Task<AuthenticationType> GetAuthenticationTypeAsync()
            {
                return Task.FromResult(IsAvailable ? Type : AuthenticationType.None);
            }

            /// <summary>
            /// No prompt is shown, and the configuration only reaches the printed line, where the
            /// plugin shows the platform's dialog and waits for the user.
            /// </summary>
            public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig)
            {
                var status = IsAvailable ? AuthenticationStatus : FingerprintAuthenticationResultStatus.NotAvailable;
                Console.WriteLine($"Fingerprint: \"{authRequestConfig.Title}\" ({authRequestConfig.Reason}) -> {status}");
                return Task.FromResult(new FingerprintAuthenticationResult { Status = status });
            }
        }
    }
}
