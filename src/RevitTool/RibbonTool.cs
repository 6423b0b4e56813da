/*
 * Builds and adjusts the Revit ribbon through two APIs, and drives native dialogs through UI
 * Automation. The Revit UI API side turns HWCommandInfo and RibbonItemInfo entries into push,
 * split, pulldown, radio-group, combo-box and stacked items on a RibbonPanel. The Autodesk.Windows
 * side, reached through ComponentManager.Ribbon, finds, creates and removes panels and buttons,
 * swaps button images, and activates or enables tabs. Images come from Config.DllPath:
 * BmpImageSource reads from its Resources subfolder and shrinks wide images to 16x16, while
 * NewBitmapImage reads from the folder itself and adds ".png" when the name has no extension. The
 * dialog helpers find a window of the standard dialog class "#32770" by its title, look up its
 * children by AutomationId and control type, and invoke, fill in or mouse-click them.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System;
using System.Drawing.Imaging;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Reflection;
using System.Windows.Automation;
using System.Collections;
using System.Collections.Generic;
using WindowHandle = System.IntPtr;
using System.Windows.Media;
using System.Threading;
using ComponentManager = Autodesk.Windows.ComponentManager;
using RibbonControl = Autodesk.Windows.RibbonControl;
using RibbonTab = Autodesk.Windows.RibbonTab;
using RibbonButton = Autodesk.Windows.RibbonButton;
using RibbonRowPanel = Autodesk.Windows.RibbonRowPanel;
using RibbonPanelSource = Autodesk.Windows.RibbonPanelSource;
using RibbonItemSize = Autodesk.Windows.RibbonItemSize;
using NativeMouseHelper = SybeZa.Win32DllImport.Press;

namespace SybeZa.RevitTool
{
    /// <summary>
    /// 功能区选项卡操作工具类
    /// </summary>

    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public partial class RibbonTool
    {
        /// <summary>
        /// 修改按钮显示图片
        /// </summary>
        public static bool ChangeRibbonButtonImage(string PanelTitle, string buttonName, string imageName)
        {
            // Takes the ribbon's second tab by position, not by id, so the result depends on the
            // current tab order. This line is outside the try, so a ribbon with fewer than two
            // tabs throws to the caller instead of returning false.
            RibbonTab tab = ComponentManager.Ribbon.Tabs[1];
            // GetRibbonButtonInTab only searches panels whose Name is null, matching PanelTitle
            // against the panel source's Title and buttonName against the button's Name (or,
            // inside row panels, its Id too).
            RibbonButton _btn = GetRibbonButtonInTab(tab, PanelTitle, buttonName);

            // A button that is not found returns false before any image file is touched, so
            // nothing on the ribbon changes.
            if (_btn == null) return false;
            try
            {
                // As SetRibbonButtonImage: both images from Config.DllPath; a missing file throws.
                _btn.Image       = NewBitmapImage(Config.DllPath, imageName);
                _btn.LargeImage  = NewBitmapImage(Config.DllPath, imageName);
                _btn.IsSyncImage = true;
                return true;
            }
            catch (Exception ex)
            {
                // Both assignments load the same file, so a failure happens on the first load and
                // leaves both images as they were; the exception is swallowed and only false
                // reaches the caller.
                return false;
            }
        }

        /// <summary>
        /// 修改按钮显示图片
        /// </summary>
        public static bool SetRibbonButtonImage(RibbonTab tab, string panelId, string buttonId, string imageName)
        {
            // The lookup tries panels whose Name contains panelId, then the first panel with the
            // fixed source panel id; tab is used as given and is not checked for null.
            RibbonButton _btn = GetRibbonButtonInTab_ById(tab, panelId, buttonId);

            if (_btn == null)
            {
                return false;
            }
            try
            {
                // Unlike BmpImageSource, the image is read from Config.DllPath itself, not from
                // its Resources subfolder, so the same imageName can point at two different files
                // depending on which helper loads it.
                string imageDir = Config.DllPath;
                _btn.Image       = NewBitmapImage(imageDir, imageName);
                _btn.LargeImage  = NewBitmapImage(imageDir, imageName);
                _btn.IsSyncImage = true;
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// 获取BitmapImage对象
        /// </summary>
        public static BitmapImage NewBitmapImage(string imageDir, string imageName)
        {
            Uri source = null;

            // A name with no extension gets ".png": "refresh" becomes "refresh.png", while
            // "refresh.ico" is kept as it is.
            if (Path.GetExtension(imageName).Length == 0)
            {
                imageName = $"{imageName}.png";
            }

            // When the file is missing, source stays null and the BitmapImage constructor throws
            // ArgumentNullException. Both image setters in this class rely on that exception to
            // report failure through their catch.
            if (File.Exists(Path.Combine(imageDir, imageName)))
            {
                // Uri needs an absolute path here; if imageDir were relative, the Uri constructor
                // would throw UriFormatException instead.
                source = new Uri(Path.Combine(imageDir, imageName));
            } 
          
            return new BitmapImage(source);
        }
        /// <summary>
        /// 设置下拉框选中项
        /// </summary>
        private static void SetComboBoxSelectedMember(ComboBox combo1, int CurrentSelectedIndex)
        {
            // CurrentSelectedIndex is one-based. With three members, 1 selects items[0] and 3
            // selects items[2]. A value of 0, a negative value or 4 leaves the current selection
            // untouched.
            ComboBoxMember selectedMember = null;
            IList<ComboBoxMember> items = combo1.GetItems();
            // The first test is the same as CurrentSelectedIndex <= items.Count; together with the
            // second, it keeps the zero-based index inside the list.
            if (items.Count > (CurrentSelectedIndex - 1) && CurrentSelectedIndex >= 1)
            {
                selectedMember = items[CurrentSelectedIndex - 1];
                if (selectedMember != null)
                {
                    // Selection happens after the CurrentChanged handler is attached in both
                    // callers, so any change event the host raises for this assignment reaches the
                    // caller's handler.
                    combo1.Current = selectedMember;
                }
            }
        }
        /// <summary>
        /// 添加下拉框到功能区面板
        /// </summary>
        public static void AddCombox2Panel(RibbonPanel panel, string ComboxName, int CurrentSelectedIndex, ComboBox_CurrentChanged changedEvent, List<RibbonItemInfo> ComboxItemList)
        {
            // The combo box's internal name is ComboxName, and its tooltip is that name followed
            // by the fixed suffix "切换".
            ComboBoxData comboData = new ComboBoxData(ComboxName);

            comboData.ToolTip = ComboxName + "切换";

            ComboBox combo1 = panel.AddItem(comboData) as ComboBox;

            // The delegate is wrapped in a lambda and is invoked only when the selection changes.
            // changedEvent must therefore be non-null by the time the user, or the selection
            // below, changes the current member.
            combo1.CurrentChanged += (sender, e) => changedEvent(sender, e);

            // Each RibbonItemInfo becomes one member, with Name as its internal name and Text as
            // its displayed label, in list order. That order is what the one-based
            // CurrentSelectedIndex counts against.
            ComboxItemList.ForEach(x =>
            {
                ComboBoxMemberData data = new ComboBoxMemberData(x.Name, x.Text);
                ComboBoxMember member = combo1.AddItem(data);

                // An image is loaded only for a non-empty Image value. It comes from the Resources
                // folder through BmpImageSource, so a missing file throws out of this method
                // partway through filling the list.
                if (!String.IsNullOrEmpty(x.Image))
                {
                    member.Image = BmpImageSource(x.Image);
                }
            });

            // Runs last, after every member exists, because the index is resolved against GetItems
            // at this point.
            SetComboBoxSelectedMember(combo1, CurrentSelectedIndex);

        }

        /// <summary>
        /// Reads Config.DllPath + "\Resources\" + ImageName. Nothing is appended, so the name must
        /// carry its extension. The result is a WPF ImageSource made by re-encoding the GDI+ bitmap
        /// as PNG and decoding it again. A missing file makes the System.Drawing.Bitmap constructor
        /// throw ArgumentException.
        /// </summary>
        private static ImageSource BmpImageSource(string ImageName)
        {
            string path = Config.DllPath + @"\Resources\";
            string fullPath = path + ImageName;
            System.Drawing.Bitmap cvtBitmap = new System.Drawing.Bitmap(
                                               fullPath);

            // Only the width is tested. A 32x24 image becomes 16x16 with its aspect ratio lost, a
            // 16x32 image keeps its size, and a 16x16 image passes through unchanged.
            if (cvtBitmap.Width > 16)
            {
                // The scaled copy is built from a second load of the same file, not from
                // cvtBitmap.
                cvtBitmap = new System.Drawing.Bitmap(System.Drawing.Image.FromFile(fullPath), 16, 16);
            }
            ImageSource bmpSrc = null;
            using (var memory = new MemoryStream())
            {
                cvtBitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                // Rewinds the stream after Save so that the decoder reads the PNG from its first
                // byte.
                memory.Position = 0;

                var bitmapImage =
                  System.Windows.Media.Imaging.BitmapDecoder.Create(memory,
                    BitmapCreateOptions.PreservePixelFormat,
                    BitmapCacheOption.Default);

                // Only the first frame is kept; a multi-frame source contributes just that frame.
                bmpSrc = bitmapImage.Frames[0];
            }
            return bmpSrc;
        }


        /// <summary>
        /// 添加PushButton到功能区面板
        /// </summary>
        public static void AddPushButton2Panel(RibbonPanel panel, string name, string text, string assemblyName, string className, string imageName)
        {
            // assemblyName is given without extension; NewPushButtonData appends ".dll" and loads
            // both images from the Resources folder. The next lines then load that file twice more
            // for the created button.
            PushButtonData btnData = NewPushButtonData(name, text, assemblyName, className, imageName);
            PushButton btn = panel.AddItem(btnData) as PushButton;
            btn.LargeImage = RibbonTool.BmpImageSource(imageName);
            btn.Image = RibbonTool.BmpImageSource(imageName);
        }

        /// <summary>
        /// 添加单个按钮到功能区面板
        /// </summary>
        public static void AddButtonAlone2Panel(RibbonPanel panel, HWCommandInfo hwCommandInfo)
        {
            // btnData is added exactly as the caller prepared it; this method sets no image,
            // tooltip or assembly path.
            panel.AddItem(hwCommandInfo.btnData);

            // The separator goes after the button, so it splits this button from whatever is added
            // next.
            if (hwCommandInfo.SeparatorAdd)
            {
                panel.AddSeparator();
            }
        }

        /// <summary>
        /// 添加分割按钮组到功能区面板
        /// </summary>
        public static void AddButtonGroup2Panel(RibbonPanel panel, List<HWCommandInfo> commanGroups)
        {
            // The split button takes both its name and its label from the first entry's Group, so
            // an empty list throws ArgumentOutOfRangeException. Group values on later entries are
            // ignored.
            SplitButtonData sb_data = new SplitButtonData(commanGroups[0].Group, commanGroups[0].Group);

            SplitButton sb = panel.AddItem(sb_data) as SplitButton;

            // Each entry becomes one push button in list order, using its own AssemblyPath with
            // ".dll" appended.
            foreach (HWCommandInfo info in commanGroups)
            {
                PushButtonData pushButtonData = NewPushButtonData(info.Name, info.Text, info.AssemblyPath, info.ClassName, info.Image);
                PushButton pushButton = sb.AddPushButton(pushButtonData);
                pushButton.LargeImage = RibbonTool.BmpImageSource(info.Image);
                pushButton.Image = RibbonTool.BmpImageSource(info.Image);
            }
        }

        /// <summary>
        /// 添加一个下拉菜单按钮
        /// </summary>
        public static void AddPulldownButton2Panel(RibbonPanel panel, string assemblyName, HWCommandInfo infoGroup)
        {
            bool b = assemblyName.Contains("PRO系列");

            // A SplitButtonData is added and the result is cast to PulldownButton. In the Revit
            // API SplitButton derives from PulldownButton, so the cast succeeds and the item shows
            // as a split button.
            SplitButtonData sb_data = new SplitButtonData(infoGroup.Text, infoGroup.Text);

            PulldownButton pd = panel.AddItem(sb_data) as PulldownButton;

            foreach (HWCommandInfo info in infoGroup.CommandInfos)
            {
                // Every child uses the assemblyName argument, not its own AssemblyPath, so all
                // commands in this menu must live in that one assembly.
                PushButtonData pushButtonData = NewPushButtonData(info.Name, info.Text, assemblyName, info.ClassName, info.Image);

                PushButton pushButton = pd.AddPushButton(pushButtonData);
                pushButton.LargeImage = RibbonTool.BmpImageSource(info.Image);
                pushButton.Image = RibbonTool.BmpImageSource(info.Image);
                pushButton.Visible = true;
                try
                {
                    // Tests whether the button's Name is a substring of the fixed text, not the
                    // reverse. "ExportModelSizeInfo" matches, but so do "Export" and an empty
                    // name, since IndexOf("") is 0. An exception here is swallowed and the button
                    // stays enabled.
                    if ("PushButton.ExportModelSizeInfo".IndexOf(pushButton.Name) >= 0)
                    {
                        pushButton.Enabled = false;
                    }
                }
                catch (Exception ex)
                {

                }
            }
        }

        /// <summary>
        /// 添加混合的Stacked下拉菜单按钮
        /// </summary>
        public static void AddStackedHasPulldownButton2Panel(RibbonPanel panel, string assemblyName, List<HWCommandInfo> items)
        {
            #region 添加叠加按钮示例
            //添加叠加按钮示例
            IList<RibbonItem> ribbonList = panel.AddStackedItems(CreateRibbonItem(items, 0),
                                                                 CreateRibbonItem(items, 1),
                                                                     CreateRibbonItem(items, 2));

            // i is the position shared by ribbonList and items, so the three stacked items pair
            // with items[0], items[1] and items[2]. CreateRibbonItem needs at least three entries
            // or it throws before stacking.
            int i = 0;

            // j counts push buttons that reach the third-position branch. With three stacked items
            // that branch runs at most once (i == 2), so the checks below run only for that item.
            int j = 0;

            foreach (RibbonItem x in ribbonList)
            {
                // Combo boxes match neither this test nor the pulldown test, so they are only
                // counted by i and get no members in this method.
                if (x as PushButton != null)
                {
                    PushButton p = x as PushButton;

                    // Push buttons in the first two positions are filled from their entries
                    // directly, with no environment check and no change to Enabled or Visible.
                    if (i < 2)
                    {
                        p.LargeImage = RibbonTool.BmpImageSource(items[i].Image);
                        // AvailabilityClassName names the class the host loads from the button's
                        // assembly to decide when the command is available. Every stacked push
                        // button here gets the same fixed class name.
                        p.AvailabilityClassName = "PRO系列.DataTrans.导入EXCEL应力分析";
                        p.Name = items[i].Name;
                        p.Text = items[i].Text;
                        p.ClassName = items[i].ClassName;
                        // Appending ".dll" to AssemblyPath gives the same path that
                        // NewPushButtonData already built when the item was created.
                        p.AssemblyName = items[i].AssemblyPath + ".dll";
                        p.ToolTip = items[i].ToolTips;
                        p.LongDescription = items[i].LongDescription;
                    }
                    else
                    {
                        if (j == 0)
                        {
                            try
                            {

                                // At this point curr_info is items[2], the third stacked entry.
                                HWCommandInfo curr_info = items[i];
                                // b starts true, and every failed check below sets it to false.
                                // The checks are not short-circuited, so one entry can show
                                // several dialogs.
                                bool b = true;

                                // Same reversed substring test as for pulldown children: the
                                // entry's Name must occur inside the fixed text.
                                if ("iTLX.DataTrans.WeightConvert".IndexOf(curr_info.Name) >= 0)
                                {

                                    try
                                    {
                                        // The sheet names returned are not used. The call is only
                                        // a probe: an exception from reading the workbook under
                                        // the app-data path marks the feature unavailable, and any
                                        // normal return passes.
                                        string[] arry = SybeZa.Utils.Tools.ExcelHelper.GetSheetNames(CommonDataFuncs.GetAppdataPath() + @"\荷载体系.xlsx", "荷载体系");
                                    }
                                    catch (Exception ex)
                                    {
                                        string s = ex.Message;
                                        b = false;
                                        // TaskDialog is modal, so the ribbon setup stops here
                                        // until the user closes the message.
                                        TaskDialog.Show("提示", "自重信息转换尚不具备环境条件，请联系系统管理员进行插件包配置！");
                                    }
                                }
                                if ("iTLX.DataTrans.RebarConvert".IndexOf(curr_info.Name) >= 0)
                                {
                                    try
                                    {
                                        string[] arry = SybeZa.Utils.Tools.ExcelHelper.GetSheetNames(CommonDataFuncs.GetAppdataPath() + @"\钢筋编码(不带箍筋).xlsx", "钢筋编码(不带箍筋)");
                                    }
                                    catch (Exception ex)
                                    {
                                        string s = ex.Message;
                                        b = false;
                                        TaskDialog.Show("提示", "钢筋排布转换尚不具备环境条件，请联系系统管理员进行插件包配置！");
                                    }
                                }
                                if ("iTLX.DataTrans.ScreenMaterials".IndexOf(curr_info.Name) >= 0)
                                {
                                    try
                                    {
                                        IEnumerable<string> arry = SybeZa.Utils.Tools.ExcelHelper.GetSheetNames(CommonDataFuncs.GetAppdataPath() + @"\表单筛选设置――示例客户钢结构.xlsx", "筛选设置");
                                    }
                                    catch (Exception ex)
                                    {
                                        string s = ex.Message;
                                        b = false;
                                        TaskDialog.Show("提示", "表单筛选尚不具备环境条件，请联系系统管理员进行插件包配置！");
                                    }

                                    try
                                    {
                                        // The client version selects the workbook and the row of
                                        // the cell that is read: "1.0" reads row 22 and "2.0"
                                        // reads row 24, both in column 4. Any other version skips
                                        // this cell test.
                                        if (CommonDataFuncs.GetClientVersion().Equals("1.0"))
                                        {
                                            string app_date = SybeZa.Utils.Tools.ExcelHelper.GetCellSV(CommonDataFuncs.GetAppdataPath() + @"\表单筛选设置――示例客户钢结构.xlsx", "筛选设置", 22, 4);

                                            // The cell text must parse to the fixed integer.
                                            // Non-numeric or null text makes Int32.Parse throw,
                                            // and the catch below marks the check failed with the
                                            // same message.
                                            if (Int32.Parse(app_date).Equals(20191209))
                                            {
                                            }
                                            else
                                            {
                                                b = false;
                                                TaskDialog.Show("提示", "表单筛选尚不具备环境条件，请联系系统管理员进行插件包配置！");
                                            }
                                        }

                                        if (CommonDataFuncs.GetClientVersion().Equals("2.0"))
                                        {
                                            string app_date = SybeZa.Utils.Tools.ExcelHelper.GetCellSV(CommonDataFuncs.GetAppdataPath() + @"\表单筛选设置――示例客户钢结构[2.0].xlsx", "筛选设置", 24, 4);

                                            if (Int32.Parse(app_date).Equals(20191209))
                                            {
                                            }
                                            else
                                            {
                                                b = false;
                                                TaskDialog.Show("提示", "表单筛选尚不具备环境条件，请联系系统管理员进行插件包配置！");
                                            }

                                        }

                                    }
                                    catch (Exception ex)
                                    {
                                        string s = ex.Message;
                                        b = false;
                                        TaskDialog.Show("提示", "表单筛选尚不具备环境条件，请联系系统管理员进行插件包配置！");
                                    }


                                }
                                // Mirrors the previous block for another command name, with a
                                // different workbook, rows 13 and 15 in column 4, and a different
                                // fixed integer.
                                if ("iTLX.DataTrans.ScreenReinforces".IndexOf(curr_info.Name) >= 0)
                                {
                                    try
                                    {
                                        IEnumerable<string> arry = SybeZa.Utils.Tools.ExcelHelper.GetSheetNames(CommonDataFuncs.GetAppdataPath() + @"\表单筛选设置――示例客户钢筋混凝土.xlsx", "筛选设置");
                                    }

                                    catch (Exception ex)
                                    {
                                        string s = ex.Message;
                                        b = false;
                                        TaskDialog.Show("提示", "表单筛选尚不具备环境条件，请联系系统管理员进行插件包配置！");
                                    }
                                    try
                                    {
                                        if (CommonDataFuncs.GetClientVersion().Equals("1.0"))
                                        {
                                            string app_date = SybeZa.Utils.Tools.ExcelHelper.GetCellSV(CommonDataFuncs.GetAppdataPath() + @"\表单筛选设置――示例客户钢筋混凝土.xlsx", "筛选设置", 13, 4);

                                            if (Int32.Parse(app_date).Equals(20191210))
                                            {
                                            }
                                            else
                                            {
                                                b = false;
                                                TaskDialog.Show("提示", "表单筛选尚不具备环境条件，请联系系统管理员进行插件包配置！");
                                            }
                                        }

                                        if (CommonDataFuncs.GetClientVersion().Equals("2.0"))
                                        {
                                            string app_date = SybeZa.Utils.Tools.ExcelHelper.GetCellSV(CommonDataFuncs.GetAppdataPath() + @"\表单筛选设置――示例客户钢筋混凝土[2.0].xlsx", "筛选设置", 15, 4);

                                            if (Int32.Parse(app_date).Equals(20191210))
                                            {
                                            }
                                            else
                                            {
                                                b = false;
                                                TaskDialog.Show("提示", "表单筛选尚不具备环境条件，请联系系统管理员进行插件包配置！");
                                            }

                                        }

                                    }
                                    catch (Exception ex)
                                    {
                                        string s = ex.Message;
                                        b = false;
                                        TaskDialog.Show("提示", "表单筛选尚不具备环境条件，请联系系统管理员进行插件包配置！");
                                    }
                                }

                                // Enabled carries the combined result of the checks. Visible is
                                // set to false whatever b is, so the third stacked push button is
                                // hidden. An exception before this point skips both settings,
                                // because the outer catch swallows it.
                                p.AvailabilityClassName = "PRO系列.DataTrans.导入EXCEL应力分析";
                                p.Enabled = b;
                                p.Visible = false;
                            }
                            catch (Exception ex)
                            {

                            }
                        }

                        // These assignments are outside the try, so the third item's name, command
                        // class, assembly and texts are applied even when a check threw.
                        p.Name = items[i].Name;
                        p.Text = items[i].Text;
                        p.ClassName = items[i].ClassName;
                        p.AssemblyName = items[i].AssemblyPath + ".dll";
                        p.ToolTip = items[i].ToolTips;
                        p.LongDescription = items[i].LongDescription;
                        j++;
                    }
                }
                else
                if (x as PulldownButton != null)
                {
                    // The pulldown's children come from this entry's CommandInfos, and all of them
                    // use the assemblyName argument as their assembly.
                    PulldownButton pd = x as PulldownButton;
                    foreach (HWCommandInfo info in items[i].CommandInfos)
                    {
                        // CommandInfos must be non-null here; CreateRibbonItem only returns
                        // pulldown data when it is.
                        PushButtonData pushButtonData = NewPushButtonData(info.Name, info.Text, assemblyName, info.ClassName, info.Image);
                        PushButton pushButton = pd.AddPushButton(pushButtonData);
                        pushButton.LargeImage = RibbonTool.BmpImageSource(info.Image);
                        pushButton.Image = RibbonTool.BmpImageSource(info.Image);

                        try
                        {
                            if ("PushButton.ExportModelSizeInfo".IndexOf(pushButton.Name) >= 0)
                            {
                                pushButton.Enabled = false;
                            }
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                }
                // Advances for every stacked item, including combo boxes, so i keeps pointing at
                // the matching entry.
                i++;
            }

            #endregion
        }

        /// <summary>
        /// 添加分割按钮组到功能区面板
        /// </summary>
        public static void AddPushButton2Panel(RibbonPanel panel, string assemblyName, HWCommandInfo infoGroup)
        {
            // assemblyName is not passed on; the overload below uses each child's own AssemblyPath
            // instead.
            RibbonTool.AddPushButton2Panel(panel, infoGroup);
        }

        /// <summary>
        /// 添加分割按钮组到功能区面板
        /// </summary>
        public static void AddPushButton2Panel(RibbonPanel panel, HWCommandInfo infoGroup)
        {
            // The split button's name and label both come from Group. Each child gets its
            // Description as tooltip and its images from the Resources folder.
            SplitButtonData sb_data = new SplitButtonData(infoGroup.Group, infoGroup.Group);

            SplitButton sb = panel.AddItem(sb_data) as SplitButton;

            foreach (HWCommandInfo info in infoGroup.CommandInfos)
            {
                PushButtonData pushButtonData = NewPushButtonData(info.Name, info.Text, info.AssemblyPath, info.ClassName, info.Image);
                PushButton pushButton = sb.AddPushButton(pushButtonData);

                pushButton.ToolTip = info.Description;
                pushButton.LargeImage = RibbonTool.BmpImageSource(info.Image);
                pushButton.Image = RibbonTool.BmpImageSource(info.Image);
            }
        }

        /// <summary>
        /// 钩状按钮添加
        /// </summary>
        public static void AddRadioButtonGroup2Panel(RibbonPanel panel, HWCommandInfo infoGroup)
        {

            // The group's internal name starts as Group and is then replaced below; its images
            // come from the group entry's Image.
            RadioButtonGroupData rbg_data = new RadioButtonGroupData(infoGroup.Group);

            rbg_data.Image = RibbonTool.BmpImageSource(infoGroup.Image);
            rbg_data.LargeImage = RibbonTool.BmpImageSource(infoGroup.Image);
            rbg_data.ToolTip = infoGroup.Text + "切换";
            // The "+" sits inside the string literal: Name "Level" gives "Compose + Level".
            rbg_data.Name = "Compose + " + infoGroup.Name;


            // The tooltip is set on the data and again on the created group, both as Text followed
            // by "切换".
            RadioButtonGroup rbg = panel.AddItem(rbg_data) as RadioButtonGroup;

            rbg.ToolTip = infoGroup.Text + "切换";

            foreach (HWCommandInfo info in infoGroup.CommandInfos)
            {

                ToggleButtonData toggleData = NewToggleButtonData(info.Name, info.Text, info.AssemblyPath, info.ClassName, info.Image);

                ToggleButton toggleButton = rbg.AddItem(toggleData) as ToggleButton;

                // The availability class name is taken from the group's Image with every ".png"
                // removed: "Switch.png" gives "Switch". The same value applies to every toggle in
                // the group.
                toggleButton.AvailabilityClassName = infoGroup.Image.Replace(".png", "");
                toggleButton.ToolTip = info.Description;
                toggleButton.LargeImage = RibbonTool.BmpImageSource(info.Image);
                toggleButton.Image = RibbonTool.BmpImageSource(info.Image);
                toggleButton.Visible = true;
                // Each toggle starts unpressed; no member of the group is selected after building.
                toggleButton.Pressed = false;
            }
        }
        /// <summary>
        /// 实现组合方法
        /// </summary>
        private static void ComboBox_CurrentChanged1(object sender, ComboBoxCurrentChangedEventArgs e)
        {

        }

        /// <summary>
        /// The handler type that AddCombox2Panel accepts. AddStacked2Panel invokes an entry's
        /// changedEvent with the same sender and event arguments the host passes.
        /// </summary>
        public delegate void ComboBox_CurrentChanged(object sender, ComboBoxCurrentChangedEventArgs e);

        /// <summary>
        /// Builds push-button data whose assembly path is assemblyName plus ".dll": "Tools" gives
        /// "Tools.dll", and "Tools.dll" would give "Tools.dll.dll". Both images come from
        /// BmpImageSource, so a missing image file throws here, before the button reaches any
        /// panel.
        /// </summary>
        public static PushButtonData NewPushButtonData(string name, string text, string assemblyName, string className, string imageName)
        {
            PushButtonData pushButtonData = new PushButtonData(
                 name,
                 text,
                 assemblyName + ".dll",
                 className);

            pushButtonData.LargeImage = BmpImageSource(imageName);

            pushButtonData.Image = BmpImageSource(imageName);

            return pushButtonData;
        }

        /// <summary>
        /// 添加叠加按钮到功能区面板
        /// </summary>
        public static void AddStacked2Panel(RibbonPanel panel, List<HWCommandInfo> items)
        {
            //添加叠加按钮示例
            IList<RibbonItem> ribbonList = panel.AddStackedItems(CreateRibbonItem(items, 0),
                                                                 CreateRibbonItem(items, 1),
                                                                 CreateRibbonItem(items, 2));

            // i pairs each stacked item with items[i]; at least three entries are needed, since
            // CreateRibbonItem reads indexes 0 to 2.
            int i = 0;

            foreach (RibbonItem x in ribbonList)
            {
                // Anything that is not a push button is handled as a combo box; a group entry's
                // pulldown is none, so it fails here and the catch shows its message.
                PushButton p = x as PushButton;
                if (p == null)
                {
                    try
                    {
                        // The as-cast gives null for anything that is not a combo box. The use
                        // below then throws, and every such failure ends in the same message.
                        ComboBox combox = (x as ComboBox);

                        // The entry's Items supply the members in order, with Name as the key and
                        // Text as the label. An image is loaded only when Image is set.
                        items[i].Items.ForEach(y =>
                        {
                            ComboBoxMemberData data = new ComboBoxMemberData(y.Name, y.Text);
                            ComboBoxMember member = combox.AddItem(data);
                            if (!String.IsNullOrEmpty(y.Image))
                            {
                                member.Image = BmpImageSource(y.Image);
                            }
                        });

                        // The entry is copied to a local so the lambda keeps this entry; i has
                        // moved on by the time the event fires.
                        HWCommandInfo curr_info = items[i];

                        combox.CurrentChanged += (sender, e) => curr_info.changedEvent(sender, e);

                        // Selection is applied after the members exist and the handler is
                        // attached; the index is one-based, as in SetComboBoxSelectedMember.
                        SetComboBoxSelectedMember(combox, items[i].CurrentSelectedIndex);
                    }
                    catch (Exception ex)
                    {
                        UtilityTool.ShowMessageBox("当前Revit版本过低，请更新Revit版本！");
                    }

                }
                else
                {
                    HWCommandInfo curr_info = items[i];

                    bool b = true;

                    // This check tests AssemblyName, not Name, against the fixed text, and uses
                    // the same reversed substring test as elsewhere.
                    if ("HWDataIOPRO.DataTrans.SM.LoadDataFromExcel".IndexOf(curr_info.AssemblyName) >= 0)
                    {

                        try
                        {
                            // The sheet names returned are discarded. Only an exception while
                            // opening the workbook under the app-data path disables the button and
                            // shows the message.
                            string[] arry = SybeZa.Utils.Tools.ExcelHelper.GetSheetNames(CommonDataFuncs.GetAppdataPath() + @"\国土空间分析基础数据模板.xlsx", "2016");
                        }
                        catch (Exception ex)
                        {
                            string s = ex.Message;
                            b = false;
                            TaskDialog.Show("提示", "国土空间安全分析尚不具备环境条件，请联系系统管理员进行插件包配置！");
                        }

                    }

                    p.AvailabilityClassName = "PRO系列.DataTrans.导入EXCEL应力分析";
                    // A failed check disables the button but leaves it visible, unlike the third
                    // stacked item in AddStackedHasPulldownButton2Panel.
                    p.Enabled = b;

                    // Only LargeImage is replaced; the small Image stays as NewPushButtonData set
                    // it from the same file.
                    p.LargeImage = RibbonTool.BmpImageSource(items[i].Image);
                    p.AvailabilityClassName = "PRO系列.DataTrans.导入EXCEL应力分析";
                    p.Name = items[i].Name;
                    p.Text = items[i].Text;
                    p.ClassName = items[i].ClassName;
                    p.AssemblyName = items[i].AssemblyPath + ".dll";
                    p.ToolTip = items[i].ToolTips;
                    p.LongDescription = items[i].LongDescription;
                }
                i++;
            }
        }

        private static RibbonItemData CreateRibbonItem(List<HWCommandInfo> items, int v)
        {
            HWCommandInfo info = items[v];

            // Only the exact, case-sensitive Type "Push" makes a push button. Any other value,
            // null included, makes a pulldown named after the Group when the entry has CommandInfos,
            // else a combo box. A v past the end of the list throws.
            if (info.Type == "Push")
            {
                // Push data takes its assembly from AssemblyPath with ".dll" appended, and its
                // images from the Resources folder.
                return NewPushButtonData(info.Name, info.Text, info.AssemblyPath, info.ClassName, info.Image);
            }
            if (info.CommandInfos != null)
            {
                return new PulldownButtonData(info.Group, info.Group);
            }

            // The combo box is named after Name; its members, handler and selection are added
            // later by AddStacked2Panel.
            ComboBoxData comboBoxData = new ComboBoxData(info.Name);

            comboBoxData.ToolTip = info.ToolTips;

            comboBoxData.LongDescription = info.Description;

            return comboBoxData;
        }


        /// <summary>
        /// 添加叠加按钮到功能区面板
        /// </summary>
        public static void AddStacked2Panel(RibbonPanel panel,
           PushButtonData pushButtonData1, string imageName1, PushButtonData pushButtonData2, string imageName2, PushButtonData pushButtonData3 = null, string imageName3 = "")
        {

            //添加叠加按钮示例
            // Two items stack as two: the host takes no null third item.
            IList<RibbonItem> ribbonList = pushButtonData3 == null ? panel.AddStackedItems(pushButtonData1, pushButtonData2)
                                                                 : panel.AddStackedItems(pushButtonData1,
                                                                 pushButtonData2,
                                                                 pushButtonData3);
            // i indexes imageNameArray in stacking order. With two items the third name is never
            // read.
            int i = 0;

            // imageName3 defaults to an empty string, which would only be read when a third item
            // exists.
            string[] imageNameArray = { imageName1, imageName2, imageName3 };

            foreach (RibbonItem x in ribbonList)
            {
                PushButton p = x as PushButton;

                try
                {
                    // Only LargeImage is set. A missing file throws into the empty catch and
                    // leaves that button's data images in place, and the loop goes on with the
                    // next item.
                    p.LargeImage = RibbonTool.BmpImageSource(imageNameArray[i]);
                }
                catch (Exception ex)
                {

                }

                i++;
            }
        }

        /// <summary>
        /// 添加叠加按钮到功能区面板
        /// </summary>
        public static void AddStacked2Panel(RibbonPanel panel,
            RibbonItemData pushButtonData1, string imageName1, RibbonItemData pushButtonData2, string imageName2, RibbonItemData pushButtonData3 = null, string imageName3 = "")
        {

            //添加叠加按钮示例
            // Two items stack as two: the host takes no null third item.
            IList<RibbonItem> ribbonList = pushButtonData3 == null ? panel.AddStackedItems(pushButtonData1, pushButtonData2)
                                                                 : panel.AddStackedItems(pushButtonData1,
                                                                 pushButtonData2,
                                                                 pushButtonData3);
            int i = 0;

            string[] imageNameArray = { imageName1, imageName2, imageName3 };

            foreach (RibbonItem x in ribbonList)
            {
                // For items that are not push buttons p is null. The assignment then throws into
                // the empty catch, so those items keep their images and only push buttons get the
                // new large image.
                PushButton p = x as PushButton;

                try
                {
                    p.LargeImage = RibbonTool.BmpImageSource(imageNameArray[i]);
                }
                catch (Exception ex)
                {

                }

                i++;
            }
        }

        /// <summary>
        /// 获取功能区RibbonTab
        /// </summary>
        public static RibbonTab GetRibbonTab(string tabId)
        {
            // Only visible tabs are considered, and the first one whose Id matches is returned. A
            // hidden tab with that id gives null, just as a missing one does.
            RibbonControl ribbon = ComponentManager.Ribbon;
            foreach (RibbonTab tab in ribbon.Tabs)
            {
                if (tab.IsVisible && tab.Id == tabId)
                {
                    return tab;
                }
            }
            return null;
        }
        /// <summary>
        /// 获取RibbonTab中panel
        /// </summary>
        public static Autodesk.Windows.RibbonPanel GetPanelInTab(RibbonTab ribbonTab, string panelId)
        {
            foreach (Autodesk.Windows.RibbonPanel panel in ribbonTab.Panels)
            {
                // Compares Name, not the source Id: the id itself or, for panels from the first
                // CreatePanelInTab, the id with its suffix.
                if (panel.Name == panelId || panel.Name == panelId + "OBMEVAN")
                {
                    return panel;
                }
            }
            return null;
        }
        /// <summary>
        /// 判断
        /// </summary>
        public static bool IsPanelInTab(RibbonTab ribbonTab, string panelName)
        {
            // Exact matches on either Name or SourcePanelId count. Unlike GetPanelInTab, the
            // suffixed Name that the first CreatePanelInTab sets is not tried.
            foreach (Autodesk.Windows.RibbonPanel panel in ribbonTab.Panels)
            {
                if (string.Compare(panel.Name, panelName) == 0 || string.Compare(panel.SourcePanelId, panelName) == 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 获取RibbonTab中panel
        /// </summary>
        public static Autodesk.Windows.RibbonPanel GetPanelInTabByName(RibbonTab ribbonTab, string panelName)
        {
            foreach (Autodesk.Windows.RibbonPanel panel in ribbonTab.Panels)
            {
                // Despite its name, this lookup compares only SourcePanelId; a panel whose Name
                // alone matches is not returned.
                if (string.Compare(panel.SourcePanelId, panelName) == 0)
                {
                    return panel;
                }
            }
            return null;
        }
        /// <summary>
        /// 移除RibbonTab中panel
        /// </summary>
        public static void RemovePanelInTab(RibbonTab ribbonTab, string panelId)
        {
            // Removes only the first match, under the same two Name rules as GetPanelInTab. The
            // break right after RemovePanel keeps the index loop from running over a shifted
            // collection.
            for (int index = 0; index < ribbonTab.Panels.Count; index++)
            {
                Autodesk.Windows.RibbonPanel panel = ribbonTab.Panels[index];
                if (panel.Name == panelId || panel.Name == panelId + "OBMEVAN")
                {
                    ribbonTab.RemovePanel(index);
                    break;
                }
            }
        }

        /// <summary>
        /// 通过名称移除RibbonTab中panel
        /// </summary>
        public static int RemovePanelInTabByName(RibbonTab ribbonTab, string panelName)
        {
            // Matches Name exactly, with no suffix. The returned value is the removed panel's
            // former index, now held by the panel that followed it; -1 means nothing was removed.
            for (int index = 0; index < ribbonTab.Panels.Count; index++)
            {
                Autodesk.Windows.RibbonPanel panel = ribbonTab.Panels[index];
                if (panel.Name == panelName)
                {
                    ribbonTab.RemovePanel(index);
                    return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// 创建RibbonTab中panel
        /// </summary>
        public static Autodesk.Windows.RibbonPanel CreatePanelInTab(RibbonTab ribbonTab, string panelId, string title)
        {
            try
            {
                RibbonPanelSource panelSource = new RibbonPanelSource()
                {
                    Title = title,
                    Id = panelId
                };
                // Name gets a suffix, so it differs from the source Id: panelId "X" gives Name
                // "XOBMEVAN". GetPanelInTab and RemovePanelInTab find it by panelId too.
                // GetRibbonButtonInTab skips this panel, because it only looks at panels whose
                // Name is null.
                Autodesk.Windows.RibbonPanel ribbonPanel = new Autodesk.Windows.RibbonPanel()
                {
                    Source = panelSource,
                    Name = panelId + "OBMEVAN"
                };
                // Insertion at index 0 puts each new panel before all existing ones: creating "A"
                // and then "B" leaves B first and A second.
                ribbonTab.Panels.Insert(0, ribbonPanel);
                return ribbonPanel;
            }
            catch (Exception ex)
            {
                // Any failure, for example a null ribbonTab, returns null and nothing is inserted.
                return null;
            }
        }
        /// <summary>
        /// 创建RibbonTab中panel到指定索引
        /// </summary>
        public static Autodesk.Windows.RibbonPanel CreatePanelInTab(int index, RibbonTab ribbonTab, string panelId, string title)
        {
            try
            {
                RibbonPanelSource panelSource = new RibbonPanelSource() { Title = title, Id = panelId };
                // No Name is set here, so Name stays null. GetRibbonButtonInTab, which only
                // searches null-named panels by title, can find buttons in this panel, while the
                // Name-based lookups and removals do not see it.
                Autodesk.Windows.RibbonPanel ribbonPanel = new Autodesk.Windows.RibbonPanel() { Source = panelSource };
                // index must lie between 0 and the current panel count; any other value throws,
                // and the method returns null.
                ribbonTab.Panels.Insert(index, ribbonPanel);
                return ribbonPanel;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// 获取RibbonTab中panel中Button
        /// </summary>
        public static RibbonButton GetRibbonButtonInTab(RibbonTab ribbonTab, string panelTitle, string buttonTitle)
        {
            foreach (Autodesk.Windows.RibbonPanel panel in ribbonTab.Panels)
            {
                // Only panels with a null Name are searched, so panels from the first
                // CreatePanelInTab overload never match; the panel is chosen by its source Title,
                // not by an id.
                if (panel.Name == null && panel.Source.Title.Equals(panelTitle))
                {
                    // Top-level buttons match on Name only, and buttons one level down inside row
                    // panels match on Name or Id. The first hit in panel order wins.
                    foreach (Autodesk.Windows.RibbonItem panelItem in panel.Source.Items)
                    {
                        if (panelItem is RibbonButton)
                        {
                            RibbonButton ribbonButton = (RibbonButton)panelItem;
                            if (ribbonButton.Name.Equals(buttonTitle))
                            {
                                return ribbonButton;
                            }
                        }
                        if (panelItem is RibbonRowPanel)
                        {
                            RibbonRowPanel ribbonRowPanel = (RibbonRowPanel)panelItem;
                            foreach (Autodesk.Windows.RibbonItem rowPanelItem in ribbonRowPanel.Items)
                            {
                                if (rowPanelItem is RibbonButton)
                                {
                                    RibbonButton ribbonButton = (RibbonButton)rowPanelItem;
                                    if (ribbonButton.Name.Equals(buttonTitle) || ribbonButton.Id.Equals(buttonTitle))
                                    {
                                        return ribbonButton;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// 获取RibbonTab中panel中Button
        /// </summary>
        public static RibbonButton GetRibbonButtonInTab_ById(RibbonTab ribbonTab, string panelId, string buttonId)
        {
            // First pass: a panel's Name is matched by substring. For example, panelId "X" finds
            // the panel that CreatePanelInTab named "XOBMEVAN". Items directly in the panel match
            // on Name only; items inside row panels match on Name or Id. Nothing nested deeper is
            // searched.
            foreach (Autodesk.Windows.RibbonPanel panel in ribbonTab.Panels)
            {
                if (panel.Name != null && panel.Name.IndexOf(panelId) >= 0)
                {
                    foreach (Autodesk.Windows.RibbonItem panelItem in panel.Source.Items)
                    {
                        if (panelItem is RibbonButton)
                        {
                            RibbonButton ribbonButton = (RibbonButton)panelItem;
                            if (ribbonButton.Name.Equals(buttonId))
                            {
                                return ribbonButton;
                            }
                        }
                        if (panelItem is RibbonRowPanel)
                        {
                            RibbonRowPanel ribbonRowPanel = (RibbonRowPanel)panelItem;
                            foreach (Autodesk.Windows.RibbonItem rowPanelItem in ribbonRowPanel.Items)
                            {
                                if (rowPanelItem is RibbonButton)
                                {

                                    RibbonButton ribbonButton = (RibbonButton)rowPanelItem;

                                    if (ribbonButton.Name.Equals(buttonId) || ribbonButton.Id.Equals(buttonId))
                                    {
                                        return ribbonButton;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Second pass, reached only when the first finds nothing: it searches the panel whose
            // source has a fixed SourcePanelId, under the same Name and Id rules.
            foreach (Autodesk.Windows.RibbonPanel panel in ribbonTab.Panels)
            {
                RibbonPanelSource source = panel.Source;
                if (source != null && source.SourcePanelId == "Revit.ModifyPanelBarVisName_HWSOLIDEDIT")
                {
                    foreach (Autodesk.Windows.RibbonItem panelItem in panel.Source.Items)
                    {
                        if (panelItem is RibbonButton)
                        {
                            RibbonButton ribbonButton = (RibbonButton)panelItem;
                            if (ribbonButton.Name.Equals(buttonId))
                            {
                                return ribbonButton;
                            }
                        }
                        if (panelItem is RibbonRowPanel)
                        {
                            RibbonRowPanel ribbonRowPanel = (RibbonRowPanel)panelItem;
                            foreach (Autodesk.Windows.RibbonItem rowPanelItem in ribbonRowPanel.Items)
                            {
                                if (rowPanelItem is RibbonButton)
                                {

                                    RibbonButton ribbonButton = (RibbonButton)rowPanelItem;

                                    if (ribbonButton.Name.Equals(buttonId) || ribbonButton.Id.Equals(buttonId))
                                    {
                                        return ribbonButton;
                                    }
                                }
                            }
                        }
                    }
                    // Only the first panel with that source id is searched; the break stops the
                    // loop even when that panel held no match.
                    break;
                }
            }

            return null;
        }
        /// <summary>
        /// 标高自动线接线
        /// </summary>
        public static bool PressButtonTopoSurface()
        {
            try
            {
                // The dialog is found by window class and title. Children are found only among
                // direct children (TreeScope.Children), and must be enabled and of the stated
                // control type.
                IntPtr h = FindWindow("#32770", "标高");
                AutomationElement autoEleNormalDlg = AutomationElement.FromHandle(h);
                //获取"地形表面"单选框：
                PropertyCondition TopoSurfaceProperty = new PropertyCondition(AutomationElement.AutomationIdProperty, "1007");
                PropertyCondition ControlTypeProperty = new PropertyCondition(AutomationElement.ControlTypeProperty, ControlType.RadioButton);
                PropertyCondition IsEnabledProperty = new PropertyCondition(AutomationElement.IsEnabledProperty, true);
                //合并查询条件
                AndCondition conditions = new AndCondition(new PropertyCondition[] { TopoSurfaceProperty, ControlTypeProperty, IsEnabledProperty });
                AutomationElement radioOpenBtn = autoEleNormalDlg.FindFirst(TreeScope.Children, conditions);
                //获取“标高自动线”按钮
                PropertyCondition btnProperty = new PropertyCondition(AutomationElement.AutomationIdProperty, "1");
                PropertyCondition btnControlTypeProperty = new PropertyCondition(AutomationElement.ControlTypeProperty, ControlType.Button);
                //合并查询条件
                AndCondition btnConditions = new AndCondition(new PropertyCondition[] { btnProperty, btnControlTypeProperty, IsEnabledProperty });
                AutomationElement WriteLineTool = autoEleNormalDlg.FindFirst(TreeScope.Children, btnConditions);

                // The radio button is invoked before the button with AutomationId "1"; each step
                // is skipped when its element was not found.
                if (radioOpenBtn != null)
                {
                    object pattern;
                    radioOpenBtn.TryGetCurrentPattern(InvokePattern.Pattern, out pattern);

                    InvokePattern invokeClick = pattern as InvokePattern;
                    invokeClick.Invoke();
                }
                if (WriteLineTool != null)
                {
                    object pattern;
                    WriteLineTool.TryGetCurrentPattern(InvokePattern.Pattern, out pattern);

                    InvokePattern invokeClick = pattern as InvokePattern;
                    invokeClick.Invoke();
                }
                // true means no exception occurred, not that anything was clicked: when neither
                // element is found the method still returns true. Any exception returns false.
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// property
        /// </summary>
        public static bool PressButton_Revit_Property()
        {
            try
            {
                // Same pattern for the dialog titled "属性": the enabled button with AutomationId
                // "13603" is invoked first, then the one with AutomationId "1".
                IntPtr h = FindWindow("#32770", "属性");
                AutomationElement autoEleNormalDlg = AutomationElement.FromHandle(h);
                PropertyCondition FirstBtnProperty = new PropertyCondition(AutomationElement.AutomationIdProperty, "13603");
                PropertyCondition ControlTypeProperty = new PropertyCondition(AutomationElement.ControlTypeProperty, ControlType.Button);
                PropertyCondition IsEnabledProperty = new PropertyCondition(AutomationElement.IsEnabledProperty, true);
                //合并查询条件
                AndCondition conditions = new AndCondition(new PropertyCondition[] { FirstBtnProperty, ControlTypeProperty, IsEnabledProperty });
                AutomationElement FirstBtn = autoEleNormalDlg.FindFirst(TreeScope.Children, conditions);

                PropertyCondition btnProperty = new PropertyCondition(AutomationElement.AutomationIdProperty, "1");
                PropertyCondition btnControlTypeProperty = new PropertyCondition(AutomationElement.ControlTypeProperty, ControlType.Button);
                //合并查询条件
                AndCondition btnConditions = new AndCondition(new PropertyCondition[] { btnProperty, btnControlTypeProperty, IsEnabledProperty });
                AutomationElement OkBtn = autoEleNormalDlg.FindFirst(TreeScope.Children, btnConditions);

                if (FirstBtn != null)
                {
                    object pattern;
                    FirstBtn.TryGetCurrentPattern(InvokePattern.Pattern, out pattern);

                    InvokePattern invokeClick = pattern as InvokePattern;
                    invokeClick.Invoke();
                }
                if (OkBtn != null)
                {
                    object pattern;
                    OkBtn.TryGetCurrentPattern(InvokePattern.Pattern, out pattern);

                    InvokePattern invokeClick = pattern as InvokePattern;
                    invokeClick.Invoke();
                }
                return true;
            }
            catch (Exception ex)
            {

                return false;
            }
        }
        /// <summary>
        /// cancel
        /// </summary>
        public static bool PressButton_CANCEL()
        {
            try
            {
                // The dialog titled "Revit" is tried first; if no such window exists, the handle
                // is zero and the second title is tried.
                IntPtr h = FindWindow("#32770", "Revit");

                if (h.Equals(IntPtr.Zero))
                {
                    h = FindWindow("#32770", "楼层标高");
                }

                AutomationElement autoEleNormalDlg = AutomationElement.FromHandle(h);
                PropertyCondition CancelBtnProperty = new PropertyCondition(AutomationElement.AutomationIdProperty, "2");
                PropertyCondition ControlTypeProperty = new PropertyCondition(AutomationElement.ControlTypeProperty, ControlType.Button);
                PropertyCondition IsEnabledProperty = new PropertyCondition(AutomationElement.IsEnabledProperty, true);
                //合并查询条件
                AndCondition conditions = new AndCondition(new PropertyCondition[] { CancelBtnProperty, ControlTypeProperty, IsEnabledProperty });
                AutomationElement CancelBtn = autoEleNormalDlg.FindFirst(TreeScope.Children, conditions);

                PropertyCondition btnProperty = new PropertyCondition(AutomationElement.AutomationIdProperty, "1");
                PropertyCondition btnControlTypeProperty = new PropertyCondition(AutomationElement.ControlTypeProperty, ControlType.Button);
                //合并查询条件
                AndCondition btnConditions = new AndCondition(new PropertyCondition[] { btnProperty, btnControlTypeProperty, IsEnabledProperty });
                AutomationElement OkBtn = autoEleNormalDlg.FindFirst(TreeScope.Children, btnConditions);

                // The button with AutomationId "2" is invoked only when its Name is exactly "取消".
                // The AutomationId "1" button below is invoked whatever its name, and after the
                // first one.
                if (CancelBtn != null)
                {
                    if (CancelBtn.Current.Name.CompareTo("取消") == 0)
                    {
                        object pattern;
                        CancelBtn.TryGetCurrentPattern(InvokePattern.Pattern, out pattern);

                        InvokePattern invokeClick = pattern as InvokePattern;
                        invokeClick.Invoke();
                    }
                }
                if (OkBtn != null)
                {
                    object pattern;
                    OkBtn.TryGetCurrentPattern(InvokePattern.Pattern, out pattern);

                    InvokePattern invokeClick = pattern as InvokePattern;
                    invokeClick.Invoke();
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// ok
        /// </summary>
        public static bool PressButton_OK()
        {
            // Polls roughly every millisecond, with no limit on attempts, until an enabled
            // AutomationId "1" button named "确定" or "是" is invoked, so the calling thread blocks
            // until such a dialog appears. An exception ends the wait with false.
            bool bClicked = false;
            try
            {
                int count = 0;

                while (!bClicked)
                {
                    Thread.Sleep(1);

                    IntPtr h = FindWindow("#32770", "Revit");

                    if (h.Equals(IntPtr.Zero))
                    {
                        h = FindWindow("#32770", "楼层标高");
                    }

                    AutomationElement autoEleNormalDlg = AutomationElement.FromHandle(h);
                    PropertyCondition OkBtnProperty = new PropertyCondition(AutomationElement.AutomationIdProperty, "1");
                    PropertyCondition ControlTypeProperty = new PropertyCondition(AutomationElement.ControlTypeProperty, ControlType.Button);
                    PropertyCondition IsEnabledProperty = new PropertyCondition(AutomationElement.IsEnabledProperty, true);
                    //合并查询条件
                    AndCondition conditions = new AndCondition(new PropertyCondition[] { OkBtnProperty, ControlTypeProperty, IsEnabledProperty });
                    AutomationElement OkBtn = autoEleNormalDlg.FindFirst(TreeScope.Children, conditions);

                    if (OkBtn != null)
                    {
                        if (OkBtn.Current.Name.CompareTo("确定") == 0 || OkBtn.Current.Name.Equals("是"))
                        {
                            // bClicked ends the loop right after the first click, so count only
                            // ever goes from 0 to 1 and the one-second pause always comes right
                            // before that click.
                            if (count == 0)
                            {
                                Thread.Sleep(1000);
                            }
                            count++;
                            object pattern;
                            OkBtn.TryGetCurrentPattern(InvokePattern.Pattern, out pattern);

                            InvokePattern invokeClick = pattern as InvokePattern;
                            invokeClick.Invoke();
                            bClicked = true;
                        }
                    }

                }

                return bClicked;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// 点击确认按钮
        /// </summary>
        public static bool PressButton_Complete()
        {
            try
            {
                IntPtr h = FindWindow("#32770", "Revit");

                if (h.Equals(IntPtr.Zero))
                {
                    h = FindWindow("#32770", "楼层标高");
                }

                AutomationElement autoEleNormalDlg = AutomationElement.FromHandle(h);
                PropertyCondition OkBtnProperty = new PropertyCondition(AutomationElement.AutomationIdProperty, "1");
                PropertyCondition ControlTypeProperty = new PropertyCondition(AutomationElement.ControlTypeProperty, ControlType.Button);

                //合并查询条件
                AndCondition conditions = new AndCondition(new PropertyCondition[] { OkBtnProperty, ControlTypeProperty });

                AutomationElementCollection listAut = autoEleNormalDlg.FindAll(TreeScope.Children, conditions);

                if (listAut != null)
                {
                    IEnumerator ie = listAut.GetEnumerator();

                    // The first button in UI Automation order named "是" or "确定" is invoked and
                    // true is returned. Buttons with other names are skipped.
                    while (ie.MoveNext())
                    {
                        AutomationElement el = (AutomationElement)ie.Current;

                        string name = el.Current.Name;
                        if (name.CompareTo("是") == 0)
                        {
                            object pattern;
                            el.TryGetCurrentPattern(InvokePattern.Pattern, out pattern);

                            InvokePattern invokeClick = pattern as InvokePattern;
                            invokeClick.Invoke();
                            return true;
                        }

                        if (name.CompareTo("确定") == 0)
                        {
                            object pattern;
                            el.TryGetCurrentPattern(InvokePattern.Pattern, out pattern);

                            InvokePattern invokeClick = pattern as InvokePattern;
                            invokeClick.Invoke();
                            return true;
                        }
                        if (name.Equals("确定"))
                        {
                            object pattern;
                            el.TryGetCurrentPattern(InvokePattern.Pattern, out pattern);

                            InvokePattern invokeClick = pattern as InvokePattern;

                            invokeClick.Invoke();
                            return true;
                        }
                    }
                }
                // Reached when no button matched; it still returns true, and only an exception
                // gives false.
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        /// <summary>
        /// 当前面板获取按钮
        /// </summary>
        /// <param name="moshiPanelId">当前工作面板符号</param>
        /// <param name="ribbonItemId">场地面板上对应面板按钮</param>
        private static AutomationElement GetButtonInModifyTab(AutomationElement modifyPanelBarWnd, string moshiPanelId, string ribbonItemId, string buttonId)
        {

            try
            {
                // "Revit.Systems" is used as the AutomationId as it is, while any other id gets
                // the fixed prefix: "X" becomes "Revit.ModifyPanelBarVisName_X".
                bool bAddPrefix = true;
                if (moshiPanelId.Equals("Revit.Systems"))
                {
                    bAddPrefix = false;
                }

                PropertyCondition AutomationIdProperty = null;
                if (bAddPrefix)
                {
                    AutomationIdProperty = new PropertyCondition(AutomationElement.AutomationIdProperty, "Revit.ModifyPanelBarVisName_" + moshiPanelId);
                }
                else
                {
                    AutomationIdProperty = new PropertyCondition(AutomationElement.AutomationIdProperty, "Revit.Systems");
                }


                PropertyCondition FrameworkIdProperty = new PropertyCondition(AutomationElement.FrameworkIdProperty, "WPF");


                //合并查询条件
                AndCondition conditions = new AndCondition(new PropertyCondition[] { AutomationIdProperty, FrameworkIdProperty });
                // The panel is looked for among the direct children of modifyPanelBarWnd, and must
                // have that AutomationId and the WPF framework id.
                AutomationElement ModifyTabPanel = modifyPanelBarWnd.FindFirst(TreeScope.Children, conditions);


                if (ModifyTabPanel != null)
                {
                    AndCondition conditions2 = new AndCondition(new PropertyCondition[] { AutomationIdProperty });

                    // The walk goes one child level at a time: panel, inner element with the same
                    // id, matching children, their inner element, then their children and
                    // grandchildren. A missing level throws inside the try and returns null.
                    AutomationElement ModifyTabPanel2 = ModifyTabPanel.FindFirst(TreeScope.Children, conditions2);

                    AutomationElementCollection listAut2 = ModifyTabPanel2.FindAll(TreeScope.Children, conditions);

                    if (listAut2 != null)
                    {
                        IEnumerator ie = listAut2.GetEnumerator();

                        while (ie.MoveNext())
                        {
                            AutomationElement el = (AutomationElement)ie.Current;

                            if (el != null)
                            {
                                // conditions requires AutomationId to equal the panel id, so every
                                // element these FindAll calls return carries that id, and the
                                // Contains tests compare ribbonItemId and buttonId against it.
                                if (el.Current.AutomationId.Contains(ribbonItemId))
                                {
                                    AutomationElement ModifyTabPanel3 = el.FindFirst(TreeScope.Children, conditions2);

                                    if (ModifyTabPanel3 != null)
                                    {
                                        AutomationElementCollection listAut = ModifyTabPanel3.FindAll(TreeScope.Children, conditions);

                                        if (listAut != null)
                                        {
                                            IEnumerator ie2 = listAut.GetEnumerator();

                                            while (ie2.MoveNext())
                                            {

                                                AutomationElement el2 = (AutomationElement)ie2.Current;

                                                // The first direct match is returned. Otherwise that
                                                // element's own children are searched, one level
                                                // deeper, before moving to the next sibling.
                                                if (el2 != null && el2.Current.AutomationId.Contains(buttonId))
                                                {
                                                    return el2;
                                                }
                                                else
                                                {
                                                    AutomationElementCollection listAut3 = el2.FindAll(TreeScope.Children, conditions);

                                                    if (listAut3 != null)
                                                    {
                                                        IEnumerator ie3 = listAut3.GetEnumerator();

                                                        while (ie3.MoveNext())
                                                        {
                                                            AutomationElement el3 = (AutomationElement)ie3.Current;

                                                            if (el3 != null)
                                                            {

                                                                if (el3.Current.AutomationId.Contains(buttonId))
                                                                {
                                                                    return el3;
                                                                }

                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// 添加Button到指定面板
        /// </summary>
        public static void AddButton2Panel(Autodesk.Windows.RibbonPanel hwPanel, string commandId, string buttonName, string imageName)
        {
            //根据CommandId找到对应命令，也可参考Panel添加，通过AvailabilityClassName

            RibbonButton button = new RibbonButton()
            {
                CommandHandler = new HWCommandHandler(),
                IsEnabled = true,
                ShowText = true,
                Name = buttonName,
                Text = buttonName,
                CommandParameter = new object(),
                KeyTip = "001",
                Image = RibbonTool.BmpImageSource(imageName),
                LargeImage = RibbonTool.BmpImageSource(imageName),
                CommandId = commandId,
                Size = RibbonItemSize.Large,
                Orientation = System.Windows.Controls.Orientation.Vertical
            };

            // The button is appended after the panel's existing items. It is large and vertical,
            // shows its text, and goes through HWCommandHandler with the given CommandId when
            // clicked.
            hwPanel.Source.Items.Add(button);

        }

        public static void ActiveBuildMasterTab(string tabName)
        {
            RibbonControl ribbon = ComponentManager.Ribbon;
            foreach (RibbonTab tab in ribbon.Tabs)
            {
                // The id searched is the fixed prefix "5343" joined to tabName: "Tools" looks for
                // "5343Tools". Only the first visible match is activated, and no match changes
                // nothing.
                if (tab.IsVisible && tab.Id == "5343" + tabName)
                {

                    tab.IsActive = true;
                    break;
                }

            }
        }
        public static void ActiveTabByAutomationName(string AutomationName)
        {
            RibbonControl ribbon = ComponentManager.Ribbon;
            foreach (RibbonTab tab in ribbon.Tabs)
            {
                // Matches the tab's AutomationName exactly; hidden tabs are never activated.
                if (tab.IsVisible && tab.AutomationName == AutomationName)
                {

                    tab.IsActive = true;
                    break;
                }

            }
        }
        public static void ActiveTabById(string Id)
        {
            RibbonControl ribbon = ComponentManager.Ribbon;
            foreach (RibbonTab tab in ribbon.Tabs)
            {
                // Same as ActiveBuildMasterTab, but without the prefix: Id must be the full tab
                // id.
                if (tab.IsVisible && tab.Id == Id)
                {

                    tab.IsActive = true;
                    break;
                }

            }
        }

        public static RibbonTab GetCurrentActiveTab()
        {
            RibbonControl ribbon = ComponentManager.Ribbon;
            foreach (RibbonTab tab in ribbon.Tabs)
            {
                // The first active tab in ribbon order wins.
                if (tab.IsActive == true)
                {
                    return tab;
                }
            }

            // With no active tab, the first tab is returned when its AutomationName is set,
            // otherwise null. A ribbon with no tabs throws here.
            if (ribbon.Tabs[0].AutomationName != null)
            {
                return ribbon.Tabs[0];
            }
            return null;
        }


        /// <summary>
        /// 设置其他选项卡是否可用
        /// </summary>
        public static void SetOtherTabEnable(bool bIsEnabled)
        {
            RibbonControl ribbon = ComponentManager.Ribbon;
            foreach (RibbonTab tab in ribbon.Tabs)
            {
                // Hidden tabs are never touched. Every visible tab other than "地形赋值" is
                // deactivated and gets IsEnabled from the argument.
                if (tab.IsVisible)
                {
                    if (tab.AutomationName != "地形赋值")
                    {
                        tab.IsActive = false;
                        tab.IsEnabled = bIsEnabled;
                    }
                    else
                    {
                        // The "地形赋值" tab is activated and always enabled, whatever the argument.
                        tab.IsActive = true;
                        tab.IsEnabled = true;
                        foreach (Autodesk.Windows.RibbonPanel panel in tab.Panels)
                        {
                            // Panels with a null Name stay enabled. Named panels, such as those
                            // the first CreatePanelInTab overload adds, follow bIsEnabled: passing
                            // false disables only them.
                            if (panel.Name == null || bIsEnabled)
                            {
                                panel.IsEnabled = true;
                            }
                            else
                            {
                                panel.IsEnabled = false;
                            }
                        }


                    }
                }

            }
        }

        public static void SetOtherRibbonButtonEnable(string curPanelId, string curRibbonButtonId, bool bIsEnabled)
        {
            RibbonControl ribbon = ComponentManager.Ribbon;
            foreach (RibbonTab tab in ribbon.Tabs)
            {
                // When curPanelId is one of the two fixed panel ids, the visible "建筑" tab is
                // skipped, so its state and activation stay as they are.
                if (tab.IsVisible && tab.AutomationName == "建筑" && (curPanelId.Equals("Revit.ModifyPanelBarVisName_HWARCHIBIMPRO") || curPanelId.Equals("Revit.ModifyPanelBarVisName_DMXCAD")))
                {
                    continue;
                }

                if (tab.IsVisible)
                {
                    if (tab.AutomationName != "地形赋值")
                    {
                        tab.IsActive = false;
                        tab.IsEnabled = bIsEnabled;
                    }
                    else
                    {
                        // Unlike SetOtherTabEnable, the tab's own IsEnabled is not set here; the
                        // tab is only activated.
                        tab.IsActive = true;
                        foreach (Autodesk.Windows.RibbonPanel panel in tab.Panels)
                        {
                            // Null-named panels are always searched. Named panels are searched
                            // only when enabling, so when disabling their buttons and panel state
                            // stay as they are.
                            if (panel.Name == null || bIsEnabled)
                            {
                                foreach (Autodesk.Windows.RibbonItem panelItem in panel.Source.Items)
                                {
                                    if (panelItem is RibbonRowPanel)
                                    {
                                        RibbonRowPanel ribbonRowPanel = (RibbonRowPanel)panelItem;
                                        foreach (Autodesk.Windows.RibbonItem rowPanelItem in ribbonRowPanel.Items)
                                        {
                                            if (rowPanelItem is RibbonButton)
                                            {
                                                RibbonButton ribbonButton = (RibbonButton)rowPanelItem;

                                                // The matching button follows bIsEnabled. Only buttons
                                                // inside row panels are compared; a button placed
                                                // directly in the panel is not matched.
                                                if (!String.IsNullOrEmpty(curRibbonButtonId) && curRibbonButtonId.CompareTo(ribbonButton.Name) == 0)
                                                {
                                                    ribbonButton.IsEnabled = bIsEnabled;
                                                }
                                            }
                                        }
                                    }
                                }
                                // When disabling, the panel itself is kept enabled, so only the
                                // one matching button becomes unavailable. The panel's other
                                // buttons stay usable.
                                if (!bIsEnabled)
                                {
                                    panel.IsEnabled = true;
                                }
                            }


                        }


                    }

                }

            }
        }


        public static bool ButCADLinkManage(string strPath = null, int nLinkType = 3, int nManageType = 0, int nRetry = 100)
        {

            try
            {
                bool b = false;
                // b is never set inside the loop, so the loop ends only by a return or an
                // exception. When no dialog element is obtained, it polls again with no delay.
                while (!b)
                {
                    IntPtr h = FindWindow("#32770", "CAD 链接管理");
                    AutomationElement autoEleNormalDlg = AutomationElement.FromHandle(h);

                    if (autoEleNormalDlg != null)
                    {
                        PropertyCondition LinkedCADFilesProperty = new PropertyCondition(AutomationElement.AutomationIdProperty, "L");
                        PropertyCondition ControlTypeProperty = new PropertyCondition(AutomationElement.ControlTypeProperty, ControlType.Edit);
                        PropertyCondition IsEnabledProperty = new PropertyCondition(AutomationElement.IsEnabledProperty, true);
                        //合并查询条件
                        AndCondition conditions = new AndCondition(new PropertyCondition[] { LinkedCADFilesProperty, ControlTypeProperty, IsEnabledProperty });
                        AutomationElement PathEdit = autoEleNormalDlg.FindFirst(TreeScope.Children, conditions);


                        //获取"File Setting为文件目录"按钮按钮
                        PropertyCondition LinkedCADFilesSettingProperty = new PropertyCondition(AutomationElement.AutomationIdProperty, "2");
                        PropertyCondition LinkedCADFilesSettingControlTypeProperty = new PropertyCondition(AutomationElement.ControlTypeProperty, ControlType.Button);
                        //合并查询条件
                        AndCondition LinkedCADFilesSettingConditions = new AndCondition(new PropertyCondition[] { LinkedCADFilesSettingProperty, LinkedCADFilesSettingControlTypeProperty, IsEnabledProperty });
                        AutomationElement LinkedCADFilesSettingBtn = autoEleNormalDlg.FindFirst(TreeScope.Children, LinkedCADFilesSettingConditions);

                        //获取“链接类型为覆盖”按钮 
                        PropertyCondition LinkTypeProperty = new PropertyCondition(AutomationElement.AutomationIdProperty, "1010");
                        PropertyCondition LinkTypeControlTypeProperty = new PropertyCondition(AutomationElement.ControlTypeProperty, ControlType.RadioButton);
                        //合并查询条件
                        AndCondition LinkTypeConditions = new AndCondition(new PropertyCondition[] { LinkTypeProperty, LinkTypeControlTypeProperty, IsEnabledProperty });
                        AutomationElement LinkTypeBtn = autoEleNormalDlg.FindFirst(TreeScope.Children, LinkTypeConditions);

                        //获取"管理按钮"
                        PropertyCondition ManageLinkedTypeProperty = new PropertyCondition(AutomationElement.AutomationIdProperty, "1201");
                        PropertyCondition ManageLinkedTypeControlTypeProperty = new PropertyCondition(AutomationElement.ControlTypeProperty, ControlType.Button);

                        //合并查询条件
                        AndCondition ManageLinkedTypeConditions = new AndCondition(new PropertyCondition[] { ManageLinkedTypeProperty, ManageLinkedTypeControlTypeProperty, IsEnabledProperty });
                        AutomationElement ManageLinkedTypeBtn = autoEleNormalDlg.FindFirst(TreeScope.Children, ManageLinkedTypeConditions);

                        if (PathEdit != null)
                        {
                            // The path is written only when strPath is non-empty; otherwise the
                            // edit box keeps what it held.
                            if (!String.IsNullOrEmpty(strPath))
                            {
                                object pattern;
                                PathEdit.TryGetCurrentPattern(ValuePattern.Pattern, out pattern);

                                ValuePattern valueClick = pattern as ValuePattern;
                                valueClick.SetValue(strPath);
                            }
                        }

                        // The steps run in a fixed order: set the path, invoke the AutomationId
                        // "2" button, then the "1010" radio button, then the "1201" button. Each
                        // step is skipped when its element was not found.
                        if (LinkedCADFilesSettingBtn != null)
                        {
                            object pattern;
                            LinkedCADFilesSettingBtn.TryGetCurrentPattern(InvokePattern.Pattern, out pattern);

                            InvokePattern invokeClick = pattern as InvokePattern;
                            invokeClick.Invoke();
                        }

                        if (LinkTypeBtn != null)
                        {
                            object pattern;
                            LinkTypeBtn.TryGetCurrentPattern(InvokePattern.Pattern, out pattern);

                            InvokePattern invokeClick = pattern as InvokePattern;
                            invokeClick.Invoke();
                        }

                        if (ManageLinkedTypeBtn != null)
                        {
                            object pattern;
                            ManageLinkedTypeBtn.TryGetCurrentPattern(InvokePattern.Pattern, out pattern);

                            InvokePattern invokeClick = pattern as InvokePattern;
                            invokeClick.Invoke();
                        }
                        // Returns true after one pass over a found dialog, whether or not any of
                        // the four elements existed.
                        return true;
                    }
                }

            }
            catch (Exception ex)
            {
                // The message test matches the .NET null-reference text only when exception
                // messages come in Chinese. That text also appears when a found element lacks
                // ValuePattern or InvokePattern. The retry waits 10 ms and calls again with the
                // same arguments, at most nRetry times, and its result is returned.
                if (ex.Message.Contains("未将对象引用设置到对象的实例") && nRetry > 0)
                {
                    Thread.Sleep(10);

                    return ButCADLinkManage(strPath, nLinkType, nManageType, nRetry - 1);
                }
                return false;
            }
            return false;

        }

        public static bool ButCADType()
        {
            try
            {
                IntPtr h = FindWindow("#32770", "CAD 格式");
                AutomationElement autoEleNormalDlg = AutomationElement.FromHandle(h);
                //获取"ACADXX"单选框：
                PropertyCondition IdProperty = new PropertyCondition(AutomationElement.AutomationIdProperty, "65535");
                PropertyCondition ClassNameProperty = new PropertyCondition(AutomationElement.ClassNameProperty, "RADIUS");

                //合并查询条件
                AndCondition conditions = new AndCondition(new PropertyCondition[] { IdProperty, ClassNameProperty });
                // The radio button is matched by AutomationId "65535" and class name "RADIUS"
                // among the dialog's direct children; no enabled condition is applied.
                AutomationElement radioOpenBtn = autoEleNormalDlg.FindFirst(TreeScope.Children, conditions);


                if (radioOpenBtn != null)
                {
                    // GetClickablePoint gives screen coordinates. It throws when the element has
                    // no clickable point on screen, and the catch then returns false.
                    var uiPos = radioOpenBtn.GetClickablePoint();
                    System.Drawing.Point pos = new System.Drawing.Point((int)uiPos.X, (int)uiPos.Y);

                    //选中ACAD 2013 DWG (*.dwg)

                    NativeMouseHelper.SetCursorPos(pos.X, pos.Y);
                    // This is a real mouse click: it moves the user's cursor to the point and
                    // sends left-down and left-up there, so anything covering the dialog at that
                    // point receives the click.
                    NativeMouseHelper.mouse_event(NativeMouseHelper.MOUSEEVENTF_LEFTDOWN, pos.X, pos.Y, 0, 0);
                    NativeMouseHelper.mouse_event(NativeMouseHelper.MOUSEEVENTF_LEFTUP, pos.X, pos.Y, 0, 0);
                    // The 200 ms pause gives the dialog time to react before true is returned.
                    // false means the radio button was not found or a step threw.
                    Thread.Sleep(200);

                    return true;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            return false;
        }

        public static bool InvokeCannelLink()
        {
            try
            {
                // Returns true once the element was clicked, false otherwise.
                IntPtr h = FindWindow("#32770", "Revit");

                // Only the title "Revit" is tried here, with no fallback title as in the OK and
                // cancel helpers. The button must be an enabled direct child with AutomationId
                // "6".
                AutomationElement autoEleNormalDlg = AutomationElement.FromHandle(h);
                //获取"是"按钮
                PropertyCondition YesBtnProperty = new PropertyCondition(AutomationElement.AutomationIdProperty, "6");
                PropertyCondition ControlTypeProperty = new PropertyCondition(AutomationElement.ControlTypeProperty, ControlType.Button);
                PropertyCondition IsEnabledProperty = new PropertyCondition(AutomationElement.IsEnabledProperty, true);
                //合并查询条件
                AndCondition conditions = new AndCondition(new PropertyCondition[] { YesBtnProperty, ControlTypeProperty, IsEnabledProperty });
                AutomationElement YesBtn = autoEleNormalDlg.FindFirst(TreeScope.Children, conditions);

                if (YesBtn != null)
                {
                    object pattern;
                    YesBtn.TryGetCurrentPattern(InvokePattern.Pattern, out pattern);

                    InvokePattern invokeClick = pattern as InvokePattern;
                    invokeClick.Invoke();
                    return true;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            return false;
        }

    }
}
