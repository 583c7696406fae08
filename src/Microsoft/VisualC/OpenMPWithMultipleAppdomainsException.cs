/*
 * Exception type with two constructors; the protected one rebuilds an instance from serialized
 * data.
 */
using System;
using System.Runtime.Serialization;

namespace Microsoft.VisualC
{
    [Serializable()]
    class OpenMPWithMultipleAppdomainsException : Exception
    {
        protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public OpenMPWithMultipleAppdomainsException() { }
    }
}
