using System;

namespace Zenvofen.SelvaTec
{
    /// <summary>
    /// Driver Device. Reads the whole device memory as one dump.
    /// </summary>
    internal class DeviceTotalDriver : DeviceDriver
    {
        private const int BlockSize = 128;

        private int TotalBlocks = 1536;

        /// <summary>
        /// Reads the whole device memory.
        /// </summary>
        /// <param name="templateController">The template controller.</param>
        /// <returns></returns>

        internal override byte[] ReadSettings(TemplateController templateController)
        {
            // Buffer: TotalBlocks x BlockSize
            byte[] buffer = new byte[TotalBlocks * BlockSize];

            SerialPortManager.SetDialogCaption(Lang.Warn4018[Lang.lang]);

            // Init Master Block
            if (SerialPortManager.QueryBuffer("total\r", buffer, 0, 0))
            {
                // Init Data Blocks

                for (int i = 0; i < TotalBlocks; i++)
                {
                    if (SerialPortManager.CancelSignal)
                    {
                        LogManager.LogInfo(Lang.Warn4010[Lang.lang]);
                        return null;
                    }

                    SerialPortManager.SetProgress((100 * i) / TotalBlocks);
                    if (!SerialPortManager.ReadBuffer(buffer, i * BlockSize, BlockSize))
                    {
                        LogManager.LogError(Lang.Warn5002[Lang.lang]);
                        return null;
                    }
                }

                // DUMP TOTAL
                System.IO.FileStream file = System.IO.File.OpenWrite("events.dump");
                System.IO.BinaryWriter bw = new System.IO.BinaryWriter(file);
                bw.Write(buffer, 0, TotalBlocks * BlockSize);
                bw.Close();
                file.Close();
                LogManager.LogInfo(Lang.Warn4019[Lang.lang], TotalBlocks * BlockSize);
                return buffer;
            }
            return null;
        }




        /// <summary>
        /// Writes the specified configuration.
        /// </summary>
        /// <param name="templateController">The template controller.</param>
        /// <param name="buffer">The buffer.</param>
        /// <returns></returns>
        internal override bool Write(TemplateController templateController, byte[] buffer)
        {
            return false;
       
        }

    }




    
}
