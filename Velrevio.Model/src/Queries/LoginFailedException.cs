/*
 * Exception type with the conventional four constructors, marked Serializable so instances can be
 * serialized and rebuilt, as with Exception itself.
 */
using System;
using System.Runtime.Serialization;

namespace Velrevio.Model.Queries
{
    [Serializable]
    public class LoginFailedException : Exception
    {
        public LoginFailedException()
        {
        }

        public LoginFailedException(string message)
            : base(message)
        {
        }

        public LoginFailedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data during deserialization.
        /// </summary>
        protected LoginFailedException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context)
        {
        }
    }
}
