// Stand-in for AvalonEdit's TextDocument (AvalonEdit is not served by a registry here): the text
// that the plugin editor holds.
namespace ICSharpCode.AvalonEdit.Document
{
    public class TextDocument
    {
        public string Text { get; set; } = string.Empty;
    }
}
