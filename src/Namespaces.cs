// Namespaces of the program that its files import and that hold nothing they use.
namespace MediaDecode { }
namespace ImageChangeHelper { }
namespace Ixranor { }
namespace _Script { }
namespace AndriodInterface { }
namespace CameraHandle { }
namespace DeviceListManager { }
namespace Ookii.Dialogs { }
