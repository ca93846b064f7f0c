using System.Collections.Generic;

namespace PELDEBEX.Client.Framework.Business
{
    public enum EntityType
    {
        Category,
        Company,
        Contact,
        Project
    }

    /// <summary>
    /// How the entities of a list relate to the list's parent entity. LeftList is the relation
    /// of the left list; Related is the one a right list shows for the entity selected on the left.
    /// </summary>
    public enum EntityRelationType
    {
        LeftList,
        Related
    }

    /// <summary>
    /// An entity, handed in by the host. A list shows it by its ToString().
    /// </summary>
    public interface IEntityItem
    {
        IList<IEntityItem> GetRelatedItems(EntityType type, EntityRelationType relation);
    }
}
