/*
 * Declares an empty request type and a response type that sends itself through Message.Send as
 * RSP_LED_ON_OFF_CMD.
 */
using CoreFramework;

namespace HardwareInterface
{
    public class REQ_LED_ON_OFF_CMD : HardwareCommandBase
    {

    }

    public class RSP_LED_ON_OFF_CMD : HardwareCommandBase
    {

        protected override sealed void SendMessage()
        {
            Message.Send<RSP_LED_ON_OFF_CMD>(this);
        }
    }
}
