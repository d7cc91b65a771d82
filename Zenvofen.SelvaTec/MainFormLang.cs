/*
 * Declares an empty internal class with no members.
 */
namespace Zenvofen.SelvaTec
{
    class MainFormLang
    {
        
    }
}
