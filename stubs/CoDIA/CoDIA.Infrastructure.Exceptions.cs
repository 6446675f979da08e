// Stand-in for the CoDIA framework: CoDIA.Infrastructure.Exceptions (members the parts call).
using System;

namespace CoDIA.Infrastructure.Exceptions
{
    /// <summary>
    /// The response code of CoDIA services. <see cref="Success"/> is one shared instance that
    /// callers compare by reference; every other instance is an error.
    /// </summary>
    [Serializable]
    public class CoDIAException : Exception
    {
        /// <summary>
        /// The one success code.
        /// </summary>
        public static readonly CoDIAException Success = new CoDIAException("Success");

        public CoDIAException()
            : base("CoDIA error")
        {
        }

        public CoDIAException(string message)
            : base(message)
        {
        }

        public CoDIAException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Set by code that has already shown the error to the user.
        /// </summary>
        public bool Reported
        {
            get; set;
        }

        public bool IsSuccess()
        {
            return object.ReferenceEquals(this, Success);
        }

        public override string ToString()
        {
            return IsSuccess() ? "Success" : GetType().Name + ": " + Message;
        }
    }

    /// <summary>
    /// A parameter of a request is not valid.
    /// </summary>
    [Serializable]
    public class InvalidParameterException : CoDIAException
    {
        public InvalidParameterException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Data to translate (e.g. an FDT communication document) is not valid.
    /// </summary>
    [Serializable]
    public class InvalidTranslationDataException : CoDIAException
    {
        public InvalidTranslationDataException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
