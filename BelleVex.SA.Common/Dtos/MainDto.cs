/*
 * Base for client-scoped DTOs: adds a Client that DataAnnotations validation rejects when null or
 * empty, plus nullable created, updated and deleted timestamps.
 */
namespace BelleVex.SA.Common.Dtos;

using System;
using System.ComponentModel.DataAnnotations;

public class MainDto : BaseDto
{
    [Required] public string Client { get; set; }
    public DateTime? CreatedAt { get; set; }
    public DateTime? UpdatedAt { get; set; }
    public DateTime? DeletedAt { get; set; }
}
