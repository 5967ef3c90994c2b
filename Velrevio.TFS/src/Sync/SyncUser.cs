namespace Velrevio.TFS
{
    /// <summary>A tracker user as the sync adds it to the workspace.</summary>
    public class SyncUser
    {
        public string Name { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
    }
}
