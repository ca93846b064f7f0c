/*
 * Hosts two entity list panels side by side in a DevExpress splitter and presents them to the rest
 * of the client as one IMultiPanel. LoadLeftPanel and LoadRightPanel choose panel instances by
 * EntityType and reuse detached panels from a cache. When exactly one entity is selected on the
 * left, it becomes the parent record whose related items the right panel loads. Events from both
 * panels are re-raised with this control as sender. m_selectedHandlerPanel records which panel is
 * active, and that decides where clicks, focus and item-state updates go. LoadItems and
 * SelectItems do nothing until LoadLeftPanel has placed a left panel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Main.BusinessPanel;
using PELDEBEX.Client.Framework.Main.Shell.EventArgs;
using PELDEBEX.ServerCluster.Object;
using EventArgs = System.EventArgs;

namespace PELDEBEX.Client.Entity
{
    // This is the base class of hash panel
    // It contains two panels side by side in a splitter
    public class CtrlHashPanel : UserControl, IMultiPanel
    {
        #region Fields

        /// <summary>
        /// Set on the first WM_PAINT so FullyPainted is raised only once per instance.
        /// </summary>
        private bool m_painted;
        /// <summary>
        /// The active one of the two panels. ClickItem, FocusPanel, IfVisible and the Raise methods
        /// go to it, and only its ItemStateChanged is passed on. It is null until a panel reports
        /// state, gains focus or selects, and again after the panel it names is released.
        /// </summary>
        private ISinglePanel m_selectedHandlerPanel;
        /// <summary>
        /// Set by a right-panel double-click and cleared by the next left focus event, which it
        /// swallows.
        /// </summary>
        private bool m_skipNextLeftFocus;
        /// <summary>
        /// Relation last given to LoadRightPanel; it is reused whenever the right panel reloads
        /// after the left selection changes.
        /// </summary>
        private EntityRelationType _parentRelationType;
        private readonly ITabPanel m_Parent;
        /// <summary>
        /// Parent last passed to LoadItems, kept so that ReloadItems can repeat the load.
        /// </summary>
        private IEntityItem _currParent;
        /// <summary>
        /// Current left selection. If it holds exactly one entity, that entity is the right panel's
        /// parent; any other count gives the right panel null.
        /// </summary>
        private IList<IEntityItem> _selectedEntities;
        /// <summary>
        /// Panels taken out of the splitter but kept for reuse by GetPanel. While cached they are
        /// not in the control tree.
        /// </summary>
        private readonly IList<ISinglePanel> m_panels;
        private ISinglePanel m_currLeftPanel;
        private ISinglePanel m_currRightPanel;
        private readonly bool _IsProject;

        /// <summary>
        /// Backing delegates for the events at the end of the class, which add and remove handlers
        /// through custom accessors.
        /// </summary>
        private MultiEntityEventHandler _SelectedEntitiesChanged;
        private MultiEntityEventHandler _CheckedEntitiesChangedEvent;
        private MultiEntityEventHandler _DoubleClickEntity;
        private MultiEntityEventHandler _JumpToEntity;
        private ItemStateEventHandler _ItemStateChanged;
        private MultiEntityEventHandler _PanelReceiveFocus;

        /// <summary>
        /// This constructor leaves m_Parent unset and does not enable drop; the protected
        /// constructor that takes an ITabPanel does both.
        /// </summary>
        public CtrlHashPanel()
        {
            InitializeComponent();
            _selectedEntities = new List<IEntityItem>();
            m_panels = new List<ISinglePanel>();
        }

        #region panel loaded

        public event EventHandler FullyPainted;

        // This allows a winform to get notified when the window is fully painted.
        protected override void WndProc(ref Message m)
        {
            // The base handler runs first, so FullyPainted listeners are called after the paint
            // message has been processed.
            base.WndProc(ref m);

            if (m.Msg == 15) // Windows message enum, 15 == WM_PAINT
            {
                if (m_painted == false)
                {
                    m_painted = true;
                    // Handlers receive null as the event args, not EventArgs.Empty.
                    FullyPainted?.Invoke(this, null);
                }
            }
        }

        #endregion

        #region Visual Editor

        // Required designer variable.
        private DevExpress.XtraEditors.SplitContainerControl m_splitter;

        private void InitializeComponent()
        {
            this.m_splitter = new DevExpress.XtraEditors.SplitContainerControl();
            ((System.ComponentModel.ISupportInitialize)(this.m_splitter)).BeginInit();
            this.m_splitter.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_splitter
            // 
            this.m_splitter.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.m_splitter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_splitter.Location = new System.Drawing.Point(0, 0);
            this.m_splitter.Name = "m_splitter";
            this.m_splitter.Size = new System.Drawing.Size(400, 360);
            this.m_splitter.TabIndex = 2;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.m_splitter);
            this.Font = new System.Drawing.Font("微软雅黑", 8F);
            this.Name = "CtrlHashPanel";
            this.Size = new System.Drawing.Size(400, 360);
            ((System.ComponentModel.ISupportInitialize)(this.m_splitter)).EndInit();
            this.m_splitter.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Cached panels are outside the control tree, so they are disposed here with the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The current left and right panels sit inside the splitter, and base.Dispose disposes
            // them through the control tree.
            if (disposing)
            {
                foreach (var panel in m_panels)
                {
                    ((Control)panel).Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        protected CtrlHashPanel(ITabPanel parent)
        {
            InitializeComponent();
            _selectedEntities = new List<IEntityItem>();
            m_panels = new List<ISinglePanel>();
            m_Parent = parent;
            InitOther();
        }

        #endregion


        #region Init

        private void InitOther()
        {
            AllowDrop = true;
        }
        #endregion

        #region Variables

        public ISinglePanel LeftPanel
        {
            get { return m_currLeftPanel; }
        }

        public ISinglePanel RightPanel
        {
            get { return m_currRightPanel; }
        }

        #endregion

        #region Load Inner Panel

        /// <summary>
        /// Looks for a cached panel of the requested type before building a new one. A match is
        /// removed from the cache, so no instance is both cached and shown. If two Company panels
        /// are cached, the one cached first is returned.
        /// </summary>
        private Control GetPanel(EntityType e)
        {
            for (var i = 0; i < m_panels.Count; i++)
            {
                var panel = m_panels[i];
                if (panel.PanelEntityType == e)
                {
                    m_panels.RemoveAt(i);
                    return (Control)panel;
                }
            }
            // Newly built panels get this control as their owner.
            switch (e)
            {
                case EntityType.Category:
                    return new CtrlCategoryPanel(this);
                case EntityType.Company:
                    return new CtrlCompanyPanel(this);
                case EntityType.Contact:
                    return new CtrlContactPanel(this);
                case EntityType.Project:
                    return new CtrlProjectPanel(this);
                // Types without a case here give null.
                default:
                    return null;
            }
        }


        protected void ShowRightPanel(bool ifShow)
        {
            // Showing Panel1 alone hides the right panel without releasing it; its handlers and
            // loaded contents stay in place.
            m_splitter.PanelVisibility = ifShow ? DevExpress.XtraEditors.SplitPanelVisibility.Both : DevExpress.XtraEditors.SplitPanelVisibility.Panel1;
        }

        protected void LoadLeftPanel(EntityType type)
        {
            // SuspendLayout is paired with the ResumeLayout in finally, so layout resumes even on
            // the early return or on an exception.
            SuspendLayout();
            try
            {
                // Asking for the type already shown keeps the left panel, the selection and the
                // right panel untouched.
                if (m_currLeftPanel != null && m_currLeftPanel.PanelEntityType == type)
                {
                    return;
                }
                //Remove handlers
                if (m_currLeftPanel != null)
                {
                    m_currLeftPanel.SelectedEntitiesChanged -= _PanelSelectedItemsChanged;
                    m_currLeftPanel.CheckedEntitiesChangedEvent -= _CheckedEntitiesChanged;
                    m_currLeftPanel.DoubleClickEntity -= _DoubleEntityClicked;
                    m_currLeftPanel.PanelReceiveFocus -= _LeftPanelReceiveFocus;
                    m_currLeftPanel.ItemStateChanged -= _PanelItemStateChanged;

                    // Focus moves to the splitter half before the removal, so the focused control
                    // is not the one leaving the tree.
                    if (((Control)m_currLeftPanel).Focused)
                    {
                        m_splitter.Panel1.Focus();
                    }

                    m_splitter.Panel1.Controls.Remove((Control)m_currLeftPanel);
                    // The panel goes to the cache with whatever items it had loaded, ready for
                    // reuse by GetPanel.
                    m_panels.Add(m_currLeftPanel);
                }

                // The right panel is also let go and cached. Its contents depend on the left
                // selection, which is about to be lost; the next LoadRightPanel builds it again.
                if (m_currRightPanel != null)
                {
                    ReleaseRightPanel();
                }
                // Neither list that was let go stays active; the new lists take that role as in
                // a fresh control.
                m_selectedHandlerPanel = null;

                // GetPanel may hand back a cached instance still showing earlier items. LoadItems
                // is not called here, so the content refreshes only on the next LoadItems.
                m_currLeftPanel = (ISinglePanel)GetPanel(type);
                m_currLeftPanel.PanelLocation = PanelLocation.TopLeft;
                ((Control)m_currLeftPanel).Dock = DockStyle.Fill;
                m_splitter.Panel1.Controls.Add((Control)m_currLeftPanel);

                //Add handlers
                m_currLeftPanel.SelectedEntitiesChanged += _PanelSelectedItemsChanged;
                m_currLeftPanel.CheckedEntitiesChangedEvent += _CheckedEntitiesChanged;
                m_currLeftPanel.DoubleClickEntity += _DoubleEntityClicked;
                m_currLeftPanel.PanelReceiveFocus += _LeftPanelReceiveFocus;
                m_currLeftPanel.ItemStateChanged += _PanelItemStateChanged;
                // With the selection reset, a later LoadRightPanel gives the right panel a null
                // parent until the new left list reports a selection.
                _selectedEntities = new List<IEntityItem>();
            }
            finally
            {
                ResumeLayout(true);
            }
        }

        /// <summary>
        /// The right panel shows records related to the single left selection. It is rebuilt only
        /// when either the type or the relation changes, or after LoadLeftPanel has let it go. The
        /// same type with a different relation still reloads.
        /// </summary>
        protected void LoadRightPanel(EntityType type, EntityRelationType parentRelation)
        {
            SuspendLayout();
            try
            {
                if (m_currRightPanel != null &&
                    m_currRightPanel.PanelEntityType == type &&
                    _parentRelationType == parentRelation)
                {
                    return;
                }
                if (m_currRightPanel != null)
                {
                    ReleaseRightPanel();
                }

                m_currRightPanel = (ISinglePanel)GetPanel(type);
                m_currRightPanel.PanelLocation = PanelLocation.BottomLeft;
                ((Control)m_currRightPanel).Dock = DockStyle.Fill;
                m_splitter.Panel2.Controls.Add((Control)m_currRightPanel);

                //Add handlers
                m_currRightPanel.SelectedEntitiesChanged += _RightPanelSelectedItemsChanged;
                m_currRightPanel.CheckedEntitiesChangedEvent += _RightCheckedEntitiesChanged;
                m_currRightPanel.DoubleClickEntity += _RightDoubleEntityClicked;
                m_currRightPanel.PanelReceiveFocus += _RightPanelReceiveFocus;
                // Item-state events from both panels share one handler, which filters them by the
                // active panel.
                m_currRightPanel.ItemStateChanged += _PanelItemStateChanged;

                //Load items
                m_currRightPanel.LoadItems(
                    _selectedEntities.Count == 1 ? _selectedEntities[0] : null,
                    parentRelation);
                // The relation is stored only after LoadItems returns, so the early-return check
                // compares against the relation actually loaded. Example: with left selection {A},
                // the call is LoadItems(A, relation); with two or no selected entities, it is
                // LoadItems(null, relation).
                _parentRelationType = parentRelation;
            }
            finally
            {
                ResumeLayout(true);
            }
        }

        /// <summary>
        /// This takes the right panel out of the splitter into the cache with its handlers
        /// removed, so that it is no longer the current or the active panel.
        /// </summary>
        private void ReleaseRightPanel()
        {
            // Requires a current right panel; both callers check for one. Clearing the active
            // panel first keeps it from naming a cached panel; while it is null, the next panel
            // that reports item state becomes active.
            if (m_selectedHandlerPanel == m_currRightPanel)
            {
                m_selectedHandlerPanel = null;
            }
            //Remove handlers
            m_currRightPanel.SelectedEntitiesChanged -= _RightPanelSelectedItemsChanged;
            m_currRightPanel.CheckedEntitiesChangedEvent -= _RightCheckedEntitiesChanged;
            m_currRightPanel.DoubleClickEntity -= _RightDoubleEntityClicked;
            m_currRightPanel.PanelReceiveFocus -= _RightPanelReceiveFocus;
            m_currRightPanel.ItemStateChanged -= _PanelItemStateChanged;

            if (((Control)m_currRightPanel).Focused)
            {
                m_splitter.Panel2.Focus();
            }

            m_splitter.Panel2.Controls.Remove((Control)m_currRightPanel);
            m_panels.Add(m_currRightPanel);
            // Null makes the next LoadRightPanel build a panel again, and makes left selection
            // changes skip the right reload.
            m_currRightPanel = null;
        }
        #endregion

        #region Event Handlers

        #region Handlers

        #region From Left-Right to Parent

        private void _CheckedEntitiesChanged(object sender, ISinglePanel sourcePanel, IList<IEntityItem> entities,
            IEntityItem entity, ItemType contentType, Item item)
        {
            // Checked changes from the left are passed on with this control as sender. The right
            // does the same through _RightCheckedEntitiesChanged, so subscribers see one event
            // from both panels.
            _CheckedEntitiesChangedEvent?.Invoke(this, sourcePanel, entities, entity, contentType, item);
        }

        private void _PanelSelectedItemsChanged(object sender, ISinglePanel sourcePanel, IList<IEntityItem> entities,
            IEntityItem entity, ItemType contentType, Item item)
        {
            // The list object itself is stored. Example: selecting A alone loads the right panel
            // with A as parent; selecting A and B, or clearing the selection, loads it with null.
            _selectedEntities = entities;
            // Making the sender active here means its item-state events are forwarded from now on.
            m_selectedHandlerPanel = (ISinglePanel)sender;
            m_currRightPanel?.LoadItems(
                _selectedEntities.Count == 1 ? _selectedEntities[0] : null,
                _parentRelationType);
            _SelectedEntitiesChanged?.Invoke(this, sourcePanel, entities, entity, contentType, item);
        }

        private void _DoubleEntityClicked(object sender, ISinglePanel sourcePanel, IList<IEntityItem> entities,
            IEntityItem entity, ItemType contentType, Item item)
        {
            // Subscribers get null in place of the item.
            _DoubleClickEntity?.Invoke(this, sourcePanel, entities, entity, contentType, null);
        }

        private void _LeftPanelReceiveFocus(object sender, ISinglePanel sourcePanel, IList<IEntityItem> entities,
            IEntityItem entity, ItemType contentType, Item item)
        {
            // m_skipNextLeftFocus is set by a double-click in the right panel. The next left focus
            // event that follows it is swallowed once, so it does not clear the right selection or
            // take over the active panel.
            if (m_skipNextLeftFocus)
            {
                m_skipNextLeftFocus = false;
                return;
            }
            // If the left panel is already active, nothing changes and no state is re-raised.
            if (m_selectedHandlerPanel == sender)
            {
                return;
            }
            m_selectedHandlerPanel = (ISinglePanel)sender;
            // Clears the right panel's selection, so it shows no chosen item while the left panel
            // is active.
            m_currRightPanel?.SelectItems(null, contentType, null);

            // The re-raised event reaches _PanelItemStateChanged, which forwards it now that the
            // left panel is active, so listeners get the left panel's button states.
            m_currLeftPanel.RaiseItemStateChanged();
            _PanelReceiveFocus?.Invoke(this, sourcePanel, entities, entity, contentType, null);
        }

        #endregion

        #region From Right to Parent

        private void _RightCheckedEntitiesChanged(object sender, ISinglePanel sourcePanel, IList<IEntityItem> entities,
            IEntityItem entity, ItemType contentType, Item item)
        {
            _CheckedEntitiesChangedEvent?.Invoke(this, sourcePanel, entities, entity, contentType, item);
        }

        private void _RightPanelSelectedItemsChanged(object sender, ISinglePanel sourcePanel, IList<IEntityItem> entities,
            IEntityItem entity, ItemType contentType, Item item)
        {
            // A right selection leaves _selectedEntities alone and reloads nothing; it only makes
            // the right panel active and passes the event on.
            m_selectedHandlerPanel = (ISinglePanel)sender;
            _SelectedEntitiesChanged?.Invoke(this, sourcePanel, entities, entity, contentType, item);
        }

        private void _RightDoubleEntityClicked(object sender, ISinglePanel sourcePanel, IList<IEntityItem> entities,
            IEntityItem entity, ItemType contentType, Item item)
        {
            // The flag is set before either event, so a left focus event raised while subscribers
            // handle the jump is swallowed.
            m_skipNextLeftFocus = true;
            // JumpToEntity is raised before DoubleClickEntity, and both carry a null item.
            _JumpToEntity?.Invoke(this, sourcePanel, entities, entity, contentType, null);
            _DoubleClickEntity?.Invoke(this, sourcePanel, entities, entity, contentType, null);
        }

        private void _RightPanelReceiveFocus(object sender, ISinglePanel sourcePanel, IList<IEntityItem> entities,
            IEntityItem entity, ItemType contentType, Item item)
        {
            // If the right panel is already active, the focus event is ignored.
            if (m_selectedHandlerPanel == sender)
            {
                return;
            }
            m_selectedHandlerPanel = (ISinglePanel)sender;

            // Unlike the left focus handler, this keeps the other panel's selection and passes the
            // item on.
            m_currRightPanel.RaiseItemStateChanged();
            _PanelReceiveFocus?.Invoke(this, sourcePanel, entities, entity, contentType, item);
        }
        #endregion

        private void _PanelItemStateChanged(object sender, ISinglePanel sourcePanel, IDictionary<ItemButtonType, bool> stateItems)
        {
            // With no active panel, the first panel to report state becomes active, for example
            // just after LoadLeftPanel has cleared it.
            if (m_selectedHandlerPanel == null)
            {
                m_selectedHandlerPanel = (ISinglePanel)sender;
            }
            // Reports from the inactive panel are dropped, so listeners only see the state of the
            // active panel.
            if (m_selectedHandlerPanel == sender)
            {
                _ItemStateChanged?.Invoke(this, sourcePanel, stateItems);
            }
        }

        #endregion

        #endregion

        #region Hash Bar layouts

        protected override void OnResize(EventArgs e)
        {
            // Keeps the split centred. A width of 400 puts the splitter at 200; odd widths round
            // down, so 401 also gives 200.
            m_splitter.SplitterPosition = ClientSize.Width / 2;
            base.OnResize(e);
        }
        #endregion

        #region EntityItem Customer

        /// <summary>
        /// Hook for subclasses that does nothing here; SwitchItems only calls it.
        /// </summary>
        protected virtual void _SwitchItems(IEntityItem entity)
        {
        }

        #endregion

        #region implement IMultiPanel

        /// <summary>
        /// Default value; subclasses can override it.
        /// </summary>
        public virtual EntityType PanelEntityType
        {
            get { return EntityType.Category; }
        }

        /// <summary>
        /// True only when the panel is the active one and the owning tab reports this control
        /// visible. A null panel gives false.
        /// </summary>
        public bool IfVisible(ISinglePanel panel)
        {
            if (panel == null)
            {
                return false;
            }
            if (!m_Parent.ifVisible(this))
            {
                return false;
            }
            return m_selectedHandlerPanel == panel;
        }

        public void LoadItems(IEntityItem parentEntity)
        {
            // Without a left panel the call is ignored, and the parent is not stored either.
            if (m_currLeftPanel == null)
            {
                return;
            }
            _currParent = parentEntity;
            m_currLeftPanel.LoadItems(parentEntity);
            // Because the selection has just been emptied, the right panel always gets a null
            // parent here. It stays empty until the left panel reports a single selection.
            _selectedEntities = new List<IEntityItem>();
            m_currRightPanel?.LoadItems(
                _selectedEntities.Count == 1 ? _selectedEntities[0] : null,
                _parentRelationType);
        }

        public void ReloadItems()
        {
            // Does nothing until LoadItems has stored a parent.
            if (_currParent != null)
            {
                LoadItems(_currParent);
            }
        }

        public void SwitchItems(IEntityItem entity)
        {
            _SwitchItems(entity);
        }

        public void SelectItems(IList<IEntityItem> entities, ItemType contentType, Item item)
        {
            if (m_currLeftPanel == null)
            {
                return;
            }
            m_currLeftPanel.SelectItems(entities, contentType, item);
            // The right panel reloads from the list passed in; this method does not set
            // _selectedEntities itself.
            m_currRightPanel?.LoadItems(entities.Count == 1 ? entities[0] : null, _parentRelationType);
            // The left panel becomes active and takes focus, even if the right panel was active
            // before.
            m_selectedHandlerPanel = m_currLeftPanel;
            FocusPanel();
        }

        public bool ClickItem(object itemTag)
        {
            // Falls back to the left panel when no panel is active. The method always returns
            // true.
            if (m_selectedHandlerPanel != null)
            {
                m_selectedHandlerPanel.ClickItem(itemTag);
            }
            else
            {
                m_currLeftPanel.ClickItem(itemTag);
            }
            return true;
        }

        /// <summary>
        /// Focuses the active panel; nothing happens when no panel is active.
        /// </summary>
        public void FocusPanel()
        {
            ((Control)m_selectedHandlerPanel)?.Focus();
        }

        #endregion

        #region Set Width Controller

        public void SetWidth()
        {
            // Broadcasts the global relations-changed action with this control as sender and
            // _IsProject in the arguments.
            Actions.PerformAction(ActionID.Business_Relations_Changed, ActionLevel.Global, this,
                new SetBusinessRelationsWidthArgs(_IsProject));
        }

        #endregion

        #region Panel states handling

        public void RaiseItemStateChanged()
        {
            // Asks the active panel to re-raise its state. The event comes back through
            // _PanelItemStateChanged and is forwarded because the sender is active. Nothing
            // happens when no panel is active.
            m_selectedHandlerPanel?.RaiseItemStateChanged();
        }
        public void RaiseSelectedEntitiesChanged()
        {
            // Asks the active panel to re-raise its selection. A left panel's event goes through
            // _PanelSelectedItemsChanged and reloads the right panel.
            m_selectedHandlerPanel?.RaiseSelectedEntitiesChanged();
        }
        #endregion

        #region PanelEvents
        public event MultiEntityEventHandler SelectedEntitiesChanged
        {
            add
            {
                // Reads the delegate, builds the combined delegate and swaps it in with
                // CompareExchange. If another thread changed the field in between, the loop
                // retries with the newer value, so no subscription is lost.
                MultiEntityEventHandler previousHandler;
                MultiEntityEventHandler currentHandler = _SelectedEntitiesChanged;
                do
                {
                    previousHandler = currentHandler;
                    var combinedHandler = (MultiEntityEventHandler)Delegate.Combine(previousHandler, value);
                    currentHandler =
                        System.Threading.Interlocked.CompareExchange(ref _SelectedEntitiesChanged,
                            combinedHandler, previousHandler);
                } while (currentHandler != previousHandler);
            }
            remove
            {
                MultiEntityEventHandler previousHandler;
                MultiEntityEventHandler currentHandler = _SelectedEntitiesChanged;
                do
                {
                    previousHandler = currentHandler;
                    // Delegate.Remove drops the last matching occurrence of the handler; removing
                    // a handler that is not subscribed leaves the list unchanged.
                    var combinedHandler = (MultiEntityEventHandler)Delegate.Remove(previousHandler, value);
                    currentHandler =
                        System.Threading.Interlocked.CompareExchange(ref _SelectedEntitiesChanged,
                            combinedHandler, previousHandler);
                } while (currentHandler != previousHandler);
            }
        }

        public event MultiEntityEventHandler CheckedEntitiesChangedEvent
        {
            add
            {
                // Uses the same retry loop as SelectedEntitiesChanged, applied to the
                // checked-entities delegate.
                MultiEntityEventHandler previousHandler;
                MultiEntityEventHandler currentHandler = _CheckedEntitiesChangedEvent;
                do
                {
                    previousHandler = currentHandler;
                    var combinedHandler = (MultiEntityEventHandler)Delegate.Combine(previousHandler, value);
                    currentHandler =
                        System.Threading.Interlocked.CompareExchange(ref _CheckedEntitiesChangedEvent,
                            combinedHandler, previousHandler);
                } while (currentHandler != previousHandler);
            }
            remove
            {
                MultiEntityEventHandler previousHandler;
                MultiEntityEventHandler currentHandler = _CheckedEntitiesChangedEvent;
                do
                {
                    previousHandler = currentHandler;
                    var combinedHandler = (MultiEntityEventHandler)Delegate.Remove(previousHandler, value);
                    currentHandler =
                        System.Threading.Interlocked.CompareExchange(ref _CheckedEntitiesChangedEvent,
                            combinedHandler, previousHandler);
                } while (currentHandler != previousHandler);
            }
        }

        public event MultiEntityEventHandler DoubleClickEntity
        {
            add
            {
                // Both panels feed this event, and the right panel raises it after JumpToEntity.
                MultiEntityEventHandler previousHandler;
                MultiEntityEventHandler currentHandler = _DoubleClickEntity;
                do
                {
                    previousHandler = currentHandler;
                    var combinedHandler = (MultiEntityEventHandler)Delegate.Combine(previousHandler, value);
                    currentHandler =
                        System.Threading.Interlocked.CompareExchange(ref _DoubleClickEntity,
                            combinedHandler, previousHandler);
                } while (currentHandler != previousHandler);
            }
            remove
            {
                MultiEntityEventHandler previousHandler;
                MultiEntityEventHandler currentHandler = _DoubleClickEntity;
                do
                {
                    previousHandler = currentHandler;
                    var combinedHandler = (MultiEntityEventHandler)Delegate.Remove(previousHandler, value);
                    currentHandler =
                        System.Threading.Interlocked.CompareExchange(ref _DoubleClickEntity,
                            combinedHandler, previousHandler);
                } while (currentHandler != previousHandler);
            }
        }

        public event MultiEntityEventHandler JumpToEntity
        {
            add
            {
                // Only a double-click in the right panel raises this event.
                MultiEntityEventHandler previousHandler;
                MultiEntityEventHandler currentHandler = _JumpToEntity;
                do
                {
                    previousHandler = currentHandler;
                    var combinedHandler = (MultiEntityEventHandler)Delegate.Combine(previousHandler, value);
                    currentHandler =
                        System.Threading.Interlocked.CompareExchange(ref _JumpToEntity,
                            combinedHandler, previousHandler);
                } while (currentHandler != previousHandler);
            }
            remove
            {
                MultiEntityEventHandler previousHandler;
                MultiEntityEventHandler currentHandler = _JumpToEntity;
                do
                {
                    previousHandler = currentHandler;
                    var combinedHandler = (MultiEntityEventHandler)Delegate.Remove(previousHandler, value);
                    currentHandler =
                        System.Threading.Interlocked.CompareExchange(ref _JumpToEntity,
                            combinedHandler, previousHandler);
                } while (currentHandler != previousHandler);
            }
        }

        public event ItemStateEventHandler ItemStateChanged
        {
            add
            {
                // Uses the same retry loop; subscribers only hear item states from the active
                // panel.
                ItemStateEventHandler previousHandler;
                ItemStateEventHandler currentHandler = _ItemStateChanged;
                do
                {
                    previousHandler = currentHandler;
                    var combinedHandler = (ItemStateEventHandler)Delegate.Combine(previousHandler, value);
                    currentHandler =
                        System.Threading.Interlocked.CompareExchange(ref _ItemStateChanged,
                            combinedHandler, previousHandler);
                } while (currentHandler != previousHandler);
            }
            remove
            {
                ItemStateEventHandler previousHandler;
                ItemStateEventHandler currentHandler = _ItemStateChanged;
                do
                {
                    previousHandler = currentHandler;
                    var combinedHandler = (ItemStateEventHandler)Delegate.Remove(previousHandler, value);
                    currentHandler =
                        System.Threading.Interlocked.CompareExchange(ref _ItemStateChanged,
                            combinedHandler, previousHandler);
                } while (currentHandler != previousHandler);
            }
        }

        public event MultiEntityEventHandler PanelReceiveFocus
        {
            add
            {
                // Raised only when focus moves a panel into the active role, not on every focus
                // event.
                MultiEntityEventHandler previousHandler;
                MultiEntityEventHandler currentHandler = _PanelReceiveFocus;
                do
                {
                    previousHandler = currentHandler;
                    var combinedHandler = (MultiEntityEventHandler)Delegate.Combine(previousHandler, value);
                    currentHandler =
                        System.Threading.Interlocked.CompareExchange(ref _PanelReceiveFocus,
                            combinedHandler, previousHandler);
                } while (currentHandler != previousHandler);
            }
            remove
            {
                MultiEntityEventHandler previousHandler;
                MultiEntityEventHandler currentHandler = _PanelReceiveFocus;
                do
                {
                    previousHandler = currentHandler;
                    var combinedHandler = (MultiEntityEventHandler)Delegate.Remove(previousHandler, value);
                    currentHandler =
                        System.Threading.Interlocked.CompareExchange(ref _PanelReceiveFocus,
                            combinedHandler, previousHandler);
                } while (currentHandler != previousHandler);
            }
        }
        #endregion
    }
}
