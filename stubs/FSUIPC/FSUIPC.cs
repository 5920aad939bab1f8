// Stand-in for the FSUIPC client library, which no registry serves here. The simulator it
// talks to is a host that can't be had here: Open always fails with FSUIPC_ERR_NOFS, so the
// studio sees "not connected".
using System;

namespace FSUIPC
{
    public enum FSUIPCError
    {
        FSUIPC_ERR_OK = 0,
        FSUIPC_ERR_OPEN = 1,
        FSUIPC_ERR_NOFS = 2,
        FSUIPC_ERR_NOTOPEN = 7
    }

    public class FSUIPCException : Exception
    {
        public FSUIPCException(FSUIPCError errorCode, string message) : base(message)
        {
            FSUIPCErrorCode = errorCode;
        }

        public FSUIPCError FSUIPCErrorCode { get; }
    }

    public static class FSUIPCConnection
    {
        public static bool IsOpen { get; private set; }

        public static void Open()
        {
            if (IsOpen)
                throw new FSUIPCException(FSUIPCError.FSUIPC_ERR_OPEN, "The connection is already open.");
            throw new FSUIPCException(FSUIPCError.FSUIPC_ERR_NOFS, "No flight simulator is running.");
        }

        public static void Close()
        {
            IsOpen = false;
        }

        public static void Process()
        {
            if (!IsOpen)
                throw new FSUIPCException(FSUIPCError.FSUIPC_ERR_NOTOPEN, "The connection is not open.");
        }
    }

    /// <summary>One value at an FSUIPC offset address; a string offset also has a length.</summary>
    public class Offset<T>
    {
        public Offset(int address)
        {
            Address = address;
        }

        public Offset(int address, int length) : this(address)
        {
            Length = length;
        }

        public int Address { get; }
        public int Length { get; }
        public T Value { get; set; }
    }
}
