// Plain stand-in for the docking library's API that the instrument calls
// (WeifenLuo.WinFormsUI.Docking): the maker's build has members that DockPanelSuite lacks, and
// DockPanelSuite can't show a document here without a theme package that is not served. The dock
// panel is a plain panel that a content fills; the skin and gradient classes only hold values.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    [Flags]
    public enum DockAreas
    {
        Float = 1,
        DockLeft = 2,
        DockRight = 4,
        DockTop = 8,
        DockBottom = 16,
        Document = 32
    }

    public enum DockState
    {
        Unknown,
        Float,
        Document
    }

    public enum DocumentStyle
    {
        DockingMdi,
        DockingWindow,
        DockingSdi,
        SystemMdi
    }

    public class DockPanelGradient
    {
        public Color StartColor { get; set; }
        public Color EndColor { get; set; }
        public LinearGradientMode LinearGradientMode { get; set; }
    }

    public class TabGradient : DockPanelGradient
    {
        public Color TextColor { get; set; }
    }

    public class AutoHideStripSkin
    {
        public DockPanelGradient DockStripGradient { get; set; }
        public TabGradient TabGradient { get; set; }
    }

    public class DockPaneStripGradient
    {
        public TabGradient ActiveTabGradient { get; set; }
        public DockPanelGradient DockStripGradient { get; set; }
        public TabGradient InactiveTabGradient { get; set; }
    }

    public class DockPaneStripToolWindowGradient : DockPaneStripGradient
    {
        public TabGradient ActiveCaptionGradient { get; set; }
        public TabGradient InactiveCaptionGradient { get; set; }
    }

    public class DockPaneStripSkin
    {
        public DockPaneStripGradient DocumentGradient { get; set; }
        public DockPaneStripToolWindowGradient ToolWindowGradient { get; set; }
    }

    public class DockPanelSkin
    {
        public AutoHideStripSkin AutoHideStripSkin { get; set; }
        public DockPaneStripSkin DockPaneStripSkin { get; set; }
    }

    /// <summary>A panel that the shown content fills.</summary>
    public class DockPanel : Panel
    {
        public DockContent ActiveAutoHideContent { get; set; }
        public Color DockBackColor { get; set; }
        public bool DockTabStatusDocument { get; set; }
        public bool DockTabStatusToolWindow { get; set; }
        public DocumentStyle DocumentStyle { get; set; }
        public DockPanelSkin Skin { get; set; }
    }

    /// <summary>A form shown inside a dock panel.</summary>
    public class DockContent : Form
    {
        protected HelpProvider mHelpProvider = new HelpProvider();

        public DockAreas DockAreas { get; set; }

        /// <summary>Fills the panel with this content and shows it.</summary>
        public void Show(DockPanel dockPanel, DockState dockState)
        {
            TopLevel = false;
            FormBorderStyle = FormBorderStyle.None;
            Dock = DockStyle.Fill;
            dockPanel.Controls.Add(this);
            Show();
        }

        /// <summary>Sets the content's texts again after a change of language; nothing here.</summary>
        public virtual void OnTranslate(object sender, EventArgs e)
        {
        }
    }
}
