/*
 * Converts Uniformat codes between a two-part Uniformat_CodeData, a "big-small" string joined by a
 * hyphen, and a parameter on a Revit element. The string parsers accept exactly two non-empty
 * hyphen-separated parts. The element readers fetch the code either from the built-in
 * UNIFORMAT_CODE parameter or from the parameter named by DataValue.Uniformat_Code_Name, and
 * return null or false on any failure. The setters write the joined string to the named parameter.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SybeZa.RevitTool;

namespace SybeZa.CommonFunction
{
    public class Uniformat_CodeUtils
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetUniformat_Code(Uniformat_CodeData uniformat)
        {
            // Example: big class "A10" and small class "20" give "A10-20"; a null uniformat throws
            // here.
            return $"{uniformat.strBigClass}-{uniformat.strSmallClass}";
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Uniformat_CodeData GetUniformat_CodeData(string strParamval)
        {
            if (string.IsNullOrEmpty(strParamval))
            {
                return null;
            }
            // Empty parts are dropped, so "A10--20" parses to two parts, while "A10-20-30" or
            // "A10" return null.
            string[] strArray = strParamval.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
            if (strArray.Length != 2)
            {
                return null;
            }
            Uniformat_CodeData result = new Uniformat_CodeData();
            // The returned object is the one GetUniformatCodeData builds; the one allocated above
            // is replaced.
            if (!Uniformat_CodeUtils.GetUniformatCodeData(strParamval, out result)) return null;
            return result;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Uniformat_CodeData GetUniformat_CodeData(Autodesk.Revit.DB.Element ele)
        {
            try
            {
                Uniformat_CodeData res = new Uniformat_CodeData();

                // This reads the built-in UNIFORMAT_CODE parameter, the one named by
                // DataValue.Uniformat_Code_Name that the setters write.
                object strCode = Revit.ElementParameterUtils.GetBuiltInParameter(ele, new List<BuiltInParameter>() { BuiltInParameter.UNIFORMAT_CODE }, out BuiltInParameter outParam);
                // A missing parameter gives null; a non-string value becomes null at the as-cast
                // below, which GetUniformatCodeData rejects.
                if(strCode==null)  return null;

                if (!Uniformat_CodeUtils.GetUniformatCodeData(strCode as string, out res)) return null;
                return res;       
            }
            catch (System.Exception ex)
            {
                // Any exception from reading the parameter is turned into a null result.
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool SetUniformat_Code(Autodesk.Revit.DB.Element ele, Uniformat_CodeData uniformat)
        {
            // The parameter to write is looked up by name; if that lookup fails, nothing is
            // written and false is returned.
            ParameterData paraName = ParameterDataUtils.GetParameterName(DataValue.Uniformat_Code_Name);
            if(paraName!=null)
            {
                // Returns whatever SetElementParamValue reports.
                return Revit.ElementParameterUtils.SetElementParamValue(ele, paraName, GetUniformat_Code(uniformat));
            }
            else
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetUniformat_Code(string strBigClass, string strSmallClass)
        {
            return $"{strBigClass}-{strSmallClass}";
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool SetUniformat_Code(Autodesk.Revit.DB.Element ele, string strBigClass, string strSmallClass)
        {
            ParameterData paraName = ParameterDataUtils.GetParameterName(DataValue.Uniformat_Code_Name);
            if (paraName != null)
            {
                return Revit.ElementParameterUtils.SetElementParamValue(ele, paraName, GetUniformat_Code(strBigClass,strSmallClass));
            }
            else
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetUniformat_Code(Autodesk.Revit.DB.Element ele)
        {
            object strCode = Revit.ElementParameterUtils.GetBuiltInParameter(ele, new List<BuiltInParameter>() { BuiltInParameter.UNIFORMAT_CODE }, out BuiltInParameter outParam);
            // Returns the raw value without parsing it, so it may be null or hold any number of
            // parts.
            return strCode as string;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool GetUniformatCodeData(string strParamval, out Uniformat_CodeData uniformat_CodeData)
        {
            bool isOk = false;
            uniformat_CodeData = null;
            // The do-while(false) block lets each failed check break to the single return with
            // isOk still false.
            do
            {
                if (strParamval == null) break;
                string[] strNumberGroup = strParamval.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);//注意：当字符串为空时，Split返回的数组长度是0。
                if (strNumberGroup.Length != 2) break;
                uniformat_CodeData = new Uniformat_CodeData();
                uniformat_CodeData.strBigClass = strNumberGroup[0];
                uniformat_CodeData.strSmallClass = strNumberGroup[1];
                isOk = true;
            } while (false);
            return isOk;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool GetUniformatCodeData(Autodesk.Revit.DB.Element ele, out Uniformat_CodeData uniformat_CodeData)
        {
            bool isOk = false;
            uniformat_CodeData = null;
            do
            {
                if (ele == null) break;
                ParameterData paraName = ParameterDataUtils.GetParameterName(DataValue.Uniformat_Code_Name);
                if (paraName == null) break;
                string strCode = null;
                try
                {
                    // LookupParameter returns null when the element has no parameter of that name;
                    // the exception that follows is caught and treated as failure.
                    strCode = ele.LookupParameter(paraName.GetParameterName()).AsValueString();
                }
                catch (System.Exception ex)
                {
                    break;
                }
                if (strCode == null) break;


                // Unlike GetUniformat_CodeData(Element), this overload reads the value string of
                // the named parameter, not the built-in UNIFORMAT_CODE parameter.
                if (!GetUniformatCodeData(strCode, out uniformat_CodeData)) break;
                isOk = true;
            } while (false);
            return isOk;
        }
    }
}
