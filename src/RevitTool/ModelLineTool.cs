/*
 * Creates and looks up line styles, which are subcategories of the category named "Lines".
 * CreateLineStyle adds such a subcategory with the given weight, color and optional line pattern
 * inside its own transaction. FindLineStyle returns a subcategory by partial name, and
 * FindGraphicsStyle returns a GraphicsStyle by exact category name.
 */
using Autodesk.Revit.DB;
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Shell;

namespace SybeZa.RevitTool
{
    [ObfuscationAttribute(Exclude = true, ApplyToMembers = true)]
    public class ModelLineTool
    {
        public static Category CreateLineStyle(Document doc, string strLinePatternName, string strLineName, int nWeight, Color color, bool bLinePatternId = true)
        {
            //获取类别表。  
            Categories categories = doc.Settings.Categories;
            Category lineCat = null;
            //获取线型文件，系统自带的三种分别为Center、Hidden、Continuous。  
            LinePatternElement linePatternElem = new FilteredElementCollector(doc).OfClass(typeof(LinePatternElement)).ToList().Find(p => p.Name.Equals(strLinePatternName)) as LinePatternElement;
            string category = "Lines";
            foreach (Category item in categories)
            {
                if (category.Equals(item.Name))
                {
                    lineCat = item;
                    break;
                }
            }
            //创建新的线型样式。  
            Category newLineStyleCat = null;
            // Starts its own transaction on doc, so the caller must not already have one open.
            Transaction tran = new Transaction(doc, "创建线型样式");
            try
            {
                tran.Start();
                newLineStyleCat = categories.NewSubcategory(lineCat, strLineName);
                doc.Regenerate();
                newLineStyleCat.SetLineWeight(nWeight, GraphicsStyleType.Projection);
                newLineStyleCat.LineColor = color;
                if (bLinePatternId)
                {
                    newLineStyleCat.SetLinePatternId(linePatternElem.Id, GraphicsStyleType.Projection);
                }
            }
            catch (Exception err)
            {
                // Failures are only logged. The finally block still commits whatever was done, and
                // null is returned if NewSubcategory itself failed.
                CommonFunction.Log.log4netTool.Error("CreateLineStyle 创建线型样式事务内操作异常", err);
            }
            finally
            {
                if (tran.GetStatus() == TransactionStatus.Started)
                {
                    tran.Commit();
                }
            }
            return newLineStyleCat;
        }
        public static Category FindLineStyle(Document doc, string LineName)
        {
            //获取类别表。  
            Categories categories = doc.Settings.Categories;
            Category lineCat = null;
            foreach (Category item in categories)
            {
                if ("Lines".Equals(item.Name))
                {
                    lineCat = item;
                    break;
                }
            }
            if (lineCat == null)
            {
                return null;
            }
            foreach (Category item in lineCat.SubCategories)
            {
                // Substring match, so the first subcategory whose name contains LineName is
                // returned.
                if (item.Name.Contains(LineName))
                {
                    return item;
                }
            }
            return null;
        }
        public static GraphicsStyle FindGraphicsStyle(Document doc, string LineName)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);

            foreach (Element element in collector.OfClass(typeof(GraphicsStyle)))
            {
                GraphicsStyle gs = element as GraphicsStyle;
                // Exact match on the style's category name. The first matching GraphicsStyle in
                // collector order is returned.
                if (gs.GraphicsStyleCategory.Name.Equals(LineName))
                {
                    return gs;
                }
            }
            return null;
        }
    }
}
