/*
 * Declares an empty request and a response with a _Success flag that sends itself through
 * Message.Send from a sealed override.
 */
using CoreFramework;
namespace HardwareInterface
{
    public class REQ_SET_EXPOSURE_CMD : HardwareCommandBase
    {

    }

    public class RSP_SET_EXPOSURE_CMD : HardwareCommandBase
    {
        public bool _Success;

        protected override sealed void SendMessage()
        {
            Message.Send<RSP_SET_EXPOSURE_CMD>(this);
        }
    }
}
