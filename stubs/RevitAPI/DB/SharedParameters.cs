// Stand-in for the host's (Revit 2021) shared parameters and parameter bindings, written from the library's
// calls. The application's shared parameter file is a real text file in the host's tab-separated layout
// (*META / *GROUP / *PARAM sections), read when opened and written again on every change; the document's
// binding map ties definitions to category sets as instance or type bindings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Autodesk.Revit.DB
{
    public partial class CategorySet : IEnumerable
    {
        readonly List<Category> categories = new List<Category>();
        public bool IsEmpty => categories.Count == 0;
        public int Size => categories.Count;
        public bool Contains(Category category) => categories.Any(c => c.Id == category?.Id);

        public bool Insert(Category category)
        {
            if (category == null) throw new Exceptions.ArgumentNullException("category");
            if (Contains(category)) return false;
            categories.Add(category);
            return true;
        }

        public IEnumerator GetEnumerator() => categories.GetEnumerator();
    }

    // The map hands out copies: a change to one reaches the document only through Insert or ReInsert.
    public abstract partial class Binding
    {
        internal Binding Copy()
        {
            var copy = (Binding)MemberwiseClone();
            if (copy is ElementBinding e)
            {
                var categories = new CategorySet();
                foreach (Category c in e.Categories) categories.Insert(c);
                e.Categories = categories;
            }
            return copy;
        }
    }

    public abstract partial class ElementBinding : Binding
    {
        protected ElementBinding(CategorySet categories) { Categories = categories ?? new CategorySet(); }
        public CategorySet Categories { get; set; }
    }

    public partial class InstanceBinding : ElementBinding
    {
        public InstanceBinding() : this(null) { }
        public InstanceBinding(CategorySet categories) : base(categories) { }
    }

    public partial class TypeBinding : ElementBinding
    {
        public TypeBinding() : this(null) { }
        public TypeBinding(CategorySet categories) : base(categories) { }
    }

    public partial class BindingMap
    {
        readonly Document document;
        readonly List<KeyValuePair<Definition, Binding>> items = new List<KeyValuePair<Definition, Binding>>();
        readonly Dictionary<string, BuiltInParameterGroup> groups = new Dictionary<string, BuiltInParameterGroup>();
        internal BindingMap(Document document) { this.document = document; }

        int IndexOf(Definition key) => items.FindIndex(kv => kv.Key.Name == key?.Name);
        public int Size => items.Count;
        public bool Contains(Definition key) => IndexOf(key) >= 0;
        public Binding get_Item(Definition key) => IndexOf(key) is int i && i >= 0 ? items[i].Value.Copy() : null;

        void Check(Definition key, Binding item)
        {
            document.CheckModifiable();
            if (key == null) throw new Exceptions.ArgumentNullException("key");
            if (item == null) throw new Exceptions.ArgumentNullException("item");
            if (item is ElementBinding eb && eb.Categories.IsEmpty) throw new Exceptions.ArgumentException("The binding has no categories.", "item");
            document.JournalList(items); // a rollback puts the bindings back
        }

        // Adds a binding for a definition that has none yet; false when it is bound already.
        public bool Insert(Definition key, Binding item, BuiltInParameterGroup parameterGroup)
        {
            Check(key, item);
            if (Contains(key)) return false;
            items.Add(new KeyValuePair<Definition, Binding>(key, item));
            groups[key.Name] = parameterGroup;
            return true;
        }

        // Replaces the definition's binding, or adds it.
        public bool ReInsert(Definition key, Binding item, BuiltInParameterGroup parameterGroup)
        {
            Check(key, item);
            int i = IndexOf(key);
            if (i >= 0) items[i] = new KeyValuePair<Definition, Binding>(key, item);
            else items.Add(new KeyValuePair<Definition, Binding>(key, item));
            groups[key.Name] = parameterGroup;
            return true;
        }

        public bool ReInsert(Definition key, Binding item) =>
            ReInsert(key, item, key != null && groups.TryGetValue(key.Name, out var g) ? g : BuiltInParameterGroup.PG_DATA);

        public bool Remove(Definition key)
        {
            document.CheckModifiable();
            int i = IndexOf(key);
            if (i < 0) return false;
            document.JournalList(items);
            items.RemoveAt(i);
            return true;
        }
    }

    public partial class Document
    {
        BindingMap bindings;
        public BindingMap ParameterBindings => bindings ?? (bindings = new BindingMap(this));
    }

    public partial class ExternalDefinitionCreationOptions
    {
        public ExternalDefinitionCreationOptions(string name, ParameterType type) { Name = name; Type = type; }
        public string Name { get; set; }
        public ParameterType Type { get; set; }
        public Guid GUID { get; set; } = Guid.Empty;
        public bool Visible { get; set; } = true;
        public string Description { get; set; } = "";
        public bool UserModifiable { get; set; } = true;
    }

    public partial class ExternalDefinition : Definition
    {
        internal ExternalDefinition(DefinitionGroup owner, string name, Guid guid, string type, bool visible, string description, bool userModifiable) : base(name)
        {
            OwnerGroup = owner; GUID = guid; DataType = type; Visible = visible; Description = description; UserModifiable = userModifiable;
        }

        public DefinitionGroup OwnerGroup { get; }
        public Guid GUID { get; }
        // The data type and category as the file writes them (TEXT, NUMBER, FAMILYTYPE with a category id ...), kept as read.
        internal string DataType { get; }
        internal string DataCategory { get; set; } = "";
        public bool Visible { get; }
        public string Description { get; }
        public bool UserModifiable { get; }
    }

    public partial class Definitions : IEnumerable<Definition>
    {
        readonly DefinitionGroup group;
        internal readonly List<Definition> Items = new List<Definition>();
        internal Definitions(DefinitionGroup group) { this.group = group; }

        public Definition get_Item(string name) => Items.FirstOrDefault(d => d.Name == name);
        [IndexerName("Definition")]
        public Definition this[string name] => get_Item(name);

        public Definition Create(ExternalDefinitionCreationOptions option)
        {
            if (string.IsNullOrEmpty(option.Name)) throw new Exceptions.ArgumentException("The name is empty.", "option");
            if (group.File.Groups.SelectMany(g => g.Definitions).Any(d => d.Name == option.Name))
                throw new Exceptions.ArgumentException("A definition named \"" + option.Name + "\" exists in the file.", "option");
            var d = new ExternalDefinition(group, option.Name, option.GUID == Guid.Empty ? Guid.NewGuid() : option.GUID, option.Type.ToString().ToUpperInvariant(),
                option.Visible, option.Description, option.UserModifiable);
            Items.Add(d);
            group.File.Save();
            return d;
        }

        public IEnumerator<Definition> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class DefinitionGroup
    {
        internal DefinitionGroup(DefinitionFile file, int id, string name) { File = file; Id = id; Name = name; Definitions = new Definitions(this); }
        internal DefinitionFile File { get; }
        internal int Id { get; }
        public string Name { get; }
        public Definitions Definitions { get; }
    }

    public partial class DefinitionGroups : IEnumerable<DefinitionGroup>
    {
        readonly DefinitionFile file;
        internal readonly List<DefinitionGroup> Items = new List<DefinitionGroup>();
        internal DefinitionGroups(DefinitionFile file) { this.file = file; }

        public DefinitionGroup get_Item(string name) => Items.FirstOrDefault(g => g.Name == name);

        public DefinitionGroup Create(string name)
        {
            if (string.IsNullOrEmpty(name) || get_Item(name) != null) throw new Exceptions.ArgumentException("The group name is empty or in use.", "name");
            var g = new DefinitionGroup(file, Items.Select(x => x.Id).DefaultIfEmpty(0).Max() + 1, name);
            Items.Add(g);
            file.Save();
            return g;
        }

        public IEnumerator<DefinitionGroup> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class DefinitionFile
    {
        internal DefinitionFile(string filename) { Filename = filename; Groups = new DefinitionGroups(this); }
        public string Filename { get; }
        public DefinitionGroups Groups { get; }

        internal static DefinitionFile Read(string filename)
        {
            var file = new DefinitionFile(filename);
            foreach (string[] f in File.ReadAllLines(filename).Select(l => l.Split('\t')))
            {
                if (f[0] == "GROUP" && f.Length >= 3) file.Groups.Items.Add(new DefinitionGroup(file, int.Parse(f[1]), f[2]));
                if (f[0] != "PARAM" || f.Length < 9) continue;
                DefinitionGroup g = file.Groups.Items.First(x => x.Id == int.Parse(f[5]));
                g.Definitions.Items.Add(new ExternalDefinition(g, f[2], new Guid(f[1]), f[3], f[6] == "1", f[7], f[8] == "1") { DataCategory = f[4] });
            }
            return file;
        }

        internal void Save()
        {
            var lines = new List<string>
            {
                "# This is a Revit shared parameter file.", "# Do not edit manually.",
                "*META\tVERSION\tMINVERSION", "META\t2\t1", "*GROUP\tID\tNAME",
            };
            lines.AddRange(Groups.Items.Select(g => "GROUP\t" + g.Id + "\t" + g.Name));
            lines.Add("*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE");
            lines.AddRange(Groups.Items.SelectMany(g => g.Definitions.Items.Cast<ExternalDefinition>().Select(d => string.Join("\t", "PARAM", d.GUID.ToString(),
                d.Name, d.DataType, d.DataCategory, g.Id.ToString(), d.Visible ? "1" : "0", d.Description, d.UserModifiable ? "1" : "0"))));
            File.WriteAllLines(Filename, lines);
        }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    using Autodesk.Revit.DB;

    public partial class Application
    {
        // The shared parameter file of the session; opening it gives null when none is set or it is missing.
        public string SharedParametersFilename { get; set; } = "";

        public DefinitionFile OpenSharedParameterFile() =>
            string.IsNullOrEmpty(SharedParametersFilename) || !System.IO.File.Exists(SharedParametersFilename) ? null : DefinitionFile.Read(SharedParametersFilename);
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public partial class Application
    {
        public CategorySet NewCategorySet() => new CategorySet();
        public InstanceBinding NewInstanceBinding(CategorySet categorySet) => new InstanceBinding(categorySet);
        public TypeBinding NewTypeBinding(CategorySet categorySet) => new TypeBinding(categorySet);
    }
}
