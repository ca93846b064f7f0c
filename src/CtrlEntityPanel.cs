/*
 * Each list is a check-box ListView whose rows carry their entities in Tag, so every event turns
 * the affected rows back into entities before raising. LoadItems fills the rows from a parent.
 * SelectItems sets the selection and stores the content type and item that later events carry.
 * Both set m_quiet while they change the list, so the ListView's own change events stay silent and
 * only a user's changes reach the handlers. Double-clicks and focus bypass m_quiet.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Main.BusinessPanel;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.Client.Entity
{
    /// <summary>
    /// This is the base class of the entity lists that CtrlHashPanel shows. It lists the entities
    /// of one type related to a parent in a ListView with check boxes and multi-select, and passes
    /// a user's selection, checks, double-clicks and focus on as ISinglePanel events.
    /// </summary>
    public class CtrlEntityPanel : UserControl, ISinglePanel
    {
        #region Fields

        private readonly ListView m_list;
        /// <summary>
        /// The parent from the last LoadItems; each event passes it on as its entity argument.
        /// </summary>
        private IEntityItem m_parent;
        /// <summary>
        /// Both stay null until the first SelectItems and are then passed with every event.
        /// </summary>
        private ItemType m_contentType;
        private Item m_item;
        // Set while the list is changed by code, so that only a user's changes raise events.
        private bool m_quiet;

        #endregion

        protected CtrlEntityPanel(EntityType type)
        {
            PanelEntityType = type;
            m_list = new ListView
            {
                CheckBoxes = true,
                MultiSelect = true,
                HideSelection = false,
                View = View.List,
                Dock = DockStyle.Fill
            };
            // Selection and check changes go through m_quiet; double-click and Enter are raised
            // whatever its state.
            m_list.SelectedIndexChanged += (s, e) => RaiseUnlessQuiet(SelectedEntitiesChanged, m_list.SelectedItems);
            m_list.ItemChecked += (s, e) => RaiseUnlessQuiet(CheckedEntitiesChangedEvent, m_list.CheckedItems);
            m_list.DoubleClick += (s, e) => Raise(DoubleClickEntity, m_list.SelectedItems);
            Enter += (s, e) => Raise(PanelReceiveFocus, m_list.SelectedItems);
            Controls.Add(m_list);
        }

        #region implement ISinglePanel

        public EntityType PanelEntityType { get; }

        public PanelLocation PanelLocation { get; set; }

        public event MultiEntityEventHandler SelectedEntitiesChanged;
        public event MultiEntityEventHandler CheckedEntitiesChangedEvent;
        public event MultiEntityEventHandler DoubleClickEntity;
        public event MultiEntityEventHandler PanelReceiveFocus;
        public event ItemStateEventHandler ItemStateChanged;

        public void LoadItems(IEntityItem parent, EntityRelationType relation = EntityRelationType.LeftList)
        {
            m_parent = parent;
            m_quiet = true;
            try
            {
                // Clearing first means a null parent, or one with no related entities of this
                // type, leaves an empty list.
                m_list.Items.Clear();
                if (parent != null)
                {
                    foreach (var entity in parent.GetRelatedItems(PanelEntityType, relation))
                    {
                        // The row's text comes from the entity's ToString(), and Tag keeps the
                        // entity for Raise and SelectItems.
                        m_list.Items.Add(new ListViewItem(entity.ToString()) { Tag = entity });
                    }
                }
            }
            finally
            {
                m_quiet = false;
            }
        }

        public void SelectItems(IList<IEntityItem> entities, ItemType contentType, Item item)
        {
            m_contentType = contentType;
            m_item = item;
            m_quiet = true;
            try
            {
                foreach (ListViewItem row in m_list.Items)
                {
                    // Rows are matched by the list's Contains, so an entity that is not shown is
                    // ignored, and a null list deselects every row.
                    row.Selected = entities != null && entities.Contains((IEntityItem)row.Tag);
                }
            }
            finally
            {
                m_quiet = false;
            }
        }

        /// <summary>
        /// Selects the row of that entity alone and raises SelectedEntitiesChanged, as a user's
        /// click on it does.
        /// </summary>
        public void ClickItem(object itemTag)
        {
            // An itemTag that is not an IEntityItem becomes null in the list, matches no row, and
            // leaves nothing selected; SelectedEntitiesChanged is still raised, with an empty
            // list.
            SelectItems(new List<IEntityItem> { itemTag as IEntityItem }, m_contentType, m_item);
            RaiseSelectedEntitiesChanged();
        }

        public void RaiseItemStateChanged()
        {
            // Open is true only for exactly one selected row; zero or two selected rows give
            // false.
            var states = new Dictionary<ItemButtonType, bool>
            {
                { ItemButtonType.Open, m_list.SelectedItems.Count == 1 }
            };
            ItemStateChanged?.Invoke(this, this, states);
        }

        public void RaiseSelectedEntitiesChanged()
        {
            Raise(SelectedEntitiesChanged, m_list.SelectedItems);
        }

        #endregion

        #region Raise

        private void RaiseUnlessQuiet(MultiEntityEventHandler handler, IEnumerable rows)
        {
            if (!m_quiet)
            {
                Raise(handler, rows);
            }
        }

        private void Raise(MultiEntityEventHandler handler, IEnumerable rows)
        {
            // Each row's Tag is cast back to the entity set in LoadItems, and the handler receives
            // a new list, not the ListView's collection.
            var entities = rows.Cast<ListViewItem>().Select(row => (IEntityItem)row.Tag).ToList();
            handler?.Invoke(this, this, entities, m_parent, m_contentType, m_item);
        }

        #endregion
    }

    public class CtrlCategoryPanel : CtrlEntityPanel
    {
        public CtrlCategoryPanel(IMultiPanel owner) : base(EntityType.Category)
        {
        }
    }

    public class CtrlCompanyPanel : CtrlEntityPanel
    {
        public CtrlCompanyPanel(IMultiPanel owner) : base(EntityType.Company)
        {
        }
    }

    public class CtrlContactPanel : CtrlEntityPanel
    {
        public CtrlContactPanel(IMultiPanel owner) : base(EntityType.Contact)
        {
        }
    }

    public class CtrlProjectPanel : CtrlEntityPanel
    {
        public CtrlProjectPanel(IMultiPanel owner) : base(EntityType.Project)
        {
        }
    }
}
