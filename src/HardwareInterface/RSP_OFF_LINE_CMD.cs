/*
 * Pairs an empty request type with a response that publishes itself through Message.Send under its
 * concrete class.
 */
using CoreFramework;

namespace HardwareInterface
{
    public class REQ_OFF_LINE_CMD : HardwareCommandBase
    {

    }

    public class RSP_OFF_LINE_CMD : HardwareCommandBase
    {

        protected override sealed void SendMessage()
        {
            Message.Send<RSP_OFF_LINE_CMD>(this);
        }
    }
}
