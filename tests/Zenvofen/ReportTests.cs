/*
 * Runs Program.Main through ZenApp.Run and drives the debug tab's reports, the print preview and
 * printing. Each test presses a main-window handler by reflection and then checks the report text
 * in the log windows, private static printer state, or the CUPS job list before and after a print.
 */
using System;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zenvofen.SelvaTec;
using static Tests.Zenvofen.ZenApp;

namespace Tests.Zenvofen
{
    // Вкладка "Отладка" (--debug-template): отчеты о полях, сегментах и свободных битах; просмотр печати.
    public class ReportTests
    {
        [Fact]
        public void DebugTab_FieldSegmentAndFreeBitReports()
        {
            Run(f =>
            {
                Click(f, "buttonDumpStats_Click");
                Assert.True(Program.LogWindow.Visible);
                // Each report line gives the byte:bit range, the field path, its type and its
                // current value.
                Assert.Contains("0xD:0-0xD:7 Поле <Settings>/Прибор/Общие/<BlockGrid>/delay: NumberField (10)", Program.LogWindow.textBox.Text);
                Assert.Contains("<Block>/chanNum: NumberField общее с chan (0)", Program.LogWindow.textBox.Text);
                Click(f, "buttonDumpSegmentsStats_Click");
                Assert.EndsWith("0xC8:0-0xFF:7 Сегмент <Settings>/Прибор/Пользователи/<SegmentExclude>: SegmentExcludeField (False)\r\n", Log());
                Click(f, "buttonDumpFreeBits_Click");
                Assert.Contains("Свободные биты с 0xC:3 по 0xC:3", Log());
                Assert.Contains("Свободные биты с 0x62:0 по 0x63:7", Log());
                Assert.EndsWith("Свободно 147 байт(а) и 8 бит(а)\r\n", Log());
            }, null, "--ru", "--debug-template");
        }

        [Fact]
        public void PrintPreview_ShowsTheSettingsBlocks()
        {
            DateTime? opened = null;
            int pages = 0;
            // The preview dialog is kept open for three seconds after it is first seen, so the
            // pages can be built before the private page list is read.
            Run(f => Click(f, "buttonPrintPreview_Click"), w =>
            {
                var d = w as PrintPreviewDialog;
                if (d == null) return false;
                opened = opened ?? DateTime.Now;
                if (DateTime.Now < opened.Value.AddSeconds(3)) return true;
                // A null page list counts as zero pages.
                var infos = (PreviewPageInfo[])typeof(PrintPreviewControl).GetField("page_infos", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(d.PrintPreviewControl);
                pages = infos == null ? 0 : infos.Length;
                d.Close();
                return true;
            }, "--ru");
            // PrintManager is not public, so its static tables list is reached by type name.
            var tables = (System.Collections.IList)typeof(MainForm).Assembly.GetType("Zenvofen.SelvaTec.PrintManager").GetField("tables", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.Equal(3, tables.Count);      // три BlockGrid раздела настроек
            Assert.True(pages >= 1);
        }

        static string Jobs()
        {
            // lpstat -W all -o lists every job, one per line; the tests compare only the line
            // counts.
            var p = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("lpstat", "-W all -o") { UseShellExecute = false, RedirectStandardOutput = true });
            string o = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return o;
        }

        // принтер - PDF-принтер CUPS (cups-pdf, см. README)
        [Fact]
        public void Print_GoesToThePrinter()
        {
            int before = Jobs().Split('\n').Length;
            // как пользователь: сначала просмотр, затем печать
            Run(f => { Click(f, "buttonPrintPreview_Click"); Click(f, "buttonPrint_Click"); }, w =>
            {
                if (w is PrintPreviewDialog)
                {
                    // закрыть, когда страница построена
                    if (typeof(PrintPreviewControl).GetField("page_infos", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(((PrintPreviewDialog)w).PrintPreviewControl) != null)
                        w.Close();
                    return true;
                }
                // The print dialog is recognised by its title; its OK button is found among all
                // nested controls.
                if (w.Text != "Print") return false;
                Assert.Contains("PDF", Tests.Common.Ui.Text(w));
                FileTests.All(w).OfType<Button>().First(b => b.Text == "OK").PerformClick();
                return true;
            }, "--ru");
            // The job may reach CUPS a little after the dialog closes, so the count is polled for
            // up to 10 seconds; on failure the job list is shown.
            Assert.True(Tests.Common.Ui.Wait(() => Jobs().Split('\n').Length > before, 10000), Jobs());
        }
    }
}
