#define WINDOWS64
using System;
using System.Windows.Interop;
using System.Collections.Generic;
using System.Windows.Threading;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using RevitTool = SybeZa.RevitTool;
using CommonForm = SybeZa.CommonFunction;
using Autodesk.Revit.UI.Selection;

#if WINDOWS64
using System.Windows.Forms;
#else
using System.Windows.Forms;
#endif

namespace SybeZa.RevitTool
{
    public class DWGLayerControl : HWCommonTool.Singleton<DWGLayerControl>
    {
        private static object _lock = new object();
        private static DWGLayerControl instance { get; set; }
        private bool _bNotice;
        public static string _DwgFullPath { get; set; }
        public static ImportInstance _dwgInstance { get; set; }
        public static Transform _DwgTrans;

        /// <summary>
        /// 构造函数
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DWGLayerControl()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowSelectElement(UIApplication uiapp, List<SelLayerInfo> AllSelect)
        {
            Document doc = uiapp.ActiveUIDocument.Document;
            HWTransaction.Process(doc, HWCultureInfo.TextExtension.T("显示选择图层"), delegate
            {
                foreach (SelLayerInfo item in AllSelect)
                {
                    try
                    {
                        item._graStyle.GraphicsStyleCategory.set_Visible(doc.ActiveView, true);
                        doc.Regenerate();
                    }
                    catch (Exception ex)
                    {
                        CommonFunction.Log.log4netTool.Error(HWCultureInfo.TextExtension.T("显示指定的图层 ShowSelectElement  ： "), ex);
                    }
                }
            });
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void HideSelectElement(UIApplication uiapp, List<SelLayerInfo> AllSelect)
        {
            Document doc = uiapp.ActiveUIDocument.Document;
            HWTransaction.Process(doc, HWCultureInfo.TextExtension.T("隐藏选择图层"), delegate
            {
                foreach (SelLayerInfo item in AllSelect)
                {
                    try
                    {
                        item._graStyle.GraphicsStyleCategory.set_Visible(doc.ActiveView, false);
                    }
                    catch (Exception ex)
                    {
                        CommonFunction.Log.log4netTool.Error(HWCultureInfo.TextExtension.T("隐藏指定的图层 HideSelectElement  ： "), ex);
                    }
                }
            });
        }
    }
}
