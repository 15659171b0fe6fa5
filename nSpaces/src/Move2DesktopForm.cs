/*
 * Builds a dialog that fills a drop-down with the given spaces, shows each by name and preselects
 * the default one. OK closes the dialog, switches to the chosen space through
 * SpaceUtilities.showDesktop, then exits the application. Cancel only closes the dialog.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using nSpaces.Utilities;

namespace nSpaces
{
    /// <summary>
    /// Shown on Exit from a space other than Default: OK switches to the space picked and exits
    /// the program; Cancel keeps it running.
    /// </summary>
    public class Move2DesktopForm : Form
    {
        private Spaces _spaces;
        private Label lblMessage;
        private ComboBox cmbSpaces;
        private Button btnOK;
        private Button btnCancel;

        public Move2DesktopForm(Spaces spaces)
        {
            _spaces = spaces;
            InitializeComponent();
            this.Font = SystemFonts.DialogFont;
            this.Text = MyResourceManager.getInstance("nSpaces").getString("Move2DesktopFormTitle", Thread.CurrentThread.CurrentUICulture);
            this.lblMessage.Text = MyResourceManager.getInstance("nSpaces").getString("Move2DesktopMessage", Thread.CurrentThread.CurrentUICulture);
            this.btnOK.Text = MyResourceManager.getInstance("nSpaces").getString("OKButton", Thread.CurrentThread.CurrentUICulture);
            this.btnCancel.Text = MyResourceManager.getInstance("nSpaces").getString("CancelButton", Thread.CurrentThread.CurrentUICulture);
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
            // DisplayMember "name" shows each Space by its name field.
            this.cmbSpaces.DisplayMember = "name";
            foreach (Space s in _spaces)
            {
                cmbSpaces.Items.Add(s);
                // When several spaces are marked default, the last one wins; when none is, the
                // check below picks the first.
                if (s.isDefaultOne)
                    cmbSpaces.SelectedItem = s;
            }
            // An empty list leaves nothing selected, so SelectedItem is null when OK is pressed.
            if (cmbSpaces.SelectedIndex < 0 && cmbSpaces.Items.Count > 0)
                cmbSpaces.SelectedIndex = 0;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            Space space = (Space)cmbSpaces.SelectedItem;
            // The dialog closes before the switch and the exit.
            this.Close();
            SpaceUtilities.showDesktop(space);
            Application.Exit();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            this.lblMessage = new Label();
            this.cmbSpaces = new ComboBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // lblMessage
            this.lblMessage.AutoSize = true;
            this.lblMessage.Location = new Point(12, 15);
            this.lblMessage.Name = "lblMessage";
            // cmbSpaces
            this.cmbSpaces.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbSpaces.Location = new Point(15, 40);
            this.cmbSpaces.Name = "cmbSpaces";
            this.cmbSpaces.Size = new Size(265, 22);
            this.cmbSpaces.TabIndex = 0;
            // btnOK
            this.btnOK.Location = new Point(100, 75);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(85, 25);
            this.btnOK.TabIndex = 1;
            this.btnOK.Click += new EventHandler(btnOK_Click);
            // btnCancel
            this.btnCancel.Location = new Point(195, 75);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(85, 25);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Click += new EventHandler(btnCancel_Click);
            // Move2DesktopForm
            this.ClientSize = new Size(294, 112);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.cmbSpaces);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Move2DesktopForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
