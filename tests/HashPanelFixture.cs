/*
 * Sets up each test with a real form hosting a TestHashPanel and records what the panel raises as
 * strings in Heard. TestEntity stores related entities in lists created on first request and
 * returns those same lists. A test can therefore add to them after loading and see the change on
 * the next load. The fixture constructor builds the data, shows the form, loads the panel and only
 * then subscribes, so nothing raised during setup reaches Heard. The helpers reach into each
 * list's ListView to select, focus and double-click rows as a user would, and to read what is
 * shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Main.BusinessPanel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PELDEBEX.Client.Entity.Tests
{
    #region The caller's part

    internal class TestEntity : IEntityItem
    {
        private readonly string m_name;
        private readonly Dictionary<string, List<IEntityItem>> m_related = new Dictionary<string, List<IEntityItem>>();

        public TestEntity(string name)
        {
            m_name = name;
        }

        public List<IEntityItem> Related(EntityType type, EntityRelationType relation)
        {
            List<IEntityItem> items;
            // The key joins type and relation, e.g. "Contact/Related", so each pair has its own
            // list.
            if (!m_related.TryGetValue(type + "/" + relation, out items))
            {
                items = new List<IEntityItem>();
                // Stored before returning, so later calls hand back the same list the caller
                // filled.
                m_related[type + "/" + relation] = items;
            }
            return items;
        }

        public IList<IEntityItem> GetRelatedItems(EntityType type, EntityRelationType relation)
        {
            // Returns the live list, so entities added later show up on the next load or reload.
            return Related(type, relation);
        }

        public override string ToString()
        {
            return m_name;
        }
    }

    internal class TestTab : Form, ITabPanel
    {
        public bool ShowsPanel = true;

        public bool ifVisible(IMultiPanel panel)
        {
            // ShowsPanel lets a test make the tab report its panel as hidden, whatever the panel's
            // own state.
            return ShowsPanel;
        }
    }

    /// <summary>
    /// Companies on the left, their contacts on the right; SwitchItems shows projects on the left.
    /// </summary>
    internal class TestHashPanel : CtrlHashPanel
    {
        public TestHashPanel(ITabPanel tab) : base(tab)
        {
            ShowLists(EntityType.Company, EntityType.Contact);
        }

        public void ShowLists(EntityType left, EntityType right)
        {
            LoadLeftPanel(left);
            LoadRightPanel(right, EntityRelationType.Related);
        }

        public void ShowLeft(EntityType left)
        {
            LoadLeftPanel(left);
        }

        public void ShowRight(bool show)
        {
            ShowRightPanel(show);
        }

        /// <summary>
        /// SwitchItems on this panel changes the left list to projects, keeps contacts on the
        /// right, and loads the entity into the new lists.
        /// </summary>
        protected override void _SwitchItems(IEntityItem entity)
        {
            ShowLists(EntityType.Project, EntityType.Contact);
            LoadItems(entity);
        }
    }

    #endregion

    /// <summary>
    /// Shows a TestHashPanel docked in a TestTab and loads it with Parent, whose companies are A
    /// and B; A has the contacts a1 and a2, B the contact b1. Heard records the panel's events.
    /// </summary>
    public abstract class HashPanelFixture : IDisposable
    {
        internal readonly TestEntity Parent = new TestEntity("Parent");
        internal readonly TestEntity A = new TestEntity("A");
        internal readonly TestEntity B = new TestEntity("B");
        internal readonly TestTab Tab = new TestTab { Width = 600, Height = 400 };
        internal readonly TestHashPanel Hash;
        internal readonly List<string> Heard = new List<string>();

        protected HashPanelFixture()
        {
            Parent.Related(EntityType.Company, EntityRelationType.LeftList).AddRange(new[] { A, B });
            // Z is related to Parent only as Related, so a left list that showed it would have
            // asked for the wrong relation.
            Parent.Related(EntityType.Company, EntityRelationType.Related).Add(new TestEntity("Z"));
            A.Related(EntityType.Contact, EntityRelationType.Related).AddRange(new[] { new TestEntity("a1"), new TestEntity("a2") });
            B.Related(EntityType.Contact, EntityRelationType.Related).Add(new TestEntity("b1"));
            Hash = new TestHashPanel(Tab) { Dock = DockStyle.Fill };
            Tab.Controls.Add(Hash);
            Tab.Show();
            // Loading after Show means the lists already have handles. DoEvents lets pending
            // messages run before Listen, so they are not recorded.
            Hash.LoadItems(Parent);
            Application.DoEvents();
            Listen(Hash);
        }

        public void Dispose()
        {
            Tab.Dispose();
        }

        internal void Listen(CtrlHashPanel hash)
        {
            hash.SelectedEntitiesChanged += (s, p, list, e, c, i) => Hear("SelectedEntitiesChanged", hash, p, list, i);
            hash.CheckedEntitiesChangedEvent += (s, p, list, e, c, i) => Hear("CheckedEntitiesChangedEvent", hash, p, list, i);
            hash.DoubleClickEntity += (s, p, list, e, c, i) => Hear("DoubleClickEntity", hash, p, list, i);
            hash.JumpToEntity += (s, p, list, e, c, i) => Hear("JumpToEntity", hash, p, list, i);
            hash.PanelReceiveFocus += (s, p, list, e, c, i) => Hear("PanelReceiveFocus", hash, p, list, i);
            hash.ItemStateChanged += (s, p, states) =>
                Heard.Add("ItemStateChanged " + Side(hash, p) + ": Open=" + states[ItemButtonType.Open]);
        }

        private void Hear(string name, CtrlHashPanel hash, ISinglePanel panel, IList<IEntityItem> entities, object item)
        {
            // A non-null item argument adds " +item", so tests can tell whether the host's item
            // was carried. Entities are joined with commas, and an empty list leaves nothing after
            // the colon, e.g. "PanelReceiveFocus left: ".
            Heard.Add(name + " " + Side(hash, panel) + ": " + string.Join(",", entities) + (item == null ? "" : " +item"));
        }

        private static string Side(CtrlHashPanel hash, ISinglePanel panel)
        {
            // A panel that is neither of the two current lists is reported as other.
            return panel == hash.LeftPanel ? "left" : panel == hash.RightPanel ? "right" : "other";
        }

        #region A user's actions and what the lists show

        internal static ListView ListOf(ISinglePanel panel)
        {
            // Each entity list holds its ListView as its first and only control.
            return (ListView)((Control)panel).Controls[0];
        }

        internal static ListViewItem Row(ISinglePanel panel, int index)
        {
            return ListOf(panel).Items[index];
        }

        internal static string Shown(ISinglePanel panel)
        {
            return string.Join(",", ListOf(panel).Items.Cast<ListViewItem>().Select(row => row.Text));
        }

        internal static string Selected(ISinglePanel panel)
        {
            return string.Join(",", ListOf(panel).SelectedItems.Cast<ListViewItem>().Select(row => row.Text));
        }

        internal static void FocusOn(ISinglePanel panel)
        {
            ListOf(panel).Focus();
            // DoEvents lets the focus messages run, so Enter and the panel's focus handling fire
            // before the test checks Heard.
            Application.DoEvents();
        }

        internal static void DoubleClick(ISinglePanel panel)
        {
            // Calls the protected OnDoubleClick by reflection, which raises the ListView's
            // DoubleClick event as a user's double-click would.
            typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(ListOf(panel), new object[] { EventArgs.Empty });
        }

        #endregion
    }
}
