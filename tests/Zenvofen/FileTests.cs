/*
 * Drives the File tab commands of the Zenvofen main form by calling their click handlers,
 * answering every file dialog and message box through the Answer callback. Each test gets its own
 * temporary folder. Dispose deletes it and clears DataManager.curDumpFileName and the saved
 * settings, because these outlive a single Run in the same process. The tests read back saved .nvp
 * bytes, the automatic .bak copy, the template switch on opening another device's file and the CSV
 * user list.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;
using Zenvofen.SelvaTec;
using static Tests.Zenvofen.ZenApp;

namespace Tests.Zenvofen
{
    // Вкладка "Файл": новый, открыть, сохранить, сохранить как (.nvp, .bak), смена шаблона по devfile.xml, резервная копия.
    public class FileTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets a fresh folder.
        /// </summary>
        readonly string tmp = Path.Combine(Path.GetTempPath(), "zen-file-" + Guid.NewGuid().ToString("N"));

        public FileTests()
        {
            Directory.CreateDirectory(tmp);
        }

        public void Dispose()
        {
            Directory.Delete(tmp, true);
            DataManager.curDumpFileName = null;     // имя открытого файла - для следующего запуска Main в этом процессе
            global::Zenvofen.SelvaTec.Properties.Settings.Default.Reset();
        }

        // окно выбора файла программы (DumpManager): имя файла и OK; MessageBox с вопросом - answer
        internal static Func<Form, bool> Answer(Func<string> file, DialogResult answer = DialogResult.Yes)
        {
            // For Save As and Open dialogs it types the name returned by file and presses the
            // dialog's button. Any other window gets the given DialogResult and is closed.
            return w =>
            {
                if (w.Text == "Save As" || w.Text == "Open")
                {
                    // как пользователь: имя файла в поле "File name:" и кнопка Save/Open
                    Control[] all = All(w);
                    // Matches the exact type name, so derived combo boxes are skipped, and picks
                    // the editable one holding the file name.
                    all.OfType<ComboBox>().First(c => c.GetType().Name == "ComboBox" && c.DropDownStyle == ComboBoxStyle.DropDown).Text = file();
                    all.OfType<Button>().First(c => c.Text == "Save" || c.Text == "Open").PerformClick();
                    return true;
                }
                else
                    w.DialogResult = answer;
                w.Close();
                return true;
            };
        }

        internal static Control[] All(Control c)
        {
            // Recursive, parent before its children, so controls nested at any depth are found.
            return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x))).ToArray();
        }

        [Fact]
        public void SaveAsNewOpen_RoundTripWithExtra()
        {
            string nvp = Path.Combine(tmp, "a.nvp");
            Run(f =>
            {
                ((NumericUpDown)C("delay")).Value = 55;
                Type("title", "Office");
                // After Save As the file name is remembered and the template counts as unchanged.
                Click(f, "buttonSaveAsFile_Click");
                Assert.Equal(nvp, DataManager.curDumpFileName);
                Assert.False(DataManager.templateController.IsChanged());

                // New brings delay back to 10 and title back to empty.
                Click(f, "buttonNewFile_Click");
                Assert.Equal(10, F("delay").Value);
                Assert.Equal("", F("title").Value);

                Click(f, "buttonOpenFile_Click");
                Assert.Equal(55, F("delay").Value);
                Assert.Equal(55m, ((NumericUpDown)C("delay")).Value);
                Assert.Equal("Office", C("title").Text);

                // Сохранить: в тот же файл
                ((NumericUpDown)C("delay")).Value = 56;
                Click(f, "buttonSaveFile_Click");
            }, Answer(() => nvp));
            byte[] b = File.ReadAllBytes(nvp);
            // Layout: four marker bytes, an Int32 dump length of 256 at offset 4, and the dump
            // from offset 16. Byte 13 of the dump therefore sits at 29 and holds 56 from the final
            // Save.
            Assert.Equal("NVP?", Encoding.ASCII.GetString(b, 0, 4));
            int len = BitConverter.ToInt32(b, 4);
            Assert.Equal(256, len);
            Assert.Equal(56, b[16 + 13]);
            // Everything after the dump is UTF-8 text carrying the template id.
            string extra = Encoding.UTF8.GetString(b, 16 + len, b.Length - 16 - len);
            Assert.Contains("<Extra>", extra);
            Assert.Contains("NV1025", extra);
        }
    
        [Fact]
        public void AutomaticBackup_WritesBak_ThatOpensBack()
        {
            string nvp = Path.Combine(tmp, "b.nvp"), file = nvp;
            Run(f =>
            {
                Click(f, "buttonSaveAsFile_Click");
                // The backup name is the .nvp name plus ".bak".
                Assert.Equal(nvp + ".bak", DataManager.FileNameBak);
                ((NumericUpDown)C("delay")).Value = 77;
                // The backup is written some time after the change, so the test waits up to 8
                // seconds for it.
                Assert.True(Tests.Common.Ui.Wait(() => File.Exists(nvp + ".bak"), 8000));
                ((NumericUpDown)C("delay")).Value = 78;
                DataManager.templateController.ClrChanged();
                // The lambda reads file when the dialog opens, so changing it here sends the next
                // Open to the backup. There 77 shows the backup kept the earlier value, not 78.
                file = nvp + ".bak";
                Click(f, "buttonOpenFile_Click");
                Assert.Equal(77, F("delay").Value);
            }, Answer(() => file));
        }

        [Fact]
        public void OpenFileOfAnotherDevice_SwitchesTemplateByDevfile()
        {
            string nvp = Path.Combine(tmp, "c.nvp");
            var shown = Run(f =>
            {
                ((NumericUpDown)C("delay")).Value = 66;
                Click(f, "buttonSaveAsFile_Click");
                // The form is switched to another template before the NV1025 file is opened.
                Template(f, "NV 1000 S");
                Assert.Equal("NV1000S", DataManager.templateController.Info.Id);

                Click(f, "buttonOpenFile_Click");
                // Opening the file switches back to its template, shows warning 0004 with the id
                // and display name, and restores 66.
                Assert.Equal("NV1025", DataManager.templateController.Info.Id);
                Assert.Equal("NV 1025", f.templateComboBox.Text);
                Assert.Equal(66, F("delay").Value);
            }, Answer(() => nvp));
            Assert.Contains(shown, s => s.Contains(string.Format(Lang.Warn0004[Lang.lang], "NV1025", "NV 1025")));
        }

        // шаблон NV1025v2 (Csv.CheckCsv): список пользователей сохраняется в .csv и открывается из .csv
        [Fact]
        public void Csv_UserListSavedAndOpened()
        {
            string csv = Path.Combine(tmp, "users.csv");
            Run(f =>
            {
                Template(f, "NV-1025 v2");
                Type("phone0", "+79120001");
                ((NumericUpDown)C("out0")).Value = 3;
                Click(f, "buttonSaveAsFile_Click");
                // A header line, then one row per user, each ending in CRLF.
                Assert.Equal("id;telephon;out\r\n1;+79120001;3\r\n", File.ReadAllText(csv));

                // список, правленный вне программы
                File.WriteAllText(csv, "id;telephon;out\r\n1;+79120001;3\r\n2;5551234;2\r\n");
                Click(f, "buttonOpenFile_Click");
                Assert.Equal("+79120001", F("phone0").Value);
                Assert.Equal("5551234", C("phone1").Text);
                Assert.Equal(2, F("out1").Value);
            }, Answer(() => csv));
        }
    }
}
