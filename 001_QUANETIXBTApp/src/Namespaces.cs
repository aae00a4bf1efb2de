// Named by a using in forms2/InfoFrm.cs, which uses no type from it.
namespace QUANETIX.BT.Licensing
{
}
