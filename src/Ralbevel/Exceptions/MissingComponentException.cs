namespace Ralbevel.Exceptions
{
    using System;

    /// <summary>
    /// A part that the program needs, such as its profiles, is missing.
    /// </summary>
    public class MissingComponentException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the MissingComponentException class with the missing path.
        /// </summary>
        public MissingComponentException(string sComponent)
            : base("Missing component: " + sComponent)
        {
        }
    }
}
