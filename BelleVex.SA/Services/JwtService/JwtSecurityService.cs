/*
 * Reads claims from the back end's JWT: the user id, client and role by claim name, and the expiry
 * time. Every call parses the token text afresh through Read, and Claim picks one claim out of the
 * result.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;

namespace BelleVex.SA.Services.JwtService
{
    /// <summary>
    /// Reads the claims of the back end's token: user id, client, role and expiry.
    /// </summary>
    public class JwtSecurityService : IJwtSecurityService
    {
        public const string UserIdClaim = "userId";
        public const string ClientClaim = "client";
        public const string RoleClaim = "role";

        public DateTime GetExpiration(string token)
        {
            // ValidTo is in UTC; it is turned into the device's local time before it is returned.
            return Read(token).ValidTo.ToLocalTime();
        }

        public string GetUserId(string token)
        {
            return Claim(token, UserIdClaim);
        }

        public string GetClient(string token)
        {
            return Claim(token, ClientClaim);
        }

        public string GetRole(string token)
        {
            return Claim(token, RoleClaim);
        }

        private static JwtSecurityToken Read(string token)
        {
            // A text that is not a well-formed JWT makes this throw, and so every public method
            // throws too.
            return new JwtSecurityTokenHandler().ReadJwtToken(token);
        }

        private static string Claim(string token, string type)
        {
            // Takes the first claim with that exact type; when none exists the result is null
            // instead of an error.
            return Read(token).Claims.FirstOrDefault(x => x.Type == type)?.Value;
        }
    }
}
