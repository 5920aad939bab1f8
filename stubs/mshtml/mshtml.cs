// Stand-in for the mshtml interop assembly (the Internet Explorer document model), which no
// registry serves here: the members browserRequest reads from the loaded page.
namespace mshtml
{
    public interface IHTMLElement
    {
        string innerText { get; set; }
    }

    public interface HTMLDocument
    {
        IHTMLElement body { get; }
    }
}
