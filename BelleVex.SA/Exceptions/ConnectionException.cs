using System;

namespace BelleVex.SA.Exceptions
{
    /// <summary>
    /// Connection exception
    /// </summary>
    public class ConnectionException : Exception
    {
        /// <summary>
        /// Content
        /// </summary>
        public string Content { get; }
        /// <summary>
        /// Constructor
        /// </summary>
        public ConnectionException()
        {

        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="content"></param>
        public ConnectionException(string content)
        {
            // The content goes only to Content, so Message keeps the default text.
            this.Content = content;
        }
    }
}
