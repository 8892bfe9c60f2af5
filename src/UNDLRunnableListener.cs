/// <summary>
/// Internal state listener of a download (UNDLTool). tag: 100 success, 101 cancel, 102 fail,
/// 103 start, 104 progress; any other value is an exception.
/// </summary>
public interface UNDLRunnableListener
{
    void downloadRtn(int tag, UNDLRunnable runnable);
}
