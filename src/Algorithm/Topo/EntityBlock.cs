/*
 * Organises closed TopoEdge loops into blocks, each made of an outer loop and the loops inside it,
 * using TopoCommon.OutLoopContainsInnerLoop for every containment test. The LoopEntity constructor
 * wraps each loop in an EdgeLoop with a starting depth and then runs CalcuChild. CalcuChild
 * records, for every containing pair, the inner loop as a child of the outer one and rewrites the
 * inner loop's depth. CalculateEntityBlock reads those child lists to fill m_entitys and
 * RootInnerLoop, which stay null until it is called.
 */
using SybeZa.DbrTool;
using System.Collections.Generic;

namespace SybeZa.Algorithm.Topo
{
    /// <summary>
    /// One loop with its depth and the loops found inside it. ChildLoops holds every contained
    /// loop, nested ones included, not only the nearest.
    /// </summary>
    internal class EdgeLoop
    {
        private int m_nDeep;
        private List<TopoEdge> m_loop;
        private List<EdgeLoop> m_childLoops;
        public int Deep
        {
            set => m_nDeep = value;
            get => m_nDeep;
        }
        public List<TopoEdge> CurLoop
        {
            get => m_loop;
        }
        public List<EdgeLoop> ChildLoops
        {
            get => m_childLoops;
        }
        public EdgeLoop(List<TopoEdge> edges, int nDeep)
        {
            m_loop = edges;
            m_nDeep = nDeep;
            m_childLoops = new List<EdgeLoop>();
        }
    }
    ///实体块算法测试
    internal class LoopEntity
    {
        private List<EdgeLoop> m_edgeLoops;
        private int m_nMaxDeep;
        private List<List<TopoEdge>> m_rootInnerLoop;
        public List<List<List<TopoEdge>>> m_entitys;
        public List<List<TopoEdge>> RootInnerLoop
        {
            get => m_rootInnerLoop;
        }
        /// <summary>
        /// Tests each loop against every other one: a loop contained by none starts at depth 0, and
        /// any other starts at depth 1.
        /// </summary>
        public LoopEntity(List<List<TopoEdge>> loops)
        {
            m_edgeLoops = new List<EdgeLoop>();
            m_nMaxDeep = 0;
            for (int ii = 0; ii < loops.Count; ii++)
            {
                EdgeLoop edgeLoop;
                bool bIn = false; ;
                for (int jj = 0; jj < loops.Count; jj++)
                {
                    if (ii == jj)
                        continue;
                    if (TopoCommon.OutLoopContainsInnerLoop(loops[jj], loops[ii]))
                    {
                        bIn = true;
                        break;
                    }
                }

                if (!bIn)
                {
                    edgeLoop = new EdgeLoop(loops[ii], 0);
                    m_nMaxDeep = 0;
                }
                else
                {
                    edgeLoop = new EdgeLoop(loops[ii], 1);
                    m_nMaxDeep = 1;
                }

                m_edgeLoops.Add(edgeLoop);
            }

            CalcuChild();
        }

        /// <summary>
        /// For each pair where loop ii contains loop jj, nMinDeep starts one below jj's current
        /// depth. It drops by one for each child of ii already recorded that also contains jj.
        /// While it is still above that child's depth, it drops by one more for each of that
        /// child's children containing jj. jj is then added to ii's children and its depth is
        /// overwritten, so a loop inside several loops is lowered again each time.
        /// </summary>
        private void CalcuChild()
        {
            for (int ii = 0; ii < m_edgeLoops.Count; ii++)
            {
                for (int jj = 0; jj < m_edgeLoops.Count; jj++)
                {
                    int nMinDeep;
                    if (ii == jj)
                        continue;
                    if (TopoCommon.OutLoopContainsInnerLoop(m_edgeLoops[ii].CurLoop, m_edgeLoops[jj].CurLoop))
                    {
                        // Worked through for loops listed A, B, C, where A contains B and B
                        // contains C (starting depths 0, 1, 1): B becomes 0 under A, and C becomes
                        // -1 under A and then -2 under B.
                        nMinDeep =  m_edgeLoops[jj].Deep - 1;
                        for (int kk = 0; kk < m_edgeLoops[ii].ChildLoops.Count; kk++)
                        {
                            if (TopoCommon.OutLoopContainsInnerLoop(m_edgeLoops[ii].ChildLoops[kk].CurLoop, m_edgeLoops[jj].CurLoop))
                            {
                                nMinDeep--;
                                if (nMinDeep > m_edgeLoops[ii].ChildLoops[kk].Deep)
                                {
                                    for (int mm = 0; mm < m_edgeLoops[ii].ChildLoops[kk].ChildLoops.Count; mm++)
                                    {
                                        if (TopoCommon.OutLoopContainsInnerLoop(m_edgeLoops[ii].ChildLoops[kk].ChildLoops[mm].CurLoop, m_edgeLoops[jj].CurLoop))
                                        {
                                            nMinDeep--;
                                        }
                                    }
                                }

                            }
                        }
                        m_edgeLoops[ii].ChildLoops.Add(m_edgeLoops[jj]);
                        m_edgeLoops[jj].Deep = nMinDeep;
                    }
                }
            }
        }
        /// <summary>
        /// Groups loops into blocks. A loop already in a block (a child of its first loop) is left
        /// there; a loop that contains the first loop of an existing block joins that block;
        /// otherwise it starts a new block with all its children. The result depends on the order
        /// of m_edgeLoops.
        /// </summary>
        public void CalculateEntityBlock()
        {
            // Both results are rebuilt on every call.
            m_entitys = new List<List<List<TopoEdge>>>();
            m_rootInnerLoop = new List<List<TopoEdge>>();
            for (int ii = 0; ii < m_edgeLoops.Count; ii++)
            {
                // Contains compares list references, so a loop counts as placed only when the same
                // list object already sits in a block.
                bool bRet = m_entitys.Exists(e => e.Contains(m_edgeLoops[ii].CurLoop));
                for (int jj = 0; !bRet && jj < m_entitys.Count; jj++)
                {
                    // Only a block's first loop is tested, and a containing loop found here is
                    // appended after it rather than taking its place.
                    if(TopoCommon.OutLoopContainsInnerLoop(m_edgeLoops[ii].CurLoop, m_entitys[jj][0]))
                    {
                        m_entitys[jj].Add(m_edgeLoops[ii].CurLoop);
                        bRet = true;
                        break;
                    }
                }

                if (bRet)
                    continue;

                List<List<TopoEdge>> edgeEntity = new List<List<TopoEdge>>();
                edgeEntity.Add(m_edgeLoops[ii].CurLoop);
                // ChildLoops holds nested loops too, so a new block lists every loop inside its
                // first loop.
                for (int jj = 0; jj < m_edgeLoops[ii].ChildLoops.Count; jj++)
                {
                    edgeEntity.Add(m_edgeLoops[ii].ChildLoops[jj].CurLoop);
                }
                m_entitys.Add(edgeEntity);

                // A childless child is recorded as an inner hole. For a child that has children,
                // its children are recorded instead of it. A child inside another child (listed
                // under every loop that contains it) is reached through that child alone.
                for (int rr = 0; rr < m_edgeLoops[ii].ChildLoops.Count; rr++)
                {
                    if (m_edgeLoops[ii].ChildLoops.Exists(c => c.ChildLoops.Contains(m_edgeLoops[ii].ChildLoops[rr])))
                        continue;
                    if (m_edgeLoops[ii].ChildLoops[rr].ChildLoops.Count == 0)
                    {
                        m_rootInnerLoop.Add(m_edgeLoops[ii].ChildLoops[rr].CurLoop);
                        continue;
                    }

                    for (int ss = 0; ss < m_edgeLoops[ii].ChildLoops[rr].ChildLoops.Count; ss++)
                    {
                        m_rootInnerLoop.Add(m_edgeLoops[ii].ChildLoops[rr].ChildLoops[ss].CurLoop);
                    }
                }
            }
        }
    }
}
