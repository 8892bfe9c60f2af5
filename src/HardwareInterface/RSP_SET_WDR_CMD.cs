/*
 * Pairs an empty request with a response carrying a _Success flag, published through Message.Send.
 */
using CoreFramework;

namespace HardwareInterface
{
    public class REQ_SET_WDR_CMD : HardwareCommandBase
    {

    }

    public class RSP_SET_WDR_CMD : HardwareCommandBase
    {
        public bool _Success;

        protected override sealed void SendMessage()
        {
            Message.Send<RSP_SET_WDR_CMD>(this);
        }
    }
}
