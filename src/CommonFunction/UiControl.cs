/*
 * Models the controls of a dialog as plain objects loaded from XML. XYControl carries the shared
 * ID, name, enabled flag, triggers, child controls and items, and each subclass adds its own value
 * fields. Groups nest controls through Controls, while list-like controls hold XYListItem entries
 * whose ActionData lists the triggers fired for that state. The Init methods of the list box,
 * check box and radio group set the starting state after the fields are read, and GetData and
 * AddData are overridable hooks that are empty in every class here.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace SybeZa.CommonFunction
{
    /// <summary>
    /// The base of every control type here; the trigger and child lists start null, while Items
    /// starts as an empty list.
    /// </summary>
    public class XYControl : I_InteractDataFromXML
    {
        public string Name { get; set; }
        public string ID {get;set;}
        public bool Enable { get; set; }
        /// <summary>
        /// Null until assigned, or until XYListItem.ActionData creates it.
        /// </summary>
        public List<ActionData> Trigers { get; set; }
        /// <summary>
        /// A public field, not a property; Controls creates it on first read, so code that reads
        /// Children directly may see null.
        /// </summary>
        public List<XYControl> Children;
        /// <summary>
        /// The controls a group holds: Children, made on first use.
        /// </summary>
        public List<XYControl> Controls => Children ?? (Children = new List<XYControl>());
        /// <summary>
        /// Each item carries the triggers of one state of the control.
        /// </summary>
        public List<XYListItem> Items { get; set; } = new List<XYListItem>();
        /// <summary>
        /// The starting value: the text read from the file, or the checked state Init takes from it.
        /// </summary>
        public dynamic DefaultContent { get; set; }
        /// <summary>
        /// RecomputeDirty, ableEdit and ableDelete are plain flags; nothing in this file reads or
        /// sets them.
        /// </summary>
        public bool RecomputeDirty { get; set; }
        public bool ableEdit { get; set; }
        public bool ableDelete { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public string Alignment { get; set; }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public XYControl()
        {

        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public XYControl(string id, string name="", bool enable=true)
        {
            this.ID = id;
            this.Name = name;
            this.Enable = enable;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public virtual void GetData()
        {

        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public virtual void AddData()
        {

        }
    }

    public class XYGroupBox : XYControl
    {
        /// <summary>
        /// Only stored here; nothing in this file sets or checks it.
        /// </summary>
        public bool IsUILoaded { get; set; }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public XYGroupBox()
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public XYGroupBox(string id, string name = "", bool enable = true) : base(id, name, enable)
        {
        }
    }
    /// <summary>
    /// Exposes the inherited lists under other names, so adding through AddListItem, ListItems or
    /// Items changes the same list.
    /// </summary>
    public class XYListItems : XYControl
    {
        public string Content { get; set; }
        /// <summary>
        /// A public field with no default, so it starts at 0.
        /// </summary>
        public int SelectedID;
        public string EditName { get; set; }
        /// <summary>
        /// The list entries: the items this control holds.
        /// </summary>
        public List<XYListItem> ListItems => Items;
        /// <summary>
        /// Reading it creates Children if it was null.
        /// </summary>
        public List<XYControl> ControlItems => Controls;

        public void AddListItem(XYListItem item)
        {
            ListItems.Add(item);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public XYListItems()
        {

        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public XYListItems(string id, string name = "", bool enable = true) : base(id, name, enable)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override void GetData()
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override void AddData()
        {

        }
    }

    public class XYListItem : XYControl
    {
        public string Content { get; set; }
        /// <summary>
        /// The triggers this item fires: Trigers, made on first use.
        /// </summary>
        public List<ActionData> ActionData { get => Trigers ?? (Trigers = new List<ActionData>()); set => Trigers = value; }
        /// <summary>
        /// A plain flag with no handling here; it starts false.
        /// </summary>
        public bool IsDefault { get; set; }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public XYListItem()
        {

        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public XYListItem(string id, string name = "", bool enable = true) : base(id, name, enable)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override void GetData()
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override void AddData()
        {

        }
    }

    public class XYListItem_Std : XYListItem
    {
        public bool IsUserAdd { get; set; }//是否用户追加的

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public XYListItem_Std()
        {

        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public XYListItem_Std(string id, string name = "", string isUserAdd = "", bool enable = true) : base(id, name, enable)
        {
            // bool.TryParse ignores case and surrounding spaces, so "True" or " true " give true;
            // an empty, null or other string gives false instead of throwing.
            IsUserAdd = bool.TryParse(isUserAdd, out bool userAdd) && userAdd;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override void GetData()
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override void AddData()
        {

        }
    }

    public class XYListBox : XYControl
    {
        public string SelectedLID { get; set; }
        public string Content { get; set; }
        /// <summary>
        /// This hides the inherited Items: code holding the control as XYControl sees the base
        /// List&lt;XYListItem&gt;, while code holding it as XYListBox sees this XYListItems object,
        /// whose own list is separate.
        /// </summary>
        public new XYListItems Items { get; set; } = new XYListItems();

        /// <summary>
        /// Starts with no item selected.
        /// </summary>
        public void Init()
        {
            // An empty string rather than null, so string methods called on SelectedLID do not
            // throw after Init.
            SelectedLID = "";
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public XYListBox()
        {

        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public XYListBox(string id, string name = "", bool enable = true) : base(id, name, enable)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override void GetData()
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override void AddData()
        {

        }
    }

    public class XYTextBox : XYControl
    {
        public string Content { get; set; }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public XYTextBox()
        {

        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public XYTextBox(string id, string name = "", bool enable = true) : base(id, name, enable)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override void GetData()
        {

        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override void AddData()
        {

        }
    }
    public class XYImage : XYControl
    {
        public string ItemSource { get; set; }
        public string Content { get; set; }

        /// <summary>
        /// Adds an image item of the given size and returns it.
        /// </summary>
        public XYListItem Add(string name, string id, double width, double height)
        {
            // Add takes name before id, while the XYListItem constructor takes id first.
            XYListItem item = new XYListItem(id, name) { Width = width, Height = height };
            // Goes into the inherited Items list; the item's triggers stay null until ActionData
            // is read.
            Items.Add(item);
            return item;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public XYImage()
        {

        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public XYImage(string id, string name = "", bool enable = true) : base(id, name, enable)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override void GetData()
        {

        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override void AddData()
        {

        }
    }
    public class XYCheckBox : XYControl
    {
        /// <summary>
        /// Stays false until Init parses Content or a caller sets it.
        /// </summary>
        public bool IsChecked { get; set; }
        public string Content { get; set; }

        /// <summary>
        /// Takes the checked state from Content ("True" or "False") and keeps it as DefaultContent.
        /// </summary>
        public void Init()
        {
            // Example: Content "true" gives true; "yes", empty or null give false without
            // throwing.
            IsChecked = bool.TryParse(Content, out bool isChecked) && isChecked;
            // DefaultContent then holds a bool, not the text.
            DefaultContent = IsChecked;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public XYCheckBox()
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public XYCheckBox(string id, string name = "", bool enable = true) : base(id, name, enable)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override void GetData()
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override void AddData()
        {

        }
    }
    public class XYRadioButton : XYControl
    {
        /// <summary>
        /// XYRadioButtonGroup.Init copies this into DefaultContent for each button in the group.
        /// </summary>
        public bool IsChecked { get; set; }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public XYRadioButton()
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public XYRadioButton(string id, string name = "", bool enable = true) : base(id, name, enable)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override void GetData()
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override void AddData()
        {

        }
    }
    public class XYRadioButtonGroup : XYControl
    {
        public string Content { get; set; }

        /// <summary>
        /// Keeps each radio button's checked state as its DefaultContent.
        /// </summary>
        public void Init()
        {
            // Reading Controls creates an empty list if none was set, so a group with no buttons
            // does nothing.
            foreach (XYControl control in Controls)
            {
                // Every child must be an XYRadioButton; any other control type throws
                // InvalidCastException here.
                control.DefaultContent = ((XYRadioButton)control).IsChecked;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public XYRadioButtonGroup()
        {
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public XYRadioButtonGroup(string id, string name = "", bool enable = true) : base(id, name, enable)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override void GetData()
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override void AddData()
        {

        }
    }
}
