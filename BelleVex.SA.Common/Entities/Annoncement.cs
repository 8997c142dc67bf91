using System;

namespace BelleVex.SA.Common.Entities
{
    /// <summary>
    /// An announcement; IsPrivate and Localized are stored as numbers, above 0 meaning set.
    /// </summary>
    public class Annoncement : BaseEntity
    {
        public string Name { set; get; }

        public string Title { set; get; }

        public string ShortDescription { set; get; }

        public string Description { set; get; }

        public string MediaId { set; get; }

        public Double? IsPrivate { set; get; }

        public Double? Localized { set; get; }

        public Double? Rows { set; get; }

        public string ClubId { set; get; }
    }
}
