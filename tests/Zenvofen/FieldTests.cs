/*
 * Runs the Zenvofen main form through ZenApp.Run with the nv1025.xml template and tests its
 * fields. It checks values built from a dump into controls, edits typed into controls, validation
 * messages in the status strip, and writing back into the dump at each field's bits. F and C fetch
 * a field and its control by name, and Type and Dump come from ZenApp. Run returns the messages
 * shown during the run, which some tests search after it ends. Refused copies the template with
 * one text replaced into a temporary folder and returns the parse log of the failed load.
 */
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
                // Sized from the template. It is all zeros except the bytes set below.
                byte[] d = new byte[tc.DumpSize];
                "V1.2".Select((ch, i) => d[i] = (byte)ch).ToList();
                d[8] = 0x12; d[9] = 0x34; d[10] = 0x56; d[11] = 0x78;   // HalfByteString
                d[12] = 0x01 | 0x04 | 0x10;                             // armed, mode=Ночь, kind bits=1
                d[13] = 42;                                             // Number
                d[14] = 0xFB;                                           // NumberMinus: -5
                Assert.True(tc.BuildFieldsFromDump(d, null));

                Assert.Equal("V1.2", F("version").Value);
                // Each byte holds two digits, so 0x12 0x34 0x56 0x78 reads as "12345678".
                Assert.Equal("12345678", F("object").Value);
                Assert.Equal(42m, ((NumericUpDown)C("delay")).Value);
                // 0xFB read as a signed byte is -5, shown the same way in the control.
                Assert.Equal(-5, F("corr").Value);
                Assert.Equal(-5m, ((NumericUpDown)C("corr")).Value);
                Assert.True(C("delay").Height > 10 && C("corr").Height > 10, "number controls collapsed");
                Assert.True(((CheckBox)C("armed")).Checked);
                // The second radio button of the mode group matches the 0x04 bit in byte 12.
                Assert.True(((RadioButton)C("mode").Parent.Controls[1]).Checked);
                Assert.Equal("Датчик", ((ComboBox)C("kind")).Text);
                // 42 + (-5) = 37.
                Assert.Equal(37, F("total").Value);                     // BindEval: delay + corr

                // правки через контролы
                Type("delay", "7");
                Type("corr", "-3");
                Type("serial", "12345");                                // нечетная последняя цифра - в старшей тетраде
                ((CheckBox)C("armed")).Checked = false;
                ((ComboBox)C("kind")).SelectedIndex = 3;                // "Выход 1": bits 3
                Type("title", "Dacha 5");
                Type("phone2", "+7912*5");
                Type("object", "00004321");
                byte[] o = Dump();
                // 7 lands in byte 13, and -3 is stored as 0xFD.
                Assert.Equal(7, o[13]);
                Assert.Equal(0xFD, o[14]);
                // Clearing armed drops 0x01 and mode keeps 0x04. Kind index 3 occupies the same
                // bits where 0x10 meant 1, so it becomes 0x30.
                Assert.Equal(0x04 | 0x30, o[12]);
                Assert.Equal("Dacha 5", System.Text.Encoding.ASCII.GetString(o, 100, 7));
                // The phone text is packed into the four bytes at offset 32.
                Assert.Equal(new byte[] { 0xA7, 0x91, 0x2C, 0x5B }, o.Skip(32).Take(4));
                // Two digits per byte, as when reading: "00004321" gives 00 00 43 21 at offset 8.
                Assert.Equal(new byte[] { 0x00, 0x00, 0x43, 0x21 }, o.Skip(8).Take(4));
                // "12345" at offset 60 gives 12 34 50, with the low nibble of the last byte 0.
                Assert.Equal(new byte[] { 0x12, 0x34, 0x50 }, o.Skip(60).Take(3));
                // 7 + (-3) = 4.
                Assert.Equal(4, F("total").Value);

                // всё, что записано, читается обратно теми же значениями
                var before = tc.FieldList.Where(x => x.InDump).ToDictionary(x => x, x => x.ValueToString());
                tc.SetFieldsToDefault(true);
                Assert.True(tc.BuildFieldsFromDump(o, null));
                foreach (var kv in before)
                    Assert.True(kv.Value == kv.Key.ValueToString(), kv.Key.GetFullLabelPath() + ": " + kv.Value + " / " + kv.Key.ValueToString());

                // номер во всю длину поля пишется без B и читается обратно
                Type("phone2", "+791234567890123");
                Assert.True(tc.BuildFieldsFromDump(Dump(), null));
                Assert.Equal("+791234567890123", F("phone2").Value);
            }, null);
        }
    
        static string Status(MainForm f)
        {
            // The field checks report their messages here.
            return f.statusStripMessages.Text;
        }

        [Fact]
        public void Checks_RefuseRegexAndRange_WithTheFieldsMessage()
        {
            var shown = Run(f =>
            {
                TemplateController tc = DataManager.templateController;
                Type("title", "Дача");                                  // regex с regex-mess
                // Rejected input leaves both the field value and the control text empty.
                Assert.Equal("", F("title").Value);
                Assert.Equal("", C("title").Text);
                Assert.Contains("Только латиница и цифры", Status(f));
                Type("phone2", "7+1");                                  // regex поля PhoneStringA
                Assert.Equal("", F("phone2").Value);
                Assert.Contains("Допустимы только цифры,'*'", Status(f));
                Type("serial", "12G");                                  // OneHalfByteString: 0-9, A-F
                Assert.Contains("Допустимые символы: 0-9 и A-F", Status(f));
                Type("gprsPass", "123456789");                          // длиннее len
                Assert.Equal("", F("gprsPass").Value);
                Assert.Contains("не должно превышать 8", Status(f));
                Type("title16", "Дача у реки");                         // UTF-16: 16 байт - 8 знаков
                Assert.Equal("", F("title16").Value);
                Assert.Contains("не должно превышать 8", Status(f));

                // из дампа: число вне min..max не принимается, поле отмечено, пользователь предупрежден
                byte[] d = new byte[tc.DumpSize];
                // 150 is outside the delay field's range. UnDumpHasErorrs is set, the field keeps
                // 10, and warning 6003 is shown.
                d[13] = 150;
                tc.BuildFieldsFromDump(d, null);
                Assert.True(tc.UnDumpHasErorrs);
                Assert.Equal(10, F("delay").Value);
            }, null);
            // Checked after Run returns, because the warning is collected among the messages shown
            // during the run.
            Assert.Contains(shown, s => s.Contains(Lang.Warn6003[Lang.lang]));
        }

        [Fact]
        public void BindsTriggersExpressionsSharesAndRef()
        {
            Run(f =>
            {
                // Bind out-param=ui-enabled
                Assert.False(F("siren").UiEnabled);
                ((CheckBox)C("armed")).Checked = true;
                // Checking armed enables both the siren field and its control.
                Assert.True(F("siren").UiEnabled);
                Assert.True(C("siren").Enabled);
                // BindEval с выражением в out и с Expression по имени
                ((NumericUpDown)C("delay")).Value = 20;
                ((NumericUpDown)C("corr")).Value = 5;
                // total is 20 + 5 = 25, and double is 2 × 20 = 40.
                Assert.Equal(25, F("total").Value);
                Assert.Equal(40, F("double").Value);
                Assert.Equal(40m, ((NumericUpDown)C("double")).Value);
                // Trigger on-user: then/else в другое поле
                ((CheckBox)C("usersOn")).Checked = true;
                // usersOn checked sets delay to 30 through the trigger, and unchecked sets it to
                // 10.
                Assert.Equal(30, F("delay").Value);
                ((CheckBox)C("usersOn")).Checked = false;
                Assert.Equal(10, F("delay").Value);
                // Ref: второй контрол того же поля
                NumericUpDown refCtl = (NumericUpDown)F("delay").RootControl.Parent.Controls.Cast<Control>().Last(c => c is NumericUpDown && c.Tag == F("delay"));
                refCtl.Value = 33;
                Assert.Equal(33, F("delay").Value);
                Assert.Equal(33m, ((NumericUpDown)C("delay")).Value);
                // Share: в дамп пишется выбранное поле, остальные скрыты
                Assert.True(F("chanNum").UiVisible);
                Assert.False(F("chanBit").UiVisible);
                ((NumericUpDown)C("chanNum")).Value = 0xA6;
                // The number is written whole into byte 88.
                Assert.Equal(0xA6, Dump()[88]);
                // Switching the share to chanBit hides chanNum, and checking chanBit then writes
                // 0x01 into byte 88.
                F("chan").ValueAndControl = "chanBit";
                Assert.False(F("chanNum").UiVisible);
                ((CheckBox)C("chanBit")).Checked = true;
                Assert.Equal(0x01, Dump()[88]);
                byte[] d = new byte[DataManager.templateController.DumpSize];
                d[88] = 0x06;
                DataManager.templateController.BuildFieldsFromDump(d, null);
                // 0x06 has bit 0 clear, so chanBit reads false.
                Assert.False((bool)F("chanBit").Value);
            }, null);
        }

        [Fact]
        public void IncludeRepeatIfIfDefAndTable()
        {
            Run(f =>
            {
                TemplateController tc = DataManager.templateController;
                // Repeat made code0 and code1 and stopped there, with no code2.
                Assert.True(tc.Names.ContainsKey("code0") && tc.Names.ContainsKey("code1"));   // Repeat times="{users}"
                Assert.False(tc.Names.ContainsKey("code2"));
                Assert.True(tc.Names.ContainsKey("tm"));                                        // IfDef + If cond
                Assert.True(DataManager.EventsTemplateController.Names.ContainsKey("evNote"));  // Include из Library
                // code1 starts at bit offset 448, i.e. byte 56.
                Assert.Equal(56, ((ByteStringField)F("code1")).StartBit / 8);
                // Table: строки из Repeat, видимость строк по битам RowVisible
                byte[] d = new byte[tc.DumpSize];
                // Bytes 90 and 91 fill the two table rows. 0x02 in byte 92 hides row 0 and shows
                // row 1.
                d[90] = 7; d[91] = 9; d[92] = 0x02;
                tc.BuildFieldsFromDump(d, null);
                DataGridView grid = (DataGridView)tc.FieldList.OfType<TableField>().Single().RootControl;
                Assert.Equal("7", grid.Rows[0].Cells[0].Value);
                Assert.Equal("9", grid.Rows[1].Cells[0].Value);
                Assert.False(grid.Rows[0].Visible);
                Assert.True(grid.Rows[1].Visible);
            }, null);
        }
    
        // копия nv1025.xml с заменой в отдельной папке шаблонов: шаблон не загружается, в журнале - сообщение разбора
        static string Refused(string from, string to)
        {
            // A unique folder per call, so the changed copy cannot clash with the real template or
            // another call.
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zen-tpl-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(dir);
            string xml = System.IO.File.ReadAllText(System.IO.Path.Combine(Dir, "templates/nv1025.xml"));
            // Fails early if the text is absent; otherwise Replace would change nothing and the
            // test would check an unchanged template.
            Assert.Contains(from, xml);
            System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "nv1025.xml"), xml.Replace(from, to));
            string log = null;
            try
            {
                Run(f =>
                {
                    // A refused template leaves templateController null. The log is read while the
                    // form is still running.
                    Assert.Null(DataManager.templateController);
                    log = Log();
                }, null, "--ru", "--templates-dir:" + dir);
            }
            finally
            {
                // Resets Program.TemplatesDir to the normal templates folder for later runs in
                // this process, even when an assertion failed.
                Program.TemplatesDir = System.IO.Path.Combine(Dir, "templates");
                System.IO.Directory.Delete(dir, true);
            }
            return log;
        }

        [Fact]
        public void BitsMenu_ValuePastTheLastChoice_TemplateRefused()
        {
            // A value of 4 placed before the first choice is rejected, and the log names it.
            Assert.Contains("Недопустимое значение '4' атрибута 'value'",
                Refused("<choice bits=\"0\">Нет</choice>", "<value>4</value><choice bits=\"0\">Нет</choice>"));
        }
    }
}
