using System.Net;
using System.Net.Http;

namespace BelleVex.SA.Exceptions
{
    /// <summary>
    /// An extended http request exception
    /// </summary>
    public class HttpRequestExceptionEx : HttpRequestException
    {
        /// <summary>
        /// The http status code
        /// </summary>
        public HttpStatusCode HttpCode { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpRequestExceptionEx"/> class.
        /// </summary>
        /// <param name="code">The code.</param>
        public HttpRequestExceptionEx(HttpStatusCode code)
            : this(code, null, null)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpRequestExceptionEx"/> class.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <param name="message">The message that describes the error.</param>
        public HttpRequestExceptionEx(HttpStatusCode code, string message)
            : this(code, message, null)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpRequestExceptionEx"/> class.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="inner">The exception that is the cause of the current exception. </param>
        public HttpRequestExceptionEx(HttpStatusCode code, string message, System.Exception inner)
            : base(message, inner)
        {
            // The status code is kept apart from the message so callers can branch on it; the
            // shorter constructors pass a null message and inner exception.
            this.HttpCode = code;
        }
    }
}
