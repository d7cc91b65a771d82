/*
 * Keeps a library of prototype controls taken from designer-built panels and makes new controls
 * from them by shallow copying. It also defines control subclasses that join the layout and
 * error-mark bookkeeping in ControlManager. FindControlPrototypes has to run first: it finds each
 * named prototype in the left or right panel and stores a detached clone under that name, and
 * CloneLibControl later clones that stored copy again. The container subclasses register with
 * ControlManager from their constructors. MyTableLayoutPanel outlines marked cells in red,
 * MyTabPage decorates its caption while it has marks, and MyRadioButton paints a border through
 * ControlMark.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace Zenvofen.SelvaTec
{
  static class ControlLib
  {
    /// <summary>
    /// Uses the dictionary indexer, so an unknown key throws KeyNotFoundException; CloneLibControl
    /// turns that into a logged error and a null result.
    /// </summary>
    public static Control GetControl(string key)
    {
      return (lib[key]);
    }

    /// <summary>
    /// Returns null on any failure, such as a missing prototype or a clone that cannot be built;
    /// AddRootGroupControls falls back to a new control when it gets null.
    /// </summary>
    public static Control CloneLibControl(string name)
    {
      try
      {
        return CloneControl(GetControl(name));
      }
      catch (Exception x)
      {
        LogManager.LogError("Не удалось создать контрол по прототипу " + name + " (" + x.Message + ")");
        return null;
      }
    }

    private static void findControlPrototype(Control parent, string name)
    {
      // Find searches the whole subtree and [0] takes the first match, so no match throws an
      // exception that FindControlPrototypes catches; what is stored is a parentless copy, not the
      // control found in the panel.
      lib[name] = CloneControl(parent.Controls.Find(name, true)[0] as Control);
    }

    /*
     поверхностное клонирование
    */
    public static Control CloneControl(Control src)
    {

        // Needs a public parameterless constructor; Text, Location, child controls and event
        // handlers are not copied, and constructing a My* type runs its registration with
        // ControlManager.
        Control res = Activator.CreateInstance(src.GetType()) as Control;

        res.Dock = src.Dock;
        res.Size = src.Size;
        res.Margin = src.Margin;
        res.Padding = src.Padding;
        res.Font = src.Font;

        if (!(src is Button) && !(src is RadioButton))
            res.BackColor = src.BackColor;

        ScrollableControl ssc = src as ScrollableControl;
        if (ssc != null)
            (res as ScrollableControl).AutoScroll = ssc.AutoScroll;

        if (src is TabControl)
        {
            (res as TabControl).SizeMode = (src as TabControl).SizeMode;
            (res as TabControl).Padding = (src as TabControl).Padding;
        }

        RadioButton scv = src as RadioButton;
        if (scv != null)
        {
            (res as RadioButton).Appearance = scv.Appearance;
            (res as RadioButton).TextAlign = scv.TextAlign;
        }

        return res;
    }

    public static void FindControlPrototypes(Control leftPanel, Control rightPanel)
    {
      // name records which prototype is being looked up so the log can name it; because one try
      // wraps every lookup, the first failure stops the rest, and those later prototypes stay
      // absent from lib.
      string name = "";
      try
      {
        name = "LibLeftButton"; findControlPrototype(leftPanel, name);
        name = "LibRightHidingPanel"; findControlPrototype(rightPanel, name);
        name = "LibRightTab"; findControlPrototype(rightPanel, name);
        name = "LibRightTabPage"; findControlPrototype(rightPanel, name);
        name = "LibRightGrid"; findControlPrototype(rightPanel, name);
        name = "LibLabel"; findControlPrototype(rightPanel, name);
        name = "LibEditString"; findControlPrototype(rightPanel, name);
        name = "LibCheckBox"; findControlPrototype(rightPanel, name);
        name = "LibNumericUpDown"; findControlPrototype(rightPanel, name);
        name = "LibRadioButton"; findControlPrototype(rightPanel, name);
      }
      catch (Exception x)
      {
        LogManager.LogError("Не найден прототип контрола " + name + " (" + x.Message + ")");
      }
    }

    private static Dictionary<String, Control> lib = new Dictionary<string, Control>();
  };

  internal class MyTableLayoutPanel : TableLayoutPanel
  {
    /// <summary>
    /// Children marked through MarkControl; OnPaint casts each one's Parent to MyTableLayoutPanel,
    /// so only direct children of such a panel belong here.
    /// </summary>
    private List<Control> rects = new List<Control>();
    private Pen pen = new Pen(Color.Red, 1.0f);
    public MyTableLayoutPanel()
    {

      DoubleBuffered = true;
      ControlManager.RegisterContainer(this);
    }
    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      foreach (Control c in rects)
        if ((c as Control).Visible)
        {
          MyTableLayoutPanel cp = (MyTableLayoutPanel)(c as Control).Parent;
          TableLayoutPanelCellPosition pos = cp.GetPositionFromControl(c);
          // GetPositionFromControl reports -1 for a control that is not in a cell, and such
          // controls get no outline.
          if (pos.Column >= 0 && pos.Row >= 0)
          {
            // The cell origin is the sum of the earlier column widths and row heights; with column
            // widths 50, 60, 70, column 2 starts at left 110 and is 70 wide.
            int left = 0, top = 0;
            for (int i = 0; i < pos.Column; i++)
              left += cp.GetColumnWidths()[i];
            for (int i = 0; i < pos.Row; i++)
              top += cp.GetRowHeights()[i];
            int width = cp.GetColumnWidths()[pos.Column], height = cp.GetRowHeights()[pos.Row];
            // DrawRectangle covers width+1 by height+1 pixels, so without cell borders one is
            // taken off to keep the right and bottom edges inside the cell.
            if (cp.CellBorderStyle == TableLayoutPanelCellBorderStyle.None)
            {
              --width;
              --height;
            }
            e.Graphics.DrawRectangle(pen, left, top, width, height);
          }
        }
    }

    public void ClearControlMarks()
    {
      Invalidate();
      rects.Clear();
    }

    public void MarkControl(Control c)
    {
      // Duplicates are ignored, so marking the same control twice draws one outline.
      if (!rects.Contains(c))
      {
        rects.Add(c);
        Invalidate();
      }
    }
  };

  internal class MyPanel : Panel
  {
    public MyPanel()
      : base()
    {
      DoubleBuffered = true;
      ControlManager.RegisterContainer(this);
    }
  };

  internal class MyTabControl : TabControl
  {
    public MyTabControl()
      : base()
    {
      DoubleBuffered = true;
      ControlManager.RegisterContainer(this);
    }
  };

  internal class MyTabPage : TabPage
  {
    public MyTabPage()
      : base()
    {
      DoubleBuffered = true;
      ControlManager.RegisterContainer(this);
    }

    /// <summary>
    /// Each call adds one mark; the caption stays decorated until MarkClear sets the count back to
    /// zero.
    /// </summary>
    internal void MarkInc()
    {
      ++markCount;
      base.Text = getText();
    }

    internal void MarkClear()
    {
      markCount = 0;
      base.Text = getText();
    }

    /// <summary>
    /// The setter keeps the plain caption in text, and the getter returns the decorated form while
    /// markCount is above zero.
    /// </summary>
    public override string Text
    {
      get
      {
        return getText();
      }
      set
      {
        text = value;
        base.Text = getText();
      }
    }

    private string getText()
    {
      if (markCount == 0)
        return text;
      return " ! ___" + text + "___! ";
    }

    private int markCount = 0;
    private string text;
  };

  class ControlMark
  {
    public ControlMark()
    {
    }

    internal bool Marked { get { return marked; } set { marked = value; } }

    /// <summary>
    /// Draws a 3-pixel border for controls placed directly in the left data panel and a 1-pixel
    /// border elsewhere, inset by one pixel to stay inside the control.
    /// </summary>
    internal void Paint(Graphics g, Control c)
    {
      if (marked)
        g.DrawRectangle(c.Parent == Program.MainForm.DataLeftPanel ? pen3 : pen1, 0, 0, c.Width - 1, c.Height - 1);
    }

    static readonly Pen pen1 = new Pen(Color.Red, 1.0f), pen3 = new Pen(Color.Red, 3.0f);
    bool marked = false;
  }

  internal class MyRadioButton : RadioButton, IMarkableControl
  {
    ControlMark mark = new ControlMark();

    public MyRadioButton()
    {
      ControlManager.RegisterMarkableControl(this);
    }

    /// <summary>
    /// Invalidate makes a change in the mark show at the next paint.
    /// </summary>
    public bool Mark { get { return mark.Marked; } set { mark.Marked = value; Invalidate(); } }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      mark.Paint(e.Graphics, this);
    }
  };

  public class TemplateFileInfo
  {
    public string FileName { get; set; }
    public string FileVersion { get; set; }
    /// <summary>
    /// Forwards to the TemplateInfo field, which starts as a new instance, so Display works before
    /// any assignment.
    /// </summary>
    public string Display { get { return TemplateInfo.Display; } }
    public TemplateInfo TemplateInfo = new TemplateInfo();
  }
}
