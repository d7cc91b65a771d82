/*
 * Feeds hand-built module replies straight into RfRec without a port, then checks how
 * RadioDeviceState.UpdateGrid spreads them over the zone, output and key fob tables and the scalar
 * fields. The constructor turns logging off, replaces each static UI callback with a no-op so
 * parsing touches no form, and calls Init before every test. Receive first tells RfRec which reply
 * stage to expect through WaitAns, then hands it the ASCII bytes. RfRec.Answer then holds the
 * outcome: 0 for no match, 1 for accepted or "wa"/"ok", 2 for "er".
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using TorneVo;
using Xunit;

namespace Tests.TorneVo
{
    // Разбор ответа модуля на RFA:1 (RfRec и RadioDeviceState.UpdateGrid) и ответов wa/ok/er.
    public class RadioDeviceStateTests
    {
        public RadioDeviceStateTests()
        {
            classSet.LogToFile = 0;
            classSet.LogView = classSet.LogViewProg = 0;
            RadioProgramWorker.EvHUpdLabel = s => { };
            RadioDeviceState.EvHRfStart = dt => { };
            RadioDeviceState.OnAnswer = dt => { };
            RadioDeviceState.OnComboRefresh = () => { };
            RadioDeviceState.Init();
        }

        // состояние: зоны 1-3 назначены, 1 - ИК (12) с сигналом 3, 2 - неизвестный тип 99, 3 - нет;
        // брелок 1 - РПДУ (14); выход 2 - СЗО (68); РТР 2 есть; режим 2, время 20, сеть создана, литера 3
        static byte[] State()
        {
            byte[] b = new byte[312];
            // 0x07 marks zones 1 to 3 and 0x03 only zones 1 and 2. As a result zone 3 reads "---"
            // below, while zone 2, with the unknown type 99, reads "+++".
            b[0] = 0x07; b[8] = 0x03;            // зоны назначены / есть
            b[16] = 0x01; b[24] = 0x01;          // брелоки
            b[32] = 3; b[96] = 12; b[97] = 99;   // сигнал и тип зон
            b[161] = 1;                          // РТР
            b[164] = 2; b[165] = 20; b[166] = 1; b[167] = 3;
            b[168] = 0x02; b[176] = 0x02;        // выходы
            b[185] = 68; b[217] = 4;             // тип и сигнал выхода 2
            b[248] = 14;                         // тип брелока 1
            return b;
        }

        static string Hex(byte[] b, int n)
        {
            // Writes each of the first n bytes as a space plus two uppercase hex digits, e.g.
            // {0x07, 0x00} becomes " 07 00".
            return string.Concat(b.Take(n).Select(x => " " + x.ToString("X2")));
        }

        static void Receive(string s, int stage)
        {
            byte[] b = Encoding.ASCII.GetBytes(s);
            // The stage must be set before the bytes arrive. Stage 1 is used for the state reply;
            // stages 2 and 3 are used for command answers.
            RfRec.WaitAns(stage);
            RfRec.ReceiveBytes(b, b.Length);
        }

        static string[] Row(DataTable t, int i)
        {
            return t.Rows[i].ItemArray.Select(x => x.ToString()).ToArray();
        }

        [Fact]
        public void LongReply_ReadsZonesOutputsKeyFobsAndLitera()
        {
            // The text before the carriage return is skipped. The "A0945" header with all 312
            // bytes gives asVers 2 and fills the output and litera fields.
            Receive("garbage\rRF A0945" + Hex(State(), 312), 1);
            Assert.Equal(1, RfRec.Answer);
            RadioDeviceState.UpdateGrid();
            Assert.Equal(2, RadioDeviceState.asVers);
            // Only the three zones marked in byte 0 become rows.
            Assert.Equal(3, RadioDeviceState.dtZones.Rows.Count);
            Assert.Equal(new[] { "1", "РИМ ИК", "3" }, Row(RadioDeviceState.dtZones, 0));
            Assert.Equal(new[] { "2", "+++", "0" }, Row(RadioDeviceState.dtZones, 1));
            Assert.Equal(new[] { "3", "---", "" }, Row(RadioDeviceState.dtZones, 2));
            Assert.Equal(new[] { "2", "РИМ СЗО", "4" }, Row(RadioDeviceState.dtOut, 0));
            Assert.Equal(new[] { "1", "РИМ РПДУ", "" }, Row(RadioDeviceState.dtBrelok, 0));
            Assert.Equal(new[] { 2, 20, 1, 3 }, new[] { RadioDeviceState.Protocol, RadioDeviceState.ProgTime, RadioDeviceState.netCreated, RadioDeviceState.litera });
            Assert.False(RadioDeviceState.emptyList);
            Assert.True(RadioDeviceState.rtrPresent);
            RadioDeviceState.SetCurrentZone(1, 0);
            Assert.Equal(1, RadioDeviceState.czone);
            RadioDeviceState.SetCurrentZone(0, 2);
            Assert.Equal(2, RadioDeviceState.czone);
        }

        [Fact]
        public void ShortReply_LeavesOutputsAndLiteraUnread()
        {
            // Hex with 167 covers offsets 0 to 166, so b[167] = 3 is never sent: litera stays 1
            // and no output rows appear, while ProgTime still reads 20 from b[165].
            Receive("\rRF Astra" + Hex(State(), 167), 1);
            Assert.Equal(1, RfRec.Answer);
            RadioDeviceState.UpdateGrid();
            Assert.Equal(0, RadioDeviceState.asVers);
            Assert.Equal(new[] { "1", "РИМ ИК", "3" }, Row(RadioDeviceState.dtZones, 0));
            Assert.Equal(0, RadioDeviceState.dtOut.Rows.Count);
            Assert.Equal(1, RadioDeviceState.litera);
            Assert.Equal(20, RadioDeviceState.ProgTime);
        }

        [Fact]
        public void LengthUnder510_IsReadAsShortReply()
        {
            // 100 bytes after this header are too few and leave Answer at 0. 167 bytes are
            // accepted, and the reply is read as the short form with asVers 0.
            Receive("\rRF A0300" + Hex(State(), 100), 1);
            Assert.Equal(0, RfRec.Answer);
            Receive("\rRF A0300" + Hex(State(), 167), 1);
            Assert.Equal(1, RfRec.Answer);
            Assert.Equal(0, RadioDeviceState.asVers);
        }

        [Fact]
        public void EmptyModule_NoDevicesNoRelay()
        {
            byte[] b = State();
            // Clearing the presence bytes for zones, key fobs, relay and outputs gives emptyList
            // true and no relay.
            b[8] = b[24] = b[161] = b[176] = 0;
            Receive("\rRF A0945" + Hex(b, 312), 1);
            RadioDeviceState.UpdateGrid();
            Assert.True(RadioDeviceState.emptyList);
            Assert.False(RadioDeviceState.rtrPresent);
            Assert.All(RadioDeviceState.dtZones.Rows.Cast<DataRow>(), r => Assert.Equal("---", r[1]));
        }

        [Fact]
        public void CommandAnswers_WaitOkError()
        {
            // At stage 2 "wa" gives 1 and an unknown word gives 0. At stage 3 "ok" gives 1 and
            // "er" gives 2, but a header other than "RF" gives 0.
            Receive("\rRF Astra xx", 2);
            Assert.Equal(0, RfRec.Answer);
            Receive("\rRF Astra wa", 2);
            Assert.Equal(1, RfRec.Answer);
            Receive("\rRF Astra ok", 3);
            Assert.Equal(1, RfRec.Answer);
            Receive("\rRF Astra er", 3);
            Assert.Equal(2, RfRec.Answer);
            Receive("\rXX Astra ok", 3);
            Assert.Equal(0, RfRec.Answer);
        }
    }
}
