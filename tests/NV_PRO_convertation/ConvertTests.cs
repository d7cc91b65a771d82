/*
 * Runs the 8704 dump conversion the way a user does: each test builds a synthetic dump in memory,
 * writes it to its own temporary folder, opens Form1, fills the source and destination boxes and
 * clicks the v8 or v9 button, then reads the output file back. A Ui helper stays active the whole
 * time, so an empty Shown list means the conversion finished without any message box. The sizes
 * are in bytes: a 16-byte header, 20480 bytes of v5 memory or 24576 of v7 memory, then a 200-byte
 * tail.
 */
using System;
using System.IO;
using System.Text;
using NV_PRO_convertation;
using Tests.Common;
using Xunit;

namespace Tests.NV_PRO_convertation
{
    // Конвертация дампов 8704 через главное окно, как её запускает пользователь.
    public class ConvertTests : IDisposable
    {
        /// <summary>
        /// 512 * 40 = 20480 and 512 * 48 = 24576; the 4096-byte difference is the zero-filled
        /// memory the v8 test expects after the old data.
        /// </summary>
        const int V5 = 512 * 40, V7 = 512 * 48, Head = 16;
        /// <summary>
        /// The Guid keeps each test instance in its own folder, and Dispose removes the folder with
        /// everything in it.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "nvpro_" + Guid.NewGuid().ToString("N"));

        public ConvertTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        // Дамп: 16 байт заголовка (размер в [4..6], тип в [8]), память size байт, хвост со строкой версии.
        static byte[] MakeDump(int size, char type, int sizeField)
        {
            byte[] tail = new byte[200];
            Encoding.ASCII.GetBytes("NV 8704v5 x").CopyTo(tail, 0);
            byte[] b = new byte[Head + size + tail.Length];
            // Size is little-endian over three bytes: 20480 = 0x005000 gives b[4] = 0x00, b[5] =
            // 0x50, b[6] = 0x00.
            b[4] = (byte)sizeField; b[5] = (byte)(sizeField >> 8); b[6] = (byte)(sizeField >> 16);
            b[8] = (byte)type;
            // i * 7 + 1, cut to a byte, gives each offset a distinct pattern, so a byte's new
            // position shows whether its block moved correctly.
            for (int i = 0; i < size; i++) b[Head + i] = (byte)(i * 7 + 1);
            tail.CopyTo(b, Head + size);
            return b;
        }

        /// <summary>
        /// The conversion runs inside PerformClick, and the form is disposed right after it. The
        /// path is returned even when the click wrote nothing, which the rejection test relies on.
        /// </summary>
        string Run(byte[] src, bool toV9)
        {
            string s = Path.Combine(dir, "src.bin"), d = Path.Combine(dir, "dst.bin");
            File.WriteAllBytes(s, src);
            using (Form1 f = new Form1())
            {
                // The form is shown first because Button.PerformClick raises Click only when the
                // button can be selected, and that needs a visible form.
                f.Show();
                f.tbSrc.Text = s;
                f.tbDst.Text = d;
                (toV9 ? f.btnV9 : f.btnV8).PerformClick();
            }
            return d;
        }

        [Fact]
        public void V5ToV8_InsertsEmptyMemoryAndMarksVersion()
        {
            byte[] src = MakeDump(V5, 'g', V5);
            using (Ui ui = new Ui())
            {
                byte[] dst = File.ReadAllBytes(Run(src, false));
                Assert.Empty(ui.Shown);
                Assert.Equal(Head + V7 + 200, dst.Length);
                // Rebuilds the three-byte size field, which must now read 24576.
                Assert.Equal(V7, dst[4] + (dst[5] << 8) + (dst[6] << 16));
                Assert.Equal((byte)'t', dst[8]);
                Assert.Equal(8, dst[62]);
                Assert.Equal(src[Head + 100], dst[Head + 100]);
                // A byte past the end of the old 20480 bytes must be one of the inserted zeros.
                Assert.Equal(0, dst[Head + V5 + 5]);
                Assert.Equal("NV 8704v8 x", Encoding.ASCII.GetString(dst, Head + V7, 11));
                // хвост без строки версии остается как есть
                Encoding.ASCII.GetBytes("NV 8704 x").CopyTo(src, Head + V5);
                // The same source is converted again, and the output overwrites dst.bin.
                dst = File.ReadAllBytes(Run(src, false));
                Assert.Equal("NV 8704 x", Encoding.ASCII.GetString(dst, Head + V7, 9));
                Assert.Empty(ui.Shown);
            }
        }

        [Fact]
        public void V7ToV9_MovesBlocksToNewLayout()
        {
            byte[] src = MakeDump(V7, 't', V7);
            using (Ui ui = new Ui())
            {
                byte[] dst = File.ReadAllBytes(Run(src, true));
                Assert.Empty(ui.Shown);
                Assert.Equal(Head + V7 + 200, dst.Length);
                Assert.Equal(0x84, dst[8]);
                // блок 2816 старого дампа стоит в 512 нового, 19456 — в 11264
                Assert.Equal(src[Head + 2816 + 3], dst[Head + 512 + 3]);
                Assert.Equal(src[Head + 19456], dst[Head + 11264]);
                Assert.Equal("NV 8704v9 x", Encoding.ASCII.GetString(dst, Head + V7, 11));
            }
        }

        [Theory]
        [InlineData(false, "len", "Этот файл не для 8704v5-7 (len)")]
        [InlineData(false, "sz", "Этот файл не для 8704v5-7 (sz)")]
        [InlineData(false, "type", "Этот файл не для 8704v5-7 (type)")]
        [InlineData(true, "len", "Этот файл не для 8704v5-8 (len)")]
        [InlineData(true, "sz", "Этот файл не для 8704v5-8 (sz=20000 src=20480)")]
        [InlineData(true, "type", "Этот файл не для 8704v5-8 (type)")]
        public void RejectedFile_ShowsMessageAndWritesNothing(bool toV9, string fault, string message)
        {
            // "len" is a 20580-byte buffer of zeros with no header, "sz" is a dump whose size
            // field says 20000 instead of 20480, and "type" is a dump with 'x' as its type byte.
            byte[] src = fault == "len" ? new byte[V5 + 100]
                : MakeDump(V5, fault == "type" ? 'x' : 'g', fault == "sz" ? 20000 : V5);
            using (Ui ui = new Ui())
            {
                string d = Run(src, toV9);
                // The folder is new for each case, so a missing file shows that the rejected
                // conversion wrote nothing.
                Assert.False(File.Exists(d));
                Assert.Single(ui.Shown);
                Assert.Contains(message, ui.Shown[0]);
            }
        }
    }
}
