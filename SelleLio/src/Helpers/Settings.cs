/*
 * Exposes three typed app settings backed by the Plugin.Settings store. Each property reads its
 * key with a built-in fallback when nothing has been saved and writes straight through on
 * assignment, so values persist between runs. RestoreDefaults writes each fallback back as a
 * stored value rather than removing the keys.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace SelleLio.Helpers
{
    public static class Settings
    {
        #region Setting Constants

        private const string PromptRegisterLocalAuthenticationKey = "PromptRegisterLocalAuthentication";
        private const string UseFingerprintKey = "UseFingerprint";
        private const string InactivityTimeKey = "InactivityTime";

        /// <summary>
        /// These values serve both as read fallbacks and as what RestoreDefaults writes.
        /// </summary>
        private static readonly bool PromptRegisterLocalAuthenticationDefault = true;
        private static readonly bool UseFingerprintDefault = false;
        /// <summary>
        /// Reads return 20 until another value is stored.
        /// </summary>
        private static readonly int InactivityTimeDefault = 20;

        #endregion

        /// <summary>
        /// Resolved from CrossSettings.Current on every access rather than cached, so each read and
        /// write uses the current platform implementation.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        public static bool PromptRegisterLocalAuthentication
        {
            get
            {
                return AppSettings.GetValueOrDefault(PromptRegisterLocalAuthenticationKey, PromptRegisterLocalAuthenticationDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(PromptRegisterLocalAuthenticationKey, value);
            }
        }

        public static bool UseFingerprint
        {
            get
            {
                return AppSettings.GetValueOrDefault(UseFingerprintKey, UseFingerprintDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(UseFingerprintKey, value);
            }
        }

        public static int InactivityTime
        {
            get
            {
                return AppSettings.GetValueOrDefault(InactivityTimeKey, InactivityTimeDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(InactivityTimeKey, value);
            }
        }

        public static void RestoreDefaults()
        {

            // Goes through the property setters, so each default is saved under its key.
            InactivityTime = InactivityTimeDefault;
            UseFingerprint = UseFingerprintDefault;
            PromptRegisterLocalAuthentication = PromptRegisterLocalAuthenticationDefault;
            
        }
    }


}
