/*
 * Declares an empty request and a response that sends itself through Message.Send as
 * RSP_SCREEN_SLEEP_CMD from a sealed override.
 */
using CoreFramework;
namespace HardwareInterface
{
    public class REQ_SCREEN_SLEEP_CMD : HardwareCommandBase
    {

    }

    public class RSP_SCREEN_SLEEP_CMD : HardwareCommandBase
    {

        protected override sealed void SendMessage()
        {
            Message.Send<RSP_SCREEN_SLEEP_CMD>(this);
        }
    }
}
