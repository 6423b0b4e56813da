/*
 * Builds a tree of integer-indexed nodes and prunes it. DFS_RemoveOverlap walks each given root
 * and drops any child that also appears, by Index, below one of its siblings, then repeats on the
 * remaining children.
 */
using System.Collections.Generic;
using System.Linq;

namespace SybeZa.Algorithm
{
    public class IntNode
    {
        public IntNode Parent { get; set; }
        public int Index { get; set; }
        public List<IntNode> SubNode { get; set; }

        public IntNode(int value)
        {
            Index = value;

            SubNode = new List<IntNode>();
        }

        /// <summary>
        /// Makes child a sub node of this node; child's Parent becomes this node.
        /// </summary>
        public void AddChildren(IntNode child)
        {
            SubNode.Add(child);
            child.Parent = this;
        }

        /// <summary>
        /// Searches depth first through all descendants of brotherNode, matching on Index only, not
        /// on node identity.
        /// </summary>
        public static bool DFS_IsHasSomeNode(IntNode brotherNode, IntNode currentNode)
        {
            if (brotherNode.SubNode.Any(a => a.Index == currentNode.Index))
            {
                return true;
            }

            foreach (var subNode in brotherNode.SubNode)
            {
                if (DFS_IsHasSomeNode(subNode, currentNode))
                {
                    return true;
                }
            }
            return false;
        }

        public static void DFS_RemoveOverlap(List<IntNode> nodes)
        {
            foreach (IntNode node in nodes)
            {
                DFS_ProcessGeneration(node);
            }
        }

        private static void DFS_ProcessGeneration(IntNode currentNode)
        {
            List<int> removeIndexes = new List<int>();
            for (int i = currentNode.SubNode.Count - 1; i >= 0; i--)
            {
                var subNode = currentNode.SubNode[i];
                // A child is dropped when some sibling, or the child itself, has a descendant with
                // the same Index, e.g. children 2 and 5 where 5 also sits under 2 leaves only 2.
                var hasSameSubNodes = currentNode.SubNode.Where(a => DFS_IsHasSomeNode(a, subNode)).ToList();
                if (hasSameSubNodes.Count > 0)
                {
                    removeIndexes.Add(i);
                }
            }
            // Indexes were collected from last to first, so each RemoveAt leaves the earlier
            // positions still valid.
            removeIndexes.ForEach(a => currentNode.SubNode.RemoveAt(a));

            foreach (var subNode in currentNode.SubNode.Select(a => a).ToList())
            {
                DFS_ProcessGeneration(subNode);
            }
        }
    }
}
