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
                Assert.Contains("0xD:0-0xD:7 Поле <Settings>/Прибор/Общие/<BlockGrid>/delay: NumberField (10)", Program.LogWindow.textBox.Text);
                Assert.Contains("<Block>/chanNum: NumberField общее с chan (0)", Program.LogWindow.textBox.Text);
                Click(f, "buttonDumpSegmentsStats_Click");
                Assert.EndsWith("0xC8:0-0xFF:7 Сегмент <Settings>/Прибор/Пользователи/<SegmentExclude>: SegmentExcludeField (False)\r\n", Log());
                Click(f, "buttonDumpFreeBits_Click");
                Assert.Contains("Свободные биты с 0xC:3 по 0xC:3", Log());
                Assert.Contains("Свободные биты с 0x62:0 по 0x63:7", Log());
                Assert.EndsWith("Свободно 146 байт(а) и 16 бит(а)\r\n", Log());
            }, null, "--ru", "--debug-template");
        }
    }
}
