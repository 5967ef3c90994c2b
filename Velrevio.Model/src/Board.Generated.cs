using System.Linq.Expressions;
using Velrevio.Common;
using Velrevio.Common.Utils;
using Velrevio.Model.Data;

namespace Velrevio.Model
{
    /// <summary>Indicates the current state of the lane, e.g. <see cref="LaneState.Input"/></summary>
    public enum LaneState
    {
        /// <summary>
        /// NoState is 0, which makes it the enum's default value.
        /// </summary>
        NoState = 0,
        Input,
        WIP,
        Closed
    }

}
