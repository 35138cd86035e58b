using System;

namespace ncarpa
{
    /// <summary>
    /// An error meant for the user: Main prints only its message and exits with 0.
    /// </summary>
    public class EConfigError : Exception
    {
        public EConfigError(string message)
            : base(message)
        {
        }
    }
}
