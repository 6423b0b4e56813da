/*
 * Contract for a node in a tree whose child list raises change notifications through
 * ObservableCollection; each node links up to its Parent and down to Childs, and carries view
 * state plus a Tag.
 */
using System.Collections.ObjectModel;

namespace SybeZa.CommonFunction
{
    /// <summary>
    /// 树形结构的对象
    /// </summary>
    public interface ITreeModel
    {
        string Name { get; set; }

        bool IsExpanded { get; set; }

        bool IsSelected { get; set; }

        bool IsVisible { get; set; }

        bool IsLeaf { get; }

        bool? IsChecked { get; set; }

        ITreeModel Parent { get; set; }

        ObservableCollection<ITreeModel> Childs { get; set; }

        object Tag { get; set; }

        void Collapse(bool all = false);

        void Expand(bool all = false);
    }
}
