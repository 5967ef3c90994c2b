using System;

namespace Velrevio.Model.Events
{
    /// <summary>
    /// Args of the events published before a command runs (the integration listens to them): the
    /// command's args, and IsCanceled/ErrorMessage a subscriber sets to stop it.
    /// </summary>
    public class ExecutingEventArgs<TArgs>
    {
        public TArgs CommandArgs { get; set; }
        public Guid BoardId { get; set; }
        public bool IsCanceled { get; set; }
        public string ErrorMessage { get; set; }
    }
}
