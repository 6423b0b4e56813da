using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace SybeZa.CommonFunction
{
    /// <summary>
    /// Trigers and Children are not set by any constructor, so they stay null until assigned. Code
    /// that walks the tree must allow for null.
    /// </summary>
    public class XYControl : I_InteractDataFromXML
    {
        public string Name { get; set; }
        public string ID {get;set;}
        public bool Enable { get; set; }
        public List<ActionData> Trigers { get; set; }
        public List<XYControl> Children;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public XYControl()
        {

        }

        /// <summary>
        /// Name defaults to "" and enable defaults to true. Derived constructors forward these
        /// three values unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public XYControl(string id, string name="", bool enable=true)
        {
            this.ID = id;
            this.Name = name;
            this.Enable = enable;
        }

        /// <summary>
        /// The base implementation does nothing, so a derived type that does not override it
        /// inherits a no-op.
        /// </summary>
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
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public XYGroupBox()
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public XYGroupBox(string id, string name = "", bool enable = true) : base(id, name, enable)
        {
        }
    }
    public class XYListItems : XYControl
    {
        public string Content { get; set; }
        /// <summary>
        /// SelectedID is a public field rather than a property, unlike the other members of this
        /// class.
        /// </summary>
        public int SelectedID;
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
        public bool IsChecked { get; set; }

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
