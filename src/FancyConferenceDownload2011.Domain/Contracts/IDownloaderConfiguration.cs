/*
 * Holds the download target directory and whether it counts as valid.
 */
namespace FancyConferenceDownload2011.Domain.Contracts
{
    public interface IDownloaderConfiguration
    {
        string TargetDirectory { get; set; }
        bool HasValidTargetPath { get; }
    }
}
