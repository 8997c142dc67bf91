/*
 * Carries a currency; HasCents is a bool here but a number in the Currency entity.
 */
namespace BelleVex.SA.Common.Dtos;

/// <summary>
/// A currency.
/// </summary>
public class CurrencyDto : MainDto
{
    public string Name { get; set; }
    public double? USDExchangeRatio { get; set; }
    public bool HasCents { get; set; }
}
