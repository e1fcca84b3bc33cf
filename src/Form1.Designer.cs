using System.Windows.Forms;
using AxVCProX;
using VCProX;

namespace RTSP_MultiTrans {
    partial class Form1 {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.c_label_copy = new System.Windows.Forms.Label();
            this.trans = new AxVCProX.AxvcproIPTransmitterX();
            this.c_label_URI = new System.Windows.Forms.Label();
            this.c_edit_URI = new System.Windows.Forms.TextBox();
            this.c_edit_baseMP3dir = new System.Windows.Forms.TextBox();
            this.c_label_baseMP3dir = new System.Windows.Forms.Label();
            this.c_button_open = new System.Windows.Forms.Button();
            this.c_button_close = new System.Windows.Forms.Button();
            this.c_lv_trans = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.c_label_list = new System.Windows.Forms.Label();
            this.c_timer_update = new System.Windows.Forms.Timer(this.components);
            this.c_label_totalCnt = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.trans)).BeginInit();
            this.SuspendLayout();
            // 
            // c_label_copy
            // 
            this.c_label_copy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.c_label_copy.AutoSize = true;
            this.c_label_copy.Location = new System.Drawing.Point(450, 454);
            this.c_label_copy.Name = "c_label_copy";
            this.c_label_copy.Size = new System.Drawing.Size(107, 13);
            this.c_label_copy.TabIndex = 0;
            this.c_label_copy.Text = "(c) 2012 Sample Vendor";
            // 
            // trans
            // 
            this.trans.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.trans.Enabled = true;
            this.trans.Location = new System.Drawing.Point(12, 12);
            this.trans.Name = "trans";
            this.trans.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("trans.OcxState")));
            this.trans.Size = new System.Drawing.Size(545, 35);
            this.trans.TabIndex = 1;
            this.trans.OnTransExCmd += new AxVCProX.IvcproIPTransmitterEvents_OnTransExCmdEventHandler(this.trans_OnTransExCmd);
            // 
            // c_label_URI
            // 
            this.c_label_URI.AutoSize = true;
            this.c_label_URI.Location = new System.Drawing.Point(12, 60);
            this.c_label_URI.Name = "c_label_URI";
            this.c_label_URI.Size = new System.Drawing.Size(29, 13);
            this.c_label_URI.TabIndex = 2;
            this.c_label_URI.Text = "URI:";
            // 
            // c_edit_URI
            // 
            this.c_edit_URI.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.c_edit_URI.Location = new System.Drawing.Point(12, 76);
            this.c_edit_URI.Name = "c_edit_URI";
            this.c_edit_URI.Size = new System.Drawing.Size(545, 20);
            this.c_edit_URI.TabIndex = 3;
            this.c_edit_URI.Text = "rtsp://vcx_multi_trans@0.0.0.0";
            // 
            // c_edit_baseMP3dir
            // 
            this.c_edit_baseMP3dir.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.c_edit_baseMP3dir.Location = new System.Drawing.Point(12, 120);
            this.c_edit_baseMP3dir.Name = "c_edit_baseMP3dir";
            this.c_edit_baseMP3dir.Size = new System.Drawing.Size(545, 20);
            this.c_edit_baseMP3dir.TabIndex = 5;
            this.c_edit_baseMP3dir.Text = ".\\samples\\";
            // 
            // c_label_baseMP3dir
            // 
            this.c_label_baseMP3dir.AutoSize = true;
            this.c_label_baseMP3dir.Location = new System.Drawing.Point(12, 104);
            this.c_label_baseMP3dir.Name = "c_label_baseMP3dir";
            this.c_label_baseMP3dir.Size = new System.Drawing.Size(136, 13);
            this.c_label_baseMP3dir.TabIndex = 4;
            this.c_label_baseMP3dir.Text = "&Base directory for mp3 files:";
            // 
            // c_button_open
            // 
            this.c_button_open.Location = new System.Drawing.Point(12, 156);
            this.c_button_open.Name = "c_button_open";
            this.c_button_open.Size = new System.Drawing.Size(75, 23);
            this.c_button_open.TabIndex = 6;
            this.c_button_open.Text = "&Open";
            this.c_button_open.UseVisualStyleBackColor = true;
            this.c_button_open.Click += new System.EventHandler(this.c_button_open_Click);
            // 
            // c_button_close
            // 
            this.c_button_close.Location = new System.Drawing.Point(104, 156);
            this.c_button_close.Name = "c_button_close";
            this.c_button_close.Size = new System.Drawing.Size(75, 23);
            this.c_button_close.TabIndex = 7;
            this.c_button_close.Text = "&Close";
            this.c_button_close.UseVisualStyleBackColor = true;
            this.c_button_close.Click += new System.EventHandler(this.c_button_close_Click);
            // 
            // c_lv_trans
            // 
            this.c_lv_trans.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.c_lv_trans.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.c_lv_trans.FullRowSelect = true;
            this.c_lv_trans.GridLines = true;
            this.c_lv_trans.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.c_lv_trans.HideSelection = false;
            this.c_lv_trans.Location = new System.Drawing.Point(12, 211);
            this.c_lv_trans.Name = "c_lv_trans";
            this.c_lv_trans.Size = new System.Drawing.Size(545, 229);
            this.c_lv_trans.TabIndex = 8;
            this.c_lv_trans.UseCompatibleStateImageBehavior = false;
            this.c_lv_trans.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "URL";
            this.columnHeader1.Width = 190;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "#Rec/BW";
            this.columnHeader2.Width = 110;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Destinations";
            this.columnHeader3.Width = 300;
            // 
            // c_label_list
            // 
            this.c_label_list.AutoSize = true;
            this.c_label_list.Location = new System.Drawing.Point(12, 195);
            this.c_label_list.Name = "c_label_list";
            this.c_label_list.Size = new System.Drawing.Size(99, 13);
            this.c_label_list.TabIndex = 9;
            this.c_label_list.Text = "&Active destinations:";
            // 
            // c_timer_update
            // 
            this.c_timer_update.Enabled = true;
            this.c_timer_update.Interval = 800;
            this.c_timer_update.Tick += new System.EventHandler(this.c_timer_update_Tick);
            // 
            // c_label_totalCnt
            // 
            this.c_label_totalCnt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.c_label_totalCnt.AutoSize = true;
            this.c_label_totalCnt.Location = new System.Drawing.Point(12, 443);
            this.c_label_totalCnt.Name = "c_label_totalCnt";
            this.c_label_totalCnt.Size = new System.Drawing.Size(31, 13);
            this.c_label_totalCnt.TabIndex = 10;
            this.c_label_totalCnt.Text = "Total";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(569, 476);
            this.Controls.Add(this.c_label_totalCnt);
            this.Controls.Add(this.c_label_list);
            this.Controls.Add(this.c_lv_trans);
            this.Controls.Add(this.c_button_close);
            this.Controls.Add(this.c_button_open);
            this.Controls.Add(this.c_edit_baseMP3dir);
            this.Controls.Add(this.c_label_baseMP3dir);
            this.Controls.Add(this.c_edit_URI);
            this.Controls.Add(this.c_label_URI);
            this.Controls.Add(this.trans);
            this.Controls.Add(this.c_label_copy);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.Text = "VCX RTSP Multi-transmitter sample";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.trans)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Label c_label_copy;
        private AxvcproIPTransmitterX trans;
        private Label c_label_URI;
        private TextBox c_edit_URI;
        private TextBox c_edit_baseMP3dir;
        private Label c_label_baseMP3dir;
        private Button c_button_open;
        private Button c_button_close;
        private ListView c_lv_trans;
        private Label c_label_list;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private Timer c_timer_update;
        private Label c_label_totalCnt;
    }
}
