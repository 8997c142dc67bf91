/*
 * Pairs an email address with a client value; it has no base class.
 */
namespace BelleVex.SA.Common.Dtos;

public class EmailDto
{
    public string Email { get; set; }
    public string Client { get; set; }
}
