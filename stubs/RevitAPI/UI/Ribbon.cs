// Stand-in for the host's ribbon API (Autodesk.Revit.UI ribbon panels, item data and items), written from
// the library's calls: plain objects that keep what is added and set on them. Images are held as object,
// so these types load where the WPF image types do not.
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public partial class RibbonItemData
    {
        internal object _image, _largeImage;
        public string Name { get; set; }
        public string Text { get; set; }
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }
        public ImageSource Image { get => (ImageSource)_image; set => _image = value; }
        public ImageSource LargeImage { get => (ImageSource)_largeImage; set => _largeImage = value; }
    }

    public partial class PushButtonData : RibbonItemData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
        {
            Name = name; Text = text; AssemblyName = assemblyName; ClassName = className;
        }
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
    }

    public partial class ToggleButtonData : PushButtonData
    {
        public ToggleButtonData(string name, string text, string assemblyName, string className)
            : base(name, text, assemblyName, className) { }
    }

    public partial class SplitButtonData : RibbonItemData
    {
        public SplitButtonData(string name, string text) { Name = name; Text = text; }
    }

    public partial class PulldownButtonData : RibbonItemData
    {
        public PulldownButtonData(string name, string text) { Name = name; Text = text; }
    }

    public partial class ComboBoxData : RibbonItemData
    {
        public ComboBoxData(string name) { Name = name; }
    }

    public partial class ComboBoxMemberData : RibbonItemData
    {
        public ComboBoxMemberData(string name, string text) { Name = name; Text = text; }
    }

    public partial class RadioButtonGroupData : RibbonItemData
    {
        public RadioButtonGroupData(string name) { Name = name; }
    }

    public partial class RibbonItem
    {
        internal object _image, _largeImage;
        public string Name { get; set; }
        public string Text { get; set; }
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public ImageSource Image { get => (ImageSource)_image; set => _image = value; }
        public ImageSource LargeImage { get => (ImageSource)_largeImage; set => _largeImage = value; }

        /// <summary>
        /// The item the host makes from item data: its kind follows the data's kind.
        /// </summary>
        internal static RibbonItem Create(RibbonItemData data)
        {
            // This throws System.ArgumentNullException, and ComboBox.Current below throws
            // System.ArgumentException; Revit's own API methods throw the types in
            // Autodesk.Revit.Exceptions instead.
            if (data == null) throw new ArgumentNullException(nameof(data));
            RibbonItem item;
            switch (data)
            {
                case ToggleButtonData t: item = new ToggleButton { AssemblyName = t.AssemblyName, ClassName = t.ClassName }; break;
                case PushButtonData p: item = new PushButton { AssemblyName = p.AssemblyName, ClassName = p.ClassName }; break;
                case SplitButtonData _: item = new SplitButton(); break;
                case PulldownButtonData _: item = new PulldownButton(); break;
                case ComboBoxData _: item = new ComboBox(); break;
                case RadioButtonGroupData _: item = new RadioButtonGroup(); break;
                default: item = new RibbonItem(); break;
            }
            item.Name = data.Name; item.Text = data.Text; item.ToolTip = data.ToolTip;
            item.LongDescription = data.LongDescription; item._image = data._image; item._largeImage = data._largeImage;
            return item;
        }
    }

    public partial class PushButton : RibbonItem
    {
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
        public string AvailabilityClassName { get; set; }
    }

    public partial class ToggleButton : PushButton
    {
        public bool Pressed { get; set; }
    }

    public partial class PulldownButton : RibbonItem
    {
        private readonly List<PushButton> _buttons = new List<PushButton>();
        public PushButton AddPushButton(PushButtonData data)
        {
            PushButton button = (PushButton)Create(data);
            _buttons.Add(button);
            return button;
        }
        public IList<PushButton> GetItems() => _buttons;
    }

    public partial class SplitButton : PulldownButton { }

    public partial class ComboBoxMember : RibbonItem { }

    public partial class ComboBox : RibbonItem
    {
        private readonly List<ComboBoxMember> _members = new List<ComboBoxMember>();
        private ComboBoxMember _current;
        public event EventHandler<ComboBoxCurrentChangedEventArgs> CurrentChanged;

        public ComboBoxMember AddItem(ComboBoxMemberData data)
        {
            ComboBoxMember member = new ComboBoxMember { Name = data.Name, Text = data.Text, ToolTip = data.ToolTip, _image = data._image };
            _members.Add(member);
            if (_current == null) _current = member;
            return member;
        }
        public IList<ComboBoxMember> GetItems() => _members;

        /// <summary>
        /// The first member added is current; choosing another one raises CurrentChanged.
        /// </summary>
        public ComboBoxMember Current
        {
            get => _current;
            set
            {
                if (!_members.Contains(value)) throw new ArgumentException("not a member of this combo box");
                ComboBoxMember old = _current;
                _current = value;
                if (old != value) CurrentChanged?.Invoke(this, new ComboBoxCurrentChangedEventArgs(old, value));
            }
        }
    }

    public partial class RadioButtonGroup : RibbonItem
    {
        private readonly List<ToggleButton> _buttons = new List<ToggleButton>();
        public ToggleButton AddItem(ToggleButtonData data)
        {
            ToggleButton button = (ToggleButton)Create(data);
            _buttons.Add(button);
            return button;
        }
        public IList<ToggleButton> GetItems() => _buttons;
    }

    /// <summary>
    /// A panel of the host's ribbon. Items are kept in the order added; Separators holds the item
    /// count at each separator.
    /// </summary>
    public partial class RibbonPanel
    {
        private readonly List<RibbonItem> _items = new List<RibbonItem>();
        public RibbonPanel(string name) { Name = name; }
        public string Name { get; set; }
        public List<int> Separators { get; } = new List<int>();

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            RibbonItem item = RibbonItem.Create(itemData);
            _items.Add(item);
            return item;
        }
        public void AddSeparator() => Separators.Add(_items.Count);

        public IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2)
            => Stack(item1, item2);
        public IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2, RibbonItemData item3)
            => Stack(item1, item2, item3);

        private IList<RibbonItem> Stack(params RibbonItemData[] data)
        {
            List<RibbonItem> stacked = new List<RibbonItem>();
            foreach (RibbonItemData d in data) stacked.Add(RibbonItem.Create(d));
            _items.AddRange(stacked);
            return stacked;
        }
        public IList<RibbonItem> GetItems() => _items;
    }
}

namespace Autodesk.Revit.UI.Events
{
    public partial class ComboBoxCurrentChangedEventArgs : EventArgs
    {
        public ComboBoxCurrentChangedEventArgs(ComboBoxMember oldValue, ComboBoxMember newValue)
        {
            OldValue = oldValue; NewValue = newValue;
        }
        public ComboBoxMember OldValue { get; }
        public ComboBoxMember NewValue { get; }
    }
}

namespace Autodesk.Revit.UI
{
    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    public enum ExternalEventRequest { Accepted, Pending, Denied, TimedOut }

    /// <summary>
    /// The host runs the handler later, when it is idle; here Raise queues nothing and only counts.
    /// </summary>
    public partial class ExternalEvent
    {
        private ExternalEvent(IExternalEventHandler handler) { Handler = handler; }
        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);
        public IExternalEventHandler Handler { get; }
        public int RaiseCount { get; private set; }
        public ExternalEventRequest Raise()
        {
            // Every call returns Accepted, even while an earlier raise has not been served yet,
            // where Revit answers such a repeated raise with Pending.
            RaiseCount++;
            return ExternalEventRequest.Accepted;
        }
    }
}
