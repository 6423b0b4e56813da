/*
 * Converts between numbers, user-facing strings and Revit internal feet for dialog input and
 * display. The Document stored through SetDocument is used by the members that take none (UInt2S,
 * mm2Revit2S, getPDF, getAngle, setBaySize), so SetDocument must run before them; until then T
 * returns "0". Methods that depend on the import unit ask ImportInstanceUnits on each call. UM2DF,
 * UDF2M, UT and the millimeter helpers always use Config.ft2mm. RU returns its input unchanged, so
 * it marks where a value enters internal units without altering it.
 */
using SybeZa.ImportUnit;
using SybeZa.Units.ReturnType;
using System;
using Autodesk.Revit.DB;
using SybeZa.Command;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

namespace SybeZa.Units
{
    using ImportUnit = SybeZa.ImportUnit.ImportUnit;

    /// <summary>
    /// double数值转换类
    /// 双精度转换类
    /// </summary>
    public static partial class Convert
    {
        /// <summary>
        /// Shared by every caller of the overloads that take no Document parameter; null until
        /// SetDocument runs.
        /// </summary>
        private static Document document { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetDocument(Document doc)
        {
            document = doc;
        }

        /// <summary>
        /// 按照文件当前单位转换成RU，注意该方法应该仅仅用于转换输入的参数
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double U(this double val)
        {
            // Unlike ByUnit, any unit other than ft_in and mm is treated as meters instead of
            // returning 0. Example: 3.0 under m gives 3.0 / 0.3048 ≈ 9.843 ft.
            ImportUnit unit = ImportInstanceUnits.GetImportDisplayUnits(null);
            if (unit == ImportUnit.ft_in)
            {
                return val.RU();
            }
            else if (unit == ImportUnit.mm)
            {
                return (val / Config.ft2mm).RU();
            }
            else
            {
                return (val / 0.3048).RU();
            }
        }

        /// <summary>
        /// 将0.001的双精度转换成对象通用的英尺.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double UM2DF(this double val)
        {
            // Converts millimeters to feet whatever the import unit is: 1524 / 304.8 = 5.0.
            return (val / Config.ft2mm).RU();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double UDF2M(this double val)
        {
            // This is the inverse of UM2DF, from feet to millimeters: 5.0 * 304.8 = 1524.
            return (val * Config.ft2mm);
        }

        /// <summary>
        /// 将Int32 根据最小单位代表值转换成对象的双精度表达.
        /// 如果是米制单位，则应该传入1,将1毫米转换成（1/304.8对象单位）.
        /// 如果是英制，则应该传入12，将1ft = 12吋 = （12/304.8对象单位）
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double UI(this int val)
        {
            var unit = ImportInstanceUnits.GetImportDisplayUnits(null);
            // Under ft_in the value is also divided by 12. Example: 12 under ft_in gives 12 /
            // 304.8 / 12 ≈ 0.00328 ft, and under any other unit 1 gives 1 / 304.8 ≈ 0.00328 ft.
            double result = (val / Config.ft2mm) / (unit == ImportUnit.ft_in ? 12 : 1.0);
            return result.RU();
        }

        /// <summary>
        /// 英吋转换成整数,适用于发给程序的参数,两两以上用前面方法最安全
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int UInt2Fractional(this int val)
        {
            // The value is divided by Config.ft2mm and 12 but multiplied back by Config.ft2mm
            // only, so the result is val / 12 rounded to the nearest integer by Convert.ToInt32.
            // Example: 36 gives 3.
            double toMM = (val / Config.ft2mm) / 12;
            toMM = toMM.RU();
            return System.Convert.ToInt32(toMM * Config.ft2mm);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string UInt2S(this int mmValue)
        {
            // Takes millimeters, converts them to feet and formats with the stored document, so
            // before SetDocument the result is "0".
            double val = (mmValue / Config.ft2mm).RU();
            return val.T(document);
        }

        /// <summary>
        /// 以毫米的最小单位来约束revit的内部长度单位.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double RU(this double val)
        {
            // Identity: every .RU() call in these files leaves the number as it is.
            return val;
        }

        /// <summary>
        /// 将示例文件中的字符串转换成Revit2中的长度.
        /// </summary>
        /// <param name="targetString"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double S2Revit2mm(this string targetString, Document doc)
        {
            double result;
            // A failed parse gives 0.0, which cannot be told apart from a parsed zero; TY keeps
            // the success flag.
            bool ok = StringToDouble(targetString, doc, out result);
            if (ok)
            {
                return result;
            }
            return 0.0;
        }

        /// <summary>
        /// 将毫米长度转换成本程序生成Revit的测量字符串.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string mm2Revit2S(this double val)
        {
            // Converts millimeters to feet first, then formats through T with the stored document.
            double dbuff = val / Config.ft2mm;
            return (dbuff.RU()).T(document);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Result4TryParse TY(this string str, Document doc)
        {
            double result;
            bool ok = StringToDouble(str, doc, out result);
            // Keeps the success flag that S2Revit2mm and UT(string, Document) discard.
            return new Result4TryParse(ok, result);
        }

        /// <summary>
        /// 将一个用毫米表示的数值转换成字符串，字符串的显示格式根据用户在软件设置里设置好的格式来显示.
        /// 读xml的时候速度会变慢
        /// </summary>
        /// <param name="mmValue"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string UT(this double mmValue, Document doc)
        {
            // Same as UInt2S for a double, but with an explicit document, so it does not depend on
            // SetDocument.
            double val = (mmValue / Config.ft2mm).RU();
            return val.T(doc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string UT(this int mmValue, Document doc)
        {
            double val = (mmValue / Config.ft2mm).RU();
            return val.T(doc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double UT(this string strValue)
        {
            //读取单位
            XmlDocument xml = new XmlDocument();
            // Reads the XML built by setPDF and returns its x attribute, written there as
            // millimeters with three decimals in invariant culture. The y and p attributes are
            // ignored, and text that is not well-formed XML throws from LoadXml.
            xml.LoadXml(strValue); //加载Xml
            XmlNode root = xml.SelectSingleNode("//Root");
            string tempX;
            tempX = ((XmlElement)root).GetAttribute("x");
            return double.Parse(tempX, System.Globalization.CultureInfo.InvariantCulture);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double UT(this string strValue, Document doc)
        {
            double result;
            bool ok = StringToDouble(strValue, doc, out result);
            if (ok)
            {
                return result;
            }
            return 0.0;
        }

        /// <summary>
        /// 将程序自动生成的字符串变成双精度浮点型.
        /// </summary>
        /// <param name="strValue"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double UTD(this string strValue)
        {
            double result;
            // No document is passed; as with S2Revit2mm, a failed parse yields 0.0.
            bool ok = StringToDouble(strValue, null, out result);
            if (ok)
            {
                return result;
            }
            return 0.0;
        }

        /// <summary>
        /// 将double数值变成revit2相关长度字符串， 比如0.7000000000,变为1英尺. 如果doc为空,格式化的结果不是很合理.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string T(this double val, Document doc)
        {
            // Without a document no formatting is attempted, and every value shows as "0".
            if (doc == null)
            {
                return "0";
            }
            //调用格式化
            return TDFunction.FormatValueUsingUnitsCMEveryWhere(doc, val);
        }

        /// <summary>
        /// 将mm单位转换成格式化的字符串.
        /// </summary>
        /// <param name="mmValue"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string T(this double mmValue, string format)
        {
            // Plain numeric formatting in the current culture, with no unit conversion.
            return mmValue.ToString(format);
        }

        /// <summary>
        /// 将一个表达长度的字符串转换成毫米单位浮点数.
        /// </summary>
        /// <param name="strValue"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string setPDF(this string strValue)
        {
            string doubleString = string.Empty;
            // The parse result flag is ignored; on failure string2mm leaves 0, so x becomes
            // "0.000". Example: "2.5m" gives "2500.000" and "12mm" gives "12.000".
            Convert.string2mm(strValue, out double result);
            doubleString = result.ToString("f3", System.Globalization.CultureInfo.InvariantCulture);

            //将毫米保存成.
            XmlDocument docXML = new XmlDocument();
            XmlDeclaration xmldecl;
            xmldecl = docXML.CreateXmlDeclaration("1.0", null, null);
            xmldecl.Encoding = "UTF-8";
            docXML.AppendChild(xmldecl);

            XmlElement root = docXML.CreateElement("Root");
            // The output is an XML declaration followed by a Root element: x holds the
            // millimeters, y is always "0", and p records GeometryCommon's current unit type.
            root.SetAttribute("x", doubleString);
            root.SetAttribute("y", "0");
            root.SetAttribute("p", GeometryCommon.Instance.GetCurrentUnitType().ToString());
            docXML.AppendChild(root);
            return docXML.OuterXml;
        }

        /// <summary>
        /// 将字符串长度转换成毫米值.
        /// </summary>
        /// <param name="strValue"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string getPDF(this string strValue)
        {
            // UTD parses the text and T formats that number with the stored document, with no unit
            // conversion in between.
            double result = strValue.UTD();
            return result.T(document);
        }

        /// <summary>
        /// 将一个表达长度的字符串转换成毫米单位浮点数.
        /// </summary>
        /// <param name="strValue"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double calPDF(this string strValue)
        {
            // The success flag is dropped, so unparsable text gives 0. Under imperial display the
            // number is multiplied by Config.ft2mm (2 becomes 609.6); under metric it is returned
            // as typed.
            TryParseMeters(strValue, out double result);
            return result;
        }

        /// <summary>
        /// 用于墙的注释性尺寸的显示
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string getCLF(this double value)
        {
            return Convert.U2MStringByRevit(value);
        }

        /// <summary>
        /// 用于墙的注释性尺寸的输入
        /// </summary>
        /// <param name="strValue"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double setCLF(this string strValue)
        {
            var unit = ImportInstanceUnits.GetImportDisplayUnits(null);
            // Under ft_in the text before a foot mark (') is feet and the rest inches, so 5'6"
            // and the host's 5' - 6" give 5.5. Other marks are stripped before parsing.
            int mark = unit == ImportUnit.ft_in ? strValue.IndexOf('\'') : -1;
            double feet = mark >= 0 ? strValue.Substring(0, mark).UTD() : 0.0;
            string rest = mark >= 0 ? strValue.Substring(mark + 1).TrimStart(' ', '-') : strValue;
            // The remainder is divided by 12 for inches or by Config.ft2mm for millimeters, and
            // under m it is also read as millimeters. Example: under mm "1524" gives 0 + 1524 /
            // 304.8 = 5.0 ft; under ft_in "5'6"" gives 5 + 6 / 12 = 5.5.
            return (feet + rest.Replace("\"", string.Empty).Replace("\'", string.Empty).UTD() / (unit == ImportUnit.ft_in ? 12.0 : Config.ft2mm)).RU();
        }

        /// <summary>
        /// 用于用户界面显示面积用的字符串
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string getCLE(this double value)
        {
            var unit = ImportInstanceUnits.GetImportDisplayUnits(null);
            if (unit == ImportUnit.ft_in)
            {
                // Multiplies by Config.ft2mm and formats with up to two decimals; under ft_in the
                // same number gets an inch mark and the 显示值 label. Example: 2.0 gives "609.6".
                return (value * Config.ft2mm).T("#0.##") + "\"(显示值)";
            }
            else
            {
                return (value * Config.ft2mm).T("#0.##");
            }
        }

        /// <summary>
        ///  用于面积输入用的字符串.
        /// </summary>
        /// <param name="strValue"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double setCLE(this string strValue)
        {
            var unit = ImportInstanceUnits.GetImportDisplayUnits(null);
            // Strips inch and foot marks, parses the text, divides by Config.ft2mm and then
            // applies SqrtJ2. Because RU returns its input, both branches compute the same value.
            double dbuff = (strValue.Replace("\"", string.Empty).Replace("\'", string.Empty).UTD() / Config.ft2mm).RU();
            if (unit == ImportUnit.ft_in)
            {
                return dbuff.RU().SqrtJ2();
            }
            else
            {
                return dbuff.SqrtJ2();
            }
        }

        /// <summary>
        /// 将一个字符串变成浮点数.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool TryParse(string s, out double result)
        {
            // Uses the current culture and the default number styles, so the decimal separator
            // follows regional settings; on failure result is 0.
            return double.TryParse(s, out result);
        }

        /// <summary>
        /// 把输入的字符串转换成数值，英制项目时按304.8倍进行数值转换操作.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool TryParseMeters(string s, out double result)
        {
            // Reads the display setting rather than the import unit, so an Auto import follows
            // whatever metric or imperial choice was last stored.
            DisplayUnit display = SybeZa.ImportUnit.ImportInstanceUnits.Instance.GetCurrentImportDisplayUnitType();
            bool ok = TryParse(s, out result);
            if (display == DisplayUnit.IMPERIAL)
            {
                // Also applied when parsing failed, which leaves 0 * ft2mm = 0.
                result = result * Config.ft2mm;
            }
            return ok;
        }

        /// <summary>
        /// 获取角度
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string getAngle(this double val)
        {
            // Formats the radians with the stored document's angle settings, then removes one kind
            // of degree mark: 度 if present, otherwise °. Example: "45.00°" becomes "45.00".
            string returnString = UnitFormatUtils.Format(document.GetUnits(), SpecTypeId.Angle, val, false);
            if (returnString.Contains("度"))
            {
                returnString = returnString.Replace("度", "");
            }
            else if (returnString.Contains("°"))
            {
                returnString = returnString.Replace("°", "");
            }
            return returnString;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool setAngle(this string strValue, out double result)
        {
            result = 0.0;
            bool ok = false;

            // The number is read in degrees and returned in internal radians, as getAngle
            // formats it. result is 0 on failure.
            if (TryParse(strValue, out result))
            {
                result = result.ToRadian();
                ok = true;
            }

            return ok;
        }

        /// <summary>
        /// 设定bay尺寸
        /// 将转换后的数据
        /// </summary>
        /// <param name="strValue"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool setBaySize(this string strValue, out double result)
        {
            //调用方法将String转换成Double数值.
            return UnitParseFeatureHelper.TryStringToInternalValue(document, strValue, out result);
        }

        /// <summary>
        /// 将字符串长度转换成整数距离.
        /// </summary>
        /// <param name="strValue"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int setDist(this string strValue)
        {
            // getPDF formats the input with the stored document, and UTD parses that text back
            // before mmToRevit and round2int. Without SetDocument, T yields "0", so the chain
            // starts from 0.
            double d3 = strValue.getPDF().UTD().mmToRevit();
            return d3.round2int();
        }

        /// <summary>
        /// 将设置好的偏移值进行字符串处理
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string getExtendDist(this double val)
        {
            // Default current-culture formatting, with no unit conversion.
            return val.ToString();
        }

        /// <summary>
        /// Pics覆盖时选择截至图符号使用的特殊字符串转换
        /// </summary>
        /// <param name="strValue"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool setExtendDist(this string strValue, out double result)
        {
            result = 0.0;
            // Any text containing m, M or 米 qualifies, since "mm" contains "m".
            string[] strList = { "m", "M", "MM", "mm", "米" };
            bool itemMatched = false;
            for (int i = 0; i < strList.Length; i++)
            {
                if (strValue.Contains(strList[i]))
                {
                    itemMatched = true;
                    continue;
                }
            }
            // This check ignores the unit test and gives 15000 mm whether or not a unit mark is
            // present.
            if (strValue.Contains("默认长度"))
            {
                result = 15000.0.mmToRevit();
                return true;
            }
            if (!itemMatched)
            {
                return false;
            }
            // Millimeter marks are handled before meters because "mm" also contains "m". Example:
            // "500mm" gives 500 mm and "3M" gives 3000 mm.
            if (strValue.Contains("mm") || strValue.Contains("MM"))
            {
                result = strValue.Replace("mm", "").Replace("MM", "").UTD().mmToRevit();
                return true;
            }
            // Removes 米, m and M, then multiplies by 1000, so "2.5米" becomes 2500 mm before
            // mmToRevit.
            result = (strValue.Replace("米", "").Replace("m", "").Replace("M", "").UTD() * 1000).mmToRevit();
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool string2mm(this string strValue, out double result)
        {
            result = 0;
            // Only lowercase marks are recognized, and "mm" is tested first because it contains
            // "m". Example: "12mm" gives 12, "2.5m" gives 2500, and "40" is taken as 40
            // millimeters.
            if (strValue.Contains("mm"))
            {
                return TryParse(strValue.Replace("mm", ""), out result);
            }
            else if (strValue.Contains("m"))
            {
                if (TryParse(strValue.Replace("m", ""), out result))
                {
                    result *= 1000;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return TryParse(strValue, out result);
        }
    }
}
