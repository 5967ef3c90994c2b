/*
 * A named row identified by a Guid.
 */
using System;

namespace Velrevio.Reports.BurnDownChart.Models
{
    public class Row
    {
        public string Name { get; set; }
        public Guid Id { get; set; }

    }
}
