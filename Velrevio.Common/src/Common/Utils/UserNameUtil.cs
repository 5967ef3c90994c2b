using System;
using System.DirectoryServices;
using System.Runtime.InteropServices;
using System.Text;

namespace Velrevio.Common.Utils
{
    public static class UserNameUtil
    {
        private enum EXTENDED_NAME_FORMAT
        {
            NameUnknown = 0,
            NameFullyQualifiedDN = 1,
            NameSamCompatible = 2,
            NameDisplay = 3,
            NameUniqueId = 6,
            NameCanonical = 7,
            NameUserPrincipal = 8,
            NameCanonicalEx = 9,
            NameServicePrincipal = 10,
            NameDnsDomain = 12
        }

        [DllImport("secur32.dll", CharSet = CharSet.Auto)]
        public static extern int GetUserNameEx(int nameFormat, StringBuilder userName, ref int userNameSize);

        public static string GetUserFullName(string ntName)
        {
            string fullName = string.Empty;
            string[] data = ntName.Split(new char[] { '\\' });
            // Names without exactly one backslash, such as a bare user name or user@domain, skip
            // the lookup and return an empty string.
            if (data.Length == 2)
            {
                try
                {
                    string connectionPrefix = "WinNT://" + data[0] + "/" + data[1];
                    DirectoryEntry dirEntry = new DirectoryEntry(connectionPrefix);
                    fullName = dirEntry.Properties["FullName"].Value.ToString();
                }
                catch
                {
                    fullName = GetUserFullName();
                }
            }
            return fullName;
        }

        public static string GetUserFullName()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return null;

            int capacity = 1024;
            StringBuilder userName = new StringBuilder(capacity);
            capacity = userName.Capacity;

            // 3 is NameDisplay in the enum above; the call returns nonzero on success, and
            // capacity is passed in characters.
            if (GetUserNameEx(3, userName, ref capacity) != 0)
            {
                if (!string.IsNullOrEmpty(userName.ToString()))
                    return userName.ToString();
            }

            return string.Empty;
        }

        public static string GetUserInitials(string firstName, string lastName)
        {
            // Only the first character of each non-empty part is kept, upper-cased: "sam" and
            // "lee" give "SL", and "sam" alone gives "S".
            if (!string.IsNullOrEmpty(firstName) && !string.IsNullOrEmpty(lastName))
                return firstName.Substring(0, 1).ToUpper() + lastName.Substring(0, 1).ToUpper();
            else if (!string.IsNullOrEmpty(firstName))
                return firstName.Substring(0, 1).ToUpper();
            else if (!string.IsNullOrEmpty(lastName))
                return lastName.Substring(0, 1).ToUpper();
            return string.Empty;
        }
    }
}
