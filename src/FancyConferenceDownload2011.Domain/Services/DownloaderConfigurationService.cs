/*
 * Configuration kept in memory; a target path counts as valid whenever the directory is non-null,
 * even when it is empty or absent on disk.
 */
using FancyConferenceDownload2011.Domain.Contracts;

namespace FancyConferenceDownload2011.Domain.Services
{
    public class DownloaderConfigurationService : IDownloaderConfiguration
    {
        public string TargetDirectory { get; set; }

        public bool HasValidTargetPath
        {
            get { return TargetDirectory != null; }
        }
    }
}
