/// <summary>
/// ContentService エラーレスポンスは、
/// 　c) エラーコードは、文字列だけ。http statusは、べつべつに取得する。
/// 
/// {
///    "error" : {
///            "errorCode": 40403,
///            "message" : "Sorry, I couldn't find it - can't help you any further, Fess!"
///            }
/// }
/// http://fess.codelibs.org/ja/12.6/development/api.html
/// </summary>
public class Error
{
    /// <summary>
    /// Nested record for the "error" object, pairing a string code with a human-readable message.
    /// </summary>
    public class ErrorRecord
    {
        public string code;
        public string message;
        public ErrorRecord(string code, string message)
        {
            this.code = code;
            this.message = message;
        }
    }

    /// <summary>
    /// Code strings meant for ErrorRecord.code; they are static but neither const nor readonly, so
    /// any code can reassign them.
    /// </summary>
    public static string ERROR_CODE_UNKNOWN_COMMAND = "unknownCommand";
    public static string ERROR_CODE_DISABLED_COMMAND = "disabledCommand";
    public static string ERROR_CODE_CAMERA_IN_EXCLUSIVE_USE = "cameraInExclusiveUse";
    public static string ERROR_CODE_MISSING_PARAMETER = "missingParameter";
    public static string ERROR_CODE_INVALID_PARAMETER_NAME = "invalidParameterName";
    public static string ERROR_CODE_INVALID_PARAMETER_VALUE = "invalidParameterValue";

    /// <summary>
    /// These three codes begin with an underscore, which sets them apart from the group above.
    /// </summary>
    public static string ERROR_CODE_SESSION_NULL = "_sessionNull";
    public static string ERROR_CODE_SESSION_TIME_OUT = "_sessionTimeout";
    public static string ERROR_CODE_CAMERA_BUSY = "_cameraBusy";

    // Top level / error 
    public string name;
    public string state;
    public ErrorRecord error;

    /// <summary>
    /// Builds a fresh Error with its own ErrorRecord from the four strings; it neither reads nor
    /// changes the instance it is called on.
    /// </summary>
    private Error newInstance(string name, string state, string code, string message)
    {
        return new Error
        {
            name = name,
            state = state,
            error = new ErrorRecord(code, message)
        };
    }
}
