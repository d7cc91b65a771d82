using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Zenvofen.SelvaTec;
using static Tests.Zenvofen.ZenApp;

namespace Tests.Zenvofen
{
    // Поля шаблона nv1025.xml: значение из дампа в контроле, правка через контрол, проверка, запись в дамп на свои биты.
    public class FieldTests
    {
        [Fact]
        public void Fields_ShowDumpValue_TakeEdit_WriteBackAtTheirBits()
        {
            Run(f =>
            {
                TemplateController tc = DataManager.templateController;
                byte[] d = new byte[tc.DumpSize];
                "V1.2".Select((ch, i) => d[i] = (byte)ch).ToList();
                d[8] = 0x12; d[9] = 0x34; d[10] = 0x56; d[11] = 0x78;   // HalfByteString
                d[12] = 0x01 | 0x04 | 0x10;                             // armed, mode=Ночь, kind bits=1
                d[13] = 42;                                             // Number
                d[14] = 0xFB;                                           // NumberMinus: -5
                Assert.True(tc.BuildFieldsFromDump(d, null));

                Assert.Equal("V1.2", F("version").Value);
                Assert.Equal("12345678", F("object").Value);
                Assert.Equal(42m, ((NumericUpDown)C("delay")).Value);
                Assert.Equal(-5, F("corr").Value);
                Assert.Equal(-5m, ((NumericUpDown)C("corr")).Value);
                Assert.True(((CheckBox)C("armed")).Checked);
                Assert.True(((RadioButton)C("mode").Parent.Controls[1]).Checked);
                Assert.Equal("Датчик", ((ComboBox)C("kind")).Text);
                Assert.Equal(37, F("total").Value);                     // BindEval: delay + corr

                // правки через контролы
                ((NumericUpDown)C("delay")).Value = 7;
                ((NumericUpDown)C("corr")).Value = -3;
                ((CheckBox)C("armed")).Checked = false;
                ((ComboBox)C("kind")).SelectedIndex = 3;                // "Выход 1": bits 3
                Type("title", "Dacha 5");
                Type("phone2", "+7912*5");
                Type("object", "00004321");
                byte[] o = Dump();
                Assert.Equal(7, o[13]);
                Assert.Equal(0xFD, o[14]);
                Assert.Equal(0x04 | 0x30, o[12]);
                Assert.Equal("Dacha 5", System.Text.Encoding.ASCII.GetString(o, 100, 7));
                Assert.Equal(new byte[] { 0xA7, 0x91, 0x2C, 0x5B }, o.Skip(32).Take(4));
                Assert.Equal(new byte[] { 0x00, 0x00, 0x43, 0x21 }, o.Skip(8).Take(4));
                Assert.Equal(4, F("total").Value);

                // всё, что записано, читается обратно теми же значениями
                var before = tc.FieldList.Where(x => x.InDump).ToDictionary(x => x, x => x.ValueToString());
                tc.SetFieldsToDefault(true);
                Assert.True(tc.BuildFieldsFromDump(o, null));
                foreach (var kv in before)
                    Assert.True(kv.Value == kv.Key.ValueToString(), kv.Key.GetFullLabelPath() + ": " + kv.Value + " / " + kv.Key.ValueToString());
            }, null);
        }
    }
}
