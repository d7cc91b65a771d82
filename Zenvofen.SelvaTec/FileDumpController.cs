/*
 * Reads and writes a binary dump file made of four signature bytes, three 32-bit integers (data
 * length, device type and a zero), the raw dump bytes and an XML Extra element of name/value
 * pairs. For CSV or TXT names the binary data goes to a companion NVP path from Csv.CreateFileNvp,
 * while the text file itself is converted to and from Dumps.BufferDump by Csv.Csv2Nvp and
 * Csv.Nvp2Csv. Loading fills the shared Dumps.BufferDump, loadedLength, tpDev and extra, then has
 * the template check device type and extra parameters. Saving builds the buffer from template
 * fields and writes a temp file that is then moved onto the target.
 */
using System;
using System.Collections.Generic;
using System.IO;  // файловые операции (для 8.2.2 - классы FileInfo, DirectoryInfo)
using System.Xml;
using System.Windows.Forms;


namespace Zenvofen.SelvaTec
{
    class FileDumpController : DumpController
    {
        /// <summary>
        /// Comes from the header of a signed file, or is the file length minus 48 for a file
        /// without the signature.
        /// </summary>
        protected int loadedLength; // длина данных, загруженных из файла
        /// <summary>
        /// Read from the header's second integer. It stays 0 for files without the signature.
        /// </summary>
        protected int tpDev;

        protected Boolean remote;

        /// <summary>
        /// The path actually opened and written. For CSV and TXT names the constructor replaces it
        /// with the companion NVP path.
        /// </summary>
        private String fileName;  // полное имя файла
        /// <summary>
        /// The name exactly as passed in. CSV conversion and Save2025 use this one.
        /// </summary>
        private String fileNameFact;  // полное имя файла
        private String fileNameNvp;  // полное имя файла
        private String fileExt; // расширение - NVP, BAK, CSV или TXT
        /// <summary>
        /// Set to true for NVP and BAK without checking the disk. For CSV and TXT it reflects
        /// whether the companion exists, and CheckFile clears it after deleting the companion.
        /// </summary>
        private Boolean fileNvpExist; // файл NVP существует


        /// <summary>
        /// Filled by ReadExtra, where a later element with the same name overwrites an earlier one,
        /// and by FillExtra before each write.
        /// </summary>
        protected Dictionary<String, String> extra = new Dictionary<string, string>();

        /// <summary>
        /// Written first by every save and compared byte by byte on load. A mismatch sends the file
        /// down the unsigned path.
        /// </summary>
        static byte[] FileSign = { (byte)'N', (byte)'V', (byte)'P', (byte)'?' };

        /* Для удобства доступа: Extra - в устройство */
        internal Dictionary<String, string> Extra { get { return extra; } }

        internal int LoadedLength { get { return loadedLength; } }
        internal int TpDev { get { return tpDev; } }

        /// <summary>
        /// Extensions other than NVP, BAK, CSV and TXT leave fileNameNvp null and fileNvpExist
        /// false, and fileName stays as given.
        /// </summary>
        public FileDumpController(String fileName)
        {
            this.fileName = fileName;
            fileNameFact = fileName;
            fileExt = Csv.GetFileExt(fileName);
            if (fileExt == "NVP")
            {
                fileNameNvp = fileName;
                fileNvpExist = true;
            }
            else if (fileExt == "BAK")
            {
                fileNameNvp = fileName;
                fileNvpExist = true;
            }
            else if (fileExt == "CSV" || fileExt == "TXT")
            {
                fileNameNvp = Csv.CreateFileNvp(fileNameFact);
                fileNvpExist = new FileInfo(fileNameNvp).Exists;
                this.fileName = fileNameNvp;
            }
        }

        /// <summary>
        /// Used by SaveBak, which gets its target path as a parameter, so the name fields stay
        /// null.
        /// </summary>
        internal FileDumpController()
        {
        }

        /* Скопировать данные из буфера */
        internal void CopyFrom(byte[] dump2)
        {
        }


        /* Загрузить дамп из файла */
        public bool LoadFromFileXx(TemplateController templateController)
        {
            // The log shows the name the user picked, while reading below uses fileName, which may
            // be the companion.
            LogManager.LogInfo(Lang.Warn3001[Lang.lang], fileNameFact);
            Boolean rez = false;
            // For CSV and TXT, an existing companion is first validated by CheckFile, which may
            // delete it. A missing one is then written from the current template fields, so the
            // binary read below always finds a header and Extra to read.
            if (fileExt == "CSV" || fileExt == "TXT")
            {
                if (fileNvpExist)
                {
                    // CheckFile returns nonzero only when the companion's header is not recognized
                    // or its deletion fails.
                    if (CheckFile(templateController) != 0) return false;
                }
                if (!fileNvpExist)
                {
                    SaveFromTemplateTemp(templateController);
                }
            }

            try
            {
                FileStream fs = File.OpenRead(fileName);
                try
                {
                    BinaryReader reader = new BinaryReader(fs);
                    // A file shorter than four bytes gives a shorter array, so sign[i] throws and
                    // the inner catch returns false.
                    byte[] sign = reader.ReadBytes(4); // читаем подпись файла
                    Boolean ok = true;
                    for (int i = 0; i < 4; i++)
                    {
                        if (sign[i] != FileSign[i])
                        {
                            ok = false;
                            break;
                        }
                    }
                    loadedLength = 0;
                    tpDev = 0;

                    Boolean isText = false;
                    if (ok) // переработан файл
                    {
                        loadedLength = reader.ReadInt32(); // читаем длину данных
                        tpDev = reader.ReadInt32();
                        reader.ReadInt32(); // неважно
                    }
                    else
                    {
                        isText = true;
                        FileInfo fi = new FileInfo(fileName);
                        // A file without the signature is accepted only when its first integer
                        // equals the file length. For a 1048-byte file starting with 1048,
                        // loadedLength becomes 1000 and three more integers are skipped.
                        if (BitConverter.ToInt32(sign, 0) == fi.Length) // вначале как бы длина
                        {
                            LogManager.LogInfo(Lang.Warn3002[Lang.lang], fileName);
                            loadedLength = (int)fi.Length - 48;
                            reader.ReadInt32();
                            reader.ReadInt32();
                            reader.ReadInt32();
                        }
                        else
                        {
                            LogManager.LogError(Lang.Warn3003[Lang.lang], fileName);
                            fs.Close();
                            return false;
                        }
                    }
                    // The buffer is sized from the header. fs.Read may return fewer bytes at end
                    // of file, and the rest of the buffer then stays zero.
                    Dumps.BufferDump = new byte[loadedLength];

                    fs.Read(Dumps.BufferDump, 0, loadedLength);
                    Dumps.DumpSave(Dumps.BufferDump, loadedLength, 0);
                    Dumps.DumpSave(Dumps.BufferDump, loadedLength, 1);

                    if (fileExt != "NVP" && fileExt != "BAK")
                    {
                        // For CSV and TXT the bytes just read are overwritten from the text file.
                        // A 0 from Csv2Nvp marks failure, but the type and Extra checks below
                        // still run before false is returned.
                        int rrr = Csv.Csv2Nvp(fileNameFact, ref Dumps.BufferDump, templateController.Info.NumberUser);
                        if (rrr == 0) rez = false; else rez = true;
                        Dumps.DumpSave(Dumps.BufferDump, loadedLength, 0);
                    }
                    else rez = true;

                    // Only signed files have an Extra tail. For unsigned files extra keeps what it
                    // already held, which is empty for a fresh controller.
                    if (!isText)
                    {
                        ReadExtra(fs);  // добираем то, что записали (Extra)
                    }
                    fs.Close();


                    // A device type mismatch rejects only NVP and BAK files. CSV and TXT files go
                    // on to the Extra check.
                    if (!templateController.CheckTypeDevice(extra,tpDev)) 
                    {
                        if (fileExt == "NVP" || fileExt == "BAK")
                            return false;
                    }

                    if (!templateController.CheckExtraParams(extra)) return false;

                    // Checked last, so a failed CSV conversion reports false only after both
                    // template checks have passed.
                    if (!rez) return false;

                    LogManager.LogInfo("Дамп загружен из файла {0}", fileName);
                    return true;
                }
                catch (Exception ex)
                {
                    rez = false;
                    LogManager.LogError(Lang.Warn3004[Lang.lang], fileName, ex.Message);
                }
                finally
                {
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(Lang.Warn3005[Lang.lang], fileName, ex.Message);
            }
            return rez;
        }


        /* проверка парарметров в CSV файле*/
        public int CheckFile(TemplateController templateController)
        {
            // ret is never changed, so an exception caught below yields 0, the same as a passing
            // check.
            int ret = 0;
            Tracex.x("check file {0} f={1} ext={2}", fileNameFact, fileName, fileExt);

            LogManager.LogInfo(Lang.Warn3006[Lang.lang], fileNameFact);
            try
            {
                FileStream fs = File.OpenRead(fileName);
                try
                {
                    BinaryReader reader = new BinaryReader(fs);
                    byte[] sign = reader.ReadBytes(4); // читаем подпись файла
                    Boolean ok = true;
                    for (int i = 0; i < 4; i++)
                    {
                        if (sign[i] != FileSign[i])
                        {
                            ok = false;
                            break;
                        }
                    }
                    loadedLength = 0;
                    tpDev = 0;

                    Boolean isText = false;
                    if (ok) // переработан файл
                    {
                        loadedLength = reader.ReadInt32(); // читаем длину данных
                        tpDev = reader.ReadInt32();
                        reader.ReadInt32(); // неважно
                        Tracex.x(" len={0} tpDev={1} ", loadedLength, tpDev);
                    }
                    else
                    {
                        isText = true;
                        FileInfo fi = new FileInfo(fileName);
                        if (BitConverter.ToInt32(sign, 0) == fi.Length) // вначале как бы длина
                        {
                            LogManager.LogInfo(Lang.Warn3002[Lang.lang], fileName);
                            loadedLength = (int)fi.Length - 48;
                            reader.ReadInt32();
                            reader.ReadInt32();
                            reader.ReadInt32();
                        }
                        else
                        {
                            LogManager.LogError(Lang.Warn3007[Lang.lang], fileName);
                            fs.Close();
                            return 1;
                        }

                    }


                    // The bytes are read only to move the stream to the Extra tail. They are
                    // discarded.
                    byte[] dump = new byte[loadedLength];
                    fs.Read(dump, 0, loadedLength);

                    if (!isText)
                    {
                        ReadExtra(fs);
                    }
                    fs.Close();



                    // The Silent variants show nothing themselves. For a CSV or TXT companion, a
                    // "Yes" deletes it and clears fileNvpExist, so LoadFromFileXx regenerates it
                    // from the template. "No", or an NVP or BAK file, returns 0 with the file left
                    // in place.
                    if (!templateController.CheckTypeDeviceSilent(extra,tpDev))
                    {
                        if (fileExt != "NVP" && fileExt != "BAK" && MessageBox.Show(Lang.Warn3008[Lang.lang], Program.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Hand) == DialogResult.Yes)
                        {
                            try
                            {
                                FileInfo fi = new FileInfo(fileName);
                                fi.Delete();
                                fileNvpExist = false;
                            }
                            catch (Exception ex)
                            {
                                LogManager.LogError("Не удалось удалить файл {0}: {1}", fileName, ex.Message);
                                return 1;
                            }
                        }
                        return 0;
                    }

                    // Same prompt and deletion as above, here for extra parameters that the
                    // template rejects.
                    if (!templateController.CheckExtraParamsSilent(extra))
                    {
                        if (fileExt != "NVP" && fileExt != "BAK" && MessageBox.Show(Lang.Warn3009[Lang.lang], Program.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Hand) == DialogResult.Yes)
                        {
                            try
                            {
                                FileInfo fi = new FileInfo(fileName);
                                fi.Delete();
                                fileNvpExist = false;
                            }
                            catch (Exception ex)
                            {
                                LogManager.LogError("Не удалось удалить файл {0}: {1}", fileName, ex.Message);
                                return 1;
                            }
                        }
                        return 0;
                    }

                    return 0;
                }
                catch (Exception ex)
                {
                    LogManager.LogError(Lang.Warn3004[Lang.lang], fileName, ex.Message);
                }
                finally
                {
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(Lang.Warn3005[Lang.lang], fileName, ex.Message);
            }

            return ret;
        }


        /* Сохранить дамп в файл */
        public Boolean SaveFromTemplateToFile(TemplateController templateController)
        {
            LogManager.LogInfo(Lang.Warn3010[Lang.lang], fileName);
            // The buffer is sized by GetDumpUpperSegmentBorder rather than DumpSize, and that
            // length is what the header records.
            Dumps.BufferDump = new byte[templateController.GetDumpUpperSegmentBorder()];

            if (templateController.buildDumpFromFields(Dumps.BufferDump))
            {
                // A conflict found in the freshly built buffer stops the save before anything is
                // written.
                if (!templateController.CheckConflictInDump(Dumps.BufferDump))
                {
                    return false;
                }

                Dumps.DumpSave(Dumps.BufferDump, Dumps.BufferDump.Length, 1);
                return this.SaveToFileXx(templateController);
            }
            return false;
        }

        /* Сохранить дамп в файл */
        public Boolean SaveToFileXx(TemplateController templateController)
        {
            // Extra is refreshed from the template on every save, so the XML tail reflects current
            // settings.
            if (templateController != null) templateController.FillExtra(extra);
            Boolean rez = false;

            tpDev = templateController.Info.TypeDev;



            // For CSV and TXT the text file at the chosen name is written first, and the binary
            // block then goes to the companion NVP path. The CSV write happens even if the binary
            // write below fails.
            if (fileExt != "NVP" && fileExt != "BAK")
            {
                Csv.Nvp2Csv(fileNameFact, Dumps.BufferDump, templateController.Info.NumberUser);
                LogManager.LogInfo(Lang.Warn3011[Lang.lang], fileNameFact);
            }


            try
            {
                // Data goes to a temp file that is then moved over the target. If the old target
                // cannot be deleted, the error is ignored, File.Move then throws because the
                // destination exists, and the catch below makes the result false.
                String fileName2 = Path.GetTempFileName();
                FileStream fs = File.OpenWrite(fileName2);
                try
                {
                    BinaryWriter writer = new BinaryWriter(fs);
                    writer.Write(FileSign);
                    writer.Write(Dumps.BufferDump.Length);
                    writer.Write(tpDev);
                    writer.Write(0);
                    fs.Write(Dumps.BufferDump, 0, Dumps.BufferDump.Length);
                    WriteExtra(fs);
                    fs.Close();
                    if (File.Exists(fileName))
                    {
                        try
                        {
                            File.Delete(fileName);
                        }
                        catch (Exception ee)
                        {
                        }
                    }
                    File.Move(fileName2, fileName);
                    File.Delete(fileName2);
                    rez = true;
                    LogManager.LogInfo(Lang.Warn3011[Lang.lang], fileName);
                }
                catch (Exception ex)
                {
                    LogManager.LogError(Lang.Warn3012[Lang.lang], fileName, ex.Message);
                }
                finally
                {
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                // Failures from GetTempFileName or OpenWrite end up here without the exception
                // text.
                LogManager.LogError(Lang.Warn3013[Lang.lang], fileName);
            }
            return rez;
        }

        /// <summary>
        /// Same file layout as SaveToFileXx, but built in its own buffer so Dumps.BufferDump is
        /// left alone. There is no CSV conversion, and errors are only traced.
        /// </summary>
        public void SaveBak(TemplateController templateController, String fileNameBak)
        {
            Tracex.x("save file bak {0}", fileNameBak);
            if (templateController != null) templateController.FillExtra(extra);
            byte[] buff2 = new byte[templateController.GetDumpUpperSegmentBorder()];

            // If the fields cannot be turned into bytes, nothing is written and no error is
            // reported.
            if (! templateController.buildDumpFromFields(buff2))
            {
                return;
            }


            int tpdv2 = templateController.Info.TypeDev;

            try
            {
                String fileName2 = Path.GetTempFileName();
                FileStream fs = File.OpenWrite(fileName2);
                try
                {
                    BinaryWriter writer = new BinaryWriter(fs);
                    writer.Write(FileSign);
                    writer.Write(buff2.Length);
                    writer.Write(tpdv2);
                    writer.Write(0);
                    fs.Write(buff2, 0, buff2.Length);
                    WriteExtra(fs);
                    fs.Close();
                    if (File.Exists(fileNameBak))
                    {
                        try
                        {
                            File.Delete(fileNameBak);
                        }
                        catch (Exception ee)
                        {
                        }
                    }
                    File.Move(fileName2, fileNameBak);
                    File.Delete(fileName2);
                }
                catch (Exception ex)
                {
                    Tracex.x("err {0}", ex.Message);    
                }
                finally
                {
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                Tracex.x("err, can't open file {0}", fileNameBak);
            }
        }




        /// <summary>
        /// Writes s to the name as given, never to the companion path, and reports true whatever
        /// Csv.WriteToFile does.
        /// </summary>
        public Boolean Save2025(String s)
        {

            Csv.WriteToFile(fileNameFact, s);
            return true;
        }



        /// <summary>
        /// Called by LoadFromFileXx when a CSV or TXT file has no companion. It writes the current
        /// fields as the binary block without the conflict check or CSV output of
        /// SaveFromTemplateToFile, and the buffer it builds is then overwritten by the load.
        /// </summary>
        internal bool SaveFromTemplateTemp(TemplateController templateController)
        {
            LogManager.LogInfo(Lang.Warn3010[Lang.lang], fileName);
            Dumps.BufferDump = new byte[templateController.GetDumpUpperSegmentBorder()];
            if (templateController.buildDumpFromFields(Dumps.BufferDump))
            {
                Dumps.DumpSave(Dumps.BufferDump, Dumps.BufferDump.Length, 1);
                return this.SaveTemp(templateController);
            }
            return false;

        }

        /* Сохранить дамп в файл */
        internal Boolean SaveTemp(TemplateController templateController)
        {
            if (templateController != null) templateController.FillExtra(extra);
            Boolean rez = false;

            tpDev = templateController.Info.TypeDev;
            try
            {
                String fileName2 = Path.GetTempFileName();
                FileStream fs = File.OpenWrite(fileName2);
                try
                {
                    BinaryWriter writer = new BinaryWriter(fs);
                    writer.Write(FileSign);
                    writer.Write(Dumps.BufferDump.Length);
                    writer.Write(tpDev);
                    writer.Write(0);
                    fs.Write(Dumps.BufferDump, 0, Dumps.BufferDump.Length);
                    WriteExtra(fs);
                    fs.Close();
                    if (File.Exists(fileName))
                    {
                        try
                        {
                            File.Delete(fileName);
                        }
                        catch (Exception ee)
                        {
                        }
                    }
                    File.Move(fileName2, fileName);
                    File.Delete(fileName2);
                    rez = true;
                    LogManager.LogInfo(Lang.Warn3011[Lang.lang], fileName);
                }
                catch (Exception ex)
                {
                    LogManager.LogError(Lang.Warn3012[Lang.lang], fileName, ex.Message);
                }
                finally
                {
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(Lang.Warn3013[Lang.lang], fileName);
            }
            return rez;
        }





        /* Чтение XML-фрагмента с информацией об Extra */
        protected void ReadExtra(FileStream fs)
        {
            // The XML reader starts at the stream's current position, just past the dump bytes, so
            // callers must read the data block first. A null XmlResolver stops external references
            // in the tail from being resolved.
            XmlTextReader r = new XmlTextReader(fs);
            r.XmlResolver = null;
            XmlDocument xmlDocument = new XmlDocument();
            XmlNode xmlNode = xmlDocument.ReadNode(r);
            // Top-level nodes are read until ReadNode returns null at end of stream. Only child
            // elements of an Extra element become entries, and their InnerText flattens any nested
            // markup. Malformed XML throws into the caller's catch.
            while (xmlNode != null)
            {
                if (xmlNode.NodeType == XmlNodeType.Element)
                {
                    if (xmlNode.Name == "Extra")
                    {
                        foreach (XmlNode node2 in xmlNode)
                        {
                            if (node2.NodeType == XmlNodeType.Element)
                            {
                                extra[node2.Name] = node2.InnerText;
                            }
                        }
                    }
                }
                xmlNode = xmlDocument.ReadNode(r);
            }
        }

        /* Запись XML-фрагмента с информацией об Extra */
        protected void WriteExtra(FileStream fs)
        {
            // XmlWriter.Create with default settings also writes an XML declaration. Each key must
            // be a valid XML name, or WriteElementString throws and the save fails.
            XmlWriter w = XmlWriter.Create(fs);
            
            w.WriteStartElement("Extra");
            foreach (KeyValuePair<String, String> kvp in extra)
            {
                w.WriteElementString(kvp.Key, kvp.Value);
            }
            w.WriteEndElement();
            // The writer is flushed but not disposed, so the stream stays open for the caller to
            // close and then move the temp file.
            w.Flush();
        }


    }
}
