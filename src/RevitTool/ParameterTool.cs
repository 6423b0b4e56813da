/*
 * Reads and writes Revit element parameters as untyped values, finding each parameter by
 * shared-parameter GUID, by BuiltInParameter (or its int value) or by definition name. Setters
 * dispatch on the parameter's StorageType and unbox the supplied object as double, int, ElementId
 * or string. Getters box the matching As* result. The GUID, BuiltInParameter and name-based get
 * and set overloads wrap their work in try/catch and report failure as false or null. The plain
 * typed getters instead return 0, -1 or null. ParameterData wraps one Parameter and, after
 * GetValue, holds its value and an EParamType tag; the out-parameter getters create and fill it.
 * CopeAllParamValue copies writable values between elements through the Parameter-based setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Analysis;

using PvLogiciels.DotNetProtector;

namespace SybeZa.RevitTool{
    /// <summary>
    /// Pairs a Parameter with the value last read by GetValue; obj_Value stays null until a
    /// GetValue call matches a storage type.
    /// </summary>
    public class ParameterData {
        public Parameter parameter { get; private set; }
        /// <summary>
        /// Boxed value: a double for Double storage, an int for Integer, an ElementId, or the
        /// string from AsString.
        /// </summary>
        public Object obj_Value { get; private set; }
        public EParamType storageType { get; private set; }

        [SkipObfus]
        public ParameterData(Parameter parameter) {
            this.parameter = parameter;
        }

        [SkipObfus]
        //获取参数值
        public bool GetValue() {
            // A null parameter returns false before any field changes, so earlier values from a
            // previous call are kept.
            if (parameter == null) {
                return false;
            }

            // Unmatched storage types keep eNone and return false.
            storageType = EParamType.eNone;

            // Revit's StorageType picks both the accessor and the tag. For example, a
            // Double-stored length parameter yields eDouble_R and the raw double from AsDouble in
            // Revit's internal units.
            StorageType revitType = parameter.StorageType;
            if (revitType == StorageType.Double) {
                storageType = EParamType.eDouble_R;
                obj_Value = parameter.AsDouble();
                return true;
            } else if (revitType == StorageType.Integer) {
                obj_Value = parameter.AsInteger();

                // AsInteger always gives an int, so the bool branch is never taken and yes/no
                // parameters come back as eInt.
                if (obj_Value is int) {
                    storageType = EParamType.eInt;
                } else if (obj_Value is bool) {
                    storageType = EParamType.eInt;
                }

                // Integer storage always reports success, whichever tag was set above.
                return true;
            } else if (revitType == StorageType.ElementId) {
                storageType = EParamType.eElementId;
                obj_Value = parameter.AsElementId();
                return true;
            } else if (revitType == StorageType.String) {
                storageType = EParamType.eString;
                obj_Value = parameter.AsString();
                return true;
            }

            // Reached for StorageType.None; obj_Value then keeps whatever a previous call stored.
            return false;
        }
    }

    public static class ParameterTool {

        [SkipObfus]
        public static void CopeAllParamValue(this Element sOurEle,Element DestEle,List<BuiltInParameter> listNoCopeParams = null) {
            // Copies each writable parameter value from sOurEle to DestEle by definition name. It
            // skips read-only parameters, parameters named 长度, 体积 or 面积, and any built-in
            // parameter listed in listNoCopeParams.
            try {
                foreach (Parameter pa in sOurEle.Parameters) {
                    // The InternalDefinition cast only runs when listNoCopeParams is non-null. Any
                    // exception in the loop lands in the outer catch, so it also ends copying of
                    // the parameters not yet reached.
                    if (pa.IsReadOnly || pa.Definition.Name == "长度" || pa.Definition.Name == "体积" || pa.Definition.Name == "面积" || (listNoCopeParams != null && listNoCopeParams.Contains(((InternalDefinition)pa.Definition).BuiltInParameter))) continue;

                    // The per-parameter result is ignored; a name missing or read-only on DestEle
                    // is skipped silently.
                    DestEle.SetElementParameterValue(pa);
                }
            } catch (Exception ex) {

            }
        }

        /// <summary>
        /// 设置图元参数值
        /// </summary>
        /// <param name="ele">图元</param>
        /// <param name="guid">参数GUID</param>
        /// <param name="objParametetValue">参数值</param>
        /// <returns>布尔值</returns>
        [SkipObfus]
        public static bool SetElementParameterValue(this Element ele,Guid guid,Object objParametetValue) {
            // The value must already be boxed as the exact storage type, because C# unboxing does
            // not convert. Passing 3 (a boxed int) to a Double parameter throws
            // InvalidCastException, is caught and returns false, while 3.0 works.
            try {
                Parameter parameter = ele.get_Parameter(guid);

                // A missing or read-only parameter returns false before any cast is attempted.
                if (parameter == null) return false;
                if (parameter.IsReadOnly) return false;

                StorageType type = parameter.StorageType;
                if (type == StorageType.Double) {
                    // Set's own bool result is returned, so Revit refusing the value also shows up
                    // as false.
                    return parameter.Set((double)objParametetValue);
                } else if (type == StorageType.Integer) {

                    return parameter.Set((int)objParametetValue);
                } else if (type == StorageType.ElementId) {
                    return parameter.Set((ElementId)objParametetValue);
                } else if (type == StorageType.String) {
                    return parameter.Set((string)objParametetValue);
                }
            } catch(Exception ex) {
            }
            // Reached for StorageType.None or after any exception in the lookup, cast or Set.
            return false;
        }

        /// <summary>
        /// 设置参数值
        /// </summary>
        /// <param name="ele">图元</param>
        /// <param name="param">参数Parameter值</param>
        /// <returns>布尔值</returns>
        [SkipObfus]
        public static bool SetElementParameterValue(this Element ele, Parameter param) {
            // The target is found by the source definition's name, not by its id, so the two
            // elements may be of different kinds as long as the names match.
            try {
                var parameter = ele.LookupParameter(param.Definition.Name);

                if (parameter == null) return false;
                if (parameter.IsReadOnly) return false;

                // Dispatches on the source parameter's StorageType; the target's storage type is
                // not compared with it.
                switch (param.StorageType) {
                    case StorageType.String:
                        parameter.Set(param.AsString());
                        break;
                    case StorageType.Double:
                        parameter.Set(param.AsDouble());
                        break;
                    case StorageType.ElementId:
                        parameter.Set(param.AsElementId());
                        break;
                    case StorageType.Integer:
                        parameter.Set(param.AsInteger());
                        break;
                    default:
                        break;
                }

                // Returns true once the switch has run, whatever each Set call returned, and also
                // when the source storage type is None and nothing was written.
                return true;
            } catch(Exception ex) {
            }

            return false;
        }

        /// <summary>
        /// 设置图元参数值
        /// </summary>
        /// <param name="ele">图元</param>
        /// <param name="enumValue">BuiltInParameter值</param>
        /// <param name="objParametetValue">参数值</param>
        /// <returns>布尔值</returns>
        [SkipObfus]
        public static bool SetElementParameterValue(this Element ele, BuiltInParameter enumValue, Object objParametetValue) {
            // Same unboxing rules as the GUID overload: the object must be boxed as the exact
            // storage type.
            try {
                Parameter parameter = ele.get_Parameter(enumValue);

                if (parameter == null) return false;
                if (parameter.IsReadOnly) return false;

                StorageType type = parameter.StorageType;
                if (type == StorageType.Double) {
                    return parameter.Set((double)objParametetValue);
                } else if (type == StorageType.Integer) {
                    return parameter.Set((int)objParametetValue);
                } else if (type == StorageType.ElementId) {
                    return parameter.Set((ElementId)objParametetValue);
                } else if (type == StorageType.String) {
                    return parameter.Set((string)objParametetValue);
                }
            } catch(Exception ex) {
            }
            return false;
        }

        /// <summary>
        /// 设置图元参数值
        /// </summary>
        /// <param name="ele">图元</param>
        /// <param name="nValue">参数值</param>
        /// <param name="objParametetValue">图元值</param>
        /// <returns>布尔值</returns>
        [SkipObfus]
        public static bool SetElementParameterValue(this Element ele, int nValue, Object objParametetValue) {
            // The enum cast accepts any int without validation; whether the value names a real
            // parameter is settled only by the BuiltInParameter overload's lookup, whose catch
            // covers failures.
            BuiltInParameter build_in_parameter = (BuiltInParameter)nValue;
            return ele.SetElementParameterValue(build_in_parameter, objParametetValue);
        }

        /// <summary>
        /// 设置图元参数值
        /// </summary>
        /// <param name="ele">图元</param>
        /// <param name="strDefinitionName">参数名称</param>
        /// <param name="objParametetValue">参数值</param>
        /// <returns>布尔值</returns>
        [SkipObfus]
        public static bool SetElementParameterValue(this Element ele, string strDefinitionName, Object objParametetValue) {
            try {
                // LookupParameter searches by the definition name, so the name must match the
                // element's parameter name as Revit reports it.
                Parameter parameter = ele.LookupParameter(strDefinitionName);

                if (parameter == null) return false;
                if (parameter.IsReadOnly) return false;

                StorageType type = parameter.StorageType;
                if (type == StorageType.Double) {
                    return parameter.Set((double)objParametetValue);
                } else if (type == StorageType.Integer) {
                    return parameter.Set((int)objParametetValue);
                } else if (type == StorageType.ElementId) {
                    return parameter.Set((ElementId)objParametetValue);
                } else if (type == StorageType.String) {
                    return parameter.Set((string)objParametetValue);
                }
            } catch (Exception ex) {
            }

            return false;
        }

        /// <summary>
        /// 获取图元参数值
        /// </summary>
        /// <param name="ele">图元</param>
        /// <param name="guid">参数GUID</param>
        /// <returns>参数类型</returns>
        [SkipObfus]
        public static Object GetElementParamterValue(this Element ele,Guid guid) {
            // Returns a boxed double, int, ElementId or string. It returns null for a missing
            // parameter, for StorageType.None or after an exception, so a null result does not say
            // which case occurred.
            try {
                Parameter parameter = ele.get_Parameter(guid);
                if (parameter == null) return null;
                StorageType storageType = parameter.StorageType;
                if (storageType == StorageType.Double) {
                    return parameter.AsDouble();
                } else if (storageType == StorageType.Integer) {

                    return parameter.AsInteger();
                } else if (storageType == StorageType.ElementId) {

                    return parameter.AsElementId();
                } else if (storageType == StorageType.String) {

                    return parameter.AsString();
                }

            } catch (Exception ex) {

            }
            return null;
        }

        /// <summary>
        /// 获取图元参数值
        /// </summary>
        /// <param name="ele">图元</param>
        /// <param name="enumValue">参数值</param>
        /// <returns>object类型</returns>
        [SkipObfus]
        public static Object GetElementParamterValue(this Element ele, BuiltInParameter enumValue)
        {
            try
            {
                // Same dispatch as the GUID overload, with the parameter taken from the built-in
                // enum.
                Parameter parameter = ele.get_Parameter(enumValue);
                if (parameter == null) return null;
                StorageType storageType = parameter.StorageType;
                if (storageType == StorageType.Double)
                {
                    return parameter.AsDouble();
                }
                else if (storageType == StorageType.Integer)
                {

                    return parameter.AsInteger();
                }
                else if (storageType == StorageType.ElementId)
                {

                    return parameter.AsElementId();
                }
                else if (storageType == StorageType.String)
                {

                    return parameter.AsString();
                }

            }
            catch (Exception ex)
            {

            }
            return null;
        }

        /// <summary>
        /// 获取图元参数值
        /// </summary>
        /// <param name="ele">图元</param>
        /// <param name="nValue">参数值</param>
        /// <returns>object类型</returns>
        [SkipObfus]
        public static Object GetElementParamterValue(this Element ele, int nValue) {
            // Unchecked enum cast; the BuiltInParameter overload does the lookup and the exception
            // handling.
            BuiltInParameter builtInParameter = (BuiltInParameter)nValue;
            return ele.GetElementParamterValue(builtInParameter);
        }

        /// <summary>
        /// 获取图元参数值
        /// </summary>
        /// <param name="ele">图元</param>
        /// <param name="strDefinitionName">参数名称</param>
        /// <returns>object类型</returns>
        [SkipObfus]
        public static Object GetElementParamterValue(this Element ele, string strDefinitionName) {
            try {
                // Same dispatch as the other getters, with the parameter found by name through
                // LookupParameter.
                Parameter parameter = ele.LookupParameter(strDefinitionName);
                if (parameter == null) return null;
                StorageType storageType = parameter.StorageType;
                if (storageType == StorageType.Double) {
                    return parameter.AsDouble();
                } else if (storageType == StorageType.Integer) {

                    return parameter.AsInteger();
                } else if (storageType == StorageType.ElementId) {

                    return parameter.AsElementId();
                } else if (storageType == StorageType.String) {

                    return parameter.AsString();
                }
            } catch (Exception ex) {

            }
            return null;
        }


        /// <summary>
        /// 获取图元指定Builtin类型参数
        /// </summary>
        /// <param name="buildIn">参数值</param>
        [SkipObfus]
        public static Parameter GetParameter(this Element ele, BuiltInParameter buildIn) {
            // A null element yields null instead of throwing; the element's own lookup decides the
            // rest.
            if (ele == null) return null;

            return ele.get_Parameter(buildIn);
        }

        /// <summary>
        /// 获取图元参数值
        /// </summary>
        /// <param name="ele">图元</param>
        /// <param name="guid">参数值</param>
        /// <param name="value">参数类型</param>
        /// <returns>System.Boolean类型</returns>
        [SkipObfus]
        public static bool GetElementParamterValue(this Element ele,Guid guid,out ParameterData value) {
            // value is cleared first so it is null on every early false. When GetValue returns
            // false for StorageType.None, value is still a non-null ParameterData.
            value = null;
            try {
                Parameter parameter = ele.get_Parameter(guid);
                if (parameter == null) return false;
                value = new ParameterData(parameter);
                return value.GetValue();
            } catch(Exception ex) {

            }
            return false;
        }

        /// <summary>
        /// 获取图元参数值
        /// </summary>
        /// <param name="ele">图元</param>
        /// <param name="eBuiltInParameter">参数值</param>
        /// <param name="value">参数类型</param>
        /// <returns>System.Boolean类型</returns>
        [SkipObfus]
        public static bool GetElementParamterValue(this Element ele, BuiltInParameter eBuiltInParameter, out ParameterData value) {
            value = null;
            try {
                Parameter parameter = ele.get_Parameter(eBuiltInParameter);
                if (parameter == null) return false;
                value = new ParameterData(parameter);
                return value.GetValue();
            } catch (Exception ex) {

            }
            return false;
        }

        /// <summary>
        /// 获取图元参数值
        /// </summary>
        /// <param name="ele">图元</param>
        /// <param name="nBuiltInParameter">参数值</param>
        /// <param name="value">参数类型</param>
        /// <returns>System.Boolean类型</returns>
        [SkipObfus]
        public static bool GetElementParamterValue(this Element ele, int nBuiltInParameter, out ParameterData value) {
            value = null;
            try {
                // The cast cannot throw; the called overload does its own catching and fills
                // value.
                BuiltInParameter build_In_Parameter = (BuiltInParameter)nBuiltInParameter;
                return ele.GetElementParamterValue(build_In_Parameter, out value);
            } catch (Exception ex) {

            }
            return false;
        }

        /// <summary>
        /// 获取图元参数值
        /// </summary>
        /// <param name="ele">图元</param>
        /// <param name="strDefinitionName">参数值</param>
        /// <param name="value">参数类型</param>
        [SkipObfus]
        public static bool GetElementParamterValue(this Element ele, string strDefinitionName, out ParameterData value) {
            value = null;
            try {
                Parameter parameter = ele.LookupParameter(strDefinitionName);
                if (parameter == null) return false;
                value = new ParameterData(parameter);
                return value.GetValue();
            } catch (Exception ex) {

            }
            return false;
        }

        /// <summary>
        /// 获取图元参数值
        /// </summary>
        /// <param name="parameter">参数值</param>
        /// <param name="value">参数类型</param>
        /// <returns>System.Boolean类型</returns>
        [SkipObfus]
        public static bool GetElementParamterValue(this Parameter parameter, out ParameterData value) {
            try {
                // A null parameter still produces a ParameterData here, and GetValue then returns
                // false with that object in value.
                value = new ParameterData(parameter);
                return value.GetValue();
            } catch (Exception ex) {
                // The out parameter must be assigned on every path, so the catch sets it to null.
                value = null;
            }
            return false;
        }

        /// <summary>
        /// 根据名字获取参数
        /// </summary>
        [SkipObfus]
        public static Parameter GetParameter(this Element element, string name) {
            // Several parameters can share one name. This returns the first non-null entry in the
            // order GetParameters gives, or null when there is none.
            IList<Parameter> parameters = element.GetParameters(name);
            if (parameters.Count != 0) {
                foreach (Parameter item in parameters) {
                    if (item != null) return item;
                }
            }
            return null;
        }

        [SkipObfus]
        public static List<Parameter> GetParamsFromEle(this Element ele) {
            // Copies the ParameterSet through its forward iterator into a List so callers get
            // indexing and LINQ.
            List<Parameter> listParam = new List<Parameter>();

            ParameterSet paramSets = ele.Parameters;
            for (ParameterSetIterator pSet = paramSets.ForwardIterator(); pSet.MoveNext(); ) {
                listParam.Add((Parameter)(pSet.Current));
            }
            return listParam;
        }

        /// <summary>
        /// 通过图元名称获取图元值
        /// </summary>
        /// <param name="strParamterName">参数名称</param>
        /// <returns>双精度(double)</returns>
        [SkipObfus]
        public static double GetParameterByNameAsDouble(this Element ele, string strParamterName) {
            Parameter parameter = ele.GetParameter(strParamterName);
            // A missing parameter returns 0, which cannot be told apart from a real zero value.
            if (parameter == null) return 0;
            return parameter.AsDouble();
        }

        /// <summary>
        /// 通过图元名称获取图元值
        /// </summary>
        /// <param name="strParamterName">参数名称</param>
        /// <returns>(int)整形</returns>
        [SkipObfus]
        public static int GetParameterByNameAsInt(this Element ele, string strParamterName) {
            Parameter parameter = ele.GetParameter(strParamterName);
            // As with the double variant, 0 stands for both a missing parameter and a stored zero.
            if (parameter == null) return 0;
            return parameter.AsInteger();
        }

        /// <summary>
        /// 通过图元名称获取图元值
        /// </summary>
        /// <param name="strParamterName">参数名称</param>
        /// <returns>ElementId类型</returns>
        [SkipObfus]
        public static ElementId GetParameterByNameAsElementId(this Element ele, string strParamterName) {
            Parameter parameter = ele.GetParameter(strParamterName);
            // Unlike the built-in variant below, a missing name gives null here rather than an id
            // of -1.
            if (parameter == null) return null;
            return parameter.AsElementId();
        }

        [SkipObfus]
        public static string GetParameterByNameAsString(this Element ele, string strParamterName) {
            Parameter parameter = ele.GetParameter(strParamterName);
            if (parameter == null) return null;
            return parameter.AsString();
        }

        [SkipObfus]
        public static double Get_ParameterAsDouble(this Element ele, BuiltInParameter p) {
            Parameter parameter = ele.get_Parameter(p);
            // The missing-parameter sentinel is -1 here but 0 in the name-based getters, and a
            // genuinely stored -1 looks the same.
            if (parameter == null) return -1; //表示为 null
            return parameter.AsDouble();
        }

        [SkipObfus]
        public static int Get_ParameterAsInt(this Element ele, BuiltInParameter p) {
            Parameter parameter = ele.get_Parameter(p);
            // A stored integer of -1 and a missing parameter both come back as -1.
            if (parameter == null) return -1; //表示为 null
            return parameter.AsInteger();
        }

        [SkipObfus]
        public static ElementId Get_ParameterAsElementId(this Element ele, BuiltInParameter p) {
            Parameter parameter = ele.get_Parameter(p);
            // The sentinel ElementId(-1) has the same value as ElementId.InvalidElementId, so
            // callers can compare against either.
            if (parameter == null) return new ElementId(-1); //表示为 null
            return parameter.AsElementId();
        }

        [SkipObfus]
        public static string Get_ParameterAsString(this Element ele, BuiltInParameter p) {
            Parameter parameter = ele.get_Parameter(p);
            // null covers both a missing parameter and a null result from AsString.
            if (parameter == null) return null;
            return parameter.AsString();
        }

        [SkipObfus]
        private static Parameter GetParameterByName(this Element ele, string strParameterName, bool isNoneSenseReadOnly = true) {
            // Copies the matches into a List so the read-only filter can replace it.
            List<Parameter> list = new List<Parameter>();
            IList<Parameter> lisTemp = ele.GetParameters(strParameterName);

            if (lisTemp != null || lisTemp.Count != 0) {
                for (int i = 0; i < lisTemp.Count; ++i) list.Add(lisTemp[i]);

                // With the default true, read-only parameters are dropped before choosing, so a
                // writable parameter sharing the name can be picked over a read-only one.
                if (isNoneSenseReadOnly) {
                    list = list.Where(a => !a.IsReadOnly).ToList();
                }

                // Only the first remaining parameter is considered, and its name must equal
                // strParameterName exactly under case-sensitive string.Equals.
                if (list.Count > 0 && list[0].Definition.Name.Equals(strParameterName)) {
                    return list[0];
                }
            }
            return null;
        }

        [SkipObfus]
        public static StorageType GetParamterStorageType(this Element ele, string strParameterName) {
            // Passes false so read-only parameters are included, since only their type is read; a
            // missing name gives StorageType.None.
            Parameter parameter = ele.GetParameterByName(strParameterName, false);
            if (parameter == null) return StorageType.None;
            return parameter.StorageType;
        }

        [SkipObfus]
        public static StorageType GetParamterStorageType(this Element ele, BuiltInParameter p) {
            // A missing built-in parameter gives StorageType.None rather than null.
            Parameter parameter = ele.get_Parameter(p);
            if (parameter == null) return StorageType.None;
            return parameter.StorageType;
        }

        [SkipObfus]
        public static bool SetParameterByNameAsDouble(this Element element, string varName, double varValue) {
            Parameter parameter = element.GetParameterByName(varName);
            if (parameter == null) return false;
            if (parameter.IsReadOnly) return false;
            return parameter.Set(varValue);
        }

        [SkipObfus]
        public static bool SetParameterByNameAsDouble(this Element element, string varName, double varValue, bool isNoneSenseReadOnly = true) {
            // With isNoneSenseReadOnly false a read-only parameter can be found, but the next
            // check rejects it, so read-only parameters return false either way.
            Parameter parameter = element.GetParameterByName(varName, isNoneSenseReadOnly);
            if (parameter == null) return false;
            if (parameter.IsReadOnly) return false;
            return parameter.Set(varValue);
        }

        [SkipObfus]
        public static bool SetParameterByNameAsInt(this Element element, string varName, int varValue) {
            // Has no read-only check of its own and relies on the default filter in
            // GetParameterByName, which already drops read-only parameters.
            Parameter parameter = element.GetParameterByName(varName);
            if (parameter == null) return false;
            return parameter.Set(varValue);
        }
    }
}
