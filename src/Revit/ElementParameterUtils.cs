using Autodesk.Revit.DB;
using SybeZa.CommonFunction;
using System.Collections.Generic;

namespace SybeZa.Revit
{
    public static class ElementParameterUtils
    {
        /// <summary>
        /// The value of the first of the built-in parameters that the element has, by its storage
        /// type, and which one it was; null when it has none of them.
        /// </summary>
        public static object GetBuiltInParameter(Element ele, List<BuiltInParameter> builtInParameters, out BuiltInParameter found)
        {
            found = BuiltInParameter.INVALID;
            foreach (BuiltInParameter bip in builtInParameters)
            {
                Parameter param = ele.get_Parameter(bip);
                if (param == null) continue;
                found = bip;
                switch (param.StorageType)
                {
                    case StorageType.String: return param.AsString();
                    case StorageType.Double: return param.AsDouble();
                    case StorageType.Integer: return param.AsInteger();
                    case StorageType.ElementId: return param.AsElementId();
                    default: return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Sets the text of the element's parameter; false when it has no such parameter.
        /// </summary>
        public static bool SetElementParamValue(Element ele, ParameterData paramData, string value)
        {
            Parameter param = ele.LookupParameter(paramData.GetParameterName());
            return param != null && param.Set(value);
        }
    }
}
