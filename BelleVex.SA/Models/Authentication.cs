using System;

namespace BelleVex.SA.Models
{
    /// <summary>
    /// The back end's answer to a login: the token, the server's time, and the app's and the
    /// user's configuration as key/value text.
    /// </summary>
    public class Authentication
    {
        public string Token { get; set; }

        public DateTime Time { get; set; }

        public string AppConfiguration { get; set; }

        public string UserConfiguration { get; set; }
    }
}
