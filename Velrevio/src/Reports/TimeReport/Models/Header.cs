/*
 * Describes a heading in a time report. It is either a plain title or a user with first and last
 * name and a photo, plus an id and an uncategorized flag.
 */
using System;
using System.Windows.Media.Imaging;

namespace Velrevio.Reports.TimeReport.Models
{
    public class Header
    {
        public Guid Id;

        public Header()
        {
        }

        public Header(string title)
        {
            this.Title = title;
        }

        public string Title { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public bool IsDefaultUserPhoto { get; set; }
        public BitmapImage UserPhoto { get; set; }
        public bool IsUncategorized { get; set; }
    }
}
