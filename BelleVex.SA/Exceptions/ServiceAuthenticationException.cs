using System;

namespace BelleVex.SA.Exceptions
{
    /// <summary>
    /// Service authentication exception
    /// </summary>
    public class ServiceAuthenticationException : Exception
    {
        public string Content { get; }
        /// <summary>
        /// Constructor
        /// </summary>
        public ServiceAuthenticationException()
        {

        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="content"></param>
        public ServiceAuthenticationException(string content)
        {
            // As with the connection error, the content is not passed on as the exception message.
            this.Content = content;
        }
    }
}
