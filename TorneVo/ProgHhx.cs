/*
 * Declares ProgHhx, an empty class with no members.
 */
using System.Windows.Forms;

namespace TorneVo
{
    class ProgHhx
    {
    }
}
