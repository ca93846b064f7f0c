using System.Collections.Generic;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.Client.Framework.Main.BusinessPanel
{
    /// <summary>
    /// entity is the parent entity of the list that raised the event.
    /// </summary>
    public delegate void MultiEntityEventHandler(object sender, ISinglePanel sourcePanel, IList<IEntityItem> entities,
        IEntityItem entity, ItemType contentType, Item item);

    public delegate void ItemStateEventHandler(object sender, ISinglePanel sourcePanel,
        IDictionary<ItemButtonType, bool> stateItems);

    /// <summary>
    /// The host's buttons whose state a list decides from its selection. Open needs exactly one
    /// selected entity.
    /// </summary>
    public enum ItemButtonType
    {
        Open
    }

    public enum PanelLocation
    {
        TopLeft,
        BottomLeft
    }

    /// <summary>
    /// The tab that shows a multi panel.
    /// </summary>
    public interface ITabPanel
    {
        bool ifVisible(IMultiPanel panel);
    }

    public interface IMultiPanel
    {
        EntityType PanelEntityType { get; }
        bool IfVisible(ISinglePanel panel);
        void LoadItems(IEntityItem parentEntity);
        void ReloadItems();
        void SwitchItems(IEntityItem entity);
        void SelectItems(IList<IEntityItem> entities, ItemType contentType, Item item);
        bool ClickItem(object itemTag);
        void FocusPanel();
    }

    /// <summary>
    /// One entity list of a multi panel.
    /// </summary>
    public interface ISinglePanel
    {
        EntityType PanelEntityType { get; }
        PanelLocation PanelLocation { set; }

        event MultiEntityEventHandler SelectedEntitiesChanged;
        event MultiEntityEventHandler CheckedEntitiesChangedEvent;
        event MultiEntityEventHandler DoubleClickEntity;
        event MultiEntityEventHandler PanelReceiveFocus;
        event ItemStateEventHandler ItemStateChanged;

        /// <summary>
        /// Shows the parent's entities of this list's type in the given relation; a null parent
        /// empties the list. Raises no event.
        /// </summary>
        void LoadItems(IEntityItem parent, EntityRelationType relation = EntityRelationType.LeftList);

        /// <summary>
        /// Selects exactly the given entities (null: none) without raising SelectedEntitiesChanged,
        /// and keeps contentType and item for the list's later events.
        /// </summary>
        void SelectItems(IList<IEntityItem> entities, ItemType contentType, Item item);

        void ClickItem(object itemTag);
        void RaiseItemStateChanged();
        void RaiseSelectedEntitiesChanged();
    }
}
