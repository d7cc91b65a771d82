/*
 * Runs the main form's two-pane navigation and the layout and error-mark state of controls built
 * from templates. Each root group is a radio button in the left data panel paired by index with a
 * panel in the right data panel; AddRootGroupControls and Clear keep leftPanelButtons and
 * rightPanelControls parallel. The current page path, made of the root index and then the selected
 * tab indices down nested tab controls, is saved to and restored from settings as a
 * comma-separated string. Containers and markable controls register under whichever
 * TemplateController SetCurrentRegisterTemplateController made current. This lets one template's
 * layout be suspended or resumed, and its error marks cleared, on its own. MarkHierarchy walks up
 * from a control to flag the tab pages and root button that hold it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

namespace Zenvofen.SelvaTec
{
  static class ControlManager
  {
    /// <summary>
    /// The index is stored even when out of range, and only a valid one checks the button and
    /// brings its panel to front; checking the button raises CheckedChanged, which calls back here
    /// with the same index.
    /// </summary>
    public static void SwitchRootControls(int ind)
    {
      currentRootPage = ind;
      if (currentRootPage >= 0 && currentRootPage < leftPanelButtons.Count)
        leftPanelButtons[currentRootPage].Checked = true;
      if (currentRootPage >= 0 && currentRootPage < rightPanelControls.Count)
        rightPanelControls[currentRootPage].BringToFront();
    }

    internal static void LeftPanelCheckedChanged(object sender, EventArgs e)
    {
      RadioButton rb = sender as RadioButton;
      // CheckedChanged also fires on the button being unchecked, and the Checked test ignores that
      // call; the index in the parent's Controls matches leftPanelButtons while the left panel
      // holds only these buttons in order.
      if (rb != null && rb.Checked)
        SwitchRootControls(rb.Parent.Controls.IndexOf(rb));
    }

    internal static void Clear(Control root)
    {
      // Clearing the left panel clears both panes and both lists together so their index pairing
      // holds; ToList takes a snapshot because disposing a control removes it from its parent's
      // collection during the loop.
      if (root == Program.MainForm.DataLeftPanel)
      {
        foreach (Control left in Program.MainForm.DataLeftPanel.Controls.Cast<Control>().ToList())
          left.Dispose();
        foreach (Control right in Program.MainForm.DataRightPanel.Controls.Cast<Control>().ToList())
          right.Dispose();
        Program.MainForm.DataLeftPanel.Controls.Clear();
        Program.MainForm.DataRightPanel.Controls.Clear();
        leftPanelButtons.Clear();
        rightPanelControls.Clear();
      }
      else
      {
        foreach (Control c in root.Controls.Cast<Control>().ToList())
          c.Dispose();
        root.Controls.Clear();
      }
    }


      /// <summary>
      /// For each root panel whose first child is a tab control with at least two pages, selects
      /// another page and then the original; for example k=2 goes 0 then 2 and k=0 goes 1 then 0.
      /// It then reselects the earlier root page.
      /// </summary>
      public static void Rr()
      {
          int n = rightPanelControls.Count;
          int oldCurrentRootPage = currentRootPage;
          for (int i = 0; i < n; i++)
          {
              Control c = rightPanelControls[i];
              if (c.Controls.Count > 0)
              {
                  c = c.Controls[0];
                  TabControl tc = c as TabControl;
                  if (tc != null && tc.Controls.Count > 1)
                  {
                      int k = tc.SelectedIndex;
                      if (k > 0) tc.SelectedIndex = 0;
                      else tc.SelectedIndex = 1;
                      tc.SelectedIndex = k;
                      c = tc.Controls[k];
                  }
              }
          }
          SwitchRootControls(oldCurrentRootPage);
      }

    public static void SaveCurrentPage()
    {
      // The path begins with the root index, so root 2 with outer tab 1 and inner tab 0 is saved
      // as "2,1,0".
      List<int> saved = new List<int>() { currentRootPage };
      if (currentRootPage < rightPanelControls.Count)
      {
        Control c = rightPanelControls[currentRootPage];
        if (c.Controls.Count > 0)
          addSelectedPath(saved, c.Controls[0]);
      }

      StringBuilder sb = new StringBuilder();
      bool first = true;
      foreach (int c in saved)
      {
        if (!first)
          sb.Append(',');
        sb.Append(c.ToString());
        first = false;
      }
      Properties.Settings.Default.CurrentPage = sb.ToString();
    }

    /// <summary>
    /// Alternates between a tab control's selected page and that page's first child, and stops at
    /// the first page whose first child is not a TabControl.
    /// </summary>
    private static void addSelectedPath(List<int> list, Control c)
    {
      TabControl tc = c as TabControl;
      if (tc != null && tc.SelectedIndex >= 0 && tc.SelectedIndex < tc.Controls.Count)
      {
        list.Add(tc.SelectedIndex);
        addSelectedPath(list, tc.TabPages[tc.SelectedIndex]);
      }
      else
      {
        TabPage tp = c as TabPage;
        if (tp != null && tp.Controls.Count > 0)
        {
          TabControl tci = tp.Controls[0] as TabControl;
          if (tci != null)
            addSelectedPath(list, tci);
        }
      }
    }

    public static void RestoreCurrentPage()
    {
      List<int> saved = new List<int>();
      // Parsing stops at the first element that is not an integer and keeps the numbers before it;
      // an empty setting makes Convert.ToInt32 throw at once, so saved stays empty and root page 0
      // is shown.
      foreach (string s in Properties.Settings.Default.CurrentPage.Split(new char[] { ',' }))
        try
        {
          saved.Add(Convert.ToInt32(s));
        }
        catch (Exception)
        {
          break;
        }

      if (saved.Count > 0)
      {
        SwitchRootControls(saved[0]);
        if (saved[0] < rightPanelControls.Count)
        {
          Control c = rightPanelControls[saved[0]];
          for (int i = 1; i < saved.Count; i++)
            if (c.Controls.Count > 0)
            {
              c = c.Controls[0];
              TabControl tc = c as TabControl;
              if (tc != null && saved[i] >= 0 && saved[i] < tc.Controls.Count)
              {
                // Selects a different page first and then the target, as Rr does; for example a
                // saved 2 goes 0 then 2, and a saved 0 goes 1 then 0 when a second page exists.
                if (saved[i] > 0)
                {
                  tc.SelectedIndex = 0;
                }
                else if (saved[i] + 1 < tc.Controls.Count)
                  tc.SelectedIndex = saved[i] + 1;
                tc.SelectedIndex = saved[i];
                c = tc.Controls[saved[i]];
              }
            }
        }
      }
      else
      {
        SwitchRootControls(0);
      }
    }

    /// <summary>
    /// Returns only the root index, without the tab path that SaveCurrentPage records.
    /// </summary>
    public static List<int> GetCurrentPage()
    {
      return new List<int>() { currentRootPage };
    }

    public static void ClrCurrentPage()
    {
      currentRootPage = 0;
    }

    #region управление перерисовкой состава контейнера
    /// <summary>
    /// Forgets the list without resuming layout on its controls.
    /// </summary>
    internal static void ClearSuspendedControls()
    {
      suspendedControls.Clear();
    }

    /// <summary>
    /// Disposes the controller's containers and drops both of its lists; markable controls are only
    /// forgotten, not disposed.
    /// </summary>
    internal static void ClearContainers(TemplateController tc)
    {
      if (containers.ContainsKey(tc))
      {
        foreach (Control c in containers[tc])
          c.Dispose();
        containers[tc].Clear();
        containers.Remove(tc);
      }
      if (markableControls.ContainsKey(tc))
      {
        markableControls[tc].Clear();
        markableControls.Remove(tc);
      }
    }

    /// <summary>
    /// Call this before building a template's controls, because their constructors register under
    /// currentTemplateController.
    /// </summary>
    internal static void SetCurrentRegisterTemplateController(TemplateController tc)
    {
      if (!containers.ContainsKey(tc))
        containers[tc] = new List<Control>();
      if (!markableControls.ContainsKey(tc))
        markableControls[tc] = new List<IMarkableControl>();
      currentTemplateController = tc;
    }

    internal static void RegisterContainer(Control c)
    {
      // Every container is suspended when registered, even with no current controller, and only
      // those in a list are later resumed by ResumeContainers.
      c.SuspendLayout();
      if (currentTemplateController != null)
        containers[currentTemplateController].Add(c);
    }

    internal static void RegisterMarkableControl(IMarkableControl c)
    {
      if (currentTemplateController != null)
        markableControls[currentTemplateController].Add(c);
    }

    internal static void SuspendContainers(TemplateController tc)
    {
      if (containers.ContainsKey(tc))
        foreach (Control c in containers[tc])
          c.SuspendLayout();
    }

    /// <summary>
    /// Resumes each container without layout, then lays out only the topmost ones, those with no
    /// ancestor in the same list, so nested containers are laid out through their ancestors.
    /// </summary>
    internal static void ResumeContainers(TemplateController tc)
    {
      if (containers.ContainsKey(tc))
      {
        List<Control> canditates = containers[tc];
        List<Control> roots = new List<Control>();
        // поиск иерархических групп и первоначальная балансировка
        foreach (Control c in canditates)
        {
          bool isRoot = true;
          // корневыми не являются контроллы, имеющие предка в списке канидатов
          for (Control tmp = c.Parent; tmp != null; tmp = tmp.Parent)
            if (canditates.Contains(tmp))
            {
              isRoot = false;
              break;
            }

          c.ResumeLayout(false);

          if (isRoot)
            roots.Add(c);
        }

        // перебалансируем все до корневых при помощи корневых
        foreach (Control c in roots)
          c.PerformLayout();
      }
    }

    /// <summary>
    /// A second suspension list, separate from the per-controller containers;
    /// ResumeSuspendedControls resumes each one with immediate layout and then empties the list.
    /// </summary>
    internal static void AddSuspendedControl(Control c)
    {
      c.SuspendLayout();
      suspendedControls.Add(c);
    }

    internal static void ResumeSuspendedControls()
    {
      foreach (Control c in suspendedControls)
        c.ResumeLayout(true);
      suspendedControls.Clear();
    }
    #endregion

    internal static Control AddRootGroupControls(string text, Font fontHeader)
    {
      // The as cast makes any prototype that is not a MyRadioButton come back null, and a plain
      // MyRadioButton is used instead; the following lines set appearance and alignment either
      // way.
      Control leftButton = ControlLib.CloneLibControl("LibLeftButton") as MyRadioButton;
      if (leftButton == null)
          leftButton = new MyRadioButton();
      leftButton.Font = fontHeader;
      leftButton.Text = text;
      (leftButton as RadioButton).Appearance = Appearance.Button;
      (leftButton as RadioButton).TextAlign = ContentAlignment.MiddleCenter;
      (leftButton as RadioButton).BackColor = Color.Transparent;
      (leftButton as RadioButton).CheckedChanged += LeftPanelCheckedChanged;

      Program.MainForm.DataLeftPanel.Controls.Add(leftButton);
      leftPanelButtons.Add(leftButton as RadioButton);

      Panel result = new MyPanel();
      result.Dock = DockStyle.Fill;
      result.AutoScroll = true;

      Program.MainForm.DataRightPanel.Controls.Add(result);
      rightPanelControls.Add(result);

      return result;
    }

    #region Хай-лайт ошибок
    internal static void ClearControlMarks(TemplateController tc)
    {
      if (containers.ContainsKey(tc))
        foreach (Control c in containers[tc])
        {
          if (c is MyTableLayoutPanel)
            (c as MyTableLayoutPanel).ClearControlMarks();
          // MarkClear sets the page's count to zero, so its caption goes back to plain text.
          if (c is MyTabPage)
            (c as MyTabPage).MarkClear();
        }
      if (markableControls.ContainsKey(tc))
        foreach (IMarkableControl c in markableControls[tc])
          c.Mark = false;
    }

    /// <summary>
    /// Every MyTabPage ancestor gets one more mark, so a page holding three flagged controls shows
    /// three; reaching a root panel marks its paired left button, and the walk goes on to the top.
    /// </summary>
    internal static void MarkHierarchy(Control c)
    {
      if (c == null)
        return;
      if (c is MyTabPage)
        (c as MyTabPage).MarkInc();
      else if (c is Panel && rightPanelControls.Contains(c))
      {
        int ind = rightPanelControls.IndexOf(c);
        MyRadioButton rb = leftPanelButtons[ind] as MyRadioButton;
        if (rb != null)
          rb.Mark = true;
      }
      MarkHierarchy(c.Parent);
    }
    #endregion // Хай-лайт ошибок

    /// <summary>
    /// Indexed in parallel: button i selects panel i.
    /// </summary>
    private static List<RadioButton> leftPanelButtons = new List<RadioButton>();
    private static List<Control> rightPanelControls = new List<Control>();
    private static int currentRootPage = 0;

    private static List<Control> suspendedControls = new List<Control>();
    private static Dictionary<TemplateController, List<Control>> containers = new Dictionary<TemplateController, List<Control>>();
    private static Dictionary<TemplateController, List<IMarkableControl>> markableControls = new Dictionary<TemplateController, List<IMarkableControl>>();
    private static TemplateController currentTemplateController = null;
  }
}
