// Stand-in for the host's ribbon control library (namespace Autodesk.Windows), written from the library's
// calls: the ribbon's tabs, panels, rows and buttons as plain objects that keep what is set and added on
// them. WPF-typed values are held as object, so these types load where WPF does not.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;

namespace Autodesk.Windows
{
    public static partial class ComponentManager
    {
        public static RibbonControl Ribbon { get; } = new RibbonControl();
    }

    public partial class RibbonControl
    {
        public List<RibbonTab> Tabs { get; } = new List<RibbonTab>();
        public object Parent { get; set; }
    }

    public partial class RibbonTab
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string AutomationName { get; set; }
        public bool IsVisible { get; set; } = true;
        private bool _isActive;
        // The ribbon shows one tab at a time: activating a tab deactivates the others.
        public bool IsActive { get => _isActive; set { if (value) ComponentManager.Ribbon.Tabs.ForEach(t => t._isActive = false); _isActive = value; } }
        public bool IsEnabled { get; set; } = true;
        public List<RibbonPanel> Panels { get; } = new List<RibbonPanel>();
        public void RemovePanel(int index) => Panels.RemoveAt(index);
    }

    public partial class RibbonPanel
    {
        public string Name { get; set; }
        public string SourcePanelId { get; set; }
        public RibbonPanelSource Source { get; set; }
        public bool IsEnabled { get; set; } = true;
    }

    public partial class RibbonPanelSource
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string SourcePanelId { get; set; }
        public List<RibbonItem> Items { get; } = new List<RibbonItem>();
    }

    public partial class RibbonItem
    {
        internal object _image, _largeImage;
        public string Id { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public bool IsEnabled { get; set; } = true;
        public bool ShowText { get; set; }
        public string KeyTip { get; set; }
        public RibbonItemSize Size { get; set; }
        public object Parent { get; set; }
        public ImageSource Image { get => (ImageSource)_image; set => _image = value; }
        public ImageSource LargeImage { get => (ImageSource)_largeImage; set => _largeImage = value; }
    }

    public partial class RibbonRowPanel : RibbonItem
    {
        public List<RibbonItem> Items { get; } = new List<RibbonItem>();
    }

    public partial class RibbonButton : RibbonItem
    {
        private object _orientation;
        public ICommand CommandHandler { get; set; }
        public object CommandParameter { get; set; }
        public string CommandId { get; set; }
        public bool IsSyncImage { get; set; }
        public System.Windows.Controls.Orientation Orientation
        {
            get => (System.Windows.Controls.Orientation)_orientation;
            set => _orientation = value;
        }
    }

    public enum RibbonItemSize { Standard, Large }

    public partial class UIElementActivatedEventArgs : EventArgs { }
}
