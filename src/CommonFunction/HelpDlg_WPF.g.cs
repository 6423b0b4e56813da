// The part the markup compiler generates from HelpDlg_WPF.xaml, written out: no markup compiler runs here.
using System.Windows;
using System.Windows.Controls;

namespace SybeZa.CommonFunction
{
    public partial class HelpDlg_WPF
    {
        internal TextBlock block;

        public void InitializeComponent()
        {
            SizeToContent = SizeToContent.Height;
            Width = 300;
            WindowStartupLocation = WindowStartupLocation.Manual;
            ResizeMode = ResizeMode.NoResize;
            StackPanel panel = new StackPanel { Margin = new Thickness(8) };
            block = new TextBlock { Name = "block", TextWrapping = TextWrapping.Wrap };
            Label label = new Label();
            label.MouseLeftButtonUp += Label_MouseLeftButtonUp;
            Button button = new Button { HorizontalAlignment = HorizontalAlignment.Right };
            button.Click += Button_Click;
            panel.Children.Add(block);
            panel.Children.Add(label);
            panel.Children.Add(button);
            Content = panel;
        }
    }
}
