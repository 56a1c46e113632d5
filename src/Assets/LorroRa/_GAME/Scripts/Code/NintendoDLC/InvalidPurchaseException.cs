/*
 * Exception type for a rejected purchase, with the usual constructors, including the protected one
 * used when the exception is deserialized.
 */
using System;
using System.Runtime.Serialization;

namespace LorroRa
{
    [Serializable]
    public class InvalidPurchaseException : Exception
    {
        public InvalidPurchaseException() { }
        public InvalidPurchaseException(string message) : base(message) { }
        public InvalidPurchaseException(string message, Exception inner) : base(message, inner) { }
        protected InvalidPurchaseException(
            SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
