/*
 * Shows a WPF help window for one help key, finding the entry in View_FormUtils.ListHelpData and
 * opening its address when the button or the label is clicked. Unlike the Forms version,
 * InitializeComponent runs first, so the window is built even when the key has no entry; the
 * clicks then do nothing.
 */
using HWWPF;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SybeZa.CommonFunction
{
    /// <summary>
    /// HelpDlg_WPF.xaml 的交互逻辑
    /// </summary>
    public partial class HelpDlg_WPF : Window
    {
        /// <summary>
        /// TipText only stores a value; nothing shown here copies it into the window.
        /// </summary>
        private string _tipText;

        public string TipText
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                return _tipText;
            }
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set
            {
                _tipText = value;
            }
        }

        private HelpData _helpData;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public HelpDlg_WPF(string HelpData_Key)
        {
            InitializeComponent();
            HelpData tem = View_FormUtils.ListHelpData.FirstOrDefault(p => p._key.Equals(HelpData_Key));
            if (tem == null)
            {
                return;
            }
            else
            {
                _helpData = tem;

            }

        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public HelpDlg_WPF(string HelpData_Key, string tipText)
        {
            InitializeComponent();
            HelpData tem = View_FormUtils.ListHelpData.FirstOrDefault(p => p._key.Equals(HelpData_Key));
            if (tem == null)
            {
                return;
            }
            else
            {
                _helpData = tem;

            }
            if (!string.IsNullOrEmpty(tipText))
            {
                // Applied only when an entry was found and tipText is non-empty; otherwise block
                // keeps its markup text.
                block.Text = tipText;
            }


        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            //设置窗体出现位置在工作区右下角
            this.Left = SystemParameters.WorkArea.Width - this.Width - 3;
            // Top uses ActualHeight while Left uses Width. Example: a 1920×1040 work area with a
            // window 300 wide and 200 high gives Left 1617 and Top 790.
            this.Top = SystemParameters.WorkArea.Height - this.ActualHeight - 50;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (_helpData == null || _helpData._url == null || string.IsNullOrEmpty(_helpData._url))
                return;
            View_FormUtils.OpenPageWithIE(_helpData._url);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void Label_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Same guard and action as Button_Click, so both controls open the same address.
            if (_helpData == null || _helpData._url == null || string.IsNullOrEmpty(_helpData._url))
                return;
            View_FormUtils.OpenPageWithIE(_helpData._url);
        }
    }
}
