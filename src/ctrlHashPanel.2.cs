/*
 * Hosts two entity list panels side by side in a split container and keeps them in step. The left
 * panel is loaded from a parent entity, and whenever its selection holds exactly one entity, that
 * entity becomes the parent for the right panel's items. Panel controls are built per entity type;
 * when replaced, they are detached and kept in a pool for reuse by type until disposal. The most
 * recently focused panel is the single route for clicks, focus, item-state forwarding and
 * re-raised events. LoadLeftPanel has to run before LoadItems or SelectItems do anything, and
 * LoadRightPanel after it, since LoadLeftPanel clears the right panel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Main.BusinessPanel;
using PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs;

namespace PELDEBEX.Client.Entity {
    /// <summary>
    /// Implements IMultiPanel over a left panel placed in Panel1 and an optional right panel placed
    /// in Panel2 of the splitter; child panel events are re-raised with this control as sender.
    /// </summary>
    public class ctrlHashPanel : UserControl, IMultiPanel {
        /// <summary>
        /// Backing delegate for FullyPainted, invoked at most once, from WndProc.
        /// </summary>
        private EventHandler m_fullyPainted;
        public event EventHandler FullyPainted {
            // Lock-free add: it combines the handler with the list just read and stores the result
            // only if the field still holds that list. If another thread changed the field in
            // between, CompareExchange returns the newer list and the loop retries with it.
            add { EventHandler currentHandler; EventHandler previousHandler;
                currentHandler = m_fullyPainted;
                do {
                    previousHandler = currentHandler;
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref m_fullyPainted, previousHandler + value, previousHandler);
                } while (currentHandler != previousHandler);
            }
            // Same retry loop for removal; subtracting a handler that is not in the list leaves
            // the list as it was.
            remove { EventHandler currentHandler; EventHandler previousHandler;
                currentHandler = m_fullyPainted;
                do {
                    previousHandler = currentHandler;
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref m_fullyPainted, previousHandler - value, previousHandler);
                } while (currentHandler != previousHandler);
            }
        }
        /// <summary>
        /// Base processing runs first, so the control has handled the paint message before handlers
        /// run. m_isFullyPainted is only ever set to true, so later paints never raise FullyPainted
        /// again. Handlers receive null event args.
        /// </summary>
        protected override void WndProc(ref Message m) {
            base.WndProc(ref m);
            if (m.Msg == 15 && !this.m_isFullyPainted) {
                //To remove the win32 message of paint, so we fire the event when all controls are painted (for ctrlProject)
                this.m_isFullyPainted = true;
                if (m_fullyPainted != null) m_fullyPainted(this, null);
            }

        }

        /// <summary>
        /// Builds the splitter that fills the control; the fixed location and size are overridden
        /// by the Fill dock.
        /// </summary>
        private void InitializeComponent() {
            this.m_splitter = new DevExpress.XtraEditors.SplitContainerControl();
            this.SuspendLayout();
            // 
            // m_splitter
            // 
            this.m_splitter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_splitter.Location = new System.Drawing.Point(195, 0);
            this.m_splitter.Name = "m_splitter";
            this.m_splitter.Size = new System.Drawing.Size(5, 360);
            this.m_splitter.TabIndex = 2;
            this.m_splitter.TabStop = false;
            this.m_splitter.Horizontal = true;
            this.m_splitter.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            // 
            // ctrlHashPanel
            // 
            this.Controls.Add(this.m_splitter);
            this.Font = new System.Drawing.Font("Tahoma", 8F);
            this.Name = "ctrlHashPanel";
            this.Size = new System.Drawing.Size(400, 360);
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Only builds the layout; no parent panel or load options are stored.
        /// </summary>
        public ctrlHashPanel() {
            InitializeComponent();
        }

        /// <summary>
        /// Keeps the owning tab panel, which IfVisible asks about visibility, and the load options,
        /// then enables drag-and-drop.
        /// </summary>
        public ctrlHashPanel(ITabPanel parent, PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs.LoadOptionsArgs options) {
            InitializeComponent();

            this.m_parentPanel = parent;
            this.m_loadOptions = options;
            this.InitControls();
        }

        private void InitControls() {
            AllowDrop = true;
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
                // Pooled panels are outside the control tree, so base.Dispose does not reach them.
                foreach (ISinglePanel panel in m_panelControlPool) ((Control)panel).Dispose();
            }
            base.Dispose(disposing);
        }

        #region private variables

        private const bool m_ifShowRightPanel = false;
        private System.ComponentModel.Container components = null;
        private DevExpress.XtraEditors.SplitContainerControl m_splitter;
        protected bool m_setWidth = true;

        /// <summary>
        /// Relation the right panel was last loaded with; reused whenever the left selection
        /// changes or items reload.
        /// </summary>
        private EntityRelationType m_rightPanelParentRelation;

        /// <summary>
        /// Panel that last received focus or selection. It is the target for ClickItem, FocusPanel,
        /// RaiseItemStateChanged and RaiseSelectedEntitiesChanged, and the filter for forwarded
        /// item states; it is cleared whenever the panel it names goes to the pool.
        /// </summary>
        private ISinglePanel m_lastFocusedPanel;
        private bool m_isFullyPainted = false;
        /// <summary>
        /// One-shot flag set by a right double-click and consumed by the next left focus event.
        /// </summary>
        private bool m_ifDisableLeftPanelReceiveFocus;
        private readonly ITabPanel m_parentPanel;
        private LoadOptionsArgs m_loadOptions;

        protected IEntityItem m_parentEntity;
        protected Control m_ctrlLeft;
        protected Control m_ctrlRight;

        /// <summary>
        /// Start empty rather than null, so the Length checks below work before any selection
        /// arrives.
        /// </summary>
        protected IEntityItem[] m_leftEntities = new IEntityItem[0];
        protected IEntityItem[] m_rightEntities = new IEntityItem[0];

        /// <summary>
        /// Detached panels waiting for reuse by CreateSinglePanel; several may share one entity
        /// type.
        /// </summary>
        private readonly IList<ISinglePanel> m_panelControlPool = new List<ISinglePanel>();

        #endregion

        #region private methods

        /// <summary>
        /// Returns a pooled control of the requested type when one exists, taking the first match
        /// out of the pool so one instance is never hosted twice. Otherwise it builds a new panel
        /// with this control as its owner; unlisted types yield null.
        /// </summary>
        private Control CreateSinglePanel(EntityType type) {
            for (int i = 0; i < m_panelControlPool.Count; i++) {
                ISinglePanel panel = m_panelControlPool[i];
                if (panel.PanelEntityType == type) {
                    m_panelControlPool.RemoveAt(i);
                    return (Control)panel;
                }
            }
            switch (type) {
                case EntityType.Category: return new ctrlCategoryPanel(this);
                case EntityType.Company: return new ctrlCompanyPanel(this);
                case EntityType.Contact: return new ctrlContactPanel(this);
                case EntityType.Project: return new ctrlProjectPanel(this);
                default: return null;
            }
        }
        #endregion

        #region protected methods

        /// <summary>
        /// Both shows the left and right lists; Panel1 alone hides the right list.
        /// </summary>
        protected void ShowRightPanel(bool ifShow) {
            m_splitter.PanelVisibility = ifShow ? DevExpress.XtraEditors.SplitPanelVisibility.Both : DevExpress.XtraEditors.SplitPanelVisibility.Panel1;
        }

        /// <summary>
        /// Replaces the left panel with one of the given type, unless it already has that type.
        /// Both current panels are detached from their handlers and pooled, and the right panel is
        /// cleared, so callers must call LoadRightPanel again. Layout stays suspended throughout
        /// and resumes in finally, including on the early return.
        /// </summary>
        protected void LoadLeftPanel(EntityType type) {
            SuspendLayout();
            try {
                if (this.m_ctrlLeft != null && ((ISinglePanel)this.m_ctrlLeft).PanelEntityType == type)
                    return;

                if (this.m_ctrlLeft != null) {
                    ((ISinglePanel)this.m_ctrlLeft).SelectedEntitiesChanged -= new MultiEntityEventHandler(this.ctrlLeftPanel_SelectedEntitiesChanged);
                    ((ISinglePanel)this.m_ctrlLeft).DoubleClickEntity -= new MultiEntityEventHandler(this.ctrlLeftPanel_DoubleClickEntity);
                    ((ISinglePanel)this.m_ctrlLeft).PanelReceiveFocus -= new MultiEntityEventHandler(this.ctrlLeftPanel_PanelReceiveFocus);

                    ((ISinglePanel)this.m_ctrlLeft).ItemStateChanged -= new ItemStateEventHandler(this.ctrlHashPanel_ItemStateChanged);

                    // Focus is moved to the containing split panel before removal, so it remains
                    // inside this control once the focused panel leaves the tree.
                    if (m_ctrlLeft.Focused) m_splitter.Panel1.Focus();

                    this.m_splitter.Panel1.Controls.Remove(this.m_ctrlLeft);
                    this.m_panelControlPool.Add((ISinglePanel)m_ctrlLeft);
                }
                // The right panel is pooled with its handlers detached and m_ctrlRight cleared, so
                // the next LoadRightPanel builds it again.
                if (m_ctrlRight != null) {
                    ((ISinglePanel)this.m_ctrlRight).SelectedEntitiesChanged -= new MultiEntityEventHandler(this.ctrlRightPanel_SelectedEntitiesChanged);
                    ((ISinglePanel)this.m_ctrlRight).DoubleClickEntity -= new MultiEntityEventHandler(this.ctrlRightPanel_DoubleClickEntity);
                    ((ISinglePanel)this.m_ctrlRight).PanelReceiveFocus -= new MultiEntityEventHandler(this.ctrlRightPanel_PanelReceiveFocus);

                    ((ISinglePanel)this.m_ctrlRight).ItemStateChanged -= new ItemStateEventHandler(this.ctrlHashPanel_ItemStateChanged);

                    if (m_ctrlRight.Focused) m_splitter.Panel2.Focus();

                    this.m_splitter.Panel2.Controls.Remove(this.m_ctrlRight);
                    this.m_panelControlPool.Add((ISinglePanel)m_ctrlRight);
                    this.m_ctrlRight = null;
                }
                // Neither pooled panel stays the last focused one.
                m_lastFocusedPanel = null;

                // This may reuse the right panel pooled just above: for example, a right Contact
                // panel becomes the new left Contact panel, which is why its PanelLocation is set
                // again here.
                this.m_ctrlLeft = CreateSinglePanel(type);
                ((ISinglePanel)this.m_ctrlLeft).PanelLocation = PanelLocation.Left;

                this.m_ctrlLeft.Dock = DockStyle.Fill;
                this.m_splitter.Panel1.Controls.Add(this.m_ctrlLeft);

                ((ISinglePanel)m_ctrlLeft).SelectedEntitiesChanged += new MultiEntityEventHandler(ctrlLeftPanel_SelectedEntitiesChanged);
                ((ISinglePanel)m_ctrlLeft).DoubleClickEntity += new MultiEntityEventHandler(ctrlLeftPanel_DoubleClickEntity);
                ((ISinglePanel)m_ctrlLeft).PanelReceiveFocus += new MultiEntityEventHandler(ctrlLeftPanel_PanelReceiveFocus);

                ((ISinglePanel)m_ctrlLeft).ItemStateChanged += new ItemStateEventHandler(this.ctrlHashPanel_ItemStateChanged);

                // Both selections reset, because the new left list has nothing selected yet.
                this.m_leftEntities = new IEntityItem[0];
                this.m_rightEntities = new IEntityItem[0];
            } finally {
                ResumeLayout(true);
            }
        }

        /// <summary>
        /// Replaces the right panel unless both its type and parent relation already match. When
        /// only the relation differs, the old panel is still pooled and a pooled or new one of the
        /// same type takes its place. Handlers are attached before LoadItems, so any events the
        /// panel raises while loading reach this control.
        /// </summary>
        protected void LoadRightPanel(EntityType type, EntityRelationType parentRelation) {
            SuspendLayout();
            try {
                if (m_ctrlRight != null && ((ISinglePanel)this.m_ctrlRight).PanelEntityType == type && m_rightPanelParentRelation == parentRelation)
                    return;

                if (m_ctrlRight != null) {
                    ((ISinglePanel)this.m_ctrlRight).SelectedEntitiesChanged -= new MultiEntityEventHandler(this.ctrlRightPanel_SelectedEntitiesChanged);
                    ((ISinglePanel)this.m_ctrlRight).DoubleClickEntity -= new MultiEntityEventHandler(this.ctrlRightPanel_DoubleClickEntity);
                    ((ISinglePanel)this.m_ctrlRight).PanelReceiveFocus -= new MultiEntityEventHandler(this.ctrlRightPanel_PanelReceiveFocus);

                    ((ISinglePanel)this.m_ctrlRight).ItemStateChanged -= new ItemStateEventHandler(this.ctrlHashPanel_ItemStateChanged);

                    if (m_ctrlRight.Focused) m_splitter.Panel2.Focus();
                    // Clearing routing here makes ClickItem fall back to the left panel, and makes
                    // FocusPanel do nothing, until another panel reports focus or selection.
                    if (m_lastFocusedPanel == (ISinglePanel)m_ctrlRight) m_lastFocusedPanel = null;

                    this.m_splitter.Panel2.Controls.Remove(this.m_ctrlRight);
                    this.m_panelControlPool.Add((ISinglePanel)m_ctrlRight);
                }

                this.m_ctrlRight = CreateSinglePanel(type);
                ((ISinglePanel)this.m_ctrlRight).PanelLocation = PanelLocation.Right;
                this.m_ctrlRight.Dock = DockStyle.Fill;
                this.m_splitter.Panel2.Controls.Add(this.m_ctrlRight);

                ((ISinglePanel)m_ctrlRight).SelectedEntitiesChanged += new MultiEntityEventHandler(ctrlRightPanel_SelectedEntitiesChanged);
                ((ISinglePanel)m_ctrlRight).DoubleClickEntity += new MultiEntityEventHandler(ctrlRightPanel_DoubleClickEntity);
                ((ISinglePanel)m_ctrlRight).PanelReceiveFocus += new MultiEntityEventHandler(ctrlRightPanel_PanelReceiveFocus);

                ((ISinglePanel)m_ctrlRight).ItemStateChanged += new ItemStateEventHandler(this.ctrlHashPanel_ItemStateChanged);
                ((ISinglePanel)m_ctrlRight).LoadItems(m_leftEntities.Length == 1 ? m_leftEntities[0] : null, parentRelation);

                m_rightEntities = new IEntityItem[0];
                // Stored so later LoadItems, SelectItems and left selection changes reload the
                // right list with the same relation.
                m_rightPanelParentRelation = parentRelation;

            } finally {
                ResumeLayout(true);
            }
        }
        #endregion

        #region event handlers

        /// <summary>
        /// The left selection drives the right list: exactly one selected entity becomes its
        /// parent, while zero or several give null. For example, selecting A and B loads the right
        /// panel with null; selecting only A loads it with A.
        /// </summary>
        void ctrlLeftPanel_SelectedEntitiesChanged(object sender, ISinglePanel panel, IEntityItem[] entities, IEntityItem parentEntity) {
            m_leftEntities = entities;

            // Selecting in the left list makes it the routing target for item states and clicks.
            m_lastFocusedPanel = (ISinglePanel)sender;
            
            if (this.m_ctrlRight != null) {
                ((ISinglePanel)m_ctrlRight).LoadItems(m_leftEntities.Length == 1 ? m_leftEntities[0] : null, m_rightPanelParentRelation);
            }
            if (SelectedEntitiesChanged != null) SelectedEntitiesChanged(this, panel, entities, parentEntity);
        }

        /// <summary>
        /// Forwarded unchanged apart from the sender.
        /// </summary>
        void ctrlLeftPanel_DoubleClickEntity(object sender, ISinglePanel panel, IEntityItem[] entities, IEntityItem parentEntity) {
            if (DoubleClickEntity != null) DoubleClickEntity(this, panel, entities, parentEntity);
        }

        /// <summary>
        /// Skips one call after a right double-click and ignores repeats from the panel that
        /// already holds focus. It then clears the right panel's selection and asks the left panel
        /// to re-raise its item states, which ctrlHashPanel_ItemStateChanged now forwards because
        /// the left panel is last focused.
        /// </summary>
        void ctrlLeftPanel_PanelReceiveFocus(object sender, ISinglePanel panel, IEntityItem[] entities, IEntityItem parentEntity) {
            //we do not fire double click event from receiving focus event
            if (m_ifDisableLeftPanelReceiveFocus)
            {
                // Reset so that only one focus event is swallowed per double-click.
                m_ifDisableLeftPanelReceiveFocus = false;
                return;
            }

            if (m_lastFocusedPanel == sender) return;

            m_lastFocusedPanel = (ISinglePanel)sender;

            //when an item in the left list is clicked, neither list highlights its title, 
            //and the tree view of the right hand side should not be highlighted either
            if (m_ctrlRight != null) ((ISinglePanel)m_ctrlRight).SelectItems(null);

            ((ISinglePanel)m_ctrlLeft).RaiseItemStateChanged();

            if (PanelReceiveFocus != null) PanelReceiveFocus(this, panel, entities, parentEntity);
        }

        /// <summary>
        /// Unlike the left handler, this reloads nothing, because only the left selection feeds the
        /// other list.
        /// </summary>
        void ctrlRightPanel_SelectedEntitiesChanged(object sender, ISinglePanel panel, IEntityItem[] entities, IEntityItem parentEntity) {
            m_rightEntities = entities;
            m_lastFocusedPanel = (ISinglePanel)sender;
            if (this.SelectedEntitiesChanged != null) SelectedEntitiesChanged(this, panel, entities, parentEntity);
        }

        /// <summary>
        /// The one-shot flag is set before raising anything, so the left focus event that follows
        /// is swallowed. Only right double-clicks raise JumpToEntity, and they raise it before
        /// DoubleClickEntity.
        /// </summary>
        void ctrlRightPanel_DoubleClickEntity(object sender, ISinglePanel panel, IEntityItem[] entities, IEntityItem parentEntity) {
            //A bug raised here, double clicking will fire receiving focus, so the preview of double clicking it that in code editor page(double clicking switches 
            // from code editor page to the project tree) the style of the title bar of list will be changed, 
            this.m_ifDisableLeftPanelReceiveFocus = true;
            if (JumpToEntity != null) JumpToEntity(this, panel, entities, parentEntity);
            if (DoubleClickEntity != null) DoubleClickEntity(this, panel, entities, parentEntity);
        }

        /// <summary>
        /// Besides item states and PanelReceiveFocus, this raises SelectedEntitiesChanged with the
        /// focus event's entities, so listeners treat the right selection as current;
        /// m_rightEntities is not updated here.
        /// </summary>
        void ctrlRightPanel_PanelReceiveFocus(object sender, ISinglePanel panel, IEntityItem[] entities, IEntityItem parentEntity) {
            if (m_lastFocusedPanel == sender) return;

            m_lastFocusedPanel = (ISinglePanel)sender;

            ((ISinglePanel)m_ctrlRight).RaiseItemStateChanged();
            if (PanelReceiveFocus != null) PanelReceiveFocus(this, panel, entities, parentEntity);
            if (SelectedEntitiesChanged != null) SelectedEntitiesChanged(this, panel, entities, parentEntity);

        }

        /// <summary>
        /// Only the last focused panel's item states pass through; when none is set, the first
        /// panel to report is adopted. For example, after LoadLeftPanel clears routing, whichever
        /// panel reports first wins, and later reports from the other panel are dropped.
        /// </summary>
        private void ctrlHashPanel_ItemStateChanged(object sender, ISinglePanel panel, IDictionary<ItemButtonType, bool> itemStates) {
            if (this.m_lastFocusedPanel == null) this.m_lastFocusedPanel = (ISinglePanel)sender;
            if (this.m_lastFocusedPanel == sender)
                if (ItemStateChanged != null) ItemStateChanged(this, panel, itemStates);
        }

        /// <summary>
        /// Keeps the divider centred: a 401-pixel client width gives 200 by integer division. It
        /// runs before base handling, so Resize listeners see the new position.
        /// </summary>
        protected override void OnResize(EventArgs e) {
            m_splitter.SplitterPosition = (ClientSize.Width / 2);
            base.OnResize(e);
        }
        #endregion

        #region IMultiPanel Members

        /// <summary>
        /// Empty hook for derived types; SwitchItems does nothing else.
        /// </summary>
        protected virtual void _SwitchItems(IEntityItem entity) {
        }

        /// <summary>
        /// Derived types may override this; the base reports Category.
        /// </summary>
        public virtual EntityType PanelEntityType {
            get {
                return EntityType.Category;
            }
        }

        /// <summary>
        /// True only when the parent panel reports this control visible and the given panel is the
        /// last focused one; null returns false without asking the parent.
        /// </summary>
        public bool IfVisible(ISinglePanel panel) {
            if (panel == null) return false;
            if (!m_parentPanel.ifVisible(this)) return false;

            return m_lastFocusedPanel == panel;
        }

        /// <summary>
        /// Load items in two list
        /// </summary>
        public void LoadItems(IEntityItem parentEntity) {
            // Does nothing before LoadLeftPanel has created the left list.
            if (m_ctrlLeft == null) return;

            // Kept so ReloadItems can repeat this call.
            m_parentEntity = parentEntity;

            ((ISinglePanel)this.m_ctrlLeft).LoadItems(parentEntity, EntityRelationType.LeftList);
            // The left selection is emptied here, so the right panel below is loaded with a null
            // parent until the left panel raises a new selection.
            m_leftEntities = new IEntityItem[0];

            if (m_ctrlRight != null) ((ISinglePanel)this.m_ctrlRight).LoadItems(m_leftEntities.Length == 1 ? m_leftEntities[0] : null, m_rightPanelParentRelation);
        }

        //Reload saved parent-entity items
        public void ReloadItems() {
            // Does nothing before the first LoadItems.
            if (m_parentEntity != null)
                this.LoadItems(m_parentEntity);
        }

        //Reload all items
        public void SwitchItems(IEntityItem entity) {
            this._SwitchItems(entity);
        }

        //Keep parent entities unchanged and switch child items
        //Items might be null
        public void SelectItems(IEntityItem[] entities) {
            if (this.m_ctrlLeft == null) return;
            ((ISinglePanel)this.m_ctrlLeft).SelectItems(entities);
            
            // Applies the left handler's single-entity rule to the requested entities; null, empty
            // or several give null.
            if (this.m_ctrlRight != null) ((ISinglePanel)this.m_ctrlRight).LoadItems(entities != null && entities.Length == 1 ? entities[0] : null, m_rightPanelParentRelation);

            // The left list becomes the routing target, so FocusPanel below focuses it.
            m_lastFocusedPanel = (ISinglePanel)m_ctrlLeft;
            
            this.FocusPanel();
        }

        /// <summary>
        /// Routes to the last focused panel, else to the left one; the result is always true.
        /// </summary>
        public bool ClickItem(object itemTag) {
            if (m_lastFocusedPanel != null) m_lastFocusedPanel.ClickItem(itemTag);
            else ((ISinglePanel)m_ctrlLeft).ClickItem(itemTag);
            
            return true;
        }

        public void FocusPanel() {
            if (m_lastFocusedPanel == null) return;
            ((Control)m_lastFocusedPanel).Focus();
        }
        public void SetWidth() {
            // Asks the main shell, through the action framework, to apply its business relations
            // width setting with a false argument; this control does not change its own size here.
            PELDEBEX.Client.Framework.Actions.PerformAction("Main.Shell.Modules.frmMain", "Main.Shell.SupportedKeys.SetBusinessRelationsWidth", this, new PELDEBEX.Client.Framework.Main.Shell.EventArgs.SetBusinessRelationsWidthArgs(false));
        }

        public void RaiseItemStateChanged() {
            // Does nothing while no panel is the routing target.
            if (m_lastFocusedPanel == null) return;

            m_lastFocusedPanel.RaiseItemStateChanged();
        }

        public void RaiseSelectedEntitiesChanged() {
            // Same rule: no routing target means no event.
            if (m_lastFocusedPanel == null) return;

            m_lastFocusedPanel.RaiseSelectedEntitiesChanged();
        }

        /// <summary>
        /// Raised on selection changes in either list and when the right list gains focus.
        /// </summary>
        public event MultiEntityEventHandler SelectedEntitiesChanged;

        /// <summary>
        /// 2.7.0.1:
        /// sometimes we want to fire a double click event, but the only the panel that the double click happens will fire this event -_-b 
        /// here we create an event handler - DoubleClickEntity - but make it a general event handler
        /// </summary>
        public event MultiEntityEventHandler DoubleClickEntity;

        /// <summary>
        /// Jump to some entity.
        /// </summary>
        public event MultiEntityEventHandler JumpToEntity;

        /// <summary>
        /// Carries only the states from the last focused panel, filtered by
        /// ctrlHashPanel_ItemStateChanged.
        /// </summary>
        public event ItemStateEventHandler ItemStateChanged;

        /// <summary>
        /// Raised once per change of focused panel, because repeats from the same panel are
        /// ignored.
        /// </summary>
        public event MultiEntityEventHandler PanelReceiveFocus;

        #endregion

        /// <summary>
        /// Null until LoadLeftPanel runs.
        /// </summary>
        public ISinglePanel LeftPanel {
            get {
                return (ISinglePanel)m_ctrlLeft;
            }
        }

        /// <summary>
        /// Null before LoadRightPanel and again after each LoadLeftPanel.
        /// </summary>
        public ISinglePanel RightPanel {
            get {
                return (ISinglePanel)m_ctrlRight;
            }
        }
        
        
    }
}
