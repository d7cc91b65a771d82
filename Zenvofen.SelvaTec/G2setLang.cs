/*
 * Declares an empty class with only an empty public constructor.
 */
namespace Zenvofen.SelvaTec 
{
	class G2setLang
	{
        public G2setLang()
        {
        }
	}
}
