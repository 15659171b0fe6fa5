namespace nSpaces
{
    partial class SettingsForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.chkStartup = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtHotkey = new System.Windows.Forms.TextBox();
            this.chkEnterPassword = new System.Windows.Forms.CheckBox();
            this.txtPass = new System.Windows.Forms.TextBox();
            this.txtPass2 = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.chkShowBackgroundImage = new System.Windows.Forms.CheckBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.chkWin = new System.Windows.Forms.CheckBox();
            this.chkShift = new System.Windows.Forms.CheckBox();
            this.chkCtrl = new System.Windows.Forms.CheckBox();
            this.chkAlt = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.chkAltPrev = new System.Windows.Forms.CheckBox();
            this.chkCtrlPrev = new System.Windows.Forms.CheckBox();
            this.chkShiftPrev = new System.Windows.Forms.CheckBox();
            this.chkWinPrev = new System.Windows.Forms.CheckBox();
            this.txtHotkeyPrev = new System.Windows.Forms.TextBox();
            this.txtHotkeyNext = new System.Windows.Forms.TextBox();
            this.chkAltNext = new System.Windows.Forms.CheckBox();
            this.chkCtrlNext = new System.Windows.Forms.CheckBox();
            this.chkShiftNext = new System.Windows.Forms.CheckBox();
            this.chkWinNext = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // chkStartup
            // 
            this.chkStartup.AutoSize = true;
            this.chkStartup.Location = new System.Drawing.Point(17, 33);
            this.chkStartup.Name = "chkStartup";
            this.chkStartup.Size = new System.Drawing.Size(85, 18);
            this.chkStartup.TabIndex = 0;
            this.chkStartup.Text = "checkBox1";
            this.chkStartup.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 23);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(19, 14);
            this.label1.TabIndex = 1;
            this.label1.Text = "All";
            // 
            // txtHotkey
            // 
            this.txtHotkey.BackColor = System.Drawing.SystemColors.Window;
            this.txtHotkey.Location = new System.Drawing.Point(17, 62);
            this.txtHotkey.Name = "txtHotkey";
            this.txtHotkey.ReadOnly = true;
            this.txtHotkey.Size = new System.Drawing.Size(337, 22);
            this.txtHotkey.TabIndex = 2;
            // 
            // chkEnterPassword
            // 
            this.chkEnterPassword.AutoSize = true;
            this.chkEnterPassword.Location = new System.Drawing.Point(17, 74);
            this.chkEnterPassword.Name = "chkEnterPassword";
            this.chkEnterPassword.Size = new System.Drawing.Size(85, 18);
            this.chkEnterPassword.TabIndex = 4;
            this.chkEnterPassword.Text = "checkBox1";
            this.chkEnterPassword.UseVisualStyleBackColor = true;
            // 
            // txtPass
            // 
            this.txtPass.Location = new System.Drawing.Point(95, 108);
            this.txtPass.Name = "txtPass";
            this.txtPass.PasswordChar = '*';
            this.txtPass.Size = new System.Drawing.Size(259, 22);
            this.txtPass.TabIndex = 5;
            // 
            // txtPass2
            // 
            this.txtPass2.Location = new System.Drawing.Point(95, 146);
            this.txtPass2.Name = "txtPass2";
            this.txtPass2.PasswordChar = '*';
            this.txtPass2.Size = new System.Drawing.Size(259, 22);
            this.txtPass2.TabIndex = 6;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(17, 111);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(38, 14);
            this.label3.TabIndex = 7;
            this.label3.Text = "label3";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(17, 149);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(38, 14);
            this.label4.TabIndex = 8;
            this.label4.Text = "label4";
            // 
            // chkShowBackgroundImage
            // 
            this.chkShowBackgroundImage.AutoSize = true;
            this.chkShowBackgroundImage.Location = new System.Drawing.Point(20, 235);
            this.chkShowBackgroundImage.Name = "chkShowBackgroundImage";
            this.chkShowBackgroundImage.Size = new System.Drawing.Size(174, 18);
            this.chkShowBackgroundImage.TabIndex = 9;
            this.chkShowBackgroundImage.Text = "chkShowBackgroundImage";
            this.chkShowBackgroundImage.UseVisualStyleBackColor = true;
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(178, 502);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(100, 25);
            this.btnSave.TabIndex = 10;
            this.btnSave.Text = "button1";
            this.btnSave.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(295, 502);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 25);
            this.btnCancel.TabIndex = 11;
            this.btnCancel.Text = "button2";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chkStartup);
            this.groupBox1.Controls.Add(this.chkEnterPassword);
            this.groupBox1.Controls.Add(this.txtPass);
            this.groupBox1.Controls.Add(this.txtPass2);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Location = new System.Drawing.Point(11, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(383, 199);
            this.groupBox1.TabIndex = 12;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Application";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.chkWinNext);
            this.groupBox2.Controls.Add(this.chkWinPrev);
            this.groupBox2.Controls.Add(this.chkShiftNext);
            this.groupBox2.Controls.Add(this.chkShiftPrev);
            this.groupBox2.Controls.Add(this.chkWin);
            this.groupBox2.Controls.Add(this.chkCtrlNext);
            this.groupBox2.Controls.Add(this.chkCtrlPrev);
            this.groupBox2.Controls.Add(this.chkAltNext);
            this.groupBox2.Controls.Add(this.chkShift);
            this.groupBox2.Controls.Add(this.chkAltPrev);
            this.groupBox2.Controls.Add(this.chkCtrl);
            this.groupBox2.Controls.Add(this.chkAlt);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.txtHotkeyNext);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.txtHotkeyPrev);
            this.groupBox2.Controls.Add(this.txtHotkey);
            this.groupBox2.Controls.Add(this.chkShowBackgroundImage);
            this.groupBox2.Location = new System.Drawing.Point(14, 229);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(380, 263);
            this.groupBox2.TabIndex = 13;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Switcher";
            // 
            // chkWin
            // 
            this.chkWin.AutoSize = true;
            this.chkWin.Location = new System.Drawing.Point(255, 40);
            this.chkWin.Name = "chkWin";
            this.chkWin.Size = new System.Drawing.Size(47, 18);
            this.chkWin.TabIndex = 17;
            this.chkWin.Text = "Win";
            this.chkWin.UseVisualStyleBackColor = true;
            // 
            // chkShift
            // 
            this.chkShift.AutoSize = true;
            this.chkShift.Location = new System.Drawing.Point(171, 40);
            this.chkShift.Name = "chkShift";
            this.chkShift.Size = new System.Drawing.Size(51, 18);
            this.chkShift.TabIndex = 16;
            this.chkShift.Text = "Shift";
            this.chkShift.UseVisualStyleBackColor = true;
            // 
            // chkCtrl
            // 
            this.chkCtrl.AutoSize = true;
            this.chkCtrl.Location = new System.Drawing.Point(94, 40);
            this.chkCtrl.Name = "chkCtrl";
            this.chkCtrl.Size = new System.Drawing.Size(44, 18);
            this.chkCtrl.TabIndex = 15;
            this.chkCtrl.Text = "Ctrl";
            this.chkCtrl.UseVisualStyleBackColor = true;
            // 
            // chkAlt
            // 
            this.chkAlt.AutoSize = true;
            this.chkAlt.Location = new System.Drawing.Point(20, 40);
            this.chkAlt.Name = "chkAlt";
            this.chkAlt.Size = new System.Drawing.Size(41, 18);
            this.chkAlt.TabIndex = 14;
            this.chkAlt.Text = "Alt";
            this.chkAlt.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(14, 160);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(74, 14);
            this.label5.TabIndex = 12;
            this.label5.Text = "Next Space:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(14, 92);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(72, 14);
            this.label2.TabIndex = 10;
            this.label2.Text = "Prev Space:";
            // 
            // chkAltPrev
            // 
            this.chkAltPrev.AutoSize = true;
            this.chkAltPrev.Location = new System.Drawing.Point(20, 110);
            this.chkAltPrev.Name = "chkAltPrev";
            this.chkAltPrev.Size = new System.Drawing.Size(41, 18);
            this.chkAltPrev.TabIndex = 14;
            this.chkAltPrev.Text = "Alt";
            this.chkAltPrev.UseVisualStyleBackColor = true;
            // 
            // chkCtrlPrev
            // 
            this.chkCtrlPrev.AutoSize = true;
            this.chkCtrlPrev.Location = new System.Drawing.Point(94, 110);
            this.chkCtrlPrev.Name = "chkCtrlPrev";
            this.chkCtrlPrev.Size = new System.Drawing.Size(44, 18);
            this.chkCtrlPrev.TabIndex = 15;
            this.chkCtrlPrev.Text = "Ctrl";
            this.chkCtrlPrev.UseVisualStyleBackColor = true;
            // 
            // chkShiftPrev
            // 
            this.chkShiftPrev.AutoSize = true;
            this.chkShiftPrev.Location = new System.Drawing.Point(171, 110);
            this.chkShiftPrev.Name = "chkShiftPrev";
            this.chkShiftPrev.Size = new System.Drawing.Size(51, 18);
            this.chkShiftPrev.TabIndex = 16;
            this.chkShiftPrev.Text = "Shift";
            this.chkShiftPrev.UseVisualStyleBackColor = true;
            // 
            // chkWinPrev
            // 
            this.chkWinPrev.AutoSize = true;
            this.chkWinPrev.Location = new System.Drawing.Point(255, 110);
            this.chkWinPrev.Name = "chkWinPrev";
            this.chkWinPrev.Size = new System.Drawing.Size(47, 18);
            this.chkWinPrev.TabIndex = 17;
            this.chkWinPrev.Text = "Win";
            this.chkWinPrev.UseVisualStyleBackColor = true;
            // 
            // txtHotkeyPrev
            // 
            this.txtHotkeyPrev.BackColor = System.Drawing.SystemColors.Window;
            this.txtHotkeyPrev.Location = new System.Drawing.Point(17, 131);
            this.txtHotkeyPrev.Name = "txtHotkeyPrev";
            this.txtHotkeyPrev.ReadOnly = true;
            this.txtHotkeyPrev.Size = new System.Drawing.Size(337, 22);
            this.txtHotkeyPrev.TabIndex = 2;
            // 
            // txtHotkeyNext
            // 
            this.txtHotkeyNext.BackColor = System.Drawing.SystemColors.Window;
            this.txtHotkeyNext.Location = new System.Drawing.Point(17, 202);
            this.txtHotkeyNext.Name = "txtHotkeyNext";
            this.txtHotkeyNext.ReadOnly = true;
            this.txtHotkeyNext.Size = new System.Drawing.Size(337, 22);
            this.txtHotkeyNext.TabIndex = 2;
            // 
            // chkAltNext
            // 
            this.chkAltNext.AutoSize = true;
            this.chkAltNext.Location = new System.Drawing.Point(20, 180);
            this.chkAltNext.Name = "chkAltNext";
            this.chkAltNext.Size = new System.Drawing.Size(41, 18);
            this.chkAltNext.TabIndex = 14;
            this.chkAltNext.Text = "Alt";
            this.chkAltNext.UseVisualStyleBackColor = true;
            // 
            // chkCtrlNext
            // 
            this.chkCtrlNext.AutoSize = true;
            this.chkCtrlNext.Location = new System.Drawing.Point(94, 180);
            this.chkCtrlNext.Name = "chkCtrlNext";
            this.chkCtrlNext.Size = new System.Drawing.Size(44, 18);
            this.chkCtrlNext.TabIndex = 15;
            this.chkCtrlNext.Text = "Ctrl";
            this.chkCtrlNext.UseVisualStyleBackColor = true;
            // 
            // chkShiftNext
            // 
            this.chkShiftNext.AutoSize = true;
            this.chkShiftNext.Location = new System.Drawing.Point(171, 180);
            this.chkShiftNext.Name = "chkShiftNext";
            this.chkShiftNext.Size = new System.Drawing.Size(51, 18);
            this.chkShiftNext.TabIndex = 16;
            this.chkShiftNext.Text = "Shift";
            this.chkShiftNext.UseVisualStyleBackColor = true;
            // 
            // chkWinNext
            // 
            this.chkWinNext.AutoSize = true;
            this.chkWinNext.Location = new System.Drawing.Point(255, 180);
            this.chkWinNext.Name = "chkWinNext";
            this.chkWinNext.Size = new System.Drawing.Size(47, 18);
            this.chkWinNext.TabIndex = 17;
            this.chkWinNext.Text = "Win";
            this.chkWinNext.UseVisualStyleBackColor = true;
            // 
            // SettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(406, 540);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSave);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmSettings";
            this.Load += new System.EventHandler(this.SettingsForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.CheckBox chkStartup;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtHotkey;
        private System.Windows.Forms.CheckBox chkEnterPassword;
        private System.Windows.Forms.TextBox txtPass;
        private System.Windows.Forms.TextBox txtPass2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox chkShowBackgroundImage;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox chkCtrl;
        private System.Windows.Forms.CheckBox chkAlt;
        private System.Windows.Forms.CheckBox chkWin;
        private System.Windows.Forms.CheckBox chkShift;
        private System.Windows.Forms.CheckBox chkWinNext;
        private System.Windows.Forms.CheckBox chkWinPrev;
        private System.Windows.Forms.CheckBox chkShiftNext;
        private System.Windows.Forms.CheckBox chkShiftPrev;
        private System.Windows.Forms.CheckBox chkCtrlNext;
        private System.Windows.Forms.CheckBox chkCtrlPrev;
        private System.Windows.Forms.CheckBox chkAltNext;
        private System.Windows.Forms.CheckBox chkAltPrev;
        private System.Windows.Forms.TextBox txtHotkeyNext;
        private System.Windows.Forms.TextBox txtHotkeyPrev;
    }
}
