/*
 * Checks a CtrlHashPanel on the fixture's data, through its public members and through its lists
 * as a user would touch them. The layout tests pin the half-and-half split and where each list is
 * placed. The list tests pin what the right list shows for each left selection. The host tests pin
 * which list is active, which events reach the host and in what order, and which calls stay quiet.
 * Most tests clear Heard after setting up, so only the steps under test are checked.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Main.Shell.EventArgs;
using PELDEBEX.ServerCluster.Object;
using Xunit;

namespace PELDEBEX.Client.Entity.Tests
{
    public class HashPanelTests : HashPanelFixture
    {
        #region Layout and the two lists

        [Fact]
        public void Layout_KeepsEachListAtHalfTheWidth_AndShowsTheRightListOnRequest()
        {
            var left = (Control)Hash.LeftPanel;
            var right = (Control)Hash.RightPanel;
            // The splitter is the panel's first control; its width is taken from the right list.
            var splitterWidth = ((SplitContainer)Hash.Controls[0]).SplitterWidth;
            void AssertHalves()
            {
                var width = Hash.ClientSize.Width;
                Assert.Equal(width / 2, left.Width);
                // The left list takes the rounded-down half of the client width and the right list
                // the rest minus the splitter. For example, a client width of 601 with a 4-pixel
                // splitter gives 300 and 297.
                Assert.Equal(width - width / 2 - splitterWidth, right.Width);
            }

            AssertHalves();
            // Widening and then narrowing the tab must keep the split at half the current width.
            Tab.Width = 1400;
            Application.DoEvents();
            AssertHalves();
            Tab.Width = 500;
            Application.DoEvents();
            AssertHalves();

            Hash.ShowRight(false);
            Application.DoEvents();
            Assert.False(right.Visible);
            // With the right list hidden the left list fills the whole width; showing it again
            // restores the half.
            Assert.Equal(Hash.ClientSize.Width, left.Width);

            Hash.ShowRight(true);
            Application.DoEvents();
            Assert.True(right.Visible);
            Assert.Equal(Hash.ClientSize.Width / 2, left.Width);
        }

        [Fact]
        public void LeftList_ShowsTheParentsLeftListEntities_AndReloadsThemOnlyAfterALoad()
        {
            Assert.Equal("A,B", Shown(Hash.LeftPanel));

            // The added entity shows only after ReloadItems, which reads the same parent again.
            Parent.Related(EntityType.Company, EntityRelationType.LeftList).Add(new TestEntity("C"));
            Hash.ReloadItems();
            Assert.Equal("A,B,C", Shown(Hash.LeftPanel));

            var unloaded = new TestHashPanel(Tab);
            // A panel never given a parent reloads to an empty left list.
            unloaded.ReloadItems();
            Assert.Equal("", Shown(unloaded.LeftPanel));
        }

        [Fact]
        public void RightList_ShowsWhatIsRelatedToASingleLeftSelection_BeforeTheHostHears()
        {
            var rightWhenHeard = new List<string>();
            // The right list is read inside the handler to prove it is refilled before the host
            // hears the left selection.
            Hash.SelectedEntitiesChanged += (s, p, list, e, c, i) => rightWhenHeard.Add(Shown(Hash.RightPanel));

            Row(Hash.LeftPanel, 0).Selected = true;
            Assert.Equal("a1,a2", Shown(Hash.RightPanel));
            Assert.Equal("a1,a2", rightWhenHeard[rightWhenHeard.Count - 1]);

            // Two selected companies give an empty right list, and only a single selection fills
            // it: A alone gives a1,a2, and B alone gives b1.
            Row(Hash.LeftPanel, 1).Selected = true;
            Assert.Equal("", Shown(Hash.RightPanel));

            Row(Hash.LeftPanel, 0).Selected = false;
            Assert.Equal("b1", Shown(Hash.RightPanel));

            Row(Hash.LeftPanel, 1).Selected = false;
            Assert.Equal("", Shown(Hash.RightPanel));
        }

        [Fact]
        public void SwitchItems_BuildsTheRightListAgain_AndNoListIsOnBothSides()
        {
            var project = new TestEntity("P");
            project.Related(EntityType.Contact, EntityRelationType.Related).Add(new TestEntity("p1"));
            Parent.Related(EntityType.Project, EntityRelationType.LeftList).Add(project);
            var splitter = (SplitContainer)Hash.Controls[0];

            // The fixture's _SwitchItems puts projects on the left and contacts on the right; the
            // new right list must sit in Panel2 and follow left selections.
            Hash.SwitchItems(Parent);
            Assert.Equal("P", Shown(Hash.LeftPanel));
            Assert.Same(splitter.Panel2, ((Control)Hash.RightPanel).Parent);
            Row(Hash.LeftPanel, 0).Selected = true;
            Assert.Equal("p1", Shown(Hash.RightPanel));

            // Swapping the types between sides must still give two distinct lists, each in its own
            // half of the splitter.
            Hash.ShowLists(EntityType.Contact, EntityType.Company);
            Assert.NotSame(Hash.LeftPanel, Hash.RightPanel);
            Assert.Same(splitter.Panel1, ((Control)Hash.LeftPanel).Parent);
            Assert.Same(splitter.Panel2, ((Control)Hash.RightPanel).Parent);
        }

        [Fact]
        public void LeftSwitch_LetsTheLeftListTakeFocusWithNoRightList_AndLeavesNoListActive()
        {
            Parent.Related(EntityType.Project, EntityRelationType.LeftList).Add(new TestEntity("P"));
            // Only the left list is replaced, and the test expects no right list afterwards; focus
            // on the left list must still be reported, with an empty selection.
            Hash.ShowLeft(EntityType.Project);
            Hash.LoadItems(Parent);
            FocusOn(Hash.LeftPanel);
            Assert.Null(Hash.RightPanel);
            Assert.Equal("PanelReceiveFocus left: ", Heard[Heard.Count - 1]);

            Hash.ShowLists(EntityType.Company, EntityType.Contact);
            Hash.LoadItems(Parent);
            // After both lists are rebuilt, the click goes to the left list and refills the right
            // one.
            Hash.ClickItem(A);
            Assert.Equal("A", Selected(Hash.LeftPanel));
            Assert.Equal("a1,a2", Shown(Hash.RightPanel));
        }

        #endregion

        #region What the host hears and asks

        [Fact]
        public void HostSelection_SelectsOnTheLeftQuietly_ReloadsTheRightList_AndActivatesTheLeftList()
        {
            // The right list is made active first, so the test shows that a host selection moves
            // the active role back to the left.
            FocusOn(Hash.RightPanel);
            Heard.Clear();

            Hash.SelectItems(new List<IEntityItem> { A }, new ItemType(), new Item());

            Assert.Equal("A", Selected(Hash.LeftPanel));
            Assert.Equal("a1,a2", Shown(Hash.RightPanel));
            // The host's selection raises no events, though it selects A and reloads the right
            // list.
            Assert.Empty(Heard);
            Assert.True(Hash.IfVisible(Hash.LeftPanel));
            Assert.False(Hash.IfVisible(Hash.RightPanel));
        }

        [Fact]
        public void DoubleClick_PassesNoItem_JumpsFromTheRightList_AndSwallowsTheNextLeftFocusOnce()
        {
            Hash.SelectItems(new List<IEntityItem> { A }, new ItemType(), new Item());
            Heard.Clear();
            DoubleClick(Hash.LeftPanel);
            // The line has no " +item", so the double-click passes no item although the host
            // passed one to SelectItems.
            Assert.Equal(new[] { "DoubleClickEntity left: A" }, Heard);

            FocusOn(Hash.RightPanel);
            Row(Hash.RightPanel, 0).Selected = true;
            Heard.Clear();
            DoubleClick(Hash.RightPanel);
            // A double-click on the right list raises JumpToEntity before DoubleClickEntity, both
            // with the clicked contact.
            Assert.Equal(new[] { "JumpToEntity right: a1", "DoubleClickEntity right: a1" }, Heard);

            // The left focus that follows a jump is swallowed once: the right selection stays and
            // nothing is heard.
            FocusOn(Hash.LeftPanel);
            Assert.Equal("a1", Selected(Hash.RightPanel));
            Assert.Equal(2, Heard.Count);

            FocusOn(Hash.RightPanel);
            FocusOn(Hash.LeftPanel);
            // After focus moves to the right and back, the left focus is reported again.
            Assert.Equal("PanelReceiveFocus left: A", Heard[Heard.Count - 1]);
        }

        [Fact]
        public void ActiveList_FollowsFocus_ClearsTheRightSelection_AndTakesClicksAndVisibility()
        {
            Row(Hash.LeftPanel, 0).Selected = true;
            FocusOn(Hash.RightPanel);
            Row(Hash.RightPanel, 1).Selected = true;
            Heard.Clear();

            FocusOn(Hash.LeftPanel);
            // Focus on the left list reports its button state before its focus, and clears the
            // right list's selection.
            Assert.Equal(new[] { "ItemStateChanged left: Open=True", "PanelReceiveFocus left: A" }, Heard);
            Assert.Equal("", Selected(Hash.RightPanel));
            Assert.True(Hash.IfVisible(Hash.LeftPanel));
            Assert.False(Hash.IfVisible(Hash.RightPanel));

            Heard.Clear();
            // Only the active list's state reaches the host: the right list's call is dropped, and
            // the panel's own call goes to the left list.
            Hash.RightPanel.RaiseItemStateChanged();
            Hash.RaiseItemStateChanged();
            Assert.Equal(new[] { "ItemStateChanged left: Open=True" }, Heard);

            FocusOn(Hash.RightPanel);
            // The right selection was cleared when the left list took focus, so its focus reports
            // no entities.
            Assert.Equal("PanelReceiveFocus right: ", Heard[Heard.Count - 1]);
            // With the right list active, ClickItem selects a2 there and leaves A selected on the
            // left.
            Hash.ClickItem(A.Related(EntityType.Contact, EntityRelationType.Related)[1]);
            Assert.Equal("a2", Selected(Hash.RightPanel));
            Assert.Equal("A", Selected(Hash.LeftPanel));

            // Visibility also needs the tab to show the panel, so hiding it makes even the active
            // list report false.
            Tab.ShowsPanel = false;
            Assert.False(Hash.IfVisible(Hash.RightPanel));
        }

        [Fact]
        public void ActiveList_BeforeAnyFocus_ClicksGoLeft_AndTheFirstListToReportClaimsTheRole()
        {
            // Under Mono a ListView keeps no selection before its handle is created.
            var first = new TestHashPanel(Tab);
            // CreateControl gives the undocked panel's lists their handles before they are loaded.
            first.CreateControl();
            first.LoadItems(Parent);
            Listen(first);
            // With no list active, the panel's state request is dropped and a click goes to the
            // left list.
            first.RaiseItemStateChanged();
            Assert.Empty(Heard);
            first.ClickItem(B);
            Assert.Equal("B", Selected(first.LeftPanel));
            Assert.Equal("b1", Shown(first.RightPanel));

            var second = new TestHashPanel(Tab);
            Listen(second);
            // The right list reports first and becomes active, so the left list's later report is
            // dropped; Heard still holds the SelectedEntitiesChanged that first.ClickItem raised.
            second.RightPanel.RaiseItemStateChanged();
            second.LeftPanel.RaiseItemStateChanged();
            Assert.Equal(new[] { "SelectedEntitiesChanged left: B", "ItemStateChanged right: Open=False" }, Heard);
        }

        [Fact]
        public void CheckedEntities_AreHeardFromEitherList()
        {
            // Checks are heard at once, without selection or focus, from the list they happen in.
            Row(Hash.LeftPanel, 1).Checked = true;
            Assert.Equal(new[] { "CheckedEntitiesChangedEvent left: B" }, Heard);

            // Selecting B fills the right list with b1, whose check is then reported as coming
            // from the right.
            Row(Hash.LeftPanel, 1).Selected = true;
            Heard.Clear();
            Row(Hash.RightPanel, 0).Checked = true;
            Assert.Equal(new[] { "CheckedEntitiesChangedEvent right: b1" }, Heard);
        }

        [Fact]
        public void SetWidth_ReachesTheProgramsListeners()
        {
            var heard = new List<object[]>();
            Action<ActionID, ActionLevel, object, EventArgs> listener = (id, level, sender, args) =>
                heard.Add(new object[] { id, level, sender, ((SetBusinessRelationsWidthArgs)args).IsProject });
            // The listener is removed in finally because the event is static and would otherwise
            // keep hearing later tests.
            Actions.ActionPerformed += listener;
            try
            {
                Hash.SetWidth();
            }
            finally
            {
                Actions.ActionPerformed -= listener;
            }
            // With companies on the left the panel asks for a width with IsProject false, sending
            // itself as the sender.
            Assert.Equal(new object[] { ActionID.Business_Relations_Changed, ActionLevel.Global, Hash, false }, heard[0]);
        }

        [Fact]
        public void FullyPainted_IsRaisedOnceAfterTheFirstPaint()
        {
            using (var tab = new TestTab())
            {
                var hash = new TestHashPanel(tab) { Dock = DockStyle.Fill };
                var painted = 0;
                // The count is subscribed before the tab is shown, so the first paint is not
                // missed.
                hash.FullyPainted += (s, e) => painted++;
                tab.Controls.Add(hash);
                tab.Show();
                hash.Refresh();
                Application.DoEvents();
                Assert.Equal(1, painted);

                // A second paint must not raise it again.
                hash.Refresh();
                Application.DoEvents();
                Assert.Equal(1, painted);
            }
        }

        #endregion
    }
}
