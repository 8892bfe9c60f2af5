/// <summary>
/// Told when a file's thumbnail has been fetched (RawFile._ThumbnailListener,
/// RSP_GET_THUMBNAIL_CMD._Listener).
/// </summary>
public interface ThumbnailListener
{
    void OnThumbnailFileReady(string url);
}
