using System;

namespace BelleVex.SA.Common.Entities
{
    /// <summary>
    /// A discount group; Active and SellBeforeStart are stored as numbers, above 0 meaning set, and ExcludedPriceCategories as a comma-separated list.
    /// </summary>
    public class DiscountGroup : BaseEntity
    {
        public string DiscountGroupId { set; get; }

        public Double? Active { set; get; }

        public string ClientId { set; get; }

        public string ArticleGroupId { set; get; }

        public string ArticleGroupText { set; get; }

        public Double? SalesPrice { set; get; }

        public Double? Discount { set; get; }

        public DateTime? Expire { set; get; }

        public DateTime? ValidThru { set; get; }

        public Double? SellBeforeStart { set; get; }

        public string ExcludedPriceCategories { set; get; }
    }
}
