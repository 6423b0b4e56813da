/*
 * Exercises the Revit ribbon helpers and the UI-data wrappers against in-process ribbon and Revit
 * API objects. It covers adding buttons to panels, finding, creating and removing tabs, panels and
 * buttons in ComponentManager.Ribbon, activating and enabling tabs, the command registry with its
 * external events, help dialogs, the XML-described form model and a small xlsx reader. The ribbon
 * tests share ComponentManager.Ribbon.Tabs, so each one clears it before building its own tabs
 * through the Tab and Panel helpers. The XML tests write a UI description file, load it with
 * XYUIDataWrapper, and check how ActionData triggers resolve to controls by id.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using HWWPF;
using SybeZa.CommonFunction;
using SybeZa.RevitTool;
using SybeZa.Utils.Tools;
using Xunit;
using RibbonPanel = Autodesk.Revit.UI.RibbonPanel;
using WinPanel = Autodesk.Windows.RibbonPanel;
using RibbonItem = Autodesk.Windows.RibbonItem;

namespace SybeZa.Tests
{
    public class RibbonTests
    {
        /// <summary>
        /// An empty external event handler, there only so ExternalEvent.Create has something to
        /// wrap; the tests count raises rather than executions.
        /// </summary>
        class Handler : IExternalEventHandler
        {
            public void Execute(UIApplication app) { }
            public string GetName() => "test";
        }

        /// <summary>
        /// Builds a tab with the given panels and adds it to the global ribbon, where RibbonTool's
        /// lookups search; callers clear Tabs first so earlier tests leave nothing behind.
        /// </summary>
        static RibbonTab Tab(string id, string automationName, params WinPanel[] panels)
        {
            var tab = new RibbonTab { Id = id, AutomationName = automationName };
            tab.Panels.AddRange(panels);
            ComponentManager.Ribbon.Tabs.Add(tab);
            return tab;
        }

        /// <summary>
        /// Makes a panel whose Name and whose source Id and Title all equal the given name, with
        /// the items placed in its source.
        /// </summary>
        static WinPanel Panel(string name, params RibbonItem[] items)
        {
            var source = new RibbonPanelSource { Id = name, Title = name };
            source.Items.AddRange(items);
            return new WinPanel { Name = name, Source = source };
        }

        [Fact]
        public void F1_AddItemsToPanel()
        {
            // Items whose images load through BmpImageSource need WPF; AddButtonAlone2Panel adds the
            // caller's prepared data as it is.
            var panel = new RibbonPanel("Tools");
            // SeparatorAdd set to true makes AddButtonAlone2Panel record a separator after the
            // added item, which lands at index 1.
            var info = new HWCommandInfo("Export", "导出", "Tools.Export", "export.png")
            {
                btnData = new PushButtonData("Export", "导出", "Tools.dll", "Tools.Export"),
                SeparatorAdd = true
            };
            RibbonTool.AddButtonAlone2Panel(panel, info);
            // The panel holds exactly one item, a push button carrying the class name from the
            // prepared PushButtonData.
            var button = Assert.IsType<PushButton>(Assert.Single(panel.GetItems()));
            Assert.Equal("Tools.Export", button.ClassName);
            Assert.Equal(new[] { 1 }, panel.Separators);
        }

        [Fact]
        public void F2_RibbonTreeLookups()
        {
            ComponentManager.Ribbon.Tabs.Clear();
            var tab = Tab("HW", "HW");
            // A hidden tab is skipped by GetRibbonTab, so looking it up by its id gives null.
            Tab("Hidden", "Hidden").IsVisible = false;
            Assert.Same(tab, RibbonTool.GetRibbonTab("HW"));
            Assert.Null(RibbonTool.GetRibbonTab("Hidden"));

            // Without an index, CreatePanelInTab puts the panel at position 0; the overload taking
            // an index inserts it at that position.
            WinPanel created = RibbonTool.CreatePanelInTab(tab, "X", "工具");
            var row = new RibbonRowPanel();
            row.Items.Add(new RibbonButton { Name = "保存", Id = "Save" });
            created.Source.Items.Add(row);
            Assert.Same(created, tab.Panels[0]);
            // The suffixed panel is found by its id.
            Assert.Same(created, RibbonTool.GetPanelInTab(tab, "X"));
            // Buttons inside row panels are searched too: Save sits in a RibbonRowPanel and is
            // still found by its id.
            Assert.Equal("保存", RibbonTool.GetRibbonButtonInTab_ById(tab, "X", "Save").Name);

            WinPanel second = RibbonTool.CreatePanelInTab(1, tab, "Y", "视图");
            second.Source.Items.Add(new RibbonButton { Name = "刷新", Id = "Refresh" });
            Assert.Same(second, tab.Panels[1]);
            // GetRibbonButtonInTab matches the panel title and the button name rather than ids.
            Assert.Equal("Refresh", RibbonTool.GetRibbonButtonInTab(tab, "视图", "刷新").Id);

            // An unknown panel id gives false and null rather than an exception.
            Assert.False(RibbonTool.IsPanelInTab(tab, "Z"));
            Assert.Null(RibbonTool.GetPanelInTabByName(tab, "Z"));

            // Removing by id drops only the matching panel and leaves the second one in place.
            RibbonTool.RemovePanelInTab(tab, "X");
            Assert.Same(second, Assert.Single(tab.Panels));
        }

        [Fact]
        public void F3_ActivateAndEnableTabs()
        {
            ComponentManager.Ribbon.Tabs.Clear();
            var build = Tab("5343A", "建筑");
            var button = new RibbonButton { Name = "Edit", Id = "Edit" };
            var row = new RibbonRowPanel();
            row.Items.Add(button);
            var named = Panel("Named");
            var plain = Panel("Plain", row);
            // Clearing the plain panel's Name separates the two panels for SetOtherTabEnable: the
            // named panel gets disabled, the unnamed one stays enabled.
            plain.Name = null;
            var terrain = Tab("T", "地形赋值", named, plain);

            // With argument A, ActiveBuildMasterTab activates the tab whose id is 5343A, and
            // GetCurrentActiveTab then reports that tab.
            RibbonTool.ActiveBuildMasterTab("A");
            Assert.True(build.IsActive);
            Assert.Same(build, RibbonTool.GetCurrentActiveTab());
            RibbonTool.ActiveTabByAutomationName("地形赋值");
            Assert.Same(terrain, RibbonTool.GetCurrentActiveTab());
            RibbonTool.ActiveBuildMasterTab("A");

            // SetOtherTabEnable(false) switches to the terrain tab, deactivating and disabling the
            // build tab while the terrain tab stays active and enabled.
            RibbonTool.SetOtherTabEnable(false);
            Assert.False(build.IsActive);
            Assert.False(build.IsEnabled);
            Assert.True(terrain.IsActive && terrain.IsEnabled);
            Assert.False(named.IsEnabled);
            Assert.True(plain.IsEnabled);

            // After the build tab is activated again by id, SetOtherRibbonButtonEnable(false)
            // moves back to the terrain tab and disables the Edit button on it.
            RibbonTool.ActiveTabById("5343A");
            RibbonTool.SetOtherRibbonButtonEnable("P", "Edit", false);
            Assert.False(build.IsActive);
            Assert.True(terrain.IsActive);
            Assert.False(button.IsEnabled);
            // Enabling the other tabs again enables the button again.
            RibbonTool.SetOtherRibbonButtonEnable("P", "Edit", true);
            Assert.True(button.IsEnabled);
        }

        [Fact]
        public void F5_CommandRegistry()
        {
            // Two distinct events are registered under one id; the new AssemblyPath and the raise
            // counts show that the second registration replaces the first.
            var first = ExternalEvent.Create(new Handler());
            var last = ExternalEvent.Create(new Handler());
            HWCommandMgr mgr = HWCommandMgr.Instance();
            mgr.RegisterCommand(new HWCommandInfo("F5.Run", "运行", "Tools.Run", "run.png", first));
            mgr.RegisterCommand(new HWCommandInfo("F5.Run", "运行", "Tools.Run", "Tools", "run.png", last));
            Assert.Equal("Tools", mgr.GetCommandData("F5.Run").AssemblyPath);

            // Running a known id raises its event once, and an unknown id is ignored without
            // raising anything.
            mgr.RunCommandById("F5.Run");
            mgr.RunCommandById("F5.Unknown");
            Assert.Equal(0, first.RaiseCount);
            Assert.Equal(1, last.RaiseCount);

            // A ribbon button carries the command id: its handler and the activation event run it.
            var button = new RibbonButton { CommandId = "F5.Run", CommandHandler = new HWCommandHandler() };
            // The handler's Execute and the UIElementActivated callback each raise the registered
            // event once, taking the count from 1 to 3.
            button.CommandHandler.Execute(button);
            mgr.HWRibbonBtn_UIElementActivated(button, new UIElementActivatedEventArgs());
            Assert.Equal(3, last.RaiseCount);
        }

        [Fact]
        public void F6_HelpPopup()
        {
            // A help key that has an entry gives a valid form, while an unknown key leaves
            // bIsValid false; each form is disposed right after the check.
            using (var form = new HelpDlg_Form("ExportSectionGranary", "提示"))
            {
                Assert.True(form.bIsValid);
            }
            using (var form = new HelpDlg_Form("Unknown"))
            {
                Assert.False(form.bIsValid);
            }
            // View_FormUtils holds the same list object as HelpData, and the tip of the first
            // entry starts with the tool name followed by DT.
            Assert.Same(HelpData.ListHelpData, View_FormUtils.ListHelpData);
            Assert.StartsWith(AppInfo.ToolName + "DT", View_FormUtils.ListHelpData[0]._tip);
        }

        /// <summary>
        /// The UI description used by the XML tests: two group boxes with a list box, a check box,
        /// text boxes, a radio group, an image and an empty list box. ActionData entries name other
        /// controls by id with an EN or DN type, and a reCompute value of reCompute reads back as
        /// true. Single quotes are turned into double quotes before the text is written.
        /// </summary>
        const string UiXml = @"<UIData>
  <XYGroupBox ID='g1' Name='类型'>
    <XYListBox ID='lb' Name='类型' Enable='True' Content='m'>
      <XYListItems ID='li' Name='A' EditName='' Width='100'>
        <XYListItem ID='a' Name='A' RecomputeDirty='False' ableEdit='True' ableDelete='False' IsItem='True' IsDefault='True' />
      </XYListItems>
    </XYListBox>
    <XYCheckBox ID='cb' Name='显示' Enable='True' Content='True'><Items><ActionData actionType='DN' data='lb' reCompute='' /></Items></XYCheckBox>
  </XYGroupBox>
  <XYGroupBox ID='g2' Name='尺寸'>
    <XYTextBox ID='tb' Name='长度' Enable='False' Content='100' RecomputeDirty='False'>
      <ActionData actionType='EN' data='lb' reCompute='reCompute' />
    </XYTextBox>
    <XYTextBox ID='w' Name='宽度' Enable='True' Content='50' RecomputeDirty='False' />
    <XYRadioButtonGroup ID='rg' Name='方向' Enable='True' Content=''>
      <XYRadioButton ID='r1' Name='横' Height='20' Width='40' Alignment='Left'><Items IsChecked='False'><ActionData actionType='EN' data='w' reCompute='' /></Items></XYRadioButton>
      <XYRadioButton ID='r2' Name='竖' Height='20' Width='40' Alignment='Left'><Items IsChecked='True'><ActionData actionType='DN' data='w' reCompute='' /></Items></XYRadioButton>
    </XYRadioButtonGroup>
    <XYImage ID='img' Name='图' Enable='True' Content='a.png'><Item ID='i1' Name='上' Width='10' Height='20' IsDefault='True' /></XYImage>
    <XYListBox ID='lb2' Name='楼层' Enable='True' Content='' />
  </XYGroupBox>
</UIData>";

        [Fact]
        public void F7_XmlUiState()
        {
            // The files go into a fresh temp folder that is deleted at the end.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "ui.xml"), UiXml.Replace('\'', '"'));
            var ui = new XYUIDataWrapper(Path.Combine(dir, "ui.xml"));

            var text = Assert.IsType<XYTextBox>(ui.GetXYControlByID("tb"));
            Assert.Equal("100", text.Content);
            // Trigger data resolves to the control object with that id, not to the id string.
            Assert.Same(ui.GetXYControlByID("lb"), text.Items[0].ActionData[0].data);
            // Items can be added only to list boxes: a text box id returns false, while the empty
            // list box accepts its first item.
            Assert.True(ui.AddListItemToListBox("B", "b", "lb"));
            Assert.False(ui.AddListItemToListBox("B", "b", "tb"));
            Assert.True(ui.AddListItemToListBox("一层", "f1", "lb2"));

            // Saving and reloading from the copy checks that ids, contents, enable flags, triggers
            // and added items all survive the round trip.
            ui.SaveUIDataToXml(Path.Combine(dir, "saved.xml"), "UIData", "root");
            var saved = new XYUIDataWrapper(Path.Combine(dir, "saved.xml"));
            var list = Assert.IsType<XYListBox>(saved.GetXYControlByID("lb"));
            Assert.Equal(new[] { "a", "b" }, list.Items.ListItems.Select(i => i.ID));
            ActionData trigger = ((XYTextBox)saved.GetXYControlByID("tb")).Items[0].ActionData[0];
            Assert.Equal(ActionType.EN, trigger.actionType);
            Assert.True(trigger.reCompute);
            Assert.False(saved.GetXYControlByID("tb").Enable);
            Assert.Equal("50", ((XYTextBox)saved.GetXYControlByID("w")).Content);
            Assert.Equal("m", list.Content);
            var check = Assert.IsType<XYCheckBox>(saved.GetXYControlByID("cb"));
            Assert.Equal(new[] { "显示", "True", "True" }, new[] { check.Name, check.Enable.ToString(), check.Content });
            Assert.Equal(ActionType.DN, check.Items[0].ActionData[0].actionType);
            Assert.Same(list, check.Items[0].ActionData[0].data);
            var radios = ((XYRadioButtonGroup)saved.GetXYControlByID("rg")).Controls.Cast<XYRadioButton>().ToList();
            // Each radio button's IsChecked comes from the attribute on its Items element.
            Assert.Equal(new[] { false, true }, radios.Select(r => r.IsChecked));
            Assert.All(radios, r => Assert.Same(saved.GetXYControlByID("w"), r.Items[0].ActionData[0].data));
            var image = (XYImage)saved.GetXYControlByID("img");
            Assert.Equal("a.png", image.Content);
            Assert.Equal("上", image.Items[0].Name);
            Assert.Equal("f1", Assert.Single(((XYListBox)saved.GetXYControlByID("lb2")).Items.ListItems).ID);
            // A text box without triggers updates; only the closing enable, on the WPF page, fails
            // here (through code).
            Exception update = Record.Exception(() => saved.UpdateXYControl("w", "30"));
            // The exception is recorded rather than thrown, so the content change can still be
            // checked afterwards; its message names the WPF assembly.
            Assert.Contains("PresentationFramework", update.Message);
            Assert.Equal("30", ((XYTextBox)saved.GetXYControlByID("w")).Content);
            // A check box and a radio button without children, and a trigger to a later control (read
            // as null): the file loads, saves and reloads, and the radio button is found by its id.
            string bare = Path.Combine(dir, "bare.xml");
            File.WriteAllText(bare, "<UIData><XYGroupBox ID='g' Name='g'><XYCheckBox ID='k' Name='k' Enable='True' Content='True' /><XYRadioButtonGroup ID='q' Name='q' Enable='True' Content=''><XYRadioButton ID='q1' Name='q1' Height='1' Width='1' Alignment='Left' /></XYRadioButtonGroup><XYTextBox ID='u' Name='u' Enable='True' Content='' RecomputeDirty='False'><ActionData actionType='EN' data='t' reCompute='' /></XYTextBox><XYTextBox ID='t' Name='t' Enable='True' Content='' RecomputeDirty='False' /></XYGroupBox></UIData>".Replace('\'', '"'));
            // Saving over the file it was loaded from and reloading it checks that the bare
            // elements survive; a Content of True gives IsChecked true.
            new XYUIDataWrapper(bare).SaveUIDataToXml(bare, "UIData", "root");
            saved = new XYUIDataWrapper(bare);
            Assert.True(((XYCheckBox)saved.GetXYControlByID("k")).IsChecked);
            Assert.IsType<XYRadioButton>(saved.GetXYControlByID("q1"));
            // The trigger from u to t is null because t comes later in the file, and triggers
            // resolve only against controls read before them.
            Assert.Null(saved.GetXYControlByID("u").Items[0].ActionData[0].data);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void F9_WindowHandle()
        {
            using (var form = new System.Windows.Forms.Form())
            {
                // Mapping the wrapped handle back gives the same Form, so WindowHandle passes the
                // handle through unchanged.
                System.Windows.Forms.IWin32Window owner = new WindowHandle(form.Handle);
                Assert.Same(form, System.Windows.Forms.Control.FromHandle(owner.Handle));
            }
        }

        [Fact]
        public void XmlUi_CheckBoxStateAndTriggerTargets()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            File.WriteAllText(path, UiXml.Replace('\'', '"'));
            var ui = new XYUIDataWrapper(path);
            File.Delete(path);
            // The check box's state is a bool, ready for the page; an EN trigger aimed at a plain
            // control does not stop the search for later ids.
            Assert.True(ui.GetXYControlByID("cb").DefaultContent is bool isChecked && isChecked);
            // A trigger finds an earlier control of its own group.
            Assert.Same(ui.GetXYControlByID("lb"), ui.GetXYControlByID("cb").Items[0].ActionData[0].data);
            // An unknown id gives null.
            Assert.Null(ui.GetXYControlByID("missing"));
            // A check box enabling a text box below it: that trigger reads as null, the rest is read.
            File.WriteAllText(path, "<UIData><XYGroupBox ID='g' Name='g'><XYCheckBox ID='k' Name='k' Enable='True' Content='False'><Items><ActionData actionType='EN' data='t' reCompute='' /></Items></XYCheckBox><XYTextBox ID='t' Name='t' Enable='False' Content='' RecomputeDirty='False' /><XYTextBox ID='u' Name='u' Enable='True' Content='' RecomputeDirty='False'><ActionData actionType='DN' data='t' reCompute='' /></XYTextBox></XYGroupBox></UIData>".Replace('\'', '"'));
            ui = new XYUIDataWrapper(path);
            File.Delete(path);
            // The trigger from k to the later t reads as null, while u, which comes after t,
            // resolves to it.
            Assert.Null(ui.GetXYControlByID("k").Items[0].ActionData[0].data);
            Assert.Same(ui.GetXYControlByID("t"), ui.GetXYControlByID("u").Items[0].ActionData[0].data);
        }

        /// <summary>
        /// Writes the smallest xlsx package the reader needs: content types, package relationships,
        /// a workbook naming one sheet, and that sheet's cell XML, all as UTF-8 without a byte
        /// order mark. The id rId1 links the package to the workbook and the workbook sheet to its
        /// worksheet file, so only one sheet can be written.
        /// </summary>
        static void WriteWorkbook(string path, string sheet, string cellXml)
        {
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                // The using closes each entry stream before the next entry is created, which
                // ZipArchive in Create mode requires.
                void Add(string name, string xml)
                {
                    using (var w = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false))) w.Write(xml);
                }
                const string pkg = "http://schemas.openxmlformats.org/package/2006/";
                const string rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
                const string main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
                Add("[Content_Types].xml", $"<Types xmlns='{pkg}content-types'><Default Extension='rels' ContentType='application/vnd.openxmlformats-package.relationships+xml'/><Default Extension='xml' ContentType='application/xml'/><Override PartName='/xl/workbook.xml' ContentType='application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml'/><Override PartName='/xl/worksheets/sheet1.xml' ContentType='application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml'/></Types>");
                Add("_rels/.rels", $"<Relationships xmlns='{pkg}relationships'><Relationship Id='rId1' Type='{rel}/officeDocument' Target='xl/workbook.xml'/></Relationships>");
                Add("xl/workbook.xml", $"<workbook xmlns='{main}' xmlns:r='{rel}'><sheets><sheet name='{sheet}' sheetId='1' r:id='rId1'/></sheets></workbook>");
                Add("xl/_rels/workbook.xml.rels", $"<Relationships xmlns='{pkg}relationships'><Relationship Id='rId1' Type='{rel}/worksheet' Target='worksheets/sheet1.xml'/></Relationships>");
                Add("xl/worksheets/sheet1.xml", $"<worksheet xmlns='{main}'><sheetData>{cellXml}</sheetData></worksheet>");
            }
        }

        [Fact]
        public void TemplateWorkbookCheck_ReadsWorkbook()
        {
            // The ribbon disables a guarded button when this read throws: an absent workbook or a
            // missing sheet.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            // Reading before the file exists must throw an IOException or a type derived from it.
            Assert.ThrowsAny<IOException>(() => ExcelHelper.GetSheetNames(path, "2016"));
            // Row 1 holds the inline string x in A1; row 2 has an empty A2 and the number 42 in
            // B2.
            WriteWorkbook(path, "2016", "<row r='1'><c r='A1' t='inlineStr'><is><t>x</t></is></c></row><row r='2'><c r='A2'/><c r='B2'><v>42</v></c></row>");
            Assert.Equal(new[] { "2016" }, ExcelHelper.GetSheetNames(path, "2016"));
            // Asking for a sheet that the workbook does not contain throws ArgumentException.
            Assert.Throws<ArgumentException>(() => ExcelHelper.GetSheetNames(path, "2017"));
            // GetCellSV takes a 1-based row and column, so (2, 2) is B2 and (1, 1) is A1, and it
            // returns cell text for numbers and inline strings alike.
            Assert.Equal("42", ExcelHelper.GetCellSV(path, "2016", 2, 2));
            Assert.Equal("x", ExcelHelper.GetCellSV(path, "2016", 1, 1));
            File.Delete(path);
        }
    }
}
