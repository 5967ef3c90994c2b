using System;
namespace Velrevio.Model
{
    /// <summary>
    /// Velrevio license check failed
    /// </summary>
    public class VelrevioLicensingException : Exception
    {
        /// <summary>
        /// Thrown with a message describing why the license check failed.
        /// </summary>
        public VelrevioLicensingException(string message) : base(message) { }
    }
}
