/*
 * CSV field separator choice, comma or tab, with comma as the zero default.
 */
namespace TelmeLor.Framework
{
    public enum CSVSeparatedOption
    {
        Comma, // カンマ(,)
        Tab, // タブ(\t)
    }
}
