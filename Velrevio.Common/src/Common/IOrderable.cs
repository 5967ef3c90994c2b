using System;

namespace Velrevio.Common
{
    /// <summary>
    /// An entity kept in a user-defined order.
    /// </summary>
    public interface IOrderable
    {
        Guid Id { get; }

        int Order { get; set; }
    }
}
