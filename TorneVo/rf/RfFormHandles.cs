/*
 * Declares an empty class with no members in the TorneVo.rf namespace.
 */
namespace TorneVo.rf
{
    class RfFormHandles
    {
    }
}
