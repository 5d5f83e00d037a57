/*
 * Declares an interface with no members, so any class can implement it.
 */
namespace FancyConferenceDownload2011.Presenters
{
    public interface IShellPresenter
    {
    }
}
