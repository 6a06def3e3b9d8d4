// Stand-in for Windows WMI: the error that a query or an instance reports.
namespace System.Management
{
    public enum ManagementStatus
    {
        NotFound,
        InvalidNamespace,
        InvalidClass,
        InvalidQuery
    }

    public class ManagementException : Exception
    {
        public ManagementStatus ErrorCode { get; private set; }

        public ManagementException(ManagementStatus errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }
    }
}
