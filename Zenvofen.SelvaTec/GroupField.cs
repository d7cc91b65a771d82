/*
 * Builds the visible structure of nested groups. RootGroup gives each top-level group its own
 * container from ControlManager. GroupField shows its child groups either as one scrolling panel,
 * when there is exactly one, or as a tab control with one page per child group. Only children that
 * are groups are given controls at this level.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Zenvofen.SelvaTec {
    class RootGroup : GroupField {
        protected override void ParseXml(XmlNode n) {
            base.ParseXml(n);
        }
        /// <summary>
        /// Each top-level group goes into a container made by ControlManager. The method returns
        /// null because the controls live in those containers rather than in one parent.
        /// </summary>
        protected override Control CreateControls(Control parent) {
            foreach (BaseField child in children) {
                if (child is BaseGroup) {
                    Control container = ControlManager.AddRootGroupControls(child.Title, TemplateController.FontHeader);
                    if (container != null) {
                        Control c = child.TryCreateControls(container);
                        if (child.ControlCreationError || c == null) {
                            childrenControlCreationError = true;
                        }
                    } else {
                        // A missing container marks this group as failed, and the loop moves on to
                        // the next group.
                        controlCreationError = true;
                    }
                }
            }
            return null;
        }
    }

    class GroupField : BaseGroup {
        List<string> groupDataFieldTypes = new List<string> { "Group" };
        /// <summary>
        /// A Group may hold only nested groups plus the common element types.
        /// </summary>
        protected override List<string> DataFieldTypes { get { return groupDataFieldTypes; } }

        protected override object ControlValue(Control c) {
            return null; // у Group не может быть контрола, содержащего значение
        }

        protected override void ParseXml(XmlNode node) {
            base.ParseXml(node);
            parseChildNodes(node, false);
        }

        protected override Control CreateControls(Control parent) {
            int groupCount = 0;
            BaseField oneGroupChild = null;
            foreach (BaseField child in children) {
                if (child is BaseGroup) {
                    oneGroupChild = child;
                    ++groupCount;
                }
            }
            // A single child group skips the tab strip and fills a scrolling panel directly.
            if (groupCount == 1) {
                Panel rootPanel = new MyPanel();
                rootPanel.Dock = DockStyle.Fill;
                rootPanel.AutoScroll = true;
                rootPanel.Text = Title;

                parent.Controls.Add(rootPanel);
                Control c = oneGroupChild.TryCreateControls(rootPanel);
                if (oneGroupChild.ControlCreationError || c == null) {
                    childrenControlCreationError = true;
                }

                valueControls.Add(new List<Control> { rootPanel });
                return rootPanel;
            } else {
                TabControl tabs = new MyTabControl();
                tabs.Dock = DockStyle.Fill;
                tabs.Font = TemplateController.FontHeader;
                tabs.Padding = new Point(8, 2);
                tabs.Margin = Padding.Empty;
                tabs.Text = Title;
                if (parent != null) {
                    parent.Controls.Add(tabs);
                }
                foreach (BaseField child in children) {
                    if (child is BaseGroup) {
                        // Each child group gets its own scrolling, white tab page titled with the
                        // child's title.
                        TabPage page = new MyTabPage();
                        page.Dock = DockStyle.Fill;
                        page.Font = TemplateController.FontText;
                        page.Padding = new Padding(4);
                        page.Margin = Padding.Empty;
                        page.BackColor = Color.White;
                        page.AutoScroll = true;
                        page.Text = child.Title;
                        tabs.Controls.Add(page);
                        Control c = child.TryCreateControls(page);
                        if (child.ControlCreationError || c == null) {
                            childrenControlCreationError = true;
                        }
                    }
                }
                valueControls.Add(new List<Control> { tabs });
                return tabs;
            }
        }
    }
}
