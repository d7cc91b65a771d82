/*
 * Collects the block fields of a template tree into a list of tables and prints each one by
 * walking the WinForms controls that display it, reusing their on-screen sizes and grid geometry.
 * PrintManager clears and refills a shared static list, then hands the single static PrintDump to
 * a preview or print dialog. PrintDump stacks tables down the page and starts a new page when the
 * next one would not fit. Program is the entry point: it parses arguments, picks the UI language,
 * loads settings and config, builds the main and log windows, runs the message loop and saves
 * window layout on exit.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Zenvofen.SelvaTec {
    /// <summary>
    /// Print document that keeps a cursor into the table list between page callbacks, so each
    /// OnPrintPage call continues where the previous page stopped.
    /// </summary>
    class PrintDump : PrintDocument {
        /// <summary>
        /// Same list object that PrintManager clears and refills, so new content is seen without
        /// recreating the document.
        /// </summary>
        List<TableInfo> tables;
        /// <summary>
        /// Index of the next table to draw; reset per job and advanced once per drawn table.
        /// </summary>
        int curTable;
        Pen pen = new Pen(Color.Black, 2);
        /// <summary>
        /// Reused for every text cell; DrawControl sets alignment, line alignment and flags before
        /// each use, so nothing carries over between cells.
        /// </summary>
        StringFormat stringFormat = new StringFormat();
        /// <summary>
        /// Both fonts exist only between OnBeginPrint and OnEndPrint.
        /// </summary>
        Font fontTable;
        Font fontHeader;

        /// <summary>
        /// Inset in page units, used inside grid cells and as the left offset of panel children.
        /// </summary>
        const int paddingConst = 3;


        public PrintDump(List<TableInfo> tables) {
            this.tables = tables;
        }
        protected override void OnBeginPrint(PrintEventArgs e) {
            base.OnBeginPrint(e);
            // Reset here so a preview followed by a print both start from the first table.
            curTable = 0;
            fontTable = new Font("Microsoft Sans Serif", 8);
            fontHeader = new Font("Microsoft Sans Serif", 10);
        }

        protected override void OnEndPrint(PrintEventArgs e) {
            base.OnEndPrint(e);
            fontTable.Dispose();
            fontHeader.Dispose();
        }

        /// <summary>
        /// Draws as many whole tables as fit inside the margins, each as a header line, one blank
        /// table row and the control drawing, with two blank table rows between tables.
        /// </summary>
        protected override void OnPrintPage(PrintPageEventArgs e) {
            base.OnPrintPage(e);
            System.Threading.Thread.Sleep(200);

            Graphics gdiPage = e.Graphics;

            int pagePosx = e.MarginBounds.Left;
            int pagePosy = e.MarginBounds.Top;

            // Rounded up so rows never overlap, e.g. a font height of 12.4 gives 13.
            int rowHeightTable = (int)Math.Ceiling(fontTable.GetHeight(gdiPage));
            int rowHeightHeader = (int)Math.Ceiling(fontHeader.GetHeight(gdiPage));
            int pageDy = 0;

            // Guarantees at least one table per page even if it is taller than the margin area;
            // without it an oversized table would never be drawn and pages would be requested
            // forever.
            bool isFirst = true;

            while (curTable < tables.Count) {

                if (!isFirst) {
                    pageDy += rowHeightTable * 2;
                }
                
                TableInfo t = tables[curTable];

                // Offset where this table would end. Example: pageDy 0, header row 16, table row
                // 13, control height 200 gives dy 229.
                int dy = pageDy + rowHeightHeader + rowHeightTable;
                if(t.Field.RootControl!=null) {
                    dy += t.Field.RootControl.Height;
                }

                // Stopping leaves curTable unchanged, so the next page begins with this table.
                if (dy >= e.MarginBounds.Height && !isFirst) {
                    break;
                }

                isFirst = false;

                string headerText = t.Field.GetFullLabelPath();
                if (headerText == null) {
                    // A fixed placeholder header is printed when the field has no label path.
                    headerText = "(Без названия)";
                }
                gdiPage.DrawString(headerText, fontHeader, Brushes.Black, pagePosx, 
                              pagePosy + pageDy);

                pageDy += rowHeightHeader;

                pageDy += rowHeightTable;
                if(t.Field.RootControl!=null) {
                    // Drawn at the control's on-screen pixel size without scaling, with an outer
                    // border and no padding.
                    DrawControl(gdiPage, t.Field, new Rectangle(pagePosx, pagePosy + pageDy, 
                                            t.Field.RootControl.Width, t.Field.RootControl.Height), true, 0);
                }

                // Equals the running offset plus the control height, so the next table starts
                // right below this one.
                pageDy = dy;

                curTable++;
            }
            if(curTable<tables.Count) {
                e.HasMorePages = true;
            } else {
                e.HasMorePages = false;
            }
        }

        /// <summary>
        /// Returns a child's cell rectangle relative to the grid's top-left by summing sizes before
        /// the cell and across its span. Example: row heights 20, 30, 40 and a child at row 1
        /// spanning 2 give Y 20 and height 70; a span past the last row is cut at the array end.
        /// </summary>
        Rectangle GetCellPos(TableLayoutPanel grid, Control control) {

            Rectangle rect = new Rectangle(0, 0, 0, 0);
            TableLayoutPanelCellPosition pos = grid.GetPositionFromControl(control);

            int[] rowHeights = grid.GetRowHeights();
            int[] colWidths = grid.GetColumnWidths();

            int i = 0;

            // i is not reset between these two loops, so the span loop continues from the child's
            // own row.
            for(; i<pos.Row; i++) {
                rect.Y += rowHeights[i];
            }
            for(; i<pos.Row+grid.GetRowSpan(control) && i<rowHeights.Length; i++) {
                rect.Height += rowHeights[i];
            }

            i = 0;
            for(; i<pos.Column; i++) {
                rect.X += colWidths[i];
            }
            for(; i<pos.Column+grid.GetColumnSpan(control) && i<colWidths.Length; i++) {
                rect.Width += colWidths[i];
            }

            return rect;
        }

        /// <summary>
        /// Recursive renderer: grids place children by cell, panels place children side by side,
        /// and any other field prints its value as text inside rect.
        /// </summary>
        void DrawControl(Graphics gdiPage, BaseField field, Rectangle rect, bool border, int padding) {

            // Hidden fields draw nothing, not even their border, and neither do their children.
            if(field==null || !field.UiVisible) {
                return;
            }

            if(border) {
                field.GetHashCode();
                gdiPage.DrawRectangle(pen, rect);
            }

            if(field is BlockGridField && field.RootControl is TableLayoutPanel) {

                TableLayoutPanel grid = field.RootControl as TableLayoutPanel;
                // Child cells get borders only when the grid has GridBorder set.
                bool border2 = (field as BlockGridField).GridBorder;

                foreach(Control child in grid.Controls) {
                    if(child.Tag!=null && child.Tag is BaseField) {
                        BaseField childField = child.Tag as BaseField;
                        Rectangle rect2 = GetCellPos(grid, child);
                        rect2.Offset(rect.Location);

                        // Cells in the last row or column are stretched to the outer rectangle's
                        // bottom or right edge, so inner borders meet the outer frame when the
                        // rows and columns sum to less than the control size.
                        if((field as BlockGridField).GridBorder) {
                            TableLayoutPanelCellPosition pos = grid.GetPositionFromControl(child);
                            if(pos.Row + grid.GetRowSpan(child)==grid.GetRowHeights().Length) {
                                rect2.Height += rect.Bottom-rect2.Bottom;
                            }
                            if(pos.Column + grid.GetColumnSpan(child)==grid.GetColumnWidths().Length) {
                                rect2.Width += rect.Right-rect2.Right;
                            }
                        }

                        // Children use paddingConst so their text keeps clear of cell borders.
                        DrawControl(gdiPage, childField, rect2, border2, paddingConst);
                    }
                }

            } else if(field is BlockField && field.RootControl is Panel) {

                // Panel children are laid left to right in Controls order, not by on-screen
                // position, each as wide as its control and as tall as the whole rect, without
                // borders.
                Panel panel = field.RootControl as Panel;
                Rectangle rect2 = rect;
                rect2.X += paddingConst;

                foreach(Control child in panel.Controls) {
                    if(child.Tag!=null && child.Tag is BaseField) {
                        BaseField childField = child.Tag as BaseField;
                        rect2.Width = child.Width;
                        DrawControl(gdiPage, childField, rect2, false, 0);
                        rect2.X+=rect2.Width;
                    }
                }

            } else {

                // Only MiddleCenter and MiddleRight change the horizontal alignment; every other
                // value, including top and bottom variants, is left-aligned, and text is always
                // centered vertically.
                switch(field.TextAlign) {
                    case ContentAlignment.MiddleCenter:
                        stringFormat.Alignment = StringAlignment.Center;
                        break;
                    case ContentAlignment.MiddleRight:
                        stringFormat.Alignment = StringAlignment.Far;
                        break;
                    default:
                        stringFormat.Alignment = StringAlignment.Near;
                        break;
                }
                stringFormat.LineAlignment = StringAlignment.Center;
                // NoClip lets long text run past its cell instead of being cut.
                stringFormat.FormatFlags = StringFormatFlags.NoClip;
                
                string text = field.ValueToString();

                // Shrinks every side, e.g. 100x20 with padding 3 becomes 94x14 moved 3 right and
                // down; rect is a struct copy, so the caller's rectangle is unchanged.
                rect.Inflate(-padding, -padding);

                gdiPage.DrawString(text, fontTable, Brushes.Black, rect, stringFormat);
            }
        }
    }
    
    /// <summary>
    /// Wraps one field that prints as a table; the Rows list starts empty.
    /// </summary>
    class TableInfo {
        BaseField field;

        List<int> rows = new List<int>();

        public TableInfo(BaseGroup f) {
            field = f;
        }

        internal BaseField Field {
            get {
                return field;
            }
        }

        internal List<int> Rows {
            get {
                return rows;
            }
        }
    }

    static class PrintManager {

    /// <summary>
    /// Static state shared by preview and print, so only one print job's table list exists at a
    /// time.
    /// </summary>
    static List<TableInfo> tables = new List<TableInfo>();
    static List<List<int>> rows = new List<List<int>>();
    /// <summary>
    /// One document instance for every job, bound to the tables list above.
    /// </summary>
    static PrintDump printDump = new PrintDump(tables);

    internal static void PrintPreview(TemplateController templateController) {

        // Cleared first so tables from an earlier print do not pile up.
        tables.Clear();

        ExtractTables(templateController.RootField);

        PrintPreviewDialog dialog = new PrintPreviewDialog();
        // Dialog geometry comes from user settings and is written back after closing; Main saves
        // the settings to disk at exit.
        dialog.Location = Properties.Settings.Default.PrintPreviewLocation;
        dialog.Size = Properties.Settings.Default.PrintPreviewSize;


        dialog.Document = printDump;
        PrintController printController = printDump.PrintController;

        dialog.ShowDialog();
        printDump.PrintController = printController; // Mono оставляет документу контроллер просмотра: печать после просмотра ушла бы в просмотр

        Properties.Settings.Default.PrintPreviewLocation = dialog.Location;
        Properties.Settings.Default.PrintPreviewSize = dialog.Size;
        dialog.Dispose();
    }

    internal static void Print(TemplateController templateController) {

        tables.Clear();

        ExtractTables(templateController.RootField);

        PrintDialog dialog = new PrintDialog();

        dialog.Document = printDump;

        // The document is printed only on OK, with the settings chosen in the dialog.
        if(dialog.ShowDialog()==DialogResult.OK) {
            printDump.Print();
        }
        dialog.Dispose();
    }

    /// <summary>
    /// Depth-first walk: a BaseBlock becomes a table and its children are not searched; other
    /// fields are walked through Children in order, so tables print in tree order.
    /// </summary>
    static void ExtractTables(BaseField field) {
        if(field is BaseBlock) {
            tables.Add(new TableInfo(field as BaseBlock));
        } else {
            foreach(BaseField childField in field.Children) {
                ExtractTables(childField);
            }
        }
    } 
    }

    static class Program {

        static MainForm mainForm;
        static LogWindow logWindow;

        /// <summary>
        /// Set only from the command line in ParseArgs.
        /// </summary>
        public static bool DebugTemplateMode = false;
        public static bool DebugUIMode = false;

        /// <summary>
        /// When set, Main resets settings and exits without opening any window.
        /// </summary>
        static bool resetSettings = false;

        /// <summary>
        /// Defaults relative to the startup folder; command-line options can replace them.
        /// </summary>
        public static string TemplatesDir = Application.StartupPath + "/templates";
        public static string ResDir       = Application.StartupPath + "/res";
        /// <summary>
        /// The user's Personal folder.
        /// </summary>
        public static string NvpDir       = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        internal static MainForm MainForm {
            get {
                return mainForm;
            }
        }

        internal static LogWindow LogWindow {
            get {
                return logWindow;
            }
        }

        /// <summary>
        /// Valid only after Main has created the main form.
        /// </summary>
        public static Control HintPanel {
            get {
                return MainForm.HintLabel;
            }
        }

        static AppConfig appConfig = new AppConfig();

        public static AppConfig AppConfig {
            get {
                return appConfig;
            }
        }

        public static string AppName {
            get {
                return appConfig.appName;
            }
        }

        /// <summary>
        /// Each argument is matched exactly or by prefix; an unknown one logs a warning and parsing
        /// goes on. Later arguments win, so "--ru --en" leaves forceCultur at 0.
        /// </summary>
        private static void ParseArgs(string[] args) {
            foreach (string arg in args) {
                if (arg == "--reset-settings") {
                    resetSettings = true;
                } else if (arg == "--debug-ui") {
                    DebugUIMode = true;
                    LogManager.LogInfo("Командная строка: Включен режим отладки интерфейса");
                } else if (arg == "--debug-template") {
                    DebugTemplateMode = true;
                    LogManager.LogInfo("Командная строка: Включен режим отладки шаблонов");
                } else if (arg.StartsWith("--templates-dir:")) {
                    // The rest of the argument is used verbatim, e.g. "--templates-dir:/data/t"
                    // gives "/data/t".
                    TemplatesDir = arg.Substring("--templates-dir:".Length);
                    LogManager.LogInfo("Командная строка: Использовать папку с шаблонами: " + TemplatesDir);
                } else if (arg.StartsWith("--res-dir:")) {
                    ResDir = arg.Substring("--res-dir:".Length);
                    LogManager.LogInfo("Командная строка: Использовать папку с ресурсами: "+ResDir);
                } else if (arg == "--ru") {
                    forceCultur = 1;
                    LogManager.LogInfo("Командная строка: Только русский язык");
                } else if (arg == "--en") {
                    forceCultur = 0;
                    LogManager.LogInfo("Командная строка: Только английский язык");
                }else if (arg == "--g2") {
                    Gserver_v2 = true;
                    LogManager.LogInfo("Командная строка: Gprs server v2");
                } else {
                    LogManager.LogWarning("Командная строка: Неизвестный аргумент " + arg);
                }
            }
        }
        public static int Cultur;//язык 0-en 1-ru
        /// <summary>
        /// 20 is the sentinel for no forced language; Main sets it again before parsing.
        /// </summary>
        public static int forceCultur=20;
        public static bool Gserver_v2 = false;
        /// <summary>
        /// Without a forced value, a UI culture name starting with "ru", such as "ru-RU", gives 1,
        /// and any other gives 0.
        /// </summary>
        private static void Language() {
            if (forceCultur == 20) {
                if (System.Threading.Thread.CurrentThread.CurrentUICulture.Name.StartsWith("ru")) {
                    Cultur = 1;
                } else {
                    Cultur = 0;
                }
            } else
                Cultur = forceCultur;
        }

        [STAThread]
        static void Main(string[] args) {

            // Messages are held until the log window and status strip are connected at BufferEnd,
            // so ParseArgs can log before any window exists.
            LogManager.BufferBegin();

            Program.forceCultur = 20;
            
            ParseArgs(args);

            // Placed after ParseArgs because it depends on the template debug flag.
            Tracex.TraceInit(DebugTemplateMode);

            Language();

            #region Upgrade settings
            // User config upgrade
            if(Properties.Settings.Default.Upgrade) {
                // Carries user settings over from a previous settings version, then clears the
                // flag so this runs once.
                Properties.Settings.Default.Upgrade();
                Properties.Settings.Default.Upgrade = false;
            }
            #endregion

            if(resetSettings) {
                // Restores and saves default settings, then exits after the message box.
                Properties.Settings.Default.Reset();
                Properties.Settings.Default.Save();
                MessageBox.Show("Settings reset", AppName);
                return;
            }


            // Must run before any form is created.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Find configuration file
            if(!appConfig.FindAndLoad(Application.StartupPath)) {
                // Exits silently when no configuration could be found or loaded.
                return;
            }

            mainForm = new MainForm(appConfig.appName, appConfig.appIcon);
            logWindow = new LogWindow(appConfig.appName);

            MainForm.Init();

            // LogManager gets its outputs only after MainForm.Init has run.
            LogManager.StatusStripMessages = mainForm.statusStripMessages;
            LogManager.LogWindow = logWindow;

            // Flushes the messages buffered since startup into the now-connected outputs.
            LogManager.BufferEnd();

            

            if(!DebugTemplateMode) {
                // Removing the tab page's parent hides the debug page unless template debug mode
                // is on.
                MainForm.MenuTabDebugPage.Parent = null;
            }

            restoreWindowsPos();
            RenderAboutText();
            MainForm.RemoteCheckBox.Checked = Properties.Settings.Default.RemoteDevice;

            try {
                // A stored index may be out of range; the exception is ignored so startup
                // continues with the default tab.
                MainForm.MainMenuTabs.SelectedIndex = Properties.Settings.Default.MainMenuTab;
            } catch(Exception) { }

            MainForm.OnMainMenuTabChanged();

            // Blocks until the main form closes; the lines after it run on exit.
            Application.Run(MainForm);

            saveWindowsPos();

            // Cleared and saved only on a normal return from the message loop.
            Properties.Settings.Default.Fatal = false;
            Properties.Settings.Default.Save();

            TimerApp.Stop();
        }

        /// <summary>
        /// Builds the version box from the app name, main module version, the AppVersion string and
        /// a producer line in the chosen language, and fills the about box from the config.
        /// </summary>
        internal static void RenderAboutText() {

            MainForm.VersionText.Text = AppName + Environment.NewLine;
            MainForm.VersionText.Text += "Main module v" + Properties.Settings.Default.AppVersion + Environment.NewLine;
            MainForm.VersionText.Text += AppVersion.getAppVersion() + Environment.NewLine;
            switch(Cultur) {
                case 0:
                    MainForm.VersionText.Text += Environment.NewLine + "Producer: ZenvoFen";
                    break;
                default:
                    MainForm.VersionText.Text += Environment.NewLine + "Разработчик: ZenvoFen";
                    break;
            }           

            MainForm.AboutText.Text = appConfig.appAbout;
        }

        /// <summary>
        /// Bounds are stored only in Normal state, so a maximized or minimized window does not
        /// overwrite the last normal bounds.
        /// </summary>
        static void saveWindowsPos() {
            Properties.Settings.Default.MainFormMaximized = MainForm.WindowState == FormWindowState.Maximized;
            if(MainForm.WindowState==FormWindowState.Normal) {
                Properties.Settings.Default.MainFormLocation = MainForm.Location;
                Properties.Settings.Default.MainFormSize     = MainForm.Size;
            }

            Properties.Settings.Default.LogWindowMaximized = logWindow.WindowState==FormWindowState.Maximized; 
            if(logWindow.WindowState==FormWindowState.Normal) {
                Properties.Settings.Default.LogWindowLocation = LogWindow.Location;
                Properties.Settings.Default.LogWindowSize = LogWindow.Size;
            }
            Properties.Settings.Default.LogWindowVisible = LogWindow.UserVisible;
            Properties.Settings.Default.MainMenuTab = MainForm.MainMenuTabs.SelectedIndex;
            Properties.Settings.Default.RemoteDevice = MainForm.RemoteCheckBox.Checked;
        }

        /// <summary>
        /// The main form's saved location is clamped: X outside 1 to 1500 or Y outside 1 to 600
        /// becomes 100, e.g. (-8, 50) gives (100, 50). The log window's position is used as stored.
        /// </summary>
        static void restoreWindowsPos() {
            if(Properties.Settings.Default.MainFormMaximized) {
                MainForm.WindowState = FormWindowState.Maximized;
            } else {
                Point pt = Properties.Settings.Default.MainFormLocation;
                if(pt.X<=0 || pt.X>1500) {
                    pt.X = 100;
                }
                if(pt.Y<=0 || pt.Y>600) {
                    pt.Y = 100;
                }
                MainForm.Location = pt;
                MainForm.Size = Properties.Settings.Default.MainFormSize;
            }
            if(Properties.Settings.Default.LogWindowMaximized) {
                logWindow.WindowState = FormWindowState.Maximized;
            } else {
                LogWindow.Location = Properties.Settings.Default.LogWindowLocation;
                LogWindow.Size     = Properties.Settings.Default.LogWindowSize;
            }
            if(Properties.Settings.Default.LogWindowVisible) {
                LogWindow.Show();
            }
        }

        /// <summary>
        /// Recursively hooks hover hint handlers to every control. Each button gets the image
        /// ResDir/buttons/&lt;Name&gt;.png above its text; a missing file throws before any
        /// property changes, leaving the button unchanged. Button children are not walked.
        /// </summary>
        internal static void InitMainMenu(Control parent) {

            foreach(Control child in parent.Controls) {

                if(child!=null) {
                    child.MouseEnter += new EventHandler(MainMenu_MouseEnter);
                    child.MouseLeave += new EventHandler(MainMenu_MouseLeave);
                }

                if(child is Button) {
                    Button button = (Button)child;
                    try {
                        button.Image = new Bitmap(ResDir + "/buttons/" + button.Name + ".png");
                        button.TextAlign = ContentAlignment.BottomCenter;
                        button.ImageAlign = ContentAlignment.BottomCenter;
                        button.TextImageRelation = TextImageRelation.ImageAboveText;
                    } catch(Exception) { }
                } else {
                    InitMainMenu(child);
                }
            }
        }

        private static void MainMenu_MouseLeave(object sender, EventArgs e) {
            // Leaving any menu control clears the hint.
            MainForm.HintLabel.Text = "";
        }

        private static void MainMenu_MouseEnter(object sender, EventArgs e) {
            if(sender is Control) {
                // The hint is looked up by the control's Name.
                TipManager.ShowHint(((Control)sender).Name);
            }
        }

        /// <summary>
        /// Opens the English help when Cultur is 0 and the Russian help otherwise.
        /// </summary>
        internal static void LaunchHelp() {
            string path = "";
            switch(Cultur) {
                case 0:
                    path = ResDir + "/help_en/help.html";
                    break;
                default:
                    path = ResDir + "/help/help.html";
                    break;
            }
            // Made absolute so the external opener gets a full path.
            path = System.IO.Path.GetFullPath(path);
            try {
                // под Mono файл (не программу) открывает обработчик рабочего стола
                if (Type.GetType("Mono.Runtime") != null)
                    System.Diagnostics.Process.Start("xdg-open", "\"" + path + "\"");
                else
                    System.Diagnostics.Process.Start(path);
            } catch (Exception help_ex) {
                // A failed launch is logged, not thrown.
                LogManager.LogError("File {0} not found ({1})", path, help_ex.Message);
            }
        }
    }
}
