using CoreFramework;

namespace HardwareInterface
{
    /// <summary>
    /// Declares an empty request and a response with a _Success flag, false by default, published
    /// through Message.Send.
    /// </summary>
    public class REQ_SYNC_TIME_CMD : HardwareCommandBase
    {

    }

    public class RSP_SYNC_TIME_CMD : HardwareCommandBase
    {
        public bool _Success;

        protected override sealed void SendMessage()
        {
            Message.Send<RSP_SYNC_TIME_CMD>(this);
        }
    }
}
