using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Windows;
using Autodesk.Windows;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using SybeZa.RevitTool;
using static SybeZa.RevitTool.RibbonTool;

namespace SybeZa
{
    /// <summary>
    /// 命令外部事件定义
    /// </summary>
    public class HWCommandInfo
    {
        /// <summary>
        /// HWCommand类型
        /// </summary>
        public HWCommandType CmdType { get; set; } = HWCommandType.Button;

        /// <summary>
        /// 组名
        /// </summary>
        public string GroupName { get; set; } = "";

        /// <summary>
        /// 是否组
        /// </summary>
        public bool IsGroup { get; set; }

        /// <summary>
        /// 命令ID 
        /// </summary>
        public string CommandId { get; set; }

        /// <summary>
        /// 命令名称 
        /// </summary>
        public string CommandName { get; set; }

        /// <summary>
        /// 命令图片 
        /// </summary>
        public string CommandImage { get; set; }

        /// <summary>
        /// 命令外部类名称 
        /// </summary>
        public string ExternalCommandName { get; set; }

        /// <summary>
        /// Dll名称
        /// </summary>
        public string assemblyName { get; set; }

        /// <summary>
        /// 命令外部事件 
        /// </summary>
        public ExternalEvent CommandEvent { get; set; }
        public string DllLocation { get; set; }

        /// <summary>
        /// changedEvent
        /// </summary>
        public ComboBox_CurrentChanged changedEvent { get; set; }
        /// <summary>
        /// Index into ItemList used when a group button is activated. An out-of-range value throws,
        /// and that exception is swallowed.
        /// </summary>
        public int ComboBoxSelectedIndex { get; set; }
        public List<HWCommandInfo> ItemList { get; set; }
        public List<RibbonItemInfo> CommandItems { get; set; }

        // The names RibbonTool reads the same values under.
        public string Name { get => CommandId; set => CommandId = value; }
        public string Text { get => CommandName; set => CommandName = value; }
        public string ClassName { get => ExternalCommandName; set => ExternalCommandName = value; }
        public string Image { get => CommandImage; set => CommandImage = value; }
        public string Group { get => GroupName; set => GroupName = value; }
        public string AssemblyName { get => assemblyName; set => assemblyName = value; }
        public string AssemblyPath { get => assemblyName; set => assemblyName = value; }
        public List<HWCommandInfo> CommandInfos { get => ItemList; set => ItemList = value; }
        public List<RibbonItemInfo> Items { get => CommandItems; set => CommandItems = value; }
        /// <summary>
        /// The combo box's selection counted from 1, as RibbonTool counts it: ComboBoxSelectedIndex + 1.
        /// </summary>
        public int CurrentSelectedIndex { get => ComboBoxSelectedIndex + 1; set => ComboBoxSelectedIndex = value - 1; }
        /// <summary>
        /// "Push" for a push button; any other value makes RibbonTool stack a pulldown when the entry
        /// has CommandInfos, else a combo box.
        /// </summary>
        public string Type => CmdType == HWCommandType.Button ? "Push" : CmdType.ToString();
        public string ToolTips { get; set; }
        public string LongDescription { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Item data the caller prepared, added as it is by AddButtonAlone2Panel.
        /// </summary>
        public RibbonItemData btnData { get; set; }
        public bool SeparatorAdd { get; set; }

        /// <summary>
        /// Group form. CmdType becomes ToggleButton, so the Button branch of
        /// HWRibbonBtn_UIElementActivated does not raise it.
        /// </summary>
        public HWCommandInfo(List<HWCommandInfo> infoList, string name)
        {
            ItemList = infoList;
            GroupName = name;
            this.CmdType = HWCommandType.ToggleButton;
        }
        /// <summary>
        /// AddCommand
        /// </summary>
        /// <param name="info"></param>
        public void AddItemToGroup(HWCommandInfo info)
        {
            if (ItemList == null)
            {
                ItemList = new List<HWCommandInfo>();
            }
            ItemList.Add(info);
        }
        /// <summary>
        /// Without an explicit assembly name, the default plugin assembly file is assumed.
        /// </summary>
        public HWCommandInfo(string commandId, string commandName, string externalCommandName, string commandImage, ExternalEvent commandEvent = null)
        {
            this.CommandId = commandId;
            this.CommandName = commandName;
            this.ExternalCommandName = externalCommandName;
            this.CommandImage = commandImage;
            this.CommandEvent = commandEvent;
            this.assemblyName = "Framework.WELVOTEC.Plugin.Revit";
        }
        public HWCommandInfo(string commandId, string commandName, string externalCommandName,string assemblyName, string commandImage, ExternalEvent commandEvent = null)
        {
            this.CommandId = commandId;
            this.CommandName = commandName;
            this.ExternalCommandName = externalCommandName;
            this.CommandImage = commandImage;
            this.CommandEvent = commandEvent;
            this.assemblyName = assemblyName;
        }

    }

    /// <summary>
    /// 命令管理
    /// </summary>
    public class HWCommandMgr
    {
        /// <summary>
        /// Created on the first call to Instance, without locking.
        /// </summary>
        private static HWCommandMgr _instance;

        /// <summary>
        /// Instance
        /// </summary>
        /// <returns></returns>
        public static HWCommandMgr Instance()
        {
            if (_instance == null)
            {
                _instance = new HWCommandMgr();
            }
            return _instance;
        }

        private HWCommandMgr()
        {
            _externalEvents = new Dictionary<string, HWCommandInfo>();
        }

        /// <summary>
        /// 命令外部事件集合
        /// </summary>
        private Dictionary<string, HWCommandInfo> _externalEvents { get; set; }

        /// <summary>
        /// RegisterCommand
        /// </summary>
        /// <param name="hwCommand"></param>
        public void RegisterCommand(HWCommandInfo hwCommand)
        {
            // Registering an existing CommandId replaces the earlier entry, so the last
            // registration wins.
            if (_externalEvents.ContainsKey(hwCommand.CommandId))
            {
                _externalEvents.Remove(hwCommand.CommandId);
            }
            _externalEvents.Add(hwCommand.CommandId, hwCommand);
        }

        /// <summary>
        /// GetCommandData
        /// </summary>
        /// <param name="commandId"></param>
        /// <returns></returns>
        public HWCommandInfo GetCommandData(string commandId)
        {
            if (_externalEvents.ContainsKey(commandId))
            {
                return _externalEvents[commandId];
            }
            return null;
        }

        /// <summary>
        /// RunCommandById
        /// </summary>
        /// <param name="commandId"></param>
        public void RunCommandById(string commandId)
        {
            if (_externalEvents.ContainsKey(commandId))
            {
                // Unknown ids do nothing. A registered entry with a null CommandEvent throws here.
                _externalEvents[commandId].CommandEvent.Raise();
            }
        }

        /// <summary>
        /// HWRibbonBtn_UIElementActivated
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void HWRibbonBtn_UIElementActivated(object sender, UIElementActivatedEventArgs e)
        {
            // Every exception is swallowed, so a failing click never propagates into the ribbon.
            try
            {
                Autodesk.Windows.RibbonButton btn = (Autodesk.Windows.RibbonButton)sender;

                // The key is the button's CommandId, as AddButton2Panel sets it and RegisterCommand
                // keys it. A missing key throws and is caught, so the click does nothing.
                var hwCommand = _externalEvents[btn.CommandId];
                if (hwCommand != null)
                {
                    if (hwCommand.CmdType == HWCommandType.Button)
                    {
                        if (hwCommand.IsGroup == true && hwCommand.ItemList != null)
                        {
                            var curSelItem = hwCommand.ItemList[hwCommand.ComboBoxSelectedIndex];
                            if (curSelItem != null)
                            {
                                curSelItem.CommandEvent.Raise();
                                ((btn.Parent as Autodesk.Windows.RibbonControl).Parent as RibbonTab).Title = curSelItem.GroupName;
                            }
                        }
                        else
                        {

                            hwCommand.CommandEvent.Raise();
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
