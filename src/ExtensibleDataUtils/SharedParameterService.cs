/*
 * Creates shared parameters and binds them to model categories, or unbinds them. Adding resolves
 * the shared parameter file beside this assembly, then a named group in it, then each definition
 * by name, and binds every definition to the category as an instance or type parameter, widening
 * any existing binding. Removal scans all groups of the same file for the given names and takes
 * the category out of each matching definition's binding, dropping the binding when no category
 * remains. Both paths point the Revit application's shared parameter file at this file as a side
 * effect.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Document = Autodesk.Revit.DB.Document;

namespace SybeZa.ExtensibleDataUtils
{
    /// <summary>
    /// 用来处理创建共享参数的工具类
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    [Obsolete("2021/10/21 张三 此类只在PC中使用过，将被舍弃。使用 SybeZa.RevitTool.ShareParamsTool 代替。")]
    public class SharedParameterService
    {

        private Document _document;

        /// <summary>
        /// Holds the file name only; the folder is fixed in GetOrCreateSharedParamsFile.
        /// </summary>
        private readonly string ShareParamFileName;

        public SharedParameterService(Document document, string shareParamFileName = "商船造价参数.txt")
        {
            _document = document;
            ShareParamFileName = shareParamFileName;
        }
        
        /// <summary>
        ///     增加共享参数
        /// </summary>
        /// <param name="groupName">分组名称</param>
        /// <param name="paramNames">参数名称集合</param>
        /// <param name="buildInCate">内建族类别</param>
        /// <param name="bIstanceParam">是否为实例属性</param>
        /// <param name="groupType">参数元组名称，可空，目前不支持重置</param>
        /// <param name="isVisible">是否可见参数</param>
        /// <param name="bIsInTransaction">代表当前请求是否在事务中</param>
        /// <param name="isReadonly">是否是只读参数</param>
        /// <param name="paramType">参数类型，可空</param>
        public void AddSharedParamToCategory(string groupName, IEnumerable<string> paramNames, BuiltInCategory buildInCate,bool bIstanceParam,
            ParameterType paramType = ParameterType.Text , 
            BuiltInParameterGroup groupType = BuiltInParameterGroup.PG_IFC, 
            bool isVisible=true , bool isReadonly = false ,bool bIsInTransaction=false)
        {
            // The group, and with it the shared parameter file, is resolved before the category is
            // checked, so both may be created even when the category check then throws.
            var group = GetOrCreateGroup(groupName);
            var cate = _document.Settings.Categories.get_Item(buildInCate);
            // Deferred so the same body can run either inside a caller's transaction or through
            // _document.Run. Definitions are created in the file, while bindings change in the
            // document.
            Action BindToCategory = () =>
            {
                foreach (var itemParamName in paramNames)
                {
                    // Repeated names are harmless: a later pass finds the existing definition and
                    // binds the same category set again.
                    Definition definition = this.GetOrCreateParamDefinition(group, itemParamName, paramType, isVisible, isReadonly);
                    this.BindToCategoryParam(definition, cate, groupType, bIstanceParam);
                }
            };

            if (cate == null)
            {
                throw new ApplicationException("Failed to get Category data.");
            }
            if (group == null)
            {
                throw new ApplicationException("Failed to get or create Group data.");
            }
            // True means the caller already has an open transaction, so the body runs directly;
            // false hands it to _document.Run.
            if (!bIsInTransaction)
            {
                _document.Run(() => BindToCategory.Invoke());
            }
            else
            {
                BindToCategory();
            }
        }

        /// <summary>
        /// 获取或创建分组集
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        private DefinitionGroup GetOrCreateGroup(string groupName)
        {
            // The file is reopened on every call, once for each add or remove request.
            DefinitionFile file = GetOrCreateSharedParamsFile(_document.Application);
            return GetOrCreateSharedParamsGroup(file, groupName);
        }

        /// <summary>
        /// 创建共享参数文件
        /// </summary>
        /// <param name="app"></param>
        /// <returns></returns>
        private DefinitionFile GetOrCreateSharedParamsFile(Application app)
        {
            Assembly thisAssembly = Assembly.GetExecutingAssembly();
            var thisAssemblyDirectory = System.IO.Path.GetDirectoryName(thisAssembly.Location);

            // The file sits in a fixed subfolder next to this assembly; by default it is named after
            // the parameters' description and made below when missing.
            var fullPath = thisAssemblyDirectory + @"\商船造价行业算量插件核心参数\" + ShareParamFileName;

            // Create a new shared parameter file.
            if (!File.Exists(fullPath))
            {
                // File.Create needs the subfolder to exist already; a missing folder makes it
                // throw.
                var fileStream = File.Create(fullPath);

                // An empty string is written only so that the file exists, and the stream is
                // closed before Revit opens the path.
                var streamWriter = new StreamWriter(fileStream);
                streamWriter.Write("");
                streamWriter.Close();
            }

            var paramExists = new System.IO.FileInfo(fullPath).Exists;

            if (!paramExists)
                throw new ApplicationException("Not add share params file.");

            // Open with Revit api
            app.SharedParametersFilename = fullPath;
            // Assigning SharedParametersFilename changes the application's current shared
            // parameter file for all later use, not only for this class; OpenSharedParameterFile
            // then reads that file.
            return app.OpenSharedParameterFile();
        }

        /// <summary>
        /// 获取或创建分组
        /// </summary>
        /// <param name="file"></param>
        /// <param name="groupName"></param>
        /// <returns></returns>
        private DefinitionGroup GetOrCreateSharedParamsGroup(DefinitionFile file, string groupName)
        {
            // Try to get the group.
            var group = file.Groups.get_Item(groupName);

            // If the group is null, then create a new one.
            if (group == null) group = file.Groups.Create(groupName);

            // Return the result.
            return group;
        }

        /// <summary>
        /// 获取或创建族参数
        /// </summary>
        /// <param name="group"></param>
        /// <param name="paramName"></param>
        /// <param name="paramType"></param>
        /// <param name="isVisible"></param>
        /// <returns></returns>
        private Definition GetOrCreateParamDefinition(DefinitionGroup group, string paramName, ParameterType paramType,bool isVisible,bool isReadonly)
        {
            // Lookup is by name within this group only. An existing definition is returned
            // unchanged, so paramType, isVisible and isReadonly apply only when a definition is
            // first created.
            var definition = group.Definitions.get_Item(paramName);

            if (definition == null)
            {
                var newOptions = new ExternalDefinitionCreationOptions(paramName, paramType);
                newOptions.Visible = isVisible;
                newOptions.Description = "商船造价参数";
                // UserModifiable false keeps users from editing the value in the interface, while
                // API code can still set it.
                newOptions.UserModifiable = !isReadonly;

                definition = group.Definitions.Create(newOptions);
            }

            return definition;
        }

        /// <summary>
        /// 将共享参数绑定到族类别
        /// </summary>
        /// <param name="definition"></param>
        /// <param name="cate"></param>
        /// <param name="groupType">缺省到IDENTITY DATA 分组</param>
        /// <param name="bIstanceParam"></param>
        private bool BindToCategoryParam(Definition definition, Category cate ,BuiltInParameterGroup groupType , bool bIstanceParam)
        {
            // A definition already bound keeps its categories and gets this one as well: Insert
            // is used when it is not bound yet, otherwise ReInsert with the widened set.
            var oldBinding = _document.ParameterBindings.get_Item(definition) as ElementBinding;

            // Init the binding value.
            Binding targetBinding = null;

            // Example: a definition bound to Walls and now bound to Floors ends with {Walls,
            // Floors}; inserting a category that is already present adds nothing.
            var catesParam = new CategorySet();
            if (oldBinding != null)
            {
                foreach (Category oldCate in oldBinding.Categories)
                    catesParam.Insert(oldCate);
            }
            catesParam.Insert(cate);
            {
                // The old binding's kind is not reused; bIstanceParam alone decides between an
                // instance and a type binding.
                if (bIstanceParam)
                {
                    targetBinding = _document.Application.Create.NewInstanceBinding(catesParam);
                }
                else
                {
                    targetBinding = _document.Application.Create.NewTypeBinding(catesParam);
                }
            }

            // ReInsert replaces the existing binding. Every path except Insert reports true.
            if (oldBinding == null)
                return _document.ParameterBindings.Insert(definition, targetBinding, groupType);
            else if (_document.ParameterBindings.ReInsert(definition, targetBinding, groupType))
                return true;
            else
                return true;
        }
        
        /// <summary>
        /// 给指定族类别移除掉共享参数
        /// </summary>
        /// <param name="paramNames">参数名称集合</param>
        /// <param name="cate">被移除的族类别</param>
        /// <param name="bIsInTransaction">代表当前请求是否在事务中</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveShareParam(IEnumerable<string> paramNames, Category cate , bool bIsInTransaction = false)
        {
            // Opens the same file as adding does, with the same side effect on the application's
            // shared parameter file.
            var file = this.GetOrCreateSharedParamsFile(this._document.Application);
            var paramNameList = paramNames.ToList();
            var groups = file.Groups;

            // Every group is scanned, so a name that appears in several groups yields each of
            // those definitions.
            IEnumerator<DefinitionGroup> enumeratorGroup = groups.GetEnumerator();

            var findList = new List<Definition>();
            while (enumeratorGroup.MoveNext())
            {
                var itemGroup = enumeratorGroup.Current;
                if (itemGroup == null)
                    continue;
                var itemDefinitions = itemGroup.Definitions;

                IEnumerator<Definition> itemDefinitionEnumerator = itemDefinitions.GetEnumerator();
                while (itemDefinitionEnumerator.MoveNext())
                {
                    Definition item = itemDefinitionEnumerator.Current;
                    if (item == null)
                        continue;
                    // Names must match exactly, case included. A name missing from the file is
                    // ignored, even when a parameter of that name is bound in the document.
                    var result = paramNameList.FirstOrDefault(o => o == item.Name);
                    if (result != null)
                    {
                        findList.Add(item);
                    }
                }
            }

            if (bIsInTransaction)
            {
                // Each found definition is unbound from cate one at a time.
                findList.ForEach(o => this.RemoveShareParam(o, cate));
            }
            else
            {
                _document.Run(() => findList.ForEach(o => this.RemoveShareParam(o, cate)));
            }
        }

        /// <summary>
        /// 给指定族类别移除掉单个共享参数
        /// </summary>
        /// <param name="definition">被移除的族类型的参数名称</param>
        /// <param name="cate">被移除的族类型</param>
        private void RemoveShareParam(Definition definition, Category cate)
        {
            // A definition not bound in this document has nothing to remove.
            var elementBinding = (ElementBinding)this._document.ParameterBindings.get_Item(definition);
            if (elementBinding == null)
                return;
            CategorySet set = new CategorySet();
            foreach (Category bindingCate in elementBinding.Categories)
            {
                // Categories are matched by Name, not by id or object identity.
                if (cate.Name == bindingCate.Name)
                {
                    continue;
                }
                set.Insert(bindingCate);
            }

            // Example: a binding on {Walls, Floors} minus Walls becomes {Floors} and is
            // re-inserted, while a binding on Walls alone is removed entirely.
            if (set.IsEmpty)
            {
                this._document.ParameterBindings.Remove(definition);
            }
            else
            {
                // The existing binding object is reused, so its instance or type kind stays and
                // only its category set is replaced.
                elementBinding.Categories = set;
                this._document.ParameterBindings.ReInsert(definition, elementBinding);
            }
        }

    }




}
