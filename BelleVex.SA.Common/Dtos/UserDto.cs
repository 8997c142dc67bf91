/*
 * A user account record with names, credentials, role, client, customer link and five numbered
 * GDPR confirmations, each with a flag and a nullable time.
 */
namespace BelleVex.SA.Common.Dtos;

using System;
using System.ComponentModel.DataAnnotations;

public class UserDto : BaseDto
{
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Username { get; set; }
    /// <summary>
    /// Password travels as a plain string property on this DTO.
    /// </summary>
    public string Password { get; set; }
    public string Role { get; set; }
    public string Client { get; set; }
    public bool IsCustomer { get; set; }
    public string CustomerId { get; set; }
    public bool IsPersistent { get; set; }

    public bool ToSendEmail { get; set; }

    /// <summary>
    /// The bool flags default to false and the timestamps to null, so an unconfirmed entry shows
    /// false with no time.
    /// </summary>
    public bool IsGdpr1Confirmed { get; set; }
    public bool IsGdpr2Confirmed { get; set; }
    public bool IsGdpr3Confirmed { get; set; }
    public bool IsGdpr4Confirmed { get; set; }
    public bool IsGdpr5Confirmed { get; set; }
    public string Message { get; set; }
    public DateTime? Gdpr1ConfirmedAt { get; set; }
    public DateTime? Gdpr2ConfirmedAt { get; set; }
    public DateTime? Gdpr3ConfirmedAt { get; set; }
    public DateTime? Gdpr4ConfirmedAt { get; set; }
    public DateTime? Gdpr5ConfirmedAt { get; set; }
    public string UserConfiguration { get; set; }
}
