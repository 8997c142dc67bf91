using System;

namespace BelleVex.SA.Common.Entities
{
    /// <summary>
    /// A currency; HasCents is stored as a number, above 0 meaning set.
    /// </summary>
    public class Currency : BaseEntity
    {
        public string Name { set; get; }

        public Double? USDExchangeRatio { set; get; }

        public Double? HasCents { set; get; }
    }
}
