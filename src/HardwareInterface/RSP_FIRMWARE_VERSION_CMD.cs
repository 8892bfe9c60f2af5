/*
 * Declares empty request and response types; both keep HardwareCommandBase behaviour unchanged.
 */
namespace HardwareInterface
{
    public class REQ_FIRMWARE_VERSION_CMD : HardwareCommandBase
    {

    }
    public class RSP_FIRMWARE_VERSION_CMD : HardwareCommandBase
    {

    }
}
