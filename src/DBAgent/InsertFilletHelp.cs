using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace SybeZa.DBAgent
{
    /// <summary>
    /// Inserts (doors, windows, openings) that a wall hosts.
    /// </summary>
    public static class InsertFilletHelp
    {
        public static IList<ElementId> GetWallHostedElements(Wall wall)
        {
            return wall.FindInserts(true, false, false, false);
        }
    }

    /// <summary>
    /// Categories of opening families placed by hand; their instances are not counted as doors or windows.
    /// </summary>
    public static class OpenHostElement
    {
        public static ICollection<ElementId> OpenManualCategoryIds { get; } = new List<ElementId>();
    }

    /// <summary>
    /// Status of an entity in the drawing database.
    /// </summary>
    public enum StatusInDGN
    {
        EntityNone,
        EntityAdd,
        EntityModify,
        EntityDelete
    }

    /// <summary>
    /// The basic attribute of an entity.
    /// </summary>
    public class BasicInfo
    {
        public StatusInDGN StatusInDGN { get; set; }
    }

    /// <summary>
    /// The attributes the drawing database keeps for an element of a document, by attribute type.
    /// </summary>
    public class InsertAttribute
    {
        private static readonly Dictionary<Tuple<Document, ElementId>, Dictionary<Type, object>> store = new Dictionary<Tuple<Document, ElementId>, Dictionary<Type, object>>();
        private readonly Tuple<Document, ElementId> id;

        internal InsertAttribute(Element element)
        {
            this.id = Tuple.Create(element.Document, element.Id);
        }

        /// <summary>
        /// The element's attribute of this type; throws when the element has none.
        /// </summary>
        public T GetEntityAttribute<T>() where T : class
        {
            if (store.TryGetValue(id, out var attributes) && attributes.TryGetValue(typeof(T), out var value))
            {
                return (T)value;
            }
            throw new KeyNotFoundException("The element " + id.Item2 + " has no " + typeof(T).Name + ".");
        }

        public void SetEntityAttribute<T>(T value) where T : class
        {
            if (!store.TryGetValue(id, out var attributes))
            {
                store[id] = attributes = new Dictionary<Type, object>();
            }
            attributes[typeof(T)] = value;
        }
    }

    /// <summary>
    /// An element seen as an insert of the drawing database.
    /// </summary>
    public class DBInsert
    {
        public DBInsert(Element element)
        {
            InsertAttribute = new InsertAttribute(element);
        }

        public InsertAttribute InsertAttribute { get; }
    }

    public static class DBInsertExtension
    {
        public static DBInsert ToDBInsert(this Element element)
        {
            return new DBInsert(element);
        }
    }
}
