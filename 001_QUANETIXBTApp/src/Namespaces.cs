// Named by usings in forms2/InfoFrm.cs; 001 uses no type from them.
namespace QUANETIX.BT.App.PdfHZ
{
}

namespace QUANETIX.BT.App.PdfShow
{
}

namespace QUANETIX.BT.App.utils
{
}

namespace QUANETIX.BT.Licensing
{
}
