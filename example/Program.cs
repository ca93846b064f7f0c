/*
 * Runs a window whose one panel lists three companies on the left and the contacts of the company
 * selected there on the right. It prints the panel's selection, check, double-click, jump, focus
 * and button-state events and the program's global actions to the console. ExampleEntity builds
 * the data in memory: a category root holds the companies in the LeftList relation, and each
 * company holds its contacts in the Related relation. These are the two relations the panel's
 * lists ask for. The form attaches its handlers first, then loads the root and asks for a width
 * once it is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Main.BusinessPanel;
using PELDEBEX.Client.Framework.Main.Shell.EventArgs;

namespace PELDEBEX.Client.Entity.Example
{
    /// <summary>
    /// An entity made in code, with the entities related to it in one relation.
    /// </summary>
    internal class ExampleEntity : IEntityItem
    {
        private readonly string m_name;
        private readonly EntityRelationType m_relation;
        /// <summary>
        /// The entities handed back for a request; all of them share the one relation kept in
        /// m_relation.
        /// </summary>
        private readonly ExampleEntity[] m_related;

        public ExampleEntity(string name, EntityType type, EntityRelationType relation, params ExampleEntity[] related)
        {
            m_name = name;
            Type = type;
            m_relation = relation;
            m_related = related;
        }

        public EntityType Type { get; }

        public IList<IEntityItem> GetRelatedItems(EntityType type, EntityRelationType relation)
        {
            // The requested relation is checked against this entity's own relation, not against
            // each related entity, so a request gets either all related entities of the type or
            // none. For example, the root built with LeftList answers (Company, LeftList) with
            // Acme, Globex and Initech, and (Company, Related) with an empty list.
            return m_related.Where(e => relation == m_relation && e.Type == type).Cast<IEntityItem>().ToList();
        }

        public override string ToString()
        {
            return m_name;
        }
    }

    /// <summary>
    /// Companies on the left, the contacts of the selected company on the right.
    /// </summary>
    internal class CompanyContactPanel : CtrlHashPanel
    {
        public CompanyContactPanel(ITabPanel tab) : base(tab)
        {
            LoadLeftPanel(EntityType.Company);
            LoadRightPanel(EntityType.Contact, EntityRelationType.Related);
        }
    }

    /// <summary>
    /// The tab that hosts the panel and writes each of its events to the console.
    /// </summary>
    internal class ExampleForm : Form, ITabPanel
    {
        private readonly CompanyContactPanel m_panel;

        public ExampleForm()
        {
            Text = "CtrlHashPanel example";
            Size = new System.Drawing.Size(600, 400);
            m_panel = new CompanyContactPanel(this) { Dock = DockStyle.Fill };
            Controls.Add(m_panel);

            m_panel.SelectedEntitiesChanged += (s, p, entities, e, c, i) => Write("SelectedEntitiesChanged", p, entities);
            m_panel.CheckedEntitiesChangedEvent += (s, p, entities, e, c, i) => Write("CheckedEntitiesChangedEvent", p, entities);
            m_panel.DoubleClickEntity += (s, p, entities, e, c, i) => Write("DoubleClickEntity", p, entities);
            m_panel.JumpToEntity += (s, p, entities, e, c, i) => Write("JumpToEntity", p, entities);
            m_panel.PanelReceiveFocus += (s, p, entities, e, c, i) => Write("PanelReceiveFocus", p, entities);
            m_panel.ItemStateChanged += (s, p, states) =>
                Console.WriteLine("ItemStateChanged " + Side(p) + ": " + string.Join(", ", states.Select(st => st.Key + "=" + st.Value)));
            // Prints the action that SetWidth raises; the IsProject flag is read by casting the
            // args.
            Actions.ActionPerformed += (id, level, sender, args) =>
                Console.WriteLine(id + " " + level + ": IsProject=" + ((SetBusinessRelationsWidthArgs)args).IsProject);

            var companies = new ExampleEntity("Companies", EntityType.Category, EntityRelationType.LeftList,
                Company("Acme", "Ann", "Bob"),
                Company("Globex", "Carol"),
                Company("Initech", "Dan", "Eve", "Frank"));
            // Loading waits for the first Shown event, so the handlers above are attached before
            // anything is loaded or SetWidth raises its action.
            Shown += (s, e) =>
            {
                m_panel.LoadItems(companies);
                m_panel.SetWidth();
            };
        }

        public bool ifVisible(IMultiPanel panel)
        {
            // Only this form's own panel counts as visible, and only while the form itself is
            // visible.
            return Visible && panel == m_panel;
        }

        private static ExampleEntity Company(string name, params string[] contacts)
        {
            return new ExampleEntity(name, EntityType.Company, EntityRelationType.Related,
                contacts.Select(c => new ExampleEntity(c, EntityType.Contact, EntityRelationType.Related)).ToArray());
        }

        private string Side(ISinglePanel panel)
        {
            // Anything that is not the left list, including null, is printed as right.
            return panel == m_panel.LeftPanel ? "left" : "right";
        }

        private void Write(string name, ISinglePanel panel, IList<IEntityItem> entities)
        {
            Console.WriteLine(name + " " + Side(panel) + ": " + string.Join(", ", entities));
        }
    }

    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.Run(new ExampleForm());
        }
    }
}
