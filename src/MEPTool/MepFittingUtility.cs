/*
 * Finds which fitting family type suits a pipe or duct from the routing preferences of its type,
 * and reads, from each fitting family, which family parameters drive the size of its connectors.
 * To find a new symbol for a fitting, it takes the connected pipe with the largest connector
 * radius and scans that pipe type's rules for the group that matches the fitting's part type.
 * Connector parameter info comes from opening the family document and finding the primary
 * connector element and the family parameters tied to its radius, or to its width and height. The
 * result is stored by family name in a static dictionary that later calls, GetFittingNewSize among
 * them, read first. Other helpers read, replace or prepend routing preference rules on a pipe
 * type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using HWCommonTool;
using SybeZa.GeometricTool;

namespace SybeZa.MEPTool
{
    public static class MEPCurveCommonExtension
    {
        /// <summary>
        /// 获取MEPCurve的管径--英尺
        /// </summary>
        /// <param name="mEPCurve"></param>
        /// <returns>管径--英尺</returns>
        public static double Diameter(this MEPCurve mEPCurve)
        {
            try
            {
                // Only the connector at index 0 is looked at, and its shape alone picks which size
                // property is read.
                ConnectorProfileType ct = mEPCurve.ConnectorManager.Lookup(0).Shape; // (0) 返回指定序号的连接件
                if (ct == ConnectorProfileType.Round) // 圆形
                    return mEPCurve.Diameter;
                // A rectangular curve reports its larger side, e.g. width 0.5 ft and height 0.3 ft
                // give 0.5.
                if (ct == ConnectorProfileType.Rectangular) // 矩形
                    return Math.Max(mEPCurve.Width, mEPCurve.Height);
            }
            catch (Exception e)
            {
                CommonTools.Debug("Diameter" + e);
            }

            // Any other shape, such as oval, or an exception from the lookup gives -1, so callers
            // must test for a negative result.
            return -1;
        }
    }

    /// <summary>
    /// Pairs an element with a change flag, both set at construction and writable afterwards.
    /// </summary>
    public class MepcurveIsChange
    {
        public MepcurveIsChange(Element ele, bool bIsChange)
        {
            element = ele;
            IsChange = bIsChange;
        }

        public Element element { get; set; }

        public bool IsChange { get; set; }
    }
    /// <summary>
    /// Holds, for one fitting family, the connector count, the primary connector's coordinate
    /// system and the names of the family parameters that drive connector size;
    /// GetPipeFittingConnectorParamterInfo and GetSprinklerFamilyInfo fill it.
    /// </summary>
    public class ConnectorParamterInfo
    {
        public int _iConnectorNum;
        public string _mainName;// 规格名称；圆形风管为直径， 矩形风管为宽度
        public Transform _mainConCoordinateSystem;
        public string _secondaryName;// 矩形风管为高度
        public List<string> _otherNames;// 规格名称
        /// <summary>
        /// True when _mainName is tied to the connector radius, so a pipe diameter must be halved
        /// before it is written to that parameter (see GetFittingNewSize).
        /// </summary>
        public bool _bIsRadiusParam;

        /// <summary>
        /// Leaves _otherNames null, unlike the two-argument constructor.
        /// </summary>
        public ConnectorParamterInfo()
        {
        }

        public ConnectorParamterInfo(int nConnectorNum, Transform mainConCoordinateSystem)
        {
            _iConnectorNum = nConnectorNum;
            _mainConCoordinateSystem = mainConCoordinateSystem;
            _otherNames = new List<string>();
        }

        /// <summary>
        /// The kind follows only from which names are set: a main name alone gives Circular, main
        /// plus secondary gives Rectangular, and no main name gives Unknown.
        /// </summary>
        public HWConnectorType GetConnectorType()
        {
            HWConnectorType type = HWConnectorType.Unknown;

            if ((null != _mainName) && (null == _secondaryName))
                type = HWConnectorType.Circular;
            if ((null != _mainName) && (null != _secondaryName))
                type = HWConnectorType.Rectangular;

            return type;
        }

        /// <summary>
        /// Needs at least one connector, a coordinate system whenever there is more than one
        /// connector, and a main parameter name; e.g. 3 connectors with a null transform fail,
        /// while 1 connector with a null transform and a main name passes.
        /// </summary>
        public bool IsValid() {
            if (0 == _iConnectorNum)
                return false;
            if (_iConnectorNum > 1 && null == _mainConCoordinateSystem)
                return false;
            if (null == _mainName)
                return false;
            return true;
        }
    }


    public class MepFittingUtility
    {
        /// <summary>
        /// Keyed by family name only and static, so entries last for the process and any family of
        /// the same name maps to the same entry; only infos that pass IsValid are stored, so a
        /// family that fails is reopened on every call.
        /// </summary>
        public static Dictionary<string, ConnectorParamterInfo> _familyConnectorParamterInfoCache = new Dictionary<string, ConnectorParamterInfo>(); //<name,info>

        /// <summary>
        /// 获取管件的替代族 <管件，族类型>
        /// </summary>
        /// <param name="curDoc"></param>
        /// <param name="fitting"></param>
        /// <returns></returns>
        public static Tuple<FamilyInstance, FamilySymbol> GetPipeFittingSuitableSymbol(Document curDoc, FamilyInstance fitting)
        {
            try
            {
                // The largest attached pipe is the base, so its pipe type's routing preferences
                // decide the replacement.
                Pipe basePipe = GetMaxRadiusPipe(fitting);
                if (null == basePipe)
                {
                    return null;
                }

                // The rule group comes from the fitting's own part type, e.g. a Tee maps to
                // Junctions, and the default TeeWhenGetJunction then accepts only tee symbols.
                FamilySymbol fittingsymbol = GetPipeSuitableFitting(curDoc, basePipe, GetRoutingGroupType(fitting.Symbol));
                if (null == fittingsymbol)
                {
                    return null;
                }

                return new Tuple<FamilyInstance, FamilySymbol>(fitting, fittingsymbol);
            }
            catch (Exception e)
            {
                CommonTools.Debug("GetPipeFittingSuitableSymbol" + e);
            }

            return null;
        }
        /// <summary>
        /// 查找链接管件半径最大的pipe，并返回linkCon
        /// </summary>
        /// <param name="allConnectors"></param>
        /// <param name="linkCon"></param>
        /// <returns>Pipe 链接管件半径最大的pipe</returns>
        public static Pipe GetMaxRadiusPipe(List<Connector> allConnectors, out Connector linkCon)
        {
            // Starting at 0 means a pipe is chosen only with a radius above zero; on equal radii
            // the first one found is kept.
            double maxRadius = 0;
            Pipe maxPipe = null;
            Pipe rc = null;
            linkCon = null;
            try
            {
                for (int i = 0; i < allConnectors.Count; i++)
                {
                    Connector curCon = allConnectors[i];
                    if (curCon.IsConnected)
                    {
                        foreach (Connector link in curCon.AllRefs)
                        {
                            if (link.Owner == curCon.Owner) //不能是管件自身链接管
                                continue;
                            
                            if (link.Owner is Pipe p)
                            {
                                // E.g. connectors linked to pipes of radius 0.083 ft and 0.125 ft
                                // return the 0.125 ft pipe and its connector.
                                if (link.Radius > maxRadius)
                                {
                                    maxPipe = p;
                                    linkCon = link;
                                    maxRadius = link.Radius;
                                }
                            }
                        }
                    }
                }

                rc = maxPipe;
            }
            catch (Exception e)
            {
                CommonTools.Debug("FindMaxRadiusPipe" + e);
                rc = null;
            }

            return rc;
        }

        /// <summary>
        /// 查找链接管件半径最大的pipe
        /// </summary>
        /// <param name="fitting">管件</param>
        /// <returns>Pipe 链接管件半径最大的pipe</returns>
        public static Pipe GetMaxRadiusPipe(Autodesk.Revit.DB.FamilyInstance fitting)
        {
            // This overload has no try block, so a fitting without an MEPModel throws to the
            // caller instead of returning null.
            List<Connector> allConnectors = fitting.MEPModel.ConnectorManager.Connectors.Cast<Connector>().ToList();
            return GetMaxRadiusPipe(allConnectors, out Connector linkCon);
        }

        /// <summary>
        /// 管件主连接件为PrimaryDirection与LookDirection点乘方向一致,即Z轴与LookDirection反向
        /// </summary>
        /// <param name="allConnectors">管件所有连接件</param>
        /// <returns>主连接件</returns>
        public static void GetMainConnector(List<Connector> allConnectors, out Connector mainCon) {
            // mainCon is null when no connector is flagged primary.
            mainCon = allConnectors.Find(p => p.GetMEPConnectorInfo().IsPrimary);
        }

        /// <summary>
        /// 管件主连接件为PrimaryDirection与LookDirection点乘方向一致,即Z轴与LookDirection反向
        /// </summary>
        /// <param name="fitting">管件</param>
        /// <returns>主连接件</returns>

        public static Connector GetMainConnector(Autodesk.Revit.DB.FamilyInstance fitting)
        {
            // Returns the first connector whose family connector info is flagged primary, or null
            // if none is.
            ConnectorSet allCons = fitting.MEPModel.ConnectorManager.Connectors;
            foreach (Connector con in allCons)
            {
                if (con.GetMEPConnectorInfo().IsPrimary)
                {
                    return con;
                }
            }

            return null;

        }


        /// <summary>
        /// 获取管件主规格参数依据所连管道的新尺寸
        /// </summary>
        /// <param name="curDoc"></param>
        /// <param name="fitting">管件</param>
        /// <returns>管件，规格参数名，尺寸(英尺)</returns>

        public static List<Tuple<FamilyInstance, string, double>> GetFittingNewSize(Document curDoc, FamilyInstance fitting)
        {
            // The list holds at most one entry and stays empty on any failure, so callers can loop
            // over it without checks.
            List<Tuple<FamilyInstance, string, double>> Tuples = new List<Tuple<FamilyInstance, string, double>>();
            try
            {
                Connector mainCon = GetMainConnector(fitting);
                ConnectorParamterInfo mainconparainfo = GetPipeFittingConnectorParamterInfo(curDoc, fitting);
                if (null == mainCon || null == mainconparainfo)
                {
                    return Tuples;
                }

                // Only round main connectors are sized here; rectangular or unknown ones return
                // the empty list.
                if (mainconparainfo.GetConnectorType() != HWConnectorType.Circular)
                {
                    return Tuples;
                }

                // Passing just the main connector limits the search to pipes attached at that
                // connector.
                Pipe mainPipe = GetMaxRadiusPipe(new List<Connector> { mainCon }, out Connector mainLinkCon);
                if (null != mainPipe)
                {
                    // E.g. a pipe of diameter 0.5 ft gives 0.25 ft when the main parameter drives
                    // the radius, and 0.5 ft otherwise.
                    double size = mainconparainfo._bIsRadiusParam ? mainPipe.Diameter / 2 : mainPipe.Diameter;
                    Tuples.Add(new Tuple<FamilyInstance, string, double>(fitting, mainconparainfo._mainName, size));
                }
            }
            catch (Exception e)
            {
                CommonTools.Debug("GetFittingNewSize" + e);
            }

            return Tuples;
        }

        /// <summary>
        /// 缓存管件族的连接件参数信息
        /// </summary>
        /// <param name="curDoc"></param>
        /// <param name="fittings">管件们</param>
        public static void CachePipeFittingConnectorInfos(Document curDoc, List<FamilyInstance> fittings)
        {

            foreach (FamilyInstance fitting in fittings)
            {
                // Sprinkler families are left out here; GetSprinklerFamilyInfo reads them with a
                // different rule.
                if (fitting.Category?.Id.IntegerValue != (int)BuiltInCategory.OST_Sprinklers)
                {
                    // The result is discarded; the call is made only to fill the cache.
                    GetPipeFittingConnectorParamterInfo(curDoc, fitting);
                }
            }

        }

        /// <summary>
        /// Reads the cache only and never opens the family, so it returns null for a family not yet
        /// read.
        /// </summary>
        public static ConnectorParamterInfo FindConnectorParamterInfoFromCache(FamilyInstance fitting)
        {
            string hashKey = fitting.Symbol.Family.Name;
            _familyConnectorParamterInfoCache.TryGetValue(hashKey, out var info);
            return info;
        }

        /// <summary>
        /// Unlike GetPipeFittingConnectorParamterInfo, this takes the first connector element in
        /// collector order rather than the primary one and looks only for a radius-linked
        /// parameter, so a family whose connector size is driven by width gets no main name and is
        /// not cached.
        /// </summary>
        public static ConnectorParamterInfo GetSprinklerFamilyInfo(Document curDoc, Family family)
        {
            string hashKey = family.Name;
            var hashExist = _familyConnectorParamterInfoCache.TryGetValue(hashKey, out var info);
            if (hashExist) return info;
            // EditFamily opens a separate family document; Revit refuses it while curDoc is
            // modifiable, so this must run outside a transaction.
            Document fam = curDoc.EditFamily(family);
            FilteredElementCollector collector = new FilteredElementCollector(fam);
            List<Element> elements =
                collector.OfClass(typeof(ConnectorElement))
                    .ToList();
            ConnectorParamterInfo paraInfo = null;
            if (elements.Count > 0)
            {
                ConnectorElement connectorElement = elements[0] as ConnectorElement;
                Transform familyCoordinate = connectorElement.CoordinateSystem;
                paraInfo = new ConnectorParamterInfo(elements.Count, familyCoordinate);
                FamilyParameter mainParam = GetConnectorAssociatedFamilyParameter(fam, connectorElement);
                if (null != mainParam)
                {
                    paraInfo._mainName = mainParam.Definition.Name;
                    paraInfo._bIsRadiusParam = true;
                }
            }
            // Closed without saving, so nothing changes in the family.
            fam.Close(false);

            if (null != paraInfo && paraInfo.IsValid())
            {
                _familyConnectorParamterInfoCache[hashKey] = paraInfo;
                return paraInfo;
            }
            return null;
            
        }
        /// <summary>
        /// 获取管件族的连接件参数信息
        /// </summary>
        /// <param name="curDoc"></param>
        /// <param name="fitting">管件</param>
        /// <returns>参数信息</returns>
        public static ConnectorParamterInfo GetPipeFittingConnectorParamterInfo(Document curDoc, FamilyInstance fitting)
        {

            // A cache hit returns at once without reopening the family, so later edits to that
            // family are not seen.
            string hashKey = fitting.Symbol.Family.Name;

            bool bCanfind = _familyConnectorParamterInfoCache.TryGetValue(hashKey, out var info);
            if (bCanfind)
            {
                return info;
            }

            Document familyDoc = null;
            ConnectorParamterInfo rlt = null;
            try
            {
                // As with the sprinkler reader, EditFamily cannot be called while curDoc has an
                // open transaction.
                familyDoc = curDoc.EditFamily(fitting.Symbol.Family);
                FilteredElementCollector collector = new FilteredElementCollector(familyDoc);
                List<ConnectorElement> connectorElements = new List<ConnectorElement>();
                foreach (Element ele in collector.OfClass(typeof(ConnectorElement)))
                {
                    if (ele is ConnectorElement connectorElement)
                        connectorElements.Add(connectorElement);
                }

                // Without a primary connector element rlt stays null and the method returns null.
                ConnectorElement mainConElement = connectorElements.Find(p => p.IsPrimary);
                if (null != mainConElement)
                {
                    rlt = new ConnectorParamterInfo(connectorElements.Count, mainConElement.CoordinateSystem);
                    // A radius-linked parameter marks the family as round; width and height are
                    // then not read.
                    FamilyParameter mainParam = GetConnectorAssociatedFamilyParameter(familyDoc, mainConElement);
                    if (null != mainParam)
                    {
                        rlt._mainName = mainParam.Definition.Name;
                        rlt._bIsRadiusParam = true;
                    }
                    else
                    {
                        // Falls back to the width; a height tied to a family parameter then
                        // supplies the secondary name, which makes the info rectangular.
                        mainParam = GetConnectorAssociatedFamilyParameter(familyDoc, mainConElement, false);
                        if (null != mainParam)
                            rlt._mainName = mainParam.Definition.Name;
                        Parameter height = mainConElement.get_Parameter(BuiltInParameter.CONNECTOR_HEIGHT);
                        // Height is looked up only when a width parameter was found, so a family
                        // with only height tied gets no names and fails IsValid.
                        if (null != mainParam && null != height)
                            rlt._secondaryName = familyDoc.FamilyManager.GetAssociatedFamilyParameter(height)?.Definition.Name;
                    }

                    // Collects distinct size parameters of the other connectors, reading radius or
                    // width to match the main connector; e.g. a reducer with main "R1" and other
                    // connector "R2" yields ["R2"], while a tee whose branch also uses "R1" adds
                    // nothing.
                    foreach (ConnectorElement ce in connectorElements)
                    {
                        if (ce.Id == mainConElement.Id)
                            continue;

                        FamilyParameter otherParam = GetConnectorAssociatedFamilyParameter(familyDoc, ce, rlt._bIsRadiusParam);
                        if (null != otherParam && otherParam.Definition.Name != rlt._mainName && !rlt._otherNames.Contains(otherParam.Definition.Name))
                            rlt._otherNames.Add(otherParam.Definition.Name);
                    }
                }
            }
            catch (Exception e)
            {
                CommonTools.Debug("GetPipeFittingConnectorParamterInfo" + e);
            }
            finally
            {
                // The finally block closes the family document without saving even when reading
                // throws.
                familyDoc?.Close(false);
            }

            if (null != rlt && rlt.IsValid())
            {
                _familyConnectorParamterInfoCache[hashKey] = rlt;
                return rlt;
            }

            return null;


        }
        /// <summary>
        /// Returns the family parameter tied to the connector's radius or width built-in parameter,
        /// or null if the connector lacks that parameter.
        /// </summary>
        private static FamilyParameter GetConnectorAssociatedFamilyParameter(Document familyDoc, ConnectorElement ce, bool bGetRadius = true)
        {
            Parameter parameter = ce.get_Parameter(bGetRadius ? BuiltInParameter.CONNECTOR_RADIUS : BuiltInParameter.CONNECTOR_WIDTH);
            if (parameter == null)
                return null;
            return familyDoc.FamilyManager.GetAssociatedFamilyParameter(parameter);
        }

        /// <summary>
        /// Only Pipe and Duct are handled; any other element, a cable tray included, gives null.
        /// </summary>
        public static FamilySymbol GetMepSuitableFitting(Document curDoc, Element mep, RoutingPreferenceRuleGroupType fittingType, bool TeeWhenGetJunction = true)
        {
            bool foundSymbol = false;
            FamilySymbol fittingSymbol = null;

            try
            {
                if (mep is Pipe)
                    fittingSymbol = GetPipeSuitableFitting(curDoc, mep as Pipe, fittingType, TeeWhenGetJunction);
                else if (mep is Duct)
                    fittingSymbol = GetDuctSuitableFitting(curDoc, mep as Duct, fittingType, TeeWhenGetJunction);

                foundSymbol = null != fittingSymbol;
            }
            catch (Exception e)
            {
                CommonTools.Debug("GetMepSuitableFitting" + e);
            }

            if (foundSymbol == false)
                return null;
            return fittingSymbol;
        }

        /// <summary>
        /// 获取组件类型
        /// </summary>
        /// <param name="fittingSymbol"></param>
        /// <returns>组件类型</returns>

        public static PartType GetFittingFamilyPartType(FamilySymbol fittingSymbol)
        {
            // Any exception, such as a null symbol, maps to PartType.Undefined.
            try
            {
                return fittingSymbol.GetPartType();
            }
            catch (Exception e)
            {
                CommonTools.Debug("Exception" + e);
                return PartType.Undefined;
            }
        }

        /// <summary>
        /// 依据管件族设备类型获取路由首选规则管件类型
        /// </summary>
        /// <param name="fittingSymbol"></param>
        /// <returns>路由首选规则管件类型</returns>
        public static RoutingPreferenceRuleGroupType GetRoutingGroupType(FamilySymbol fittingSymbol)
        {
            // Part types not listed, Undefined among them, fall through to Unions.
            switch (GetFittingFamilyPartType(fittingSymbol))
            {
                case PartType.Union:
                    return RoutingPreferenceRuleGroupType.Unions;
                case PartType.Elbow:
                    return RoutingPreferenceRuleGroupType.Elbows;
                case PartType.Tee:
                    return RoutingPreferenceRuleGroupType.Junctions;
                case PartType.Cross:
                    return RoutingPreferenceRuleGroupType.Crosses;
                case PartType.Transition:
                    return RoutingPreferenceRuleGroupType.Transitions;
            }

            return RoutingPreferenceRuleGroupType.Unions;
        }

        /// <summary>
        /// 依据管路设备类型获取路由首选规则管件类型
        /// </summary>
        /// <param name="mepCurves">相连的管线</param>
        /// <returns>路由首选规则管件类型</returns>
        public static RoutingPreferenceRuleGroupType GetRoutingGroupType(List<MEPCurve> mepCurves)
        {
            // Null input or a count other than 2, 3 or 4 returns Undefined, e.g. for one curve or
            // five.
            RoutingPreferenceRuleGroupType groupType = RoutingPreferenceRuleGroupType.Undefined;
            if (null == mepCurves)
                return groupType;

            int count = mepCurves.Count;
            if (2 == count)
            {
                Line firstL = (mepCurves[0].Location as LocationCurve)?.Curve as Line;
                Line lastL = (mepCurves[1].Location as LocationCurve)?.Curve as Line;
                // Two curves count as a transition only when both are straight lines with parallel
                // directions; otherwise, including when either is not a line, they count as an
                // elbow.
                if (null != firstL && null != lastL && firstL.Direction.IsParallel(lastL.Direction))
                    groupType = RoutingPreferenceRuleGroupType.Transitions;
                else
                    groupType = RoutingPreferenceRuleGroupType.Elbows;
            }
            else if (3 == count)
            {
                groupType = RoutingPreferenceRuleGroupType.Junctions;
            }
            else if (4 == count)
            {
                groupType = RoutingPreferenceRuleGroupType.Crosses;
            }

            return groupType;
        }

        /// <summary>
        /// 移除管件
        /// </summary>
        /// <param name="pType"></param>
        /// <param name="fitRuleGroupType"></param>
        /// <param name="oldRules"></param>
        /// <returns>bool 移除是否成功</returns>
        public static bool RemovePipeTypeRoutingPreferenceRule(PipeType pType, RoutingPreferenceRuleGroupType fitRuleGroupType, out List<RoutingPreferenceRule> oldRules)
        {
            // The removed rules are handed back so a caller can restore them.
            oldRules = new List<RoutingPreferenceRule>();

            try
            {
                // Rules are copied before any removal, then removed from the last index down so
                // that the indices still to be removed stay valid; removing upward from 0 would
                // shift the later rules and skip every second one.
                int count = pType.RoutingPreferenceManager.GetNumberOfRules(fitRuleGroupType);
                for (int i = 0; i < count; ++i)
                {
                    oldRules.Add(pType.RoutingPreferenceManager.GetRule(fitRuleGroupType, i));
                }

                for (int i = count - 1; i >= 0; --i)
                {
                    pType.RoutingPreferenceManager.RemoveRule(fitRuleGroupType, i);
                }
                // Returns true even when the group had no rules.
                CommonTools.Debug("删除了所有的变径管件类型");
                return true;
            }
            catch (Exception e)
            {
                CommonTools.Debug("RemovePipeTypeRoutingPreferenceRule Exception" + e);
            }

            return false;

        }

        /// <summary>
        /// 设置变径管件管道类型首选规则
        /// </summary>
        /// <param name="pType">管道类型</param>
        /// <param name="fitRuleGroupType">首选规则类型</param>
        /// <param name="rules">规则</param>
        /// <returns>bool 设置是否成功</returns>
        public static bool SetPipeTypeRoutingPreferenceRule(PipeType pType, RoutingPreferenceRuleGroupType fitRuleGroupType, List<RoutingPreferenceRule> rules)
        {

            try
            {
                // The returned flag and saved rules are ignored, so the group's previous rules are
                // lost here.
                RemovePipeTypeRoutingPreferenceRule(pType, fitRuleGroupType, out List<RoutingPreferenceRule> oldRules);

                var manager = pType.RoutingPreferenceManager;

                // Rules are added in list order; if AddRule throws partway, the group keeps only
                // the rules added so far and false is returned.
                foreach (var rule in rules)
                {
                    manager.AddRule(fitRuleGroupType, rule);
                }

                CommonTools.Debug("设置了变径管件类型");

                return true;
            }
            catch (Exception e)
            {
                CommonTools.Debug("SetPipeTypeRoutingPreferenceRule" + e);
            }
            return false;
        }


        public static bool AddPipeTypeRoutingPreferenceRule(PipeType pType, RoutingPreferenceRuleGroupType fitRuleGroupType, FamilySymbol fittingSymbol)
        {
            

            try
            {
                SybeZa.CommonFunction.Log.log4netTool.Info("fittingSymbol.FamilyName： " + fittingSymbol.FamilyName );

                RoutingPreferenceRuleGroupType groupType = fitRuleGroupType;
                // Undefined lets the symbol's own part type choose the group.
                if (groupType == RoutingPreferenceRuleGroupType.Undefined)
                {
                    groupType = GetRoutingGroupType(fittingSymbol);
                }

                var rule = new RoutingPreferenceRule(fittingSymbol.Id, fittingSymbol.Name);
                // Index 0 puts the new rule first in the group, and GetPipeSuitableFitting scans
                // from index 0, so this symbol is picked ahead of older rules.
                pType.RoutingPreferenceManager.AddRule(groupType, rule, 0);

                CommonTools.Debug("设置了变径管件类型");

                return true;
            }
            catch (Exception e)
            {
                CommonTools.Debug("Exception" + e);
            }
            return false;
        }

        /// <summary>
        /// 依据pipe获取最合适管件
        /// </summary>
        /// <param name="curDoc">文档</param>
        /// <param name="pipe">管道</param>
        /// <param name="fittingType">路由首选规则管件类型</param>
        /// <returns>管道最合适管件</returns>
        public static FamilySymbol GetPipeSuitableFitting(Document curDoc, Pipe pipe, RoutingPreferenceRuleGroupType fittingType, bool TeeWhenGetJunction = true)
        {
            var pType = pipe.PipeType;
            // Rules are scanned in stored order, and the first acceptable one wins.
            int ruleNum = pType.RoutingPreferenceManager.GetNumberOfRules(fittingType);
            bool foundSymbol = false;
            FamilySymbol fittingSymbol = null;

            for (int i = 0; i < ruleNum && false == foundSymbol; i++)
            {
                var rule = pType.RoutingPreferenceManager.GetRule(fittingType, i);

                FamilySymbol symbol = curDoc.GetElement(rule.MEPPartId) as FamilySymbol;
                if (null == symbol)
                    continue;

                var type = GetFittingFamilyPartType(symbol);
                // Union symbols are never returned.
                if (type == PartType.Union)
                    continue;
                if (TeeWhenGetJunction && fittingType == RoutingPreferenceRuleGroupType.Junctions && type != PartType.Tee)
                    continue; //Junction时只取三通

                // A rule with no criteria accepts any pipe size.
                if (0 == rule.NumberOfCriteria)
                {
                    fittingSymbol = symbol;
                    foundSymbol = true;
                    break;
                }

                for (int j = 0; j < rule.NumberOfCriteria; j++)
                {
                    // Criteria that are not PrimarySizeCriterion are ignored; e.g. a pipe of
                    // diameter 0.1667 ft matches a criterion of 0.0833 to 0.3333 ft, bounds
                    // included.
                    PrimarySizeCriterion criterion = rule.GetCriterion(j) as PrimarySizeCriterion;
                    if (null != criterion && pipe.Diameter >= criterion.MinimumSize && pipe.Diameter <= criterion.MaximumSize)
                    {
                        fittingSymbol = symbol;
                        foundSymbol = true;
                        // This break leaves only the criteria loop; the outer loop stops through
                        // its foundSymbol condition.
                        break;
                    }
                }
            }

            if (foundSymbol == false)
                return null;
            return fittingSymbol;
        }

        /// <summary>
        /// 依据duct获取最合适管件
        /// </summary>
        /// <param name="curDoc">文档</param>
        /// <param name="duct">风管</param>
        /// <param name="fittingType">路由首选规则管件类型</param>
        /// <returns>风管最合适管件</returns>
        public static FamilySymbol GetDuctSuitableFitting(Document curDoc, Duct duct, RoutingPreferenceRuleGroupType fittingType, bool TeeWhenGetJunction)
        {
            // Unlike the pipe version, no size criteria are checked; the first non-union symbol, a
            // tee for junctions, is taken.
            bool foundSymbol = false;
            FamilySymbol fittingSymbol = null;

            var dType = duct.DuctType;
            if (null == dType)
                return null;

            int ruleNum = dType.RoutingPreferenceManager.GetNumberOfRules(fittingType);
            for (int i = 0; i < ruleNum && false == foundSymbol; i++)
            {
                var rule = dType.RoutingPreferenceManager.GetRule(fittingType, i);

                // fittingSymbol is overwritten on every pass, so a rejected candidate can remain
                // in it; the foundSymbol test at the end makes the method return null then.
                fittingSymbol = curDoc.GetElement(rule.MEPPartId) as FamilySymbol;
                if (null != fittingSymbol)
                {
                    var type = GetFittingFamilyPartType(fittingSymbol);
                    if (TeeWhenGetJunction && fittingType == RoutingPreferenceRuleGroupType.Junctions && type != PartType.Tee)
                        continue; //Junction时只取三通
                    if (type != PartType.Union)
                    {
                        foundSymbol = true;
                        break;
                    }
                }
            }

            if (foundSymbol == false)
                return null;
            return fittingSymbol;
        }

        /// <summary>
        /// 依据管架获取最合适管件
        /// </summary>
        /// <param name="curDoc">文档</param>
        /// <param name="cableTray">管架</param>
        /// <param name="fittingType">路由首选规则管件类型</param>
        /// <returns>管架最合适管件</returns>
        public static FamilySymbol GetCableTraySuitableFitting(Document curDoc, CableTray cableTray, RoutingPreferenceRuleGroupType fittingType)
        {
            bool foundSymbol = false;
            FamilySymbol fittingSymbol = null;
            // The cable tray type is read through GetTypeId; no tee filter and no size criteria
            // apply, only the union exclusion.
            var cType = curDoc.GetElement(cableTray.GetTypeId()) as CableTrayType;
            if (null == cType)
                return null;

            int ruleNum = cType.RoutingPreferenceManager.GetNumberOfRules(fittingType);
            for (int i = 0; i < ruleNum && false == foundSymbol; i++)
            {
                var rule = cType.RoutingPreferenceManager.GetRule(fittingType, i);

                fittingSymbol = curDoc.GetElement(rule.MEPPartId) as FamilySymbol;
                if (null != fittingSymbol)
                {
                    var type = GetFittingFamilyPartType(fittingSymbol);
                    if (type != PartType.Union)
                    {
                        foundSymbol = true;
                        break;
                    }
                }
            }

            if (foundSymbol == false)
                return null;
            return fittingSymbol;
        }
    }


}
