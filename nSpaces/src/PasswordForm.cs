/*
 * Builds a password dialog that takes the expected password from a Setting or a Space. It compares
 * the user's entry with it and raises PasswordConfirmed on a match. isConfirmed wraps this in a
 * modal dialog for a space and returns whether it was confirmed.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using BS_Hotkey_Hook_Service;

namespace nSpaces
{
    /// <summary>
    /// Asks for the password of the settings (to unlock the program) or of a space (to enter
    /// it). A right one raises PasswordConfirmed and closes the form; a wrong one keeps it open.
    /// </summary>
    public class PasswordForm : Form
    {
        public delegate void ClosedHandler();
        /// <summary>
        /// The new Closed event hides Form.Closed and is raised from the FormClosed handler.
        /// </summary>
        public new event ClosedHandler Closed;

        public delegate void PasswordConfirmedHandler(object sender, EventArgs e);
        public event PasswordConfirmedHandler PasswordConfirmed;

        private string _password;
        private Label lblPassword;
        private Label lblMessage;
        private TextBox txtPass;
        private Button btnOK;
        private Button btnCancel;

        public PasswordForm()
        {
            InitializeComponent();
            this.FormClosed += new FormClosedEventHandler(PasswordForm_FormClosed);
            this.Font = SystemFonts.DialogFont;
            this.Text = MyResourceManager.getInstance("nSpaces").getString("PasswordFormTitle", Thread.CurrentThread.CurrentUICulture);
            this.lblPassword.Text = MyResourceManager.getInstance("nSpaces").getString("Password", Thread.CurrentThread.CurrentUICulture) + ":";
            this.btnOK.Text = MyResourceManager.getInstance("nSpaces").getString("OKButton", Thread.CurrentThread.CurrentUICulture);
            this.btnCancel.Text = MyResourceManager.getInstance("nSpaces").getString("CancelButton", Thread.CurrentThread.CurrentUICulture);
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
        }

        public PasswordForm(Setting setting)
            : this()
        {
            _password = setting.Password;
        }

        public PasswordForm(Space space)
            : this()
        {
            _password = space.password;
        }

        /// <summary>
        /// Whether the space may be entered: it has no password, or the user gives it.
        /// </summary>
        public static bool isConfirmed(Space space)
        {
            // A space whose password is empty is entered without showing any dialog.
            if (space.password.Length == 0)
                return true;
            bool confirmed = false;
            PasswordForm form = new PasswordForm(space);
            // ShowDialog blocks until the form closes, so confirmed is true only if a correct
            // entry raised the event first.
            form.PasswordConfirmed += delegate(object sender, EventArgs e) { confirmed = true; };
            form.ShowDialog();
            return confirmed;
        }

        private void PasswordForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (this.Closed != null)
                this.Closed();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // An empty entry is never accepted, even when the stored password is empty, and the
            // comparison is exact and case-sensitive.
            if (txtPass.Text.Length > 0 && txtPass.Text.Equals(_password))
            {
                if (this.PasswordConfirmed != null)
                    this.PasswordConfirmed(this, EventArgs.Empty);
                this.Close();
                return;
            }
            // After a wrong entry the form stays open, shows the message and selects the text so
            // it can be retyped.
            lblMessage.Text = MyResourceManager.getInstance("nSpaces").getString("WrongPassword", Thread.CurrentThread.CurrentUICulture);
            txtPass.SelectAll();
            txtPass.Focus();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            this.lblPassword = new Label();
            this.lblMessage = new Label();
            this.txtPass = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // lblPassword
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new Point(12, 18);
            this.lblPassword.Name = "lblPassword";
            // txtPass
            this.txtPass.Location = new Point(90, 15);
            this.txtPass.Name = "txtPass";
            this.txtPass.PasswordChar = '*';
            this.txtPass.Size = new Size(190, 22);
            this.txtPass.TabIndex = 0;
            // lblMessage
            this.lblMessage.AutoSize = true;
            this.lblMessage.ForeColor = Color.Firebrick;
            this.lblMessage.Location = new Point(12, 48);
            this.lblMessage.Name = "lblMessage";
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
            // PasswordForm
            this.ClientSize = new Size(294, 112);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.txtPass);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PasswordForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
