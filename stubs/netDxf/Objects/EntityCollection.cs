// Stand-in for the netDxf library, written from the library's calls in src/HWDxf/dxfTool.cs.
using System.Collections;
using System.Collections.Generic;
using netDxf.Entities;

namespace netDxf.Objects
{
    // The drawing's entities in the order they were added, as DxfDocument.Entities.
    public class EntityCollection : IEnumerable<EntityObject>
    {
        readonly List<EntityObject> _items = new List<EntityObject>();

        public void Add(EntityObject entity)
        {
            _items.Add(entity);
        }

        public IEnumerator<EntityObject> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
