/*
 * Shows a Windows Forms help popup for one help key. The constructors find the matching entry in
 * View_FormUtils.ListHelpData, Load places the window near the bottom-right of the working area,
 * and clicking the label opens the entry's address through View_FormUtils.OpenPageWithIE. When no
 * entry matches, bIsValid is false and the controls are never built.
 */
using HWWPF;
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace SybeZa.CommonFunction
{
    public partial class HelpDlg_Form : Form
    {
        private System.ComponentModel.IContainer components;
        private Label label_Ok;
        private Label Tip_Lable;

        private HelpData helpData { get; set; }

        /// <summary>
        /// True only when a constructor found an entry for its key.
        /// </summary>
        public bool bIsValid
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                return !(helpData == null);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public HelpDlg_Form(string HelpData_Key)
        {
            // Matching is exact and case-sensitive, and the first entry with an equal key wins.
            HelpData tem = View_FormUtils.ListHelpData.FirstOrDefault(p => p._key.Equals(HelpData_Key));
            if (tem == null)
            {
                return;
            }
            else
            {
                helpData = tem;

            }
            InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public HelpDlg_Form(string HelpData_Key, string tipText)
        {
            HelpData tem = View_FormUtils.ListHelpData.FirstOrDefault(p => p._key.Equals(HelpData_Key));
            if (tem == null)
            {
                return;
            }
            else
            {
                helpData = tem;

            }
            // The label exists only after InitializeComponent, so the custom tip must be set after
            // it; a null or empty tipText keeps the designer text.
            InitializeComponent();

            if (!string.IsNullOrEmpty(tipText))
            {
                Tip_Lable.Text = tipText;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void HelpDlg_Form_Load(object sender, EventArgs e)
        {
            this.StartPosition = FormStartPosition.Manual;
            // Example: a 1920×1040 working area and a 300×200 form give a location of (1617, 790).
            Point p = new Point(SystemInformation.WorkingArea.Width - 3 - this.Size.Width, SystemInformation.WorkingArea.Height - 50 - this.Size.Height);
            this.Location = p;//获取工作区的大小
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void label1_Click(object sender, EventArgs e)
        {
            // Without an entry or an address, the click does nothing.
            if (helpData == null || helpData._url == null || string.IsNullOrEmpty(helpData._url))
                return;
            View_FormUtils.OpenPageWithIE(helpData._url);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
