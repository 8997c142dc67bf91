/*
 * Carries a discount group. Active and SellBeforeStart are bools and ExcludedPriceCategories is a
 * sequence here; the DiscountGroup entity stores the flags as numbers and the categories as one
 * comma-separated string.
 */
namespace BelleVex.SA.Common.Dtos;

using System;
using System.Collections.Generic;

/// <summary>
/// A discount group; Id is the discount group's id.
/// </summary>
public class DiscountGroupDto : MainDto
{
    public bool Active { get; set; }
    public string ClientId { get; set; }
    public string ArticleGroupId { get; set; }
    public string ArticleGroupText { get; set; }
    public double? SalesPrice { get; set; }
    public double? Discount { get; set; }
    /// <summary>
    /// The entity names these two Expire and ValidThru.
    /// </summary>
    public DateTime? ExpireDate { get; set; }
    public DateTime? ValidThruDate { get; set; }
    public bool SellBeforeStart { get; set; }
    public IEnumerable<string> ExcludedPriceCategories { get; set; }
}
