using System;

namespace ObneTec.VNAException
{
    #region Exceptions

    /// <summary>An invalid argument given to the analyzer.</summary>
    public class VNAArgumentException : ArgumentException
    {
        /// <summary>Creates the exception with its error code, message and parameter name.</summary>
        public VNAArgumentException(ExceptionEnum errorCode, string message, string paramName)
            : base(message, paramName)
        {
            ErrorCode = errorCode;
        }

        /// <summary>The error code.</summary>
        public ExceptionEnum ErrorCode { get; private set; }
    }

    /// <summary>An argument given to the analyzer that is outside its allowed range.</summary>
    public class VNAArgumentOutOfRangeException : ArgumentOutOfRangeException
    {
        /// <summary>Creates the exception with its error code, message and parameter name.</summary>
        public VNAArgumentOutOfRangeException(ExceptionEnum errorCode, string message, string paramName)
            : base(paramName, message)
        {
            ErrorCode = errorCode;
        }

        /// <summary>The error code.</summary>
        public ExceptionEnum ErrorCode { get; private set; }
    }

    /// <summary>A failure of the analyzer system.</summary>
    public class VNASystemException : SystemException
    {
        /// <summary>Creates the exception with its error code, message and source.</summary>
        public VNASystemException(ExceptionEnum errorCode, string message, string source)
            : base(message)
        {
            ErrorCode = errorCode;
            Source = source;
        }

        /// <summary>Creates the exception with its error code and message.</summary>
        public VNASystemException(ExceptionEnum errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        /// <summary>The error code.</summary>
        public ExceptionEnum ErrorCode { get; private set; }
    }

    #endregion
}
