// Stand-in for the mshtml interop assembly (the Internet Explorer document model), which no
// registry serves here: the members browserRequest and authenticateDialog read from the loaded
// page. Both are dispatch interfaces of the browser's document (IHTMLDocument2, IHTMLElement),
// so on Windows the document WebBrowser gives casts to them and members are found by name.
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport, Guid("3050F1FF-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLElement
    {
        string innerText { get; set; }
    }

    [ComImport, Guid("332C4425-26CB-11D0-B483-00C04FD90119"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface HTMLDocument
    {
        IHTMLElement body { get; }
    }
}
