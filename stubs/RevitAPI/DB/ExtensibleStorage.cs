// Stand-in for the host's (Revit 2021) extensible storage, written from the library's calls: schemas built
// once per session and found by GUID, simple fields of one value type, entities holding field values, and
// elements keeping one entity per schema (set and deleted inside a transaction, undone by its rollback).
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel { Public = 1, Vendor = 2, Application = 3 }

    public partial class Field
    {
        internal Field(Schema schema, string name, Type valueType) { Schema = schema; FieldName = name; ValueType = valueType; }
        public Schema Schema { get; internal set; }
        public string FieldName { get; }
        public Type ValueType { get; }
    }

    public partial class FieldBuilder
    {
        internal FieldBuilder(string name, Type valueType) { Name = name; ValueType = valueType; }
        internal string Name { get; }
        internal Type ValueType { get; }
    }

    public partial class SchemaBuilder
    {
        static readonly Type[] SimpleTypes = { typeof(bool), typeof(short), typeof(int), typeof(float), typeof(double), typeof(ElementId), typeof(Guid), typeof(string), typeof(XYZ), typeof(Entity) };
        internal readonly Guid Guid;
        internal string Name, VendorId;
        internal AccessLevel Read = AccessLevel.Public, Write = AccessLevel.Public;
        internal readonly List<FieldBuilder> Fields = new List<FieldBuilder>();

        public SchemaBuilder(Guid guid)
        {
            if (Schema.Lookup(guid) != null) throw new Exceptions.ArgumentException("A schema with this GUID exists already.", "guid");
            Guid = guid;
        }

        static bool IsIdentifier(string s) => !string.IsNullOrEmpty(s) && char.IsLetter(s[0]) && s.All(c => char.IsLetterOrDigit(c) || c == '_');

        public SchemaBuilder SetSchemaName(string schemaName)
        {
            if (!IsIdentifier(schemaName)) throw new Exceptions.ArgumentException("The schema name is not a valid identifier.", "schemaName");
            Name = schemaName;
            return this;
        }

        public SchemaBuilder SetReadAccessLevel(AccessLevel readAccessLevel) { Read = readAccessLevel; return this; }
        public SchemaBuilder SetWriteAccessLevel(AccessLevel writeAccessLevel) { Write = writeAccessLevel; return this; }
        public SchemaBuilder SetVendorId(string vendorId) { VendorId = vendorId; return this; }

        public FieldBuilder AddSimpleField(string fieldName, Type fieldType)
        {
            if (!IsIdentifier(fieldName) || Fields.Any(f => f.Name == fieldName)) throw new Exceptions.ArgumentException("The field name is invalid or in use.", "fieldName");
            if (!SimpleTypes.Contains(fieldType)) throw new Exceptions.ArgumentException("The field type is not supported.", "fieldType");
            var f = new FieldBuilder(fieldName, fieldType);
            Fields.Add(f);
            return f;
        }

        public Schema Finish()
        {
            if (Name == null) throw new Exceptions.InvalidOperationException("The schema has no name.");
            if ((Read == AccessLevel.Vendor || Write == AccessLevel.Vendor) && string.IsNullOrEmpty(VendorId))
                throw new Exceptions.InvalidOperationException("Vendor access needs a vendor id.");
            return Schema.Register(this);
        }
    }

    public partial class Schema
    {
        static readonly Dictionary<Guid, Schema> session = new Dictionary<Guid, Schema>();
        readonly List<Field> fields;

        Schema(SchemaBuilder b)
        {
            GUID = b.Guid; SchemaName = b.Name; VendorId = b.VendorId; ReadAccessLevel = b.Read; WriteAccessLevel = b.Write;
            fields = b.Fields.Select(f => new Field(this, f.Name, f.ValueType)).ToList();
        }

        internal static Schema Register(SchemaBuilder builder) => session[builder.Guid] = new Schema(builder);

        public Guid GUID { get; }
        public string SchemaName { get; }
        public string VendorId { get; }
        public AccessLevel ReadAccessLevel { get; }
        public AccessLevel WriteAccessLevel { get; }
        public static Schema Lookup(Guid guid) => session.TryGetValue(guid, out Schema s) ? s : null;
        public Field GetField(string fieldName) => fields.FirstOrDefault(f => f.FieldName == fieldName);
    }

    // A schema's values for one element. A default-made entity is not valid.
    public partial class Entity
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Entity() { }
        public Entity(Schema schema) { Schema = schema ?? throw new Exceptions.ArgumentNullException("schema"); }
        internal Entity(Entity other) : this(other.Schema) { foreach (var kv in other.values) values[kv.Key] = kv.Value; }

        public Schema Schema { get; }
        public bool IsValid() => Schema != null;

        Field CheckField(Field field, Type type)
        {
            if (!IsValid() || field == null || field.Schema != Schema) throw new Exceptions.ArgumentException("The field does not belong to this entity's schema.", "field");
            if (field.ValueType != type) throw new Exceptions.ArgumentException("The field holds " + field.ValueType.Name + ", not " + type.Name + ".", "field");
            return field;
        }

        public void Set<FieldType>(Field field, FieldType value)
        {
            CheckField(field, typeof(FieldType));
            if (value == null) throw new Exceptions.ArgumentNullException("value");
            values[field.FieldName] = value;
        }

        public FieldType Get<FieldType>(Field field)
        {
            CheckField(field, typeof(FieldType));
            if (values.TryGetValue(field.FieldName, out object v)) return (FieldType)v;
            object empty = typeof(FieldType) == typeof(string) ? "" : typeof(FieldType) == typeof(ElementId) ? ElementId.InvalidElementId
                : typeof(FieldType) == typeof(XYZ) ? (object)XYZ.Zero : null;
            return empty == null ? default(FieldType) : (FieldType)empty;
        }
    }
}

namespace Autodesk.Revit.DB
{
    public partial class Element
    {
        internal readonly Dictionary<Guid, Entity> entities = new Dictionary<Guid, Entity>();

        public Entity GetEntity(Schema schema)
        {
            if (schema == null) throw new Exceptions.ArgumentNullException("schema");
            return entities.TryGetValue(schema.GUID, out Entity e) ? new Entity(e) : new Entity();
        }

        public void SetEntity(Entity entity)
        {
            Document.CheckModifiable();
            if (entity == null || !entity.IsValid()) throw new Exceptions.ArgumentException("The entity is not valid.", "entity");
            Keep(entity.Schema.GUID);
            entities[entity.Schema.GUID] = new Entity(entity);
        }

        public bool DeleteEntity(Schema schema)
        {
            Document.CheckModifiable();
            if (schema == null) throw new Exceptions.ArgumentNullException("schema");
            Keep(schema.GUID);
            return entities.Remove(schema.GUID);
        }

        // A rollback puts the schema's entity back as it was.
        internal void Keep(Guid guid)
        {
            bool had = entities.TryGetValue(guid, out Entity old);
            Document.Journal(() => { if (had) entities[guid] = old; else entities.Remove(guid); });
        }
    }

    public partial class Document
    {
        // Removes the schema's entities from every element of the document.
        public void EraseSchemaAndAllEntities(Schema schema)
        {
            CheckModifiable();
            if (schema == null) throw new Exceptions.ArgumentNullException("schema");
            foreach (Element e in Elements) { e.Keep(schema.GUID); e.entities.Remove(schema.GUID); }
        }
    }
}
