/*
 * Declares an empty interface, so implementers take on no members.
 */
namespace FancyConferenceDownload2011.Modules.Main.ViewModels {
    public interface ISessionsViewModel {
    }
}
