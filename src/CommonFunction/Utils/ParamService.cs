/*
 * Extension methods that read and write an element's parameter, found either by BuiltInParameter
 * through get_Parameter or by name through LookupParameter. Every method checks that the element
 * and parameter exist and, except the string formatters, that the storage type matches the
 * requested kind. Getters return a default (empty string, InvalidElementId, 0.0 or 0) when a check
 * fails, so a missing value and a stored default look the same, and setters simply do nothing.
 */
using Autodesk.Revit.DB;
using System.Runtime.CompilerServices;

namespace SybeZa.CommonFunction.Utils
{
    public static class ParamService
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetStringValue(this Element instance, BuiltInParameter builtInParameter)
        {
            // Empty only for a null element, a missing parameter or a non-string parameter;
            // whatever AsString gives is passed on as it is.
            string tempValue = string.Empty;
            if (null != instance)
            {
                Parameter param = instance.get_Parameter(builtInParameter);
                // The StorageType check keeps AsString away from parameters that hold numbers or
                // ids.
                if (null != param && param.StorageType == StorageType.String)
                {
                    tempValue = param.AsString();
                }
            }
            return tempValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetStringValue(this Element instance, string strName)
        {
            string tempValue = string.Empty;
            if (null != instance)
            {
                // The parameter is found only by its exact name.
                Parameter param = instance.LookupParameter(strName);
                if (null != param && param.StorageType == StorageType.String)
                {
                    tempValue = param.AsString();
                }
            }
            return tempValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ElementId GetElementId(this Element instance, BuiltInParameter builtInParameter)
        {
            ElementId tempValue = ElementId.InvalidElementId;
            if (null != instance)
            {
                Parameter param = instance.get_Parameter(builtInParameter);
                if (null != param && param.StorageType == StorageType.ElementId)
                {
                    // Returns directly from inside the check; tempValue only serves the failure
                    // paths.
                    return param.AsElementId();
                }
            }
            return tempValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ElementId GetElementId(this Element instance, string strName)
        {
            ElementId tempValue = ElementId.InvalidElementId;
            if (null != instance)
            {
                Parameter param = instance.LookupParameter(strName);
                if (null != param && param.StorageType == StorageType.ElementId)
                {
                    return param.AsElementId();
                }
            }
            return tempValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetDoubleValue(this Element instance, BuiltInParameter builtInParameter)
        {
            double tempValue = 0.0;
            if (null != instance)
            {
                Parameter param = instance.get_Parameter(builtInParameter);
                if (null != param && param.StorageType == StorageType.Double)
                {
                    // AsDouble gives the value in Revit's internal units, not in the project's
                    // display units.
                    tempValue = param.AsDouble();
                }
            }
            return tempValue;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetValueAsString(this Element instance, BuiltInParameter builtInParameter, FormatOptions formatOptions = null)
        {
            string tempValue = string.Empty;
            if (null != instance)
            {
                // Unlike the other getters, no storage type is required; any parameter gives its
                // display string.
                Parameter param = instance.get_Parameter(builtInParameter);
                if (null != param)
                {
                    if (formatOptions == null && param.StorageType == StorageType.Double)
                    {
                        // Formatting falls back to the parameter's own display unit only when the
                        // caller passes no options; only a number has a display unit.
                        formatOptions = param.DisplayUnitType.ToFormatOptions();
                    }

                    // Section reference parameters, and values without a display unit, use the
                    // default AsValueString with no format options.
                    if (param.Definition.ParameterType == ParameterType.SectionRef || formatOptions == null)
                    {
                        tempValue = param.AsValueString();
                    }
                    else
                    {
                        tempValue = param.AsValueString(formatOptions);
                    }
                }
            }
            return tempValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetValueAsString(this Element instance, string strName, FormatOptions formatOptions = null)
        {
            string tempValue = string.Empty;
            if (null != instance)
            {
                Parameter param = instance.LookupParameter(strName);
                if (null != param)
                {
                    // Text, integer and element id parameters keep formatOptions null and fall
                    // through to the plain AsValueString below.
                    if (formatOptions == null && param.StorageType == StorageType.Double)
                    {
                        formatOptions = param.DisplayUnitType.ToFormatOptions();
                    }

                    // Options passed by the caller are used for any storage type, except on
                    // section references.
                    if (param.Definition.ParameterType == ParameterType.SectionRef || formatOptions == null)
                    {
                        tempValue = param.AsValueString();
                    }
                    else
                    {
                        tempValue = param.AsValueString(formatOptions);
                    }
                }
            }
            return tempValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetInteger(this Element instance, BuiltInParameter builtInParameter)
        {
            int tempValue = 0;
            if (null != instance)
            {
                Parameter param = instance.get_Parameter(builtInParameter);
                if (null != param && param.StorageType == StorageType.Integer)
                {
                    // A stored 0 and a missing parameter both return 0.
                    tempValue = param.AsInteger();
                }
            }
            return tempValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetDoubleValue(this Element instance, string strName)
        {
            double tempValue = 0.0;
            if (null != instance)
            {
                Parameter param = instance.LookupParameter(strName);
                if (null != param && param.StorageType == StorageType.Double)
                {
                    tempValue = param.AsDouble();
                }
            }
            return tempValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetDoubleValue(this Element instance, BuiltInParameter builtInParameter, double value)
        {
            if (null != instance)
            {
                Parameter param = instance.get_Parameter(builtInParameter);
                if (null != param && param.StorageType == StorageType.Double)
                {
                    // Writes only when the storage is Double; the value is taken in internal units
                    // and, like any Revit change, needs an open transaction.
                    param.Set(value);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetDoubleValue(this Element instance, string strName, double value)
        {
            if (null != instance)
            {
                // A parameter of another storage type is left unchanged without any signal.
                Parameter param = instance.LookupParameter(strName);
                if (null != param && param.StorageType == StorageType.Double)
                {
                    param.Set(value);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetInteger(this Element instance, string strName, int value)
        {
            if (null != instance)
            {
                Parameter param = instance.LookupParameter(strName);
                if (null != param && param.StorageType == StorageType.Integer)
                {
                    // Integer storage also holds yes/no parameters, so 0 and 1 set those.
                    param.Set(value);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetStringValue(this Element instance, string strName, string value)
        {
            if (null != instance)
            {
                Parameter param = instance.LookupParameter(strName);
                if (null != param && param.StorageType == StorageType.String)
                {
                    // Only String storage is written; text is never converted into a number or an
                    // id.
                    param.Set(value);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetStringValue(this Element instance, BuiltInParameter builtInParameter, string value)
        {
            if (null != instance)
            {
                Parameter param = instance.get_Parameter(builtInParameter);
                if (null != param && param.StorageType == StorageType.String)
                {
                    param.Set(value);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetInteger(this Element instance, BuiltInParameter builtInParameter, int value)
        {
            if (null != instance)
            {
                Parameter param = instance.get_Parameter(builtInParameter);
                if (null != param && param.StorageType == StorageType.Integer)
                {
                    param.Set(value);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetElmentId(this Element instance, BuiltInParameter builtInParameter, ElementId value)
        {
            if (null != instance)
            {
                Parameter param = instance.get_Parameter(builtInParameter);
                if (null != param && param.StorageType == StorageType.ElementId)
                {
                    // Writes only to parameters that store an ElementId.
                    param.Set(value);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetElmentId(this Element instance, string strName, ElementId value)
        {
            if (null != instance)
            {
                Parameter param = instance.LookupParameter(strName);
                if (null != param && param.StorageType == StorageType.ElementId)
                {
                    param.Set(value);
                }
            }
        }
    }
}
