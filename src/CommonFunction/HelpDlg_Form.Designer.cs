namespace SybeZa.CommonFunction
{
    partial class HelpDlg_Form
    {
        /// <summary>
        /// The tip label above a link label; clicking the link opens the entry's page, and the form
        /// places itself when it loads.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.Tip_Lable = new System.Windows.Forms.Label();
            this.label_Ok = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // Tip_Lable
            // 
            this.Tip_Lable.Location = new System.Drawing.Point(12, 12);
            this.Tip_Lable.Name = "Tip_Lable";
            this.Tip_Lable.Size = new System.Drawing.Size(276, 60);
            // 
            // label_Ok
            // 
            this.label_Ok.AutoSize = true;
            this.label_Ok.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label_Ok.ForeColor = System.Drawing.Color.Blue;
            this.label_Ok.Location = new System.Drawing.Point(12, 80);
            this.label_Ok.Name = "label_Ok";
            this.label_Ok.Text = "帮助";
            this.label_Ok.Click += new System.EventHandler(this.label1_Click);
            // 
            // HelpDlg_Form
            // 
            this.ClientSize = new System.Drawing.Size(300, 110);
            this.Controls.Add(this.Tip_Lable);
            this.Controls.Add(this.label_Ok);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "HelpDlg_Form";
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.Load += new System.EventHandler(this.HelpDlg_Form_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
