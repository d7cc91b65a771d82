/*
 * Provides a NumericUpDown that shows its value zero-padded to a fixed number of integer places,
 * plus an empty NumberField1 class. A value change sets a flag, so the next text update rewrites
 * the text with padding instead of the default formatting.
 */
using System;
using System.Windows.Forms;

namespace Zenvofen.SelvaTec {
  class NumberField1 {
    public NumberField1() { }
  } // class NumberField1

  // класс LeadZeroNumericUpDown
  class LeadZeroNumericUpDown: NumericUpDown {

    int places = 2;
    int decimalPlaces;
    bool myTextChange = false;

    string formatter = "";
    
    public LeadZeroNumericUpDown(int places, int decimalPlaces)
      : base() {
      this.places = places;
      this.decimalPlaces = decimalPlaces;
      //Do formatting.
      if (decimalPlaces > 0)
        formatter = "F" + decimalPlaces.ToString();
      this.ValueChanged += new EventHandler(MyNumericUpDown_ValueChanged);
      this.Value = 1;

    }

    void MyNumericUpDown_ValueChanged(object sender, EventArgs e) {
      myTextChange = true;
    }

    /// <summary>
    /// Example: places = 2, decimalPlaces = 1 and Value = 5 give "5.0" padded to 4 characters,
    /// which is "05.0".
    /// </summary>
    protected override void OnTextBoxTextChanged(object source, EventArgs e) {
      if (myTextChange) {
        if (places > 0) {
          this.Text = (Value < 0 ? "-" : "") + Math.Abs(Value).ToString(formatter).PadLeft(places + decimalPlaces + (decimalPlaces > 0 ? 1 : 0), '0');
          myTextChange = false;
        }
      } else {
        base.OnTextBoxTextChanged(source, e);
      }
      myTextChange = false;
    }

  }

} // namespace
