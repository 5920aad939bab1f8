using System.Runtime.InteropServices;

namespace Project_Live.Classes.SimDataGetters
{
    /// <summary>
    /// SimConnect data definition IDs. Dummy holds the string variables; every numeric variable
    /// gets its own number from 1 up, cast from MSFSDataGetter's counter.
    /// </summary>
    public enum DEFINITION
    {
        Dummy = 0
    }

    /// <summary>
    /// SimConnect request IDs, cast from MSFSDataGetter's counter from 0 up.
    /// </summary>
    public enum REQUEST
    {
    }

    /// <summary>
    /// SimConnect system events MSFSDataGetter subscribes to.
    /// </summary>
    public enum EVENT
    {
        FRAME,
        AIRCRAFTLOADED
    }

    /// <summary>
    /// A STRING64 value as SimConnect returns it: 64 ANSI characters.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct StrStruct
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string value;
    }
}
