/*
 * Declares an interface with no members, so any class can implement it.
 */
namespace FancyConferenceDownload2011.Views
{
    public interface IShellView
    {
    }
}
