/*
 * Two bind actions that switch a field's UI enabled or UI visible flag from a bool. Each accepts
 * only bool values and turns then/else text into a bool through XmlUtil.BoolCheck. A parse failure
 * is reported as false rather than thrown. The two classes differ only in which flag Act sets.
 */
namespace Zenvofen.SelvaTec
{
    //===============================================================================
    // Биндинг для установки cвойств контрола
    //
    class BindActionUiEnabled : BindAction
    {
        public bool Loggable { get { return false; } }

        public bool CheckOutValue(BaseField outField, object outValue)
        {
            return outValue is bool;
        }

        public bool EvalOutValue(BaseField outField, string outValueStr, ref object outValue)
        {
            try
            {
                // Only InvalidAttributeValueException is caught, so text that BoolCheck rejects
                // yields false and leaves the ref value unassigned.
                outValue = XmlUtil.BoolCheck(null, null, outValueStr);
                return true;
            }
            catch (InvalidAttributeValueException)
            {
                return false;
            }
        }

        public void Act(BaseField f, object value)
        {
            // A non-bool value, such as an expression result of another type, is ignored without
            // error.
            if (value is bool) f.UiEnabled = (bool)value;
        }
    }

    //===============================================================================
    // Биндинг для установки cвойств контрола
    //
    class BindActionUiVisible : BindAction
    {
        public bool Loggable { get { return false; } }


        public bool CheckOutValue(BaseField outField, object outValue)
        {
            return outValue is bool;
        }

        public bool EvalOutValue(BaseField outField, string outValueStr, ref object outValue)
        {
            try
            {
                outValue = XmlUtil.BoolCheck(null, null, outValueStr);
                return true;
            }
            catch (InvalidAttributeValueException)
            {
                return false;
            }
        }

        public void Act(BaseField f, object value)
        {
            if (value is bool) f.UiVisible = (bool)value;
        }
    }
}
