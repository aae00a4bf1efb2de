// Named by a using in forms2/InfoFrm.cs; 001 uses no type from it.
namespace QUANETIX.BT.Licensing
{
}
