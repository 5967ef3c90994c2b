namespace Velrevio.Utils
{
    public static class SecurityHelper
    {
        /// <summary>
        /// A licence file beside the program would be checked against the product's key; no such
        /// key exists in this code, so no file is accepted.
        /// </summary>
        public static bool IsValidLicenseFile(string path)
        {
            return false;
        }
    }
}
