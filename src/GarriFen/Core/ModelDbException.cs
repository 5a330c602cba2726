/*
 * Thrown by the save and delete code to carry a step's failure message, which the catch blocks
 * keep instead of the full exception text.
 */
using System;

namespace GarriFen.Core
{
    public class ModelDbException : Exception
    {
        public ModelDbException()
            : base("exception message")
        {
        }

        public ModelDbException(string message)
            : base(message)
        {
        }

        public ModelDbException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

}
