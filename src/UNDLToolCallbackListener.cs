/// <summary>
/// Outside callbacks of a download started by UNDLTool.downloadFile; name is the file's name.
/// </summary>
public interface UNDLToolCallbackListener
{
    void downloadStartRtn(string name);

    void downloadCancelRtn(string name);

    void downloadallSuccess(string name);

    void downloadSuccessRtn(string name);

    void downloadFailRtn(string name, string error);

    void downloadProgressRtn(string name, float progress);

    void downloadExceptionRtn(string name);
}
