/*
 * A tree of loops: each node keeps an outer loop in OutLoop and the loops directly inside it in
 * HoleList, whose entries are nodes in turn. Containment queries walk this tree recursively and
 * leave the geometry to the outer loops' AreBelowSameDirection and ContainsCurLoop.
 * DFS_ProcessParentAndChildren fills HoleList from an IntNode tree by index, and DFS_GetOutLoops
 * flattens a node's subtree back into a list.
 */
using Autodesk.Revit.DB;
using SybeZa.Algorithm;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace SybeZa.Algorithm
{
    /// <summary>
    /// 带洞的数据
    /// </summary>
    public class CurveLoopHasHole
    {
        public CurveLoopHasConvexLoops OutLoop { get; set; }
        public List<CurveLoopHasHole> HoleList { get; set; }

        public CurveLoopHasHole(CurveLoopHasConvexLoops outLoop)
        {
            // HoleList starts empty, so a new node is a leaf until DFS_ProcessParentAndChildren
            // adds children.
            HoleList = new List<CurveLoopHasHole>();
            OutLoop = outLoop;
        }


        /// <summary>
        /// inputLoop 是内部的
        /// </summary>
        /// <param name="inputLoop"></param>
        /// <returns></returns>
        public bool IsSub(CurveLoopHasConvexLoops inputLoop)
        {
            // Only this node's outer loop is asked; HoleList is not consulted here.
            if (OutLoop.AreBelowSameDirection(inputLoop) == false)
            {
                return false;
            }

            return OutLoop.ContainsCurLoop(inputLoop);
        }

        /// <summary>
        /// 查看当前里面有自己的several代
        /// 返回true，代表是自己的several代
        /// </summary>
        /// <param name="inputLoop"></param>
        /// <returns></returns>
        public bool IsSubOrGrandSub(CurveLoopHasConvexLoops inputLoop)
        {
            //查看自己
            if (this.IsSub(inputLoop))
            {
                return true;
            }
            //查看儿子怎么样
            if (this.HoleList.Any(a => a.IsSubOrGrandSub(inputLoop)))
            {
                // True as soon as any descendant holds inputLoop; Any stops at the first match.
                return true;
            }

            return false;
        }

        /// <summary>
        /// 查看当前路径，没有发现自己的several代
        /// 返回true代表没有发现
        /// </summary>
        /// <param name="inputLoop"></param>
        /// <returns></returns>
        public bool IsSubNotGrandSub(CurveLoopHasConvexLoops inputLoop)
        {
            //查看自己
            if (this.IsSub(inputLoop))
            {
                // The same checks as IsSubOrGrandSub with the results swapped, so this is true
                // only when no node in this subtree holds inputLoop.
                return false;
            }
            //查看儿子怎么样
            if (this.HoleList.Any(a => a.IsSubOrGrandSub(inputLoop)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// inputLoop包含 out内部的loop
        /// </summary>
        /// <param name="inputLoop"></param>
        /// <returns></returns>
        public bool IsConstainsCurveLoop(CurveLoopHasConvexLoops inputLoop)
        {
            if (OutLoop.AreBelowSameDirection(inputLoop) == false)
            {
                return false;
            }

            //这里，我们判定 只有上下边，不是相同，有不箱单的情况
            if (inputLoop.ContainsCurLoop(OutLoop))
            {
                // The test runs the other way round: inputLoop around this node's outer loop.
                return true;
            }
            //查看儿子怎么样
            if (this.HoleList.Any(a => a.IsConstainsCurveLoop(inputLoop)))
            {
                // Each child repeats the direction check against its own outer loop before
                // testing.
                return true;
            }

            return false;
        }

        /// <summary>
        /// 深度优先搜索
        /// </summary>
        /// <returns></returns>
        public List<CurveLoopHasConvexLoops> DFS_GetOutLoops()
        {
            // Pre-order: this outer loop first, then each child's subtree in HoleList order. For A
            // holding B (which holds C) and D, the result is A, B, C, D; a leaf gives a one-item
            // list.
            var outList = new List<CurveLoopHasConvexLoops>();
            //添加自己
            if (HoleList.Count == 0)
            {
                outList.Add(this.OutLoop);
                return outList;
            }

            //添加自己的儿子
            outList.Add(this.OutLoop);
            outList.AddRange(this.HoleList.SelectMany(a => a.DFS_GetOutLoops()));
            return outList;
        }


        /// <summary>
        /// 递归功能实现断层的处理
        /// </summary>
        /// <param name="curveLoopHasHoles"></param>
        /// <param name="currentNode"></param>
        public static void DFS_ProcessParentAndChildren(List<CurveLoopHasHole> curveLoopHasHoles, IntNode currentNode)
        {
            //父节点的处理，父节点要在列表里面找到自己
            var currentHole = curveLoopHasHoles[currentNode.Index];

            //儿子节点的处理，先在自己的子列表里面找自己
            foreach (var childNode in currentNode.SubNode)
            {
                //取列表里面的东西，CurveLoopHasHoleList
                //CurveLoopHasHoleList 还是要确定就是child
                var childHole = curveLoopHasHoles[childNode.Index];
                // Entries are looked up by Index, so the list must be indexed in the same order
                // the IntNode ids were built.
                currentHole.HoleList.Add(childHole);
            }

            //重复调用DFS_ProcessParentAndChildren,这里不能使用Parent，因为Parent有顺序的问题
            var currentHasChildren = currentNode.SubNode.Any();
            if (currentHasChildren)
            {
                foreach (var childTmpNode in currentNode.SubNode)
                {
                    // Recursion follows SubNode links only, so every node under currentNode gets
                    // its HoleList filled. Those links must form a tree, because a cycle would
                    // recurse without end.
                    DFS_ProcessParentAndChildren(curveLoopHasHoles, childTmpNode);
                }
            }
            return;
        }
    }   //end of class
}   //end of namespace
