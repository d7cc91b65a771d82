/*
 * Loads the single .cfg file from a directory into public application settings (name, version,
 * title, about text, icon, template list) and checks that file's Sign element against a hash
 * recomputed from the loaded values. FindAndLoad drives the process: it picks the file and calls
 * the public Load, which parses the XML and passes the document to the private Load overload. It
 * then compares the stored sign with getPile. getPile hashes a buffer built by getPile1 and joined
 * by mergeArrays, so it only matches after Load has filled the fields it reads. Every failure path
 * in FindAndLoad shows the same error box and returns false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace Zenvofen.SelvaTec
{
    /// <summary>
    /// appName and appIcon start as error placeholders, so anything that reads them before a
    /// successful load sees the error caption and the system error icon.
    /// </summary>
    public class AppConfig
    {
        public string name = string.Empty;
        public string version = string.Empty;

        public string appName = "AppConfig Error";
        public string appAbout = string.Empty;

        public byte[] appIconBytes = null;
        public bool appIconFromImage = false;

        public Icon appIcon = System.Drawing.SystemIcons.Error;

        /// <summary>
        /// Holds the text of the Sign element from the last Load, or null when the element is
        /// absent; FindAndLoad treats null as a failed check.
        /// </summary>
        string sign = string.Empty;
        
        /// <summary>
        /// Stays null until AddTemplate runs or a Load finds a Templates element, and Load resets
        /// it to null when Templates is missing, so readers must handle null.
        /// </summary>
        public List<Template> AvailableTemplates = null;

        /// <summary>
        /// An id/display pair that is set only in the constructor; getPile1 sorts these by Id
        /// before hashing, so element order in the file does not change the hash.
        /// </summary>
        public class Template
        {
            private string id;
            private string display;

            public string Id
            {
                get { return id; }
            }
            
            public string Display
            {
                get { return display; }
            }

            public Template(string id, string display)
            {
                this.id = id;
                this.display = display;
            }
        }

        /// <summary>
        /// Creates the list on first use and appends without checking for a duplicate id; a later
        /// Load replaces or nulls the whole list.
        /// </summary>
        public void AddTemplate(string n, string d)
        {
            if (AvailableTemplates == null)
            {
                AvailableTemplates = new List<Template>();
            }
            AvailableTemplates.Add(new Template(n, d));
        }


        internal bool FindAndLoad(string path)
        {
            string caption = "AppConfig Error";

            try
            {
                DirectoryInfo dir = new DirectoryInfo(path);

                // A pattern with a three-letter extension can also return files whose extension
                // only starts with .cfg, so the loop rechecks the exact extension before counting.
                FileInfo[] files = dir.GetFiles("*.cfg");
                int count = 0;

                FileInfo file = null;

                foreach (FileInfo f in files)
                {
                    if (f.Extension == ".cfg")
                    {
                        count++;
                        file = f;
                    }
                }

                // More than one exact .cfg match is rejected; with none, file stays null and
                // control falls through to the error after the next block.
                if (count > 1)
                {
                    MessageBox.Show(Lang.Warn2020[Lang.lang], caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                if (file != null)
                {
                    // .cfg file exist - load it

                    this.Load(file.FullName);

                    // verify sign
                    string pile = getPile();

                    // Passes only when a Sign element was present and equals the Base64 hash of
                    // the loaded values; a missing Sign leaves sign null and fails here.
                    if (sign == null || pile == null || sign != pile)
                    {
                        MessageBox.Show(Lang.Warn2020[Lang.lang], caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }

                    return true;
                }

                MessageBox.Show(Lang.Warn2020[Lang.lang], caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            catch
            {
                // Any exception, such as a missing directory from GetFiles, ends in the same
                // message and false.
                MessageBox.Show(Lang.Warn2020[Lang.lang], caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Returns true only when the file parses and the private Load completes; parse errors and
        /// other exceptions are logged with different messages, and false is returned instead of
        /// the exception propagating.
        /// </summary>
        public bool Load(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, the parser does not fetch external DTDs or entities referenced by
            // the file.
            doc.XmlResolver = null;
            try
            {
                try
                {
                    doc.Load(fileName);
                    return this.Load(doc);
                }
                catch (XmlException e)
                {
                    LogManager.LogError(Lang.Warn2002[Lang.lang], fileName, e.Message);
                }
                catch (Exception e)
                {
                    LogManager.LogError(Lang.Warn2003[Lang.lang], fileName, e.Message);
                }
            }
            catch (Exception e)
            {
                // Catches whatever escapes the inner handlers, such as a failure while logging.
                LogManager.LogError(Lang.Warn2004[Lang.lang], fileName, e.Message);
            }
            return false;
        }

        /// <summary>
        /// Copies each known attribute or element into its field and resets absent ones to empty or
        /// null, so values from an earlier load do not carry over. A missing Config root throws
        /// from GetMandatoryElement, and malformed Base64 in AppIcon throws from FromBase64String;
        /// both reach the public Load's handlers.
        /// </summary>
        private bool Load(XmlDocument doc)
        {
            XmlNode config = XmlUtil.GetMandatoryElement(doc, "Config");

            XmlAttribute a = config.Attributes["name"];
            if (a != null)
            {
                this.name = a.Value;
            }
            else
            {
                this.name = string.Empty;
            }

            a = config.Attributes["version"];
            if (a != null)
            {
                this.version = a.Value;
            }
            else
            {
                this.version = string.Empty;
            }

            XmlNode node = config["AppName"];
            if (node != null)
            {
                this.appName = node.InnerText;
            }
            else
            {
                this.appName = string.Empty;
            }

            node = config["AppAbout"];
            if (node != null)
            {
                this.appAbout = node.InnerText;
            }
            else
            {
                this.appAbout = string.Empty;
            }

            node = config["AppIcon"];
            if (node != null && node.NodeType == XmlNodeType.Element)
            {
                // The raw icon bytes are kept because getPile1 hashes them.
                this.appIconBytes = System.Convert.FromBase64String(node.InnerText);
            }
            else
            {
                this.appIconBytes = null;
            }
            // When appIconBytes is null, the MemoryStream constructor throws, so a missing AppIcon
            // ends in the catch below with the error icon.
            try
            {
                MemoryStream stream = new MemoryStream(this.appIconBytes);
                // Only the presence of from-image matters, not its value; it means the bytes are
                // decoded as a bitmap and converted to an icon handle rather than read as an icon
                // stream.
                appIconFromImage = node.Attributes["from-image"] != null;
                if (appIconFromImage)
                {
                    appIcon = System.Drawing.Icon.FromHandle(new System.Drawing.Bitmap((Stream)stream).GetHicon());
                }
                else
                {
                    this.appIcon = new System.Drawing.Icon((Stream)stream);
                }
            }
            catch (Exception)
            {
                // Clearing the bytes also removes the icon from the hash input, so undecodable
                // icon data is hashed as if no icon were present.
                this.appIcon = SystemIcons.Error;
                this.appIconBytes = null;
            }


            node = config["Sign"];
            if (node != null)
            {
                this.sign = node.InnerText;
            }
            else
            {
                this.sign = null;
            }


            // Each child with an id attribute becomes a Template whose display defaults to empty;
            // children without id are skipped.
            node = config["Templates"];
            if (node != null && node.NodeType == XmlNodeType.Element)
            {
                AvailableTemplates = new List<Template>();
                foreach (XmlNode node1 in node)
                {
                    a = node1.Attributes["id"];
                    if (a != null)
                    {
                        string id = a.Value;
                        string display = "";

                        a = node1.Attributes["display"];
                        if (a != null) display = a.Value;

                        AvailableTemplates.Add(new Template(id, display));
                    }
                }
            }
            else
            {
                AvailableTemplates = null;
            }

            return true;
        }

        /// <summary>
        /// Returns the SHA-1 digest of getPile1's buffer as Base64: 20 bytes, shown as 28
        /// characters, the form compared with sign in FindAndLoad.
        /// </summary>
        public string getPile()
        {
            SHA1 sha = new SHA1CryptoServiceProvider();
            byte[] pile1 = getPile1();
            return Convert.ToBase64String(sha.ComputeHash(pile1));
        }

        /// <summary>
        /// Builds the buffer from the fixed prefix text, then UTF-8 of name, version, appName,
        /// appAbout and each template's Id and Display in Id order. When an icon is present, it
        /// adds one flag byte (1 for from-image, 0 otherwise) followed by the icon bytes.
        /// </summary>
        private byte[] getPile1()
        {
            string s = name + version + appName + appAbout;

            if (AvailableTemplates != null)
            {
                // Sorts a copy, so AvailableTemplates keeps its order. E.g., templates (z,Z) and
                // (a,A) after name A, version 1, appName B and empty appAbout give the string
                // A1BaAzZ.
                List<Template> list = new List<Template>(AvailableTemplates);
                list.Sort(delegate(Template x, Template y) {
                    return x.Id.CompareTo(y.Id);
                });

                foreach (Template t in list)
                {
                    s += t.Id + t.Display;
                }
            }
            
            UTF8Encoding encoding = new UTF8Encoding();
            byte[] pileString = encoding.GetBytes(s);

            List<byte[]> list2 = new List<byte[]>();

            list2.Add(encoding.GetBytes("[AppConfig Error]"));
            list2.Add(pileString);

            if (appIconBytes != null)
            {
                list2.Add(new byte[]{ (byte)(appIconFromImage ? 1 : 0) });
                list2.Add(appIconBytes);
            }

            return mergeArrays(list2);
        }

        /// <summary>
        /// Concatenates the arrays in list order: the first pass sums the lengths, and the second
        /// copies each array at the running offset. E.g., lengths 3 and 5 give an 8-byte result
        /// with the second array starting at offset 3.
        /// </summary>
        private byte[] mergeArrays(List<byte[]> pile)
        {
            int length = 0;

            foreach (byte[] b in pile)
            {
                length += b.Length;
            }

            byte[] result = new byte[length];

            int offset = 0;

            foreach (byte[] b in pile)
            {
                Array.Copy(b, 0, result, offset, b.Length);
                offset += b.Length;
            }

            return result;
        }
    }
}
