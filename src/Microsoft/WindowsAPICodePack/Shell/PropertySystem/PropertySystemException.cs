using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Microsoft.WindowsAPICodePack.Shell.PropertySystem
{
    /// <summary>
    /// A PropertySystem-specific exception.
    /// </summary>
    /// 
    [Serializable]
    public class PropertySystemException : ExternalException
    {
        /// <summary>
        /// Initializes a new instance of the PropertySystemException class.
        /// </summary>
        /// 
        public PropertySystemException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PropertySystemException class with
        /// the specified error message.
        /// </summary>
        /// <param name="message">The error message that explains the reason for
        /// the exception.</param>
        /// 
        public PropertySystemException(string message)
            : base(message) { }


        /// <summary>
        /// Initializes a new instance of the PropertySystemException class with
        /// the specified error message and a reference to the inner exception
        /// that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for
        /// the exception.</param>
        /// <param name="innerException"> The exception object that is the cause
        /// of the current exception. If the innerException parameter is not a
        /// null reference, the current exception is raised in a catch block that
        /// handles the inner exception.</param>
        public PropertySystemException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PropertySystemException class with
        /// the specified error message and an HResult.
        /// </summary>
        /// <param name="message">The error message that explains the reason for
        /// the exception.</param>
        /// <param name="errorCode">The HResult of the exception.</param>
        public PropertySystemException(string message, int errorCode)
            : base(message, errorCode) { }


        /// <summary>
        /// Constructor for XmlSerializer support for PropertySystemException. This
        /// method retrieves data from the SerializationInfo construct that formats
        /// the exception in XML.
        /// </summary>
        /// <param name="info">Serialization information.</param>
        /// <param name="context">Contextual information about Serialization source and destination.</param>
        /// <exception cref="ArgumentNullException">
        ///     info is null
        /// </exception>
        /// <exception cref="SerializationException">
        ///     The serialization fails.
        /// </exception>
        /// <SecurityPermission>Requires ControlEvidence
        /// <IPermission cref="System.Security.Permissions.SecurityPermission"/> 
        /// </SecurityPermission>
        /// <SecurityPermission>Requires ControlPolicy
        /// <IPermission cref="System.Security.Permissions.SecurityPermission"/>
        /// </SecurityPermission>
        /// <SecurityPermission>Requires ControlDomainPolicy
        /// <IPermission cref="System.Security.Permissions.SecurityPermission"/>
        /// </SecurityPermission>
        /// <SecurityPermission>Requires SerializationFormatter
        /// <IPermission cref="System.Security.Permissions.SecurityPermission"/>
        /// 
        /// </SecurityPermission>
        /// <SecurityPermission>Requires Infrastructure
        /// <IPermission cref="System.Security.Permissions.SecurityPermission"/>
        /// </SecurityPermission>
        protected PropertySystemException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }
}
