/*
 * Keeps, in one shared singleton, the unit chosen for imported values and a metric or imperial
 * display setting, and turns raw input numbers into Revit internal feet. SetCurrentImportUnit
 * stores the unit and, unless it is Auto, derives the display setting from it. The getters resolve
 * Auto back into mm or ft_in from that display setting. The static GetImportDisplayUnits and
 * GetImportDisplayScaleFactor read the same singleton state, and the extension methods in
 * ImportInstanceUnitsTranser call GetImportDisplayUnits on every conversion, so a change of unit
 * applies to the next value converted.
 */
using HWCommonTool;
using SybeZa.Units;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System.Runtime.CompilerServices;

namespace SybeZa.ImportUnit
{
    /// <summary>
    /// 导入单位
    /// </summary>
    public class ImportInstanceUnits : Singleton<ImportInstanceUnits>
    {
        /// <summary>
        /// Metric or imperial choice. It is set by SetCurrentImportDisplayUnitType, or as a side
        /// effect of SetCurrentImportUnit with a concrete unit, and it is read to resolve Auto.
        /// </summary>
        private DisplayUnit _displayUnit { get; set; }
        /// <summary>
        /// The unit last passed to SetCurrentImportUnit, which may be Auto; the public getters
        /// return it with Auto already resolved.
        /// </summary>
        private ImportUnit _currentProcessUnit { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ImportInstanceUnits()
        {
        }

        /// <summary>
        /// 设置当前的导入单位
        /// </summary>
        /// <param name="unit"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCurrentImportUnit(ImportUnit unit)
        {
            // Auto keeps whatever display unit was set before, so Auto later resolves from that
            // earlier choice.
            if (unit == ImportUnit.Auto)
            {
                this._currentProcessUnit = unit;
            }
            else
            {
                this._currentProcessUnit = unit;
                // Only ft_in maps to imperial; mm, m and any other concrete unit map to metric.
                this._displayUnit = unit == ImportUnit.ft_in ? DisplayUnit.IMPERIAL : DisplayUnit.METRIC;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DisplayUnit GetCurrentImportDisplayUnitType()
        {
            return this._displayUnit;
        }

        /// <summary>
        /// 设置当前输出单位
        /// </summary>
        /// <param name="displayUnit"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCurrentImportDisplayUnitType(DisplayUnit displayUnit)
        {
            this._displayUnit = displayUnit;
        }

        /// <summary>
        /// 获取导入文件的当前单位
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ImportUnit GetCurrentImportUnit()
        {
            if (_currentProcessUnit == ImportUnit.Auto)
            {
                // Auto is resolved here from this object's display unit, so this method never returns Auto.
                return this._displayUnit == DisplayUnit.METRIC ? ImportUnit.mm : ImportUnit.ft_in;
            }
            else
            {
                return this._currentProcessUnit;
            }
        }

        /// <summary>
        /// 获取指定导入文件的单位
        /// </summary>
        /// <param name="linkType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ImportUnit GetImportDisplayUnits(Element linkType)
        {
            // The result depends only on the singleton's state, not on linkType.
            ImportUnit unit = ImportInstanceUnits.Instance._currentProcessUnit;
            if (unit == ImportUnit.Auto)
            {
                return ImportInstanceUnits.Instance._displayUnit == DisplayUnit.METRIC ? ImportUnit.mm : ImportUnit.ft_in;
            }
            return unit;
        }

        /// <summary>
        /// 获取指定导入文件的转换因子
        /// </summary>
        /// <param name="linkType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetImportDisplayScaleFactor(Element linkType)
        {
            ImportUnit unit = GetImportDisplayUnits(linkType);
            // This is the factor from feet to the import unit: mm gives Config.ft2mm (304.8 per
            // the doc comments in Convert), m gives 0.3048, and ft_in or any other unit gives 1.
            // Example: 2 ft in an mm import reads as 2 * 304.8 = 609.6.
            return unit == ImportUnit.mm ? Config.ft2mm :
                   unit == ImportUnit.m ? 0.3048 : 1.0;
        }
    }

    /// <summary>
    /// 转换类
    /// </summary>
    public static class ImportInstanceUnitsTranser
    {
        /// <summary>
        /// 输入值按照当前数据转换为revit内部数值
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double ByUnit(this double input)
        {
            // This divides by the factor GetImportDisplayScaleFactor multiplies by, giving
            // internal feet. Example: with mm, 609.6 / 304.8 = 2.0; with m, 0.9144 / 0.3048 = 3.0.
            // A unit other than ft_in, mm or m gives 0.0.
            ImportUnit unit = ImportInstanceUnits.GetImportDisplayUnits(null);
            if (unit == ImportUnit.ft_in)
            {
                return input.RU();
            }
            else if (unit == ImportUnit.mm)
            {
                return (input * 1.0 / Config.ft2mm).RU();
            }
            else if (unit == ImportUnit.m)
            {
                return (input * 1.0 / 0.3048).RU();
            }
            return 0.0;
        }

        /// <summary>
        /// 输入列表转换为内部单位列表
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<double> AsUnit(this List<double> input)
        {
            // Builds a new list in the same order and leaves the input untouched; an empty list
            // gives an empty list.
            List<double> vs = new List<double>();
            foreach (var item in input)
            {
                // The single-value AsUnit re-reads the current unit for each item.
                vs.Add(item.AsUnit());
            }
            return vs;
        }

        /// <summary>
        /// 输入值转换为内部单位
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double AsUnit(this double item)
        {
            // Same rule as ByUnit: ft_in passes through, mm divides by Config.ft2mm, m divides by
            // 0.3048, and any other unit yields 0.0.
            ImportUnit unit = ImportInstanceUnits.GetImportDisplayUnits(null);
            if (unit == ImportUnit.ft_in)
            {
                return item.RU();
            }
            else if (unit == ImportUnit.mm)
            {
                return (item * 1.0 / Config.ft2mm).RU();
            }
            else if (unit == ImportUnit.m)
            {
                return (item * 1.0 / 0.3048).RU();
            }
            return 0.0;
        }
    }
}
