/*
 * Base for fields with no value of their own: Value reads as null, writes are dropped, and no
 * value is pushed to controls.
 */
using System.Collections.Generic;

namespace Zenvofen.SelvaTec
{
    abstract class AuxField : ReadonlyField
    {
        internal override object Value
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

		protected override void ValueToCotrol(List<System.Windows.Forms.Control> cc)
		{
		}
    }
}
