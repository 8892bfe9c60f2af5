/*
 * Declares the key tone request and a response carrying an ECONNTECTSTATE value, published through
 * Message.Send from a sealed override.
 */
using CoreFramework;

namespace HardwareInterface
{
    public class REQ_SET_KEYTONE_CMD : HardwareCommandBase
    {

    }

    public class RSP_SET_KEYTONE_CMD : HardwareCommandBase
    {

        public enum ECONNTECTSTATE
        {
            NUll,
            ECS_SUCCESS,
            ECS_FAILED,
            ECS_OFF_LINE,
            ECS_TIMEOUT_RECONNECT_RESP,
            GET_IQPARAM_RESP,
        }
        /// <summary>
        /// NUll is the enum's first member and so has value 0, which means _State reads NUll until
        /// assigned.
        /// </summary>
        public ECONNTECTSTATE _State;
        protected override sealed void SendMessage()
        {
            Message.Send<RSP_SET_KEYTONE_CMD>(this);
        }
    }
}
