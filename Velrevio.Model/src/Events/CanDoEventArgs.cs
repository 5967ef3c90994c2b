using System;

namespace Velrevio.Model.Events
{
    /// <summary>
    /// Result starts true, so every check built on this class passes unless a subscriber sets it
    /// false.
    /// </summary>
    public class CanDoEventArgs
    {
        public CanDoEventArgs()
        {
            Result = true;
        }

        /// <summary>
        /// Id of the Board
        /// </summary>
        public Guid BoardId { get; set; }

        /// <summary>
        /// Result of the conditional processing
        /// </summary>
        public bool Result { get; set; }
    }
}
