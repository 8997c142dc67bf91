/*
 * Reads the expiration, user id, client and role from a JWT token string.
 */
using System;

namespace BelleVex.SA.Services.JwtService
{
    public interface  IJwtSecurityService
    {
        DateTime GetExpiration(string token);

        string GetUserId(string token);

        string GetClient(string token);

        string GetRole(string token);
    }
}
