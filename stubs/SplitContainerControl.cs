// Stand-in for DevExpress's SplitContainerControl, a commercial control that no package registry
// here serves. It is WinForms' SplitContainer with the members that CtrlHashPanel sets.
using System;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public enum SplitPanelVisibility
    {
        Both,
        Panel1
    }

    public class SplitContainerControl : SplitContainer
    {
        private int m_splitterPosition;

        /// <summary>
        /// Panel1 shows the first panel alone.
        /// </summary>
        public SplitPanelVisibility PanelVisibility
        {
            get { return Panel2Collapsed ? SplitPanelVisibility.Panel1 : SplitPanelVisibility.Both; }
            set { Panel2Collapsed = value == SplitPanelVisibility.Panel1; }
        }

        /// <summary>
        /// The width of Panel1. A position that does not fit the current width is kept and
        /// applied once a resize makes room for it.
        /// </summary>
        public int SplitterPosition
        {
            get { return m_splitterPosition; }
            set
            {
                m_splitterPosition = value;
                ApplySplitterPosition();
            }
        }

        public new Controls.BorderStyles BorderStyle
        {
            get { return (Controls.BorderStyles)base.BorderStyle; }
            set { base.BorderStyle = (System.Windows.Forms.BorderStyle)value; }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ApplySplitterPosition();
        }

        private void ApplySplitterPosition()
        {
            if (m_splitterPosition >= Panel1MinSize && m_splitterPosition <= Width - SplitterWidth - Panel2MinSize)
            {
                SplitterDistance = m_splitterPosition;
            }
        }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles
    {
        NoBorder = System.Windows.Forms.BorderStyle.None
    }
}
