/*
 * Client-level settings: a required Name, display fields and several lists of ResourceDto entries,
 * each entry holding its own Language, Text and Link.
 */
namespace BelleVex.SA.Common.Dtos;

using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

public class ClientDto : BaseDto
{
    [Required] public string Name { get; set; }
    public string WebDirectUrl { get; set; }
    public string Logo { get; set; }
    public string Title { get; set; }
    public string Phone { get; set; }

    /// <summary>
    /// The five Gdpr lists share their numbering with the five confirmation flags and timestamps on
    /// UserDto; a list that is never set stays null.
    /// </summary>
    public List<ResourceDto> Gdpr1 { get; set; }
    public List<ResourceDto> Gdpr2 { get; set; }
    public List<ResourceDto> Gdpr3 { get; set; }
    public List<ResourceDto> Gdpr4 { get; set; }
    public List<ResourceDto> Gdpr5 { get; set; }
    public List<ResourceDto> NewBooking { get; set; }
    public List<ResourceDto> ExtendTicket { get; set; }
    public List<ResourceDto> GdprLinks { get; set; }
    public List<ResourceDto> NavLinks { get; set; }
}
