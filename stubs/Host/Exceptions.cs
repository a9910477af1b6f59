// Stand-in for the host application's API, written for this project: the host's exceptions, and
// two host namespaces that src/ imports without using anything from them. A namespace exists in
// an assembly only through a type, so each holds one internal, empty marker.
namespace Autodesk.Revit.Exceptions
{
    /// <summary>
    /// The host's argument exception.
    /// </summary>
    public class ArgumentException : System.ArgumentException
    {
        /// <summary>
        /// Creates the exception for the named argument.
        /// </summary>
        public ArgumentException(string message, string paramName) : base(message, paramName)
        {
        }
    }

    /// <summary>
    /// The host's exception for a null argument.
    /// </summary>
    public class ArgumentNullException : ArgumentException
    {
        /// <summary>
        /// Creates the exception for the named argument.
        /// </summary>
        public ArgumentNullException(string paramName) : base("The argument cannot be null.", paramName)
        {
        }
    }

    /// <summary>
    /// The host's exception for an operation that the object's state does not allow.
    /// </summary>
    public class InvalidOperationException : System.InvalidOperationException
    {
        /// <summary>
        /// Creates the exception with its message.
        /// </summary>
        public InvalidOperationException(string message) : base(message)
        {
        }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    internal static class NamespaceMarker
    {
    }
}

namespace Autodesk.Revit.Utility
{
    internal static class NamespaceMarker
    {
    }
}
