/*
 * Loads an XML UI description into an in-memory tree of controls and drives a WPF page from it.
 * The constructor reads a UIData root whose children are group boxes holding text boxes, check
 * boxes, images, radio button groups and list boxes. Each of these controls can carry ActionData
 * triggers whose data attribute names another control by ID. IDs are resolved while reading, so a
 * trigger can only reach a control read before the one that holds it. InitControlDataWPF must run
 * before UpdateXYControl: it binds the page, copies each control's state onto the WPF element with
 * the same name, then fires the triggers that enable or disable their targets. SaveUIDataToXml
 * writes the tree back in the same layout.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace SybeZa.CommonFunction
{
    /// <summary>
    /// 读取UIConfig的xml文件
    /// </summary>
    public class XYUIDataWrapper
    {
        /// <summary>
        /// 图片存储位置，打包调试注意路径是否正确
        /// </summary>
        private string _picDirection { get; set; }

        /// <summary>
        /// Groups in file order. Every ID lookup scans them in this order and returns the first
        /// match, so a duplicated ID resolves to its earliest control.
        /// </summary>
        private List<XYGroupBox> _groupBoxes = new List<XYGroupBox>();

        /// <summary>
        /// WPF需要操作的对象
        /// </summary>
        private System.Windows.FrameworkElement _wpfPage { get => (System.Windows.FrameworkElement)_wpfPageObject; set => _wpfPageObject = value; }
        /// <summary>
        /// Set by InitControlDataWPF and read through _wpfPage by every Set method and by trigger
        /// handling. It is null until then.
        /// </summary>
        private object _wpfPageObject;

        /// <summary>
        /// winForm需要操作的对象
        /// </summary>
        private UserControl _winformPanel;

        /// <summary>
        /// 将一个listItem添加到指定ID的ListBox容器中
        /// </summary>
        /// <param name="name"></param>
        /// <param name="id"></param>
        /// <param name="listBoxID"></param>
        /// <returns></returns>
        public bool AddListItemToListBox(string name, string id, string listBoxID)
        {
            // Returns false when the ID is unknown or belongs to a control that is not a list box.
            // Otherwise it appends the item to the list box's item collection without firing any
            // triggers.
            XYListBox tmpCon = GetXYControlByID(listBoxID) as XYListBox;
            if (tmpCon == null) return false;
            XYListItems tmpCon1 = tmpCon.Items;
            tmpCon1.ListItems.Add(new XYListItem() { ID = id, Name = name });
            return true;
        }

        /// <summary>
        /// 递归搜索groupBox的控件，获取指定ID的对象
        /// </summary>
        /// <param name="xyControl"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        private XYControl DFS_GetXYControlByID(XYControl xyControl, string id)
        {
            // Callers pass trigger targets and the controls of a group here; one that holds no
            // controls, or a target not found when its trigger was read (null), has nothing to search.
            if (xyControl == null) return null;
            // Only the direct Controls are compared by ID. Deeper controls are reached through the
            // EN triggers of each child's first item, and there an EN target's own ID is never
            // compared, only the controls it contains.
            foreach (XYControl con in xyControl.Controls)
            {
                if (con.ID.Equals(id))
                    return con;
                if (con.Items.Count != 0)
                { 
                    // Only the first item is searched, and only its triggers of type EN are
                    // followed.
                    foreach(ActionData action in  con.Items[0].ActionData)
                    {
                        if (action.actionType == ActionType.EN)
                        {
                            XYControl result = DFS_GetXYControlByID((XYControl)action.data, id);
                            if (result != null)
                                return result;
                        }
                    }    
                }
            }
            return null;
        }

        /// <summary>
        /// 根据id在所有的Control中 获取对应的XYControl
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public XYControl GetXYControlByID(string id)
        {
            foreach (XYGroupBox xyGroupBox in _groupBoxes)
            {
                foreach (XYControl con in xyGroupBox.Controls) 
                {
                    // The order for each control is: its own ID, then the controls it holds
                    // (through the DFS), then the controls inside the targets of its first item's
                    // EN triggers.
                    if (con.ID.Equals(id))
                        return con;
                    // The radio buttons of a radio button group.
                    XYControl child = DFS_GetXYControlByID(con, id);
                    if (child != null)
                        return child;
                    if (con.Items.Count != 0)
                    {
                        foreach (ActionData action in con.Items[0].ActionData)
                        {
                            if (action.actionType == ActionType.EN)
                            {
                                // As in the DFS, the EN target's own ID is not compared here; only
                                // the controls inside it are.
                                XYControl result = DFS_GetXYControlByID((XYControl)action.data, id);
                                if (result != null)
                                    return result;
                            }
                        }
                    }
                }
            }
            // Returns null when no group holds the ID. Callers treat that as nothing to update, or
            // as a trigger with no target.
            return null;
        }

        /// <summary>
        /// UpdateXYControl 用的XML解析
        /// </summary>
        /// <param name="control"></param>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private XYTextBox ReadTextBox(XmlElement control, string id, string name)
        {
            XYTextBox xytextBox = new XYTextBox() { ID = id, Name = name };
            // bool.Parse needs Enable to read True or False, in any letter case. A missing
            // attribute reads as an empty string and throws FormatException, which escapes the
            // constructor.
            xytextBox.Enable = bool.Parse(control.GetAttribute(nameof(xytextBox.Enable)));
            xytextBox.Content = xytextBox.DefaultContent =
                    control.GetAttribute(nameof(xytextBox.Content));
            bool recomputeDirty = bool.Parse(control.GetAttribute(nameof(xytextBox.RecomputeDirty)));
            xytextBox.RecomputeDirty = recomputeDirty;
            XmlNodeList actionlist = control.ChildNodes;
            // Every child node must be an element, or the cast in foreach throws. Each child is
            // one trigger kept in its own item. Index [0] of ReadTriger's result is the element's
            // own trigger, so triggers nested inside it are not kept.
            foreach (XmlElement xml_action in actionlist)
            {
                ActionData triger = ReadTriger(xml_action)[0];
                xytextBox.Items.Add(new XYListItem() { ActionData = new List<ActionData>() { triger } });
            }
            return xytextBox;
        }

        /// <summary>
        /// Reads a check box whose first child, when named "Items", holds its triggers. An element
        /// with no children gets one item without triggers, as WriteCheckBox writes it.
        /// </summary>
        private XYCheckBox ReadCheckBox(XmlElement control, string id, string name)
        {
            XYCheckBox xYCheckBox = new XYCheckBox() { ID = id, Name = name };
            xYCheckBox.Enable = bool.Parse(control.GetAttribute(nameof(xYCheckBox.Enable)));
            xYCheckBox.Content = xYCheckBox.DefaultContent =
                    control.GetAttribute(nameof(xYCheckBox.Content));
            XmlNode xml_item = control.FirstChild;
            XYListItem item = new XYListItem();
            // A first child with any other name also leaves the item without triggers, and later
            // children are not looked at.
            if (xml_item?.Name == "Items")
            {
                XmlNodeList actionlist = xml_item.ChildNodes;
                foreach (XmlElement xml_action in actionlist)
                {
                    item.ActionData.AddRange(ReadTriger(xml_action));
                }
            }
            xYCheckBox.Items.Add(item);
            xYCheckBox.Init();
            return xYCheckBox;
        }

        /// <summary>
        /// Reads an image whose child elements are its selectable items, each with a size, a
        /// default flag and triggers.
        /// </summary>
        private XYImage ReadImage(XmlElement control, string id, string name)
        {
            XYImage xyimage = new XYImage(_picDirection) { ID = id, Name = name };
            xyimage.Enable = bool.Parse(control.GetAttribute(nameof(xyimage.Enable)));
            xyimage.Content = xyimage.DefaultContent =
                    control.GetAttribute(nameof(xyimage.Content));
            // This overwrites the DefaultContent just copied from Content, so DefaultContent comes
            // from its own attribute and only Content keeps the Content attribute.
            xyimage.DefaultContent = control.GetAttribute("DefaultContent");
            XmlNodeList xml_list = control.ChildNodes;
            // Each child element is one image item. Width and Height go through double.Parse with
            // the current culture, the same culture WriteImage's ToString uses.
            foreach (XmlElement xml_item in xml_list)
            {
                string SHeight = xml_item.GetAttribute(nameof(xyimage.Height));
                string SWidth = xml_item.GetAttribute(nameof(xyimage.Width));
                // Add takes the width before the height.
                XYListItem listItem = xyimage.Add(xml_item.GetAttribute(nameof(xyimage.Name)),
                    xml_item.GetAttribute(nameof(xyimage.ID)),
                    double.Parse(SWidth), double.Parse(SHeight));

                listItem.IsDefault = bool.Parse(xml_item.GetAttribute("IsDefault"));
                XmlNodeList actionlist = xml_item.ChildNodes;
                foreach (XmlElement xml_action in actionlist)
                {
                    // As for text boxes, only each element's own trigger is kept.
                    ActionData triger = ReadTriger(xml_action)[0];
                    listItem.ActionData.Add(triger);
                }
            }
            return xyimage;
        }
        /// <summary>
        /// Reads a radio button group whose child elements are its buttons. Each button may have a
        /// first child named Items that carries IsChecked and the button's triggers.
        /// </summary>
        private XYRadioButtonGroup ReadRadioButtonGroup(XmlElement control, string id, string name)
        {
            XYRadioButtonGroup xYRadioButtonGroup = new XYRadioButtonGroup() { ID = id, Name = name };
            xYRadioButtonGroup.Enable = bool.Parse(control.GetAttribute(nameof(xYRadioButtonGroup.Enable)));
            xYRadioButtonGroup.Content = xYRadioButtonGroup.DefaultContent =
                    control.GetAttribute(nameof(xYRadioButtonGroup.Content));
            // Each child element is one radio button. Enable is not read for the buttons, only for
            // the group.
            XmlNodeList xml_radioButtons = control.ChildNodes;
            foreach (XmlElement xml_radioButton in xml_radioButtons)
            {
                string id2 = xml_radioButton.GetAttribute(nameof(XYControl.ID));
                string name2 = xml_radioButton.GetAttribute(nameof(XYControl.Name));
                string SHeight = xml_radioButton.GetAttribute(nameof(XYControl.Height));
                string SWidth = xml_radioButton.GetAttribute(nameof(XYControl.Width));
                string SAlignment = xml_radioButton.GetAttribute(nameof(XYControl.Alignment));
                XYRadioButton radioButton = new XYRadioButton()
                {
                    ID = id2,
                    Name = name2,
                    Height = double.Parse(SHeight),
                    Width = double.Parse(SWidth),
                    Alignment = SAlignment,
                };
                // IsChecked is read only when an "Items" child exists; otherwise the radio button
                // keeps its default and gets one item without triggers.
                XmlNode xml_item = xml_radioButton.FirstChild;
                XYListItem item = new XYListItem();
                if (xml_item?.Name == "Items")
                {
                    // Attributes["IsChecked"] is null when the attribute is absent, so an Items
                    // child must carry IsChecked.
                    radioButton.IsChecked = bool.Parse(xml_item.Attributes["IsChecked"].Value);
                    XmlNodeList actionlist = xml_item.ChildNodes;
                    foreach (XmlElement xml_action in actionlist)
                    {
                        item.ActionData.AddRange(ReadTriger(xml_action));
                    }
                }
                radioButton.Items.Add(item);
                xYRadioButtonGroup.Controls.Add(radioButton);
            }
            xYRadioButtonGroup.Init();
            return xYRadioButtonGroup;
        }
        /// <summary>
        /// Parses one ActionData element and then, depth first, every ActionData nested under it
        /// into a flat list with the element itself first. Example: an EN trigger on a with a DN
        /// trigger on b nested inside it gives [EN a, DN b].
        /// </summary>
        private List<ActionData> ReadTriger(XmlElement xml_item)
        {
            List<ActionData> actions = new List<ActionData>();

            ActionType actionType;
            bool reCompute;
            // A missing attribute reads as an empty string, which matches no case and falls
            // through to the default.
            string sActionType = xml_item.GetAttribute(nameof(ActionData.actionType));
            string sreCompute = xml_item.GetAttribute(nameof(ActionData.reCompute));
            switch (true)
            {
                // Names are compared case-sensitively against the enum member names that
                // WriteTriger writes. Any other text, including empty text, gives none.
                case true when sActionType.Equals(nameof(ActionType.Expand)):
                    actionType = ActionType.Expand;
                    break;
                case true when sActionType.Equals(nameof(ActionType.CLose)):
                    actionType = ActionType.CLose;
                    break;
                case true when sActionType.Equals(nameof(ActionType.Show)):
                    actionType = ActionType.Show;
                    break;
                case true when sActionType.Equals(nameof(ActionType.UnShow)):
                    actionType = ActionType.UnShow;
                    break;
                case true when sActionType.Equals(nameof(ActionType.EN)):
                    actionType = ActionType.EN;
                    break;
                case true when sActionType.Equals(nameof(ActionType.DN)):
                    actionType = ActionType.DN;
                    break;
                default:
                    actionType = ActionType.none;
                    break;
            }
            switch (true)
            {
                // reCompute is true only when the attribute text is literally "reCompute", as
                // WriteTriger writes it.
                case true when sreCompute.Equals(nameof(ActionData.reCompute)):
                    reCompute = true;
                    break;
                default:
                    reCompute = false;
                    break;
            }

            // The target is resolved now, against the controls read so far. An ID that has not
            // been read yet gives null, which TrigerAction and WriteTriger both accept.
            var data = this.GetXYControlByID(xml_item.GetAttribute(nameof(ActionData.data)));
            ActionData triger = new ActionData()
            {
                actionType = actionType,
                data = data,
                reCompute = reCompute,
            };
            actions.Add(triger);
            var childtrigers = xml_item.ChildNodes;
            // Every child must be an element. Its triggers are appended after this one, in
            // document order.
            foreach (XmlElement xml_triger in childtrigers)
            {
                actions.AddRange(ReadTriger(xml_triger));
            }
            return actions;
        }
        /// <summary>
        /// 读取XYListBox控件及其列表项
        /// </summary>
        private XYListBox ReadListBox(XmlElement control, string id, string name)
        {
            XYListBox xyListBox = new XYListBox() { ID = id, Name = name };
            xyListBox.Enable = bool.Parse(control.GetAttribute(nameof(xyListBox.Enable)));
            // Unlike the other readers, this one does not copy Content into DefaultContent.
            xyListBox.Content = control.GetAttribute(nameof(xyListBox.Content));
            XmlNodeList xml_childrens = control.ChildNodes;
            // A child named XYListBox renames the box, a child named XYListItems builds its items,
            // and any other child is ignored. With several XYListItems children, the last one
            // wins.
            foreach (XmlElement xml_children in xml_childrens)
            {
                switch (true)
                {
                    case true when xml_children.Name.Equals(nameof(XYListBox)):
                        xyListBox.Name = xml_children.GetAttribute(nameof(XYListBox.Name));
                        break;
                    case true when xml_children.Name.Equals(nameof(XYListItems)):
                        XYListItems xYListItems = new XYListItems
                        {
                            Name = xml_children.GetAttribute("Name"),
                            ID = xml_children.GetAttribute("ID"),
                            EditName = xml_children.GetAttribute("EditName"),
                            Width = Convert.ToDouble(xml_children.GetAttribute(nameof(xyListBox.Width)))
                        };
                        XmlNodeList itemlist = xml_children.ChildNodes;
                        foreach (XmlElement xml_item in itemlist)
                        {
                            string id2 = xml_item.GetAttribute(nameof(xyListBox.ID));
                            string name2 = xml_item.GetAttribute(nameof(xyListBox.Name));
                            // RecomputeDirty, ableEdit, ableDelete and IsItem are required on
                            // every item. This holds even when IsItem is False and ableEdit and
                            // ableDelete then go unused.
                            bool recomputeDirty = bool.Parse(xml_item.GetAttribute(nameof(xYListItems.RecomputeDirty)));
                            bool ableEdit = bool.Parse(xml_item.GetAttribute(nameof(xYListItems.ableEdit)));
                            bool ableDelete = bool.Parse(xml_item.GetAttribute(nameof(xYListItems.ableDelete)));
                            XYListItem xYListItem;
                            // IsItem True gives an XYListItem with triggers; False gives an
                            // XYListItem_Std with no triggers. WriteListItems writes only items
                            // whose type is exactly XYListItem, always with IsItem True, so
                            // XYListItem_Std items are not written back.
                            if (bool.Parse(xml_item.GetAttribute("IsItem")))
                            {
                                xYListItem = new XYListItem()
                                {
                                    Name = name2,
                                    ID = id2,
                                    RecomputeDirty = recomputeDirty,
                                    ableDelete = ableDelete,
                                    ableEdit = ableEdit,
                                    IsDefault = bool.Parse(xml_item.GetAttribute("IsDefault"))
                                };
                                XmlNodeList childrlist = xml_item.ChildNodes;
                                foreach (XmlElement child in childrlist)
                                {
                                    xYListItem.ActionData.AddRange(ReadTriger(child));
                                }
                            }
                            else
                            {
                                xYListItem = new XYListItem_Std()
                                {
                                    Name = name2,
                                    ID = id2,
                                    RecomputeDirty = recomputeDirty,
                                    IsDefault = bool.Parse(xml_item.GetAttribute("IsDefault"))
                                };
                            }
                            xYListItems.AddListItem(xYListItem);
                        }
                        xyListBox.Items = xYListItems;
                        break;
                    default:
                        break;
                }
            }
            xyListBox.Init();
            return xyListBox;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public XYUIDataWrapper(string filePath)
        {
            // A file that cannot be loaded leaves an empty wrapper instead of throwing, but a bad
            // control attribute still throws out of the constructor.
            ReadUIDataFile(filePath);
        }


        /// <summary>
        /// 将xmlUIControl文件重绑定到Datawrapper类的变量中
        /// </summary>
        private void ReadUIDataFile(string filePath)
        {
            XmlDocument doc = new XmlDocument();
            XmlNode root;
            try
            {
                // 首字母b写入文本时为utf-8带bom
                doc.InnerXml = File.ReadAllText(filePath).Trim();
                root = doc.SelectSingleNode("UIData");
            }
            catch (Exception ex)
            {
                // Any read or parse failure, including a missing file, shows the exception message
                // in a box and leaves the wrapper with no groups.
                MessageBox.Show("该路径下的UI管理文件可以使用<Notepad++>软件将该文件转为<UTF-8-BOM>格式"+ex.Message);
                return;
            }
            // SelectSingleNode("UIData") matches only a top-level element with exactly that name.
            // Any other root leaves the wrapper empty and shows no message.
            if (root == null)
                return;
            // Every child of the root is taken as a group, whatever its element name, and each
            // must be an element.
            foreach (XmlElement xml_group in root.ChildNodes)
            {
                string groupName = xml_group.GetAttribute(nameof(XYGroupBox.Name));
                string groupID = xml_group.GetAttribute(nameof(XYGroupBox.ID));
                XYGroupBox xyGroupBox = new XYGroupBox() { ID = groupID, Name = groupName };
                // Added before its controls are read, so their triggers find earlier controls of it.
                _groupBoxes.Add(xyGroupBox);
                foreach (XmlElement control in xml_group.ChildNodes)
                {
                    string id = control.GetAttribute(nameof(XYControl.ID));
                    string name = control.GetAttribute(nameof(XYControl.Name));
                    // Controls are told apart by an element name that matches an XYControlEnum
                    // member name. Unknown names are skipped.
                    switch (true)
                    {
                        case true when control.Name.Equals(nameof(XYControlEnum.XYTextBox)):
                            xyGroupBox.Controls.Add(ReadTextBox(control, id, name));
                            break;
                        case true when control.Name.Equals(nameof(XYControlEnum.XYCheckBox)):
                            xyGroupBox.Controls.Add(ReadCheckBox(control, id, name));
                            break;
                        case true when control.Name.Equals(nameof(XYControlEnum.XYImage)):
                            xyGroupBox.Controls.Add(ReadImage(control, id, name));
                            break;
                        case true when control.Name.Equals(nameof(XYControlEnum.XYRadioButtonGroup)):
                            xyGroupBox.Controls.Add(ReadRadioButtonGroup(control, id, name));
                            break;
                        case true when control.Name.Equals(nameof(XYControlEnum.XYListBox)):
                            xyGroupBox.Controls.Add(ReadListBox(control, id, name));
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// The bool sets Enable, not the checked state, and every trigger of the item fires
        /// whatever the value. Example: with a DN trigger on x, passing true still disables x.
        /// </summary>
        private void UpdateRadioButton(XYRadioButton xYRadioButton, bool content)
        {
            xYRadioButton.Enable = content;
            // Radio buttons and check boxes read from a file always hold one item.
            foreach (ActionData triger in xYRadioButton.Items[0].ActionData)
            {
                TrigerAction(triger);
            }
        }
        /// <summary>
        /// Same rule as for radio buttons: the bool only sets Enable, and all of the first item's
        /// triggers fire.
        /// </summary>
        private void UpdateCheckBox(XYCheckBox xYCheckBox, bool content)
        {
            xYCheckBox.Enable = content;
            foreach (ActionData triger in xYCheckBox.Items[0].ActionData)
            {
                TrigerAction(triger);
            }
        }
        /// <summary>
        /// 用于找到对应的XYTextBox控件后进行的赋值以及数据绑定操作,只更新指定控件属性，不更新触发器数据,因为更新后的触发器数据均为空
        /// </summary>
        /// <param name="xYTextBox"></param>
        /// <param name="content"></param>
        private void UpdateTextBox(XYTextBox xYTextBox, string content)
        {
            // Any update enables the text box before all triggers of all its items fire. The new
            // text goes only into the model; it is not pushed to the WPF TextBox here.
            xYTextBox.Enable = true;
            xYTextBox.Content = content;
            TrigerTextBox(xYTextBox);
        }

        private void UpdateListBox(XYListBox xYListBox, string content)
        {
            // Triggers of the previously selected item fire first, then those of the item whose
            // Name equals content. Where both touch the same control, the new item wins: old EN on
            // x followed by new DN on x leaves x disabled. The old item's triggers are replayed,
            // not reversed.
            if (xYListBox.SelectedLID != "")
            {
                XYListItem xYListItem =
                    xYListBox.Items.ListItems.Find(a => a.ID.Equals(xYListBox.SelectedLID));
                if (xYListItem != null)
                {
                    foreach (ActionData triger in xYListItem.ActionData)
                    {
                        TrigerAction(triger);
                    }
                }
            }
            XYListItem tmpItem;
            // The item is matched by display Name, not by ID. An unknown name keeps the old
            // selection, after the old item's triggers have fired.
            tmpItem = xYListBox.Items.ListItems.Find(a => a.Name.Equals(content));
            if (tmpItem != null)
            {
                xYListBox.SelectedLID = tmpItem.ID;
                foreach (ActionData triger in tmpItem.ActionData)
                {
                    TrigerAction(triger);
                }
            }
        }
        /// <summary>
        /// 更新控件对象的具体值  根据ID更新
        /// </summary>
        /// <param name="controlID">控件唯一标识符，数据管理xmlUI文件中控件ID字段</param>
        /// <param name="data">传送给控件的数据对象</param>
        public void UpdateXYControl(string controlID, object data)
        {
            //在DataWrapper中寻找对应的控件对象
            XYControl xyControl = GetXYControlByID(controlID);
            // An unknown ID does nothing at all.
            if (xyControl == null)
                return;
            // Only four pairs of control type and data type have an update. Any other pair, such
            // as an image, or a check box given a string, skips the update but still reaches the
            // enabling trigger below.
            switch (true)
            {
                case true when xyControl is XYCheckBox && data is bool:
                    UpdateCheckBox((XYCheckBox)xyControl, (bool)data);
                    break;
                case true when xyControl is XYTextBox && data is string:
                    UpdateTextBox((XYTextBox)xyControl, (string)data);
                    break;
                case true when xyControl is XYRadioButton && data is bool:
                    UpdateRadioButton((XYRadioButton)xyControl, (bool)data);
                    break;
                case true when xyControl is XYListBox && data is string:
                    UpdateListBox((XYListBox)xyControl, (string)data);
                    break;
                default:
                    break;
            }
            // The call always ends by enabling the WPF element named by the control's ID, after
            // its own triggers, so the control stays enabled even if one of its triggers disabled
            // it.
            TrigerAction(new ActionData()
            {
                actionType = ActionType.EN,
                data = xyControl,
                reCompute = true,
            });
        }
        /// <summary>
        /// XYControl和窗口动态绑定时，获取指定ID的窗口对象
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private object GetWindowControlByID(string id)
        {
            return null;
        }
        /// <summary>
        /// 静态额初始绑定数据xmlUI文件与窗口原始控件对象
        /// </summary>
        /// <param name="xyControl"></param>
        /// <param name="content"></param>
        private void SetTextBox(XYTextBox xyControl, string content = "")
        {
            // FindName looks the ID up in the page's name scope. If it finds nothing, or an
            // element of another type, nothing changes. Empty content shows DefaultContent, so
            // this method cannot set an empty text.
            if (_wpfPage.FindName(xyControl.ID) is System.Windows.Controls.TextBox wpfTextBox)
            {
                wpfTextBox.IsEnabled = xyControl.Enable;
                if (content.Equals(""))
                    wpfTextBox.Text = (string)xyControl.DefaultContent;
                else
                    wpfTextBox.Text = content;
            }
            return;
        }
        /// <summary>
        /// 静态额初始绑定数据xmlUI文件与窗口原始控件对象
        /// </summary>
        /// <param name="xyControl"></param>
        private void SetImage(XYImage xyControl)
        {
            if (_wpfPage.FindName(xyControl.ID) is System.Windows.Controls.Image wpfImage)
            {
                wpfImage.IsEnabled = xyControl.Enable;
            }
            return;
        }

        private void SetCheckBox(XYCheckBox xyControl)
        {
            if (_wpfPage.FindName(xyControl.ID) is System.Windows.Controls.CheckBox wpfCheckBox)
            {
                wpfCheckBox.IsEnabled = xyControl.Enable;
                // DefaultContent holds the checked state that Init took from the file's Content.
                wpfCheckBox.IsChecked = (bool)xyControl.DefaultContent;
            }
            return;
        }
        private void SetRadioButton(XYRadioButton xyControl)
        {
            if (_wpfPage.FindName(xyControl.ID) is System.Windows.Controls.RadioButton wpfRadio)
            {
                wpfRadio.IsEnabled = xyControl.Enable;
                // DefaultContent must hold a boxed bool here. Otherwise the cast throws
                // InvalidCastException, or NullReferenceException when it is null.
                wpfRadio.IsChecked = (bool)xyControl.DefaultContent;
            }
            return;
        }
        private void SetRadioButtonGroup(XYRadioButtonGroup xYRadioButtonGroup)
        {
            // Radio buttons are bound one by one through their own IDs; nothing is set on a WPF
            // element for the group itself.
            foreach (XYControl control in xYRadioButtonGroup.Controls)
            {
                SetRadioButton((XYRadioButton)control);
            }
        }
        /// <summary>
        /// 静态额初始绑定数据xmlUI文件与窗口原始控件对象
        /// </summary>
        /// <param name="xyControl"></param>
        private void SetListBox(XYListBox xyControl, string selectlid = "")
        {
            // The page element must be a ComboBox, and the list box's items become its ItemsSource
            // directly.
            if (_wpfPage.FindName(xyControl.ID) is System.Windows.Controls.ComboBox comboBox)
            {
                comboBox.IsEnabled = xyControl.Enable;
                comboBox.ItemsSource = xyControl.Items.ListItems;
                //选择默认项
                if (selectlid != "")
                {
                    foreach (XYListItem xYListItem in xyControl.Items.ListItems)
                    {
                        if (xYListItem.ID.Equals(selectlid))
                        {
                            comboBox.SelectedItem = xYListItem;
                            return;
                        }
                    }
                }

                // Selection order: the item whose ID is selectlid, else the first IsDefault item,
                // else the first item. Example: A, B (IsDefault), C (IsDefault) selects B. An
                // empty list reaches ListItems[0] and throws ArgumentOutOfRangeException.
                if (xyControl.Items.ListItems.FindAll(a => a.IsDefault).Count > 0)
                    comboBox.SelectedItem = xyControl.Items.ListItems.Find(a => a.IsDefault);
                else
                    comboBox.SelectedItem = xyControl.Items.ListItems[0];
            }
            return;
        }
        private void SetControlEnable(XYControl xYControl, bool enable)
        {
            // Only elements that derive from System.Windows.Controls.Control are toggled. A null
            // control, an unknown name or another element type is skipped; a WPF Image is not a
            // Control, so image targets never change.
            if (xYControl != null && _wpfPage.FindName(xYControl.ID) is System.Windows.Controls.Control control)
            {
                control.IsEnabled = enable;
            }
        }
        /// <summary>
        /// 触发列表中的各种触发操作 展开隐藏控件等
        /// </summary>
        /// <param name="triger"></param>
        private void TrigerAction(ActionData triger)
        {
            // reCompute has no effect on the action performed.
            XYControl xyControl = (XYControl)triger.data;
            // Expand and EN both enable, CLose and DN both disable; Show and UnShow do nothing. A
            // null target (not found when the trigger was read) is skipped.
            switch (triger.actionType)
            {
                case ActionType.none:
                    break;
                case ActionType.Expand:
                    SetControlEnable(xyControl, true);
                    break;
                case ActionType.CLose:
                    SetControlEnable(xyControl, false);
                    break;
                case ActionType.Show:
                    break;
                case ActionType.UnShow:
                    break;
                case ActionType.EN:
                    SetControlEnable(xyControl, true);
                    break;
                case ActionType.DN:
                    SetControlEnable(xyControl, false);
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// 触发列表中的各种触发操作xyImage
        /// </summary>
        /// <param name="xYImage"></param>
        private void TrigerImage(XYImage xYImage)
        {
            // Only the first item's triggers fire here, and an image with no item children throws
            // at Items[0].
            foreach (ActionData action in xYImage.Items[0].ActionData)
            {
                TrigerAction(action);
            }
        }

        /// <summary>
        /// 触发列表中的各种触发操作xyTextBox
        /// </summary>
        /// <param name="xYTextBox"></param>
        private void TrigerTextBox(XYTextBox xYTextBox)
        {
            // Unlike images, every item's triggers fire here, in item order.
            foreach (XYListItem item in xYTextBox.Items)
            foreach (ActionData action in item.ActionData)
            {
                TrigerAction(action);
            }
        }

        /// <summary>
        /// Every radio button's triggers fire, checked or not, in button order. A later button
        /// therefore wins on a shared target: EN on x then DN on x leaves x disabled.
        /// </summary>
        private void TrigerRadioButtonGroup(XYRadioButtonGroup xYRadioButtonGroup)
        {
            foreach (XYControl control in xYRadioButtonGroup.Controls)
            {
                foreach (ActionData action in control.Items[0].ActionData)
                {
                    TrigerAction(action);
                }
            }

        }

        private void TrigerListBox(XYListBox xYListBox, XYGroupBox xYGroup)
        {
            if (xYListBox.SelectedLID != "")
            {
                XYListItem xYListItem =
                    xYListBox.Items.ListItems.Find(a => a.ID.Equals(xYListBox.SelectedLID));
                if (xYListItem != null)
                {
                    foreach (ActionData triger in xYListItem.ActionData)
                    {
                        TrigerAction(triger);
                    }
                }
            }
            XYListItem tmpItem;
            // The item whose Name equals the XYListItems Name attribute becomes SelectedLID, and
            // its triggers fire after those of the item already selected. SelectedLID is kept
            // apart from the ComboBox's SelectedItem, which SetListBox chose.
            tmpItem = xYListBox.Items.ListItems.Find(a => a.Name.Equals(xYListBox.Items.Name));
            if (tmpItem != null)
            {
                xYListBox.SelectedLID = tmpItem.ID;
                foreach (ActionData triger in tmpItem.ActionData)
                {
                    TrigerAction(triger);
                }
            }
        }
        /// <summary>
        /// 最先使用的初始数据绑定方法,对数据绑定的控件对象初始化，输入参数为包含了数据绑定的控件对象
        /// </summary>
        /// <param name="page"></param>
        public void InitControlDataWPF(System.Windows.FrameworkElement page)
        {
            //第一次设置绑定的是窗口的值,并且只能用FindName找到对象进行设置  FindResource("TextBox")等
            //第二次更新
            if (!_groupBoxes.Exists(a => a.IsUILoaded))
            {
                // This is reached only while no group reports IsUILoaded; otherwise the call
                // changes nothing, not even the stored page.
                this._wpfPage = page;
                // The first pass copies each control's state onto its WPF element; radio button
                // groups are handled through their buttons.
                foreach (XYGroupBox xYGroupBox in _groupBoxes)
                {
                    foreach (XYControl control in xYGroupBox.Controls)
                    {
                        switch (true)
                        {
                            case true when control is XYTextBox:
                                SetTextBox((XYTextBox)control);
                                break;
                            case true when control is XYCheckBox:
                                SetCheckBox((XYCheckBox)control);
                                break;
                            case true when control is XYImage:
                                SetImage((XYImage)control);
                                break;
                            case true when control is XYRadioButtonGroup:
                                SetRadioButtonGroup((XYRadioButtonGroup)control);
                                break;
                            case true when control is XYListBox:
                                SetListBox((XYListBox)control);
                                break;
                            default:
                                break;
                        }
                    }
                }
                // Triggers fire only after every element has been set, so a later control's
                // IsEnabled assignment in the first pass cannot undo a trigger's disable. Check
                // boxes have no case here, so their triggers do not fire on load.
                foreach (XYGroupBox xYGroupBox in _groupBoxes)
                {
                    foreach (XYControl control in xYGroupBox.Controls)
                    {
                        switch (true)
                        {
                            case true when control is XYTextBox:
                                TrigerTextBox((XYTextBox)control);
                                break;
                            case true when control is XYImage:
                                TrigerImage((XYImage)control);
                                break;
                            case true when control is XYRadioButtonGroup:
                                TrigerRadioButtonGroup((XYRadioButtonGroup)control);
                                break;
                            case true when control is XYListBox:
                                TrigerListBox((XYListBox)control, xYGroupBox);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

        }

        #region 数据写入方法
        /// <summary>
        /// Writes ID, Name, Height, Width and Alignment, the attributes ReadRadioButtonGroup reads
        /// for a button. Enable is neither written nor read for a radio button.
        /// </summary>
        private void WriteRadioButton(XYRadioButton xYRadioButton, XmlElement xml_group, XmlDocument doc)
        {
            XmlElement xml_radioButton = doc.CreateElement(nameof(XYRadioButton));
            xml_radioButton.SetAttribute(nameof(xYRadioButton.ID), xYRadioButton.ID);
            xml_radioButton.SetAttribute(nameof(xYRadioButton.Name), xYRadioButton.Name);
            xml_radioButton.SetAttribute(nameof(xYRadioButton.Height), xYRadioButton.Height.ToString());
            xml_radioButton.SetAttribute(nameof(xYRadioButton.Width), xYRadioButton.Width.ToString());
            xml_radioButton.SetAttribute(nameof(xYRadioButton.Alignment), xYRadioButton.Alignment);
            xml_group.AppendChild(xml_radioButton);
            // ReadRadioButtonGroup reads IsChecked and the triggers from a first child named Items.
            XmlElement xml_item = doc.CreateElement("Items");
            // bool.ToString gives True or False, which bool.Parse reads back.
            xml_item.SetAttribute(nameof(xYRadioButton.IsChecked), xYRadioButton.IsChecked.ToString());
            xml_radioButton.AppendChild(xml_item);
            foreach (ActionData actionData in xYRadioButton.Items[0].ActionData)
            {
                WriteTriger(actionData, xml_item, doc);
            }
        }
        private void WriteCheckBox(XYCheckBox xYCheckBox, XmlElement xml_group, XmlDocument doc)
        {
            XmlElement xml_checkBox = doc.CreateElement(nameof(XYCheckBox));
            xml_checkBox.SetAttribute(nameof(xYCheckBox.ID), xYCheckBox.ID);
            xml_checkBox.SetAttribute(nameof(xYCheckBox.Name), xYCheckBox.Name);
            xml_checkBox.SetAttribute(nameof(xYCheckBox.Enable), xYCheckBox.Enable.ToString());
            xml_checkBox.SetAttribute(nameof(xYCheckBox.Content), xYCheckBox.Content);
            // ReadCheckBox needs a first child named Items holding the triggers, even when empty.
            XmlElement xml_item = doc.CreateElement("Items");
            // Only the first item's triggers are written, matching the single item that
            // ReadCheckBox builds.
            foreach (ActionData actionData in xYCheckBox.Items[0].ActionData)
            {
                WriteTriger(actionData, xml_item, doc);
            }
            xml_checkBox.AppendChild(xml_item);
            xml_group.AppendChild(xml_checkBox);
        }

        /// <summary>
        /// The group gets ID, Name and Enable, and each of its buttons becomes a child element.
        /// </summary>
        private void WriteRadioButtonGroup(XYRadioButtonGroup xYRadioButtonGroup, XmlElement xml_group, XmlDocument doc)
        {
            XmlElement xml_radioButtonGroup = doc.CreateElement(nameof(XYRadioButtonGroup));
            xml_radioButtonGroup.SetAttribute(nameof(xYRadioButtonGroup.ID), xYRadioButtonGroup.ID);
            xml_radioButtonGroup.SetAttribute(nameof(xYRadioButtonGroup.Name), xYRadioButtonGroup.Name);
            xml_radioButtonGroup.SetAttribute(nameof(xYRadioButtonGroup.Enable), xYRadioButtonGroup.Enable.ToString());
            xml_group.AppendChild(xml_radioButtonGroup);
            foreach (XYControl xyControl in xYRadioButtonGroup.Controls)
            {
                WriteRadioButton((XYRadioButton)xyControl, xml_radioButtonGroup, doc);
            }
        }
        private void WriteListBox(XYListBox xYListBox, XmlElement xml_group, XmlDocument doc)
        {
            XmlElement xml_listbox = doc.CreateElement(nameof(XYListBox));
            xml_listbox.SetAttribute(nameof(xYListBox.ID), xYListBox.ID);
            xml_listbox.SetAttribute(nameof(xYListBox.Name), xYListBox.Name);
            xml_listbox.SetAttribute(nameof(xYListBox.Enable), xYListBox.Enable.ToString());
            xml_listbox.SetAttribute(nameof(xYListBox.Content), xYListBox.Content);
            WriteListItems(xYListBox.Items, xml_listbox, doc);
            xml_group.AppendChild(xml_listbox);

        }
        private void WriteListItems(XYListItems xYListItems, XmlElement xml_listbox, XmlDocument doc)
        {
            // ID, Name, Width and EditName are the attributes that ReadListBox reads from an
            // XYListItems element.
            XmlElement xml_listitems = doc.CreateElement(nameof(XYListItems));
            xml_listitems.SetAttribute(nameof(xYListItems.ID), xYListItems.ID);
            xml_listitems.SetAttribute(nameof(xYListItems.Name), xYListItems.Name);
            xml_listitems.SetAttribute(nameof(xYListItems.Width), xYListItems.Width.ToString());
            xml_listitems.SetAttribute(nameof(xYListItems.EditName), xYListItems.EditName);
            // These controls are chosen by their Name matching a type name, not by their runtime
            // type. A control whose Name is not a type name is skipped.
            foreach (XYControl xyControl in xYListItems.ControlItems)
            {
                switch (true)
                {
                    case true when xyControl.Name.Equals(nameof(XYControlEnum.XYTextBox)):
                        this.WriteTextBox((XYTextBox)xyControl, xml_listitems, doc);
                        break;
                    case true when xyControl.Name.Equals(nameof(XYControlEnum.XYCheckBox)):
                        this.WriteCheckBox((XYCheckBox)xyControl, xml_listitems, doc);
                        break;
                    case true when xyControl.Name.Equals(nameof(XYControlEnum.XYImage)):
                        this.WriteImage((XYImage)xyControl, xml_listitems, doc);
                        break;
                    case true when xyControl.Name.Equals(nameof(XYControlEnum.XYRadioButtonGroup)):
                        this.WriteRadioButtonGroup((XYRadioButtonGroup)xyControl, xml_listitems, doc);
                        break;
                    case true when xyControl.Name.Equals(nameof(XYControlEnum.XYListBox)):
                        this.WriteListBox((XYListBox)xyControl, xml_listitems, doc);
                        break;
                    default:
                        break;
                }
            }
            foreach (XYListItem xYListItem in xYListItems.ListItems)
            {
                // The type must match exactly, so subclasses such as XYListItem_Std are left out.
                if (xYListItem.GetType().Equals(typeof(XYListItem)))
                {
                    WriteListItem(xYListItem, xml_listitems, doc);
                }
            }
            xml_listbox.AppendChild(xml_listitems);

        }
        private void WriteListItem(XYListItem xYListItem, XmlElement xml_listitems, XmlDocument doc)
        {
            XmlElement xml_listitem = doc.CreateElement(nameof(XYListItem));
            xml_listitem.SetAttribute(nameof(xYListItem.ID), xYListItem.ID);
            xml_listitem.SetAttribute(nameof(xYListItem.Name), xYListItem.Name);
            xml_listitem.SetAttribute(nameof(xYListItem.RecomputeDirty), xYListItem.RecomputeDirty.ToString());
            xml_listitem.SetAttribute(nameof(xYListItem.ableEdit), xYListItem.ableEdit.ToString());
            xml_listitem.SetAttribute(nameof(xYListItem.ableDelete), xYListItem.ableDelete.ToString());
            // IsItem is always True here, so reading the file back always builds an XYListItem
            // with triggers.
            xml_listitem.SetAttribute("IsItem", true.ToString());
            xml_listitem.SetAttribute("IsDefault", xYListItem.IsDefault.ToString());
            foreach (ActionData actionData in xYListItem.ActionData)
            {
                WriteTriger(actionData, xml_listitem, doc);
            }
            xml_listitems.AppendChild(xml_listitem);
        }
        /// <summary>
        /// Writes one trigger as an ActionData element holding the enum member name, the target's
        /// ID and reCompute. Triggers were flattened when read, so nested ones come out as siblings
        /// and read back as the same flat list.
        /// </summary>
        private void WriteTriger(ActionData actionData, XmlElement xml_listitem, XmlDocument doc)
        {
            XmlElement xml_acttriger = doc.CreateElement(nameof(ActionData));
            string actionType;
            switch (true)
            {
                case true when actionData.actionType == ActionType.Expand:
                    actionType = nameof(ActionType.Expand);
                    break;
                case true when actionData.actionType == ActionType.CLose:
                    actionType = nameof(ActionType.CLose);
                    break;
                case true when actionData.actionType == ActionType.Show:
                    actionType = nameof(ActionType.Show);
                    break;
                case true when actionData.actionType == ActionType.UnShow:
                    actionType = nameof(ActionType.UnShow);
                    break;
                case true when actionData.actionType == ActionType.EN:
                    actionType = nameof(ActionType.EN);
                    break;
                case true when actionData.actionType == ActionType.DN:
                    actionType = nameof(ActionType.DN);
                    break;
                default:
                    actionType = nameof(ActionType.none);
                    break;
            }

            XYControl xyControl = (XYControl)actionData.data;
            // A target not found when the trigger was read (null) is written as an empty ID.
            string id = xyControl?.ID ?? "";
            xml_acttriger.SetAttribute(nameof(ActionData.actionType), actionType);
            xml_acttriger.SetAttribute(nameof(ActionData.data), id);
            // reCompute is written as the word reCompute when true and as empty text when false;
            // that word is the only text ReadTriger treats as true.
            xml_acttriger.SetAttribute(nameof(ActionData.reCompute), actionData.reCompute ? nameof(ActionData.reCompute) : "");

            xml_listitem.AppendChild(xml_acttriger);
        }
        private void WriteImage(XYImage xYImage, XmlElement xml_group, XmlDocument doc)
        {
            XmlElement xml_image = doc.CreateElement(nameof(XYImage));
            xml_image.SetAttribute(nameof(xYImage.ID), xYImage.ID);
            xml_image.SetAttribute(nameof(xYImage.Name), xYImage.Name);
            xml_image.SetAttribute(nameof(xYImage.Enable), xYImage.Enable.ToString());
            xml_image.SetAttribute(nameof(xYImage.Content), xYImage.Content);
            xml_image.SetAttribute(nameof(xYImage.DefaultContent), xYImage.DefaultContent.ToString());
            foreach (XYListItem item in xYImage.Items)
            {
                // Each item carries the Name, ID, Width, Height and IsDefault that ReadImage reads.
                XmlElement xmlElement = doc.CreateElement(nameof(XYImage) + "Items");
                xmlElement.SetAttribute(nameof(item.ID), item.ID);
                xmlElement.SetAttribute(nameof(item.Name), item.Name);
                xmlElement.SetAttribute(nameof(item.Width), item.Width.ToString());
                xmlElement.SetAttribute(nameof(item.Height), item.Height.ToString());
                xmlElement.SetAttribute("IsDefault", item.IsDefault.ToString());
                foreach (ActionData aciontData in item.ActionData)
                {
                    WriteTriger(aciontData, xmlElement, doc);
                }
                xml_image.AppendChild(xmlElement);
            }
            xml_group.AppendChild(xml_image);
        }
        private void WriteTextBox(XYTextBox xYTextBox, XmlElement xml_group, XmlDocument doc)
        {
            XmlElement xml_textBox = doc.CreateElement(nameof(XYTextBox));
            xml_textBox.SetAttribute(nameof(xYTextBox.ID), xYTextBox.ID);
            xml_textBox.SetAttribute(nameof(xYTextBox.Name), xYTextBox.Name);
            xml_textBox.SetAttribute(nameof(xYTextBox.Enable), xYTextBox.Enable.ToString());
            xml_textBox.SetAttribute(nameof(xYTextBox.Content), xYTextBox.Content.ToString());
            xml_textBox.SetAttribute(nameof(xYTextBox.RecomputeDirty), xYTextBox.RecomputeDirty.ToString());
            // Triggers from every item go directly under the text box element, where ReadTextBox
            // reads each one back into its own item.
            foreach (XYListItem item in xYTextBox.Items)
            foreach (ActionData aciontData in item.ActionData)
            {
                WriteTriger(aciontData, xml_textBox, doc);
            }
            xml_group.AppendChild(xml_textBox);
        }
        /// <summary>
        /// 将当前所有的uicontrol写入到xmlUI文件
        /// </summary>
        /// <param name="filePath"></param>
        public void SaveUIDataToXml(string filePath, string rootName, string rootId)
        {
            XmlDocument doc = new XmlDocument();
            XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "utf-8", null);

            doc.AppendChild(dec);
            // The root uses rootName as its element name, so ReadUIDataFile finds the file again
            // only when rootName is UIData.
            XmlElement rootUI = doc.CreateElement(rootName);
            rootUI.SetAttribute("ID", rootId);
            rootUI.SetAttribute("Name", rootName);
            foreach (XYGroupBox xyGroupBox in _groupBoxes)
            {
                // Groups are always written as XYGroupBox elements, while the reader accepts any
                // element name.
                XmlElement xml_group = doc.CreateElement(nameof(XYControlEnum.XYGroupBox));
                xml_group.SetAttribute(nameof(xyGroupBox.ID), xyGroupBox.ID);
                xml_group.SetAttribute(nameof(xyGroupBox.Name), xyGroupBox.Name);
                foreach (XYControl xyControl in xyGroupBox.Controls)
                {
                    switch (true)
                    {
                        case true when xyControl is XYTextBox:
                            WriteTextBox((XYTextBox)xyControl, xml_group, doc);
                            break;
                        case true when xyControl is XYCheckBox:
                            WriteCheckBox((XYCheckBox)xyControl, xml_group, doc);
                            break;
                        case true when xyControl is XYImage:
                            WriteImage((XYImage)xyControl, xml_group, doc);
                            break;
                        case true when xyControl is XYRadioButtonGroup:
                            WriteRadioButtonGroup((XYRadioButtonGroup)xyControl, xml_group, doc);
                            break;
                        case true when xyControl is XYListBox:
                            WriteListBox((XYListBox)xyControl, xml_group, doc);
                            break;
                        default:
                            break;
                    }
                }
                // A group with no written controls is left out, so reading the file back loses
                // empty groups.
                if (xml_group.HasChildNodes)
                    rootUI.AppendChild(xml_group);
            }
            doc.AppendChild(rootUI);
            // Save creates the file at filePath or overwrites an existing one.
            doc.Save(filePath);
            return;
        }
        #endregion
    }
}
