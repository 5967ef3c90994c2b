namespace Velrevio.Model.DTOs
{
    /// <summary>
    /// The server status answer; the client reads nothing from it.
    /// </summary>
    public class FetchDto
    {
    }
}
