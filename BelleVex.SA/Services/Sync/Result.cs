using System;

namespace BelleVex.SA.Services.Sync
{
    /// <summary>
    /// The outcome of a sync or a request: whether it succeeded and, if not, why.
    /// </summary>
    public class Result
    {
        public bool Success { get; private set; }

        public string Message { get; private set; }

        public void Update(bool success)
        {
            this.Success = success;
        }

        public void Update(bool success, string message)
        {
            this.Success = success;
            this.Message = message;
        }

        public void Update(Exception exception)
        {
            this.Update(false, exception.Message);
        }
    }
}
