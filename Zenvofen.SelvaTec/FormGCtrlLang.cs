/*
 * Declares an empty class whose only member is an empty constructor.
 */
namespace Zenvofen.SelvaTec
{
    class FormGCtrlLang
    {
        public FormGCtrlLang()
        {
        }
    }
}
