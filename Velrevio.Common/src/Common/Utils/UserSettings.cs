using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace Velrevio.Common.Utils
{
    /// <summary>
    /// The user's preferences, kept in the registry under Velrevio\Settings; the remembered login
    /// of each server under Velrevio\Logins\&lt;url&gt; (the password encrypted for the Windows user).
    /// </summary>
    public static class UserSettings
    {
        private const string Key = "Settings";

        /// <summary>
        /// Each value is stored under the name of its property through CallerMemberName, so
        /// renaming a property loses what was saved under the old name.
        /// </summary>
        public static bool AllowBlockedTaskMove { get => Get(false); set => Set(value); }
        public static bool AlwaysFirstRow { get => Get(false); set => Set(value); }
        public static bool AnalyticsEnabled { get => Get(true); set => Set(value); }
        public static bool CategoriesExpanded { get => Get(true); set => Set(value); }
        public static bool DisablePromptUpdate { get => Get(false); set => Set(value); }
        public static bool HideEmptyRows { get => Get(false); set => Set(value); }
        public static bool IsAlternativeDB { get => Get(false); set => Set(value); }
        public static bool IsAutoAssignEnabled { get => Get(false); set => Set(value); }
        public static bool IsAutoStart { get => Get(false); set => Set(value); }
        public static bool IsAutoUploadAttachments { get => Get(true); set => Set(value); }
        public static bool IsDarkTheme { get => Get(false); set => Set(value); }
        public static bool IsReportsLayoutHorizontal { get => Get(false); set => Set(value); }
        public static bool IsSpellCheckEnabled { get => Get(true); set => Set(value); }
        public static bool PinFirstSection { get => Get(false); set => Set(value); }
        public static bool ShowCategoryColors { get => Get(true); set => Set(value); }
        public static bool ShowEstimationDialogAfterTrackingStopped { get => Get(true); set => Set(value); }
        public static bool ShowFilteredOutTasks { get => Get(false); set => Set(value); }
        public static bool ShowFullCategoryPath { get => Get(false); set => Set(value); }
        public static bool ShowOnlyMyTasks { get => Get(false); set => Set(value); }
        public static bool ShowTaskBar { get => Get(true); set => Set(value); }
        public static bool ShowTaskID { get => Get(false); set => Set(value); }
        /// <summary>Seconds without input after which time tracking counts as idle.</summary>
        public static int InactivityTimeout { get => Get(300); set => Set(value); }
        public static int SelectedStartupOption { get => Get(0); set => Set(value); }

        /// <summary>Minutes between automatic synchronisations of the boards of a workspace; 0 is off.</summary>
        public static int GetAutoSyncForBoard(string workspaceUrl) => Get(0, "AutoSync|" + workspaceUrl);
        public static void SetAutoSyncForBoard(string workspaceUrl, int minutes) => Set(minutes, "AutoSync|" + workspaceUrl);

        /// <summary>
        /// Stored as "True" or "False"; a missing or unreadable value counts as false.
        /// </summary>
        public static bool GetRememberedMe(string serverUrl) => bool.TryParse(RegistryHelper.LoadValue(ServerKey(serverUrl), "RememberMe"), out var b) && b;
        public static void SetRememberedMe(string serverUrl, bool value) => RegistryHelper.SaveValue(ServerKey(serverUrl), "RememberMe", value.ToString());
        public static string GetRememberedUserName(string serverUrl) => RegistryHelper.LoadValue(ServerKey(serverUrl), "UserName") ?? string.Empty;
        public static void SetRememberedUserName(string serverUrl, string value) => RegistryHelper.SaveValue(ServerKey(serverUrl), "UserName", value);

        public static string GetRememberedPassword(string serverUrl)
        {
            var stored = RegistryHelper.LoadValue(ServerKey(serverUrl), "Password");
            if (string.IsNullOrEmpty(stored))
                return string.Empty;
            // The password is decrypted only for the same Windows user. Bad Base64, another user
            // or corrupt data all give an empty string.
            try { return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(stored), null, DataProtectionScope.CurrentUser)); }
            catch (Exception) { return string.Empty; }
        }

        public static void SetRememberedPassword(string serverUrl, string value)
        {
            // A null or empty password is stored as an empty string without encryption and reads
            // back as empty.
            RegistryHelper.SaveValue(ServerKey(serverUrl), "Password", string.IsNullOrEmpty(value) ? string.Empty
                : Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser)));
        }

        private static string ServerKey(string serverUrl) => @"Logins\" + (serverUrl ?? string.Empty).Replace('\\', '_').Replace('/', '_');

        private static T Get<T>(T defaultValue, [CallerMemberName] string name = null)
        {
            var stored = RegistryHelper.LoadValue(Key, name);
            // A missing value gives the default, and so does one that fails to parse.
            if (stored == null)
                return defaultValue;
            try { return (T)Convert.ChangeType(stored, typeof(T)); }
            catch (FormatException) { return defaultValue; }
        }

        private static void Set<T>(T value, [CallerMemberName] string name = null)
        {
            // A bool is written as "True" or "False", which Get reads back with
            // Convert.ChangeType.
            RegistryHelper.SaveValue(Key, name, Convert.ToString(value));
        }
    }
}
