/*
 * Validates a value for a target field, parsing it from text first when given a string, and
 * applies it by assigning the field's ValueAndControl; every action is reported as loggable.
 */
using System.Windows.Forms;

namespace Zenvofen.SelvaTec
{
    class BindActionValue : BindAction
    {
        public bool Loggable => true;

        public bool CheckOutValue(BaseField outField, object outValue)
        {
            return outField.CheckValueExt(outValue);
        }

        public bool EvalOutValue(BaseField outField, string outValueStr, ref object outValue)
        {
            outValue = outField.ParseValue(outValueStr);
            if (outValue == null)
                return false;
            return outField.CheckValueExt(outValue);
        }

        public void Act(BaseField f, object value)
        {
            f.ValueAndControl = value;
        }
    }
}
