/*
 * Callback contract for receiving a download size value as it is reported.
 */
namespace SmartCampus
{
    public interface IDownloadProgressListener
    {
        void OnDownloadSize(long size);
    }
}
