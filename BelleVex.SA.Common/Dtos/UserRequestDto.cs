/*
 * A user's request with notes and outcome markers; its Is...Record fields mark which kind it is
 * (absence, ticket extension, ticket data or customer data), with IsSkiRaceChange for ski race
 * changes, and each kind has its own fields.
 */
namespace BelleVex.SA.Common.Dtos;

using System;

public class UserRequestDto : MainDto
{
    public string Notes { get; set; }

    /// <summary>
    /// The outcome and kind markers are nullable doubles, not bools, so a missing value is null
    /// rather than false.
    /// </summary>
    public double? IsRejected { get; set; }

    public double? IsAccepted { get; set; }

    public string UserId { get; set; }

    public double? IsAbsenceRecord { get; set; }

    public DateTime? AbsenceBegin { get; set; }

    public DateTime? AbsenceEnd { get; set; }

    public string AbsenceTimeOfDay { get; set; }

    public double? IsTicketExtensionRecord { get; set; }

    public double? IsTicketDataRecord { get; set; }

    public DateTime? TicketExtensionBegin { get; set; }

    public DateTime? TicketExtensionEnd { get; set; }

    public string TicketId { get; set; }

    public double? IsCustomerDataRecord { get; set; }

    public string CustomerId { get; set; }

    public string CustomerDataMobile1 { get; set; }

    public string CustomerDataMobile2 { get; set; }

    public string CustomerDataMobile3 { get; set; }

    /// <summary>
    /// CustomerDataLeveldId is spelled as shown, and renaming it would change the property name a
    /// serializer uses.
    /// </summary>
    public string CustomerDataLeveldId { get; set; }

    public string CustomerName { get; set; }

    public double? IsSkiRaceChange { get; set; }

    public string SkiRaceChangeType { get; set; }

    public string SkiRaceId { get; set; }
}
