/*
 * Shows one selected space as a borderless preview that fills the working area, drawn as a
 * single-cell SpaceLayout, and pulls the window to the foreground once it loads. Releasing Shift
 * or Control ends the preview. If the space is already the current desktop, the form only closes.
 * Otherwise a password dialog gates locked spaces before the form closes and
 * SpaceUtilities.showDesktop switches to that space. change swaps the space and rebuilds the
 * layout, and owners learn of the close through the Closed event.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using nSpaces.Utilities;
using BS_Hotkey_Hook_Service;
namespace nSpaces {
    public class PreviewSpaceForm : Form {
        public delegate void ClosedHandler();
        /// <summary>
        /// Hides Form.Closed with new, so only subscribers holding a PreviewSpaceForm reference get
        /// this parameterless event, which is raised from the FormClosed handler.
        /// </summary>
        public new event ClosedHandler Closed;
        private IContainer components = null;
        private Label lblQuickPreview;
        public PreviewSpaceForm() {
            InitializeComponent();           
            // _setting is already assigned here because field initializers run before the
            // constructor body.
            this._setting.init();
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Font = SystemFonts.DefaultFont;
            this.Top = SystemInformation.WorkingArea.Top;
            this.Left = SystemInformation.WorkingArea.Left;
            this.Width = SystemInformation.WorkingArea.Width;
            this.Height = SystemInformation.WorkingArea.Height;
            this.StartPosition = FormStartPosition.CenterScreen;            
            // Centres a label assumed to be about 100 pixels wide; with a 1920-pixel-wide form the
            // label starts at (1920 - 100) / 2 = 910.
            this.lblQuickPreview.Left = (this.Width - 100) / 2;
            this.lblQuickPreview.Top = 5;
            this.lblQuickPreview.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.lblQuickPreview.Text = MyResourceManager.getInstance("nSpaces").getString("PreviewSpaceFormTitle", Thread.CurrentThread.CurrentUICulture);
            //init this form layout
            BackColor = System.Drawing.Color.FromArgb(60,60,60);
            this.Load += new EventHandler(PreviewSpaceForm_Load);
            this.FormClosed += new FormClosedEventHandler(PreviewSpaceForm_FormClosed);            
            // KeyPreview lets the form see the Shift or Control release even when a thumbnail
            // control inside it has focus.
            this.KeyPreview = true;
            this.KeyUp += new KeyEventHandler(PreviewSpaceForm_KeyUp);
        }
        void PreviewSpaceForm_FormClosed(object sender, FormClosedEventArgs e) {
            
            if (Closed != null)
                Closed();
        }
        void PreviewSpaceForm_Load(object sender, EventArgs e) {
            initSpaceLayout();
            IntPtr fgHWnd = nSpaces.Utilities.WinAPIUtilities.GetForegroundWindow();
            // Windows restricts SetForegroundWindow. When another thread owns the foreground
            // window, its input is attached to this thread for the call and detached straight
            // afterwards.
            if (this.Handle != fgHWnd) {
                uint foreThread = nSpaces.Utilities.WinAPIUtilities.GetWindowThreadProcessId(fgHWnd, IntPtr.Zero);
                uint curThread = nSpaces.Utilities.WinAPIUtilities.GetWindowThreadProcessId(this.Handle, IntPtr.Zero);
                if (foreThread != curThread) {
                    nSpaces.Utilities.WinAPIUtilities.AttachThreadInput(foreThread, curThread, true);
                    nSpaces.Utilities.WinAPIUtilities.SetForegroundWindow(this.Handle);
                    nSpaces.Utilities.WinAPIUtilities.AttachThreadInput(foreThread, curThread, false);
                } else {
                    nSpaces.Utilities.WinAPIUtilities.SetForegroundWindow(this.Handle);
                }
            }         
        }
        /// <summary>
        /// Relies on _selectedSpace having been set through the Space constructor or change before
        /// any key is released.
        /// </summary>
        void PreviewSpaceForm_KeyUp(object sender, KeyEventArgs e) {
            //when user release 'shift' key, close the app and switch to the space
            if (e.KeyCode == Keys.ShiftKey || e.KeyCode == Keys.ControlKey) {
                ///there is no need to switch spaces when the selected space is current space.
                if (this._selectedSpace.name.Equals(Onyeyiri.Desktop.GetCurrent().DesktopName)) {
                    this.Close();
                    return;
                }
                // ShowDialog blocks until the password form closes, and _pwdf_PasswordConfirmed
                // may set _isSpacePasswordCorrect during that time.
                bool passwordExists = false;
                if (this._selectedSpace.password.Length > 0) {
                    passwordExists = true;
                    this._pwdf = new PasswordForm(this._selectedSpace);
                    this._pwdf.PasswordConfirmed += new PasswordForm.PasswordConfirmedHandler(_pwdf_PasswordConfirmed);
                    this._pwdf.Closed += new PasswordForm.ClosedHandler(_pwdf_Closed);
                    this._pwdf.ShowDialog();                    
                }
                // A locked space whose password was not confirmed leaves the preview open. A space
                // without a password always goes on to switch.
                if (!this._isSpacePasswordCorrect) {
                    if (passwordExists) {
                        return;                     
                    }
                }
                // The form closes, raising Closed, before the desktop switch begins.
                this.Close();
                Utilities.SpaceUtilities.showDesktop(this._selectedSpace);                
            }
        }

        private void _pwdf_Closed() {
            // Drops the dialog reference once it has closed.
            this._pwdf = null;
        }

        private void _pwdf_PasswordConfirmed(object sender, EventArgs e) {
            // Only this handler sets the flag that the key-release handler checks after ShowDialog
            // returns.
            this._isSpacePasswordCorrect = true;
        }
        
        
        /// <summary>
        /// Show preview panel.
        /// </summary>
        /// <param name="current"></param>
        public PreviewSpaceForm(Space current):this() {
            // The parameterless constructor runs first, so all form setup is done before the space
            // is stored; the layout itself is built later, in Load.
            this._selectedSpace = current;            
        }
        public void change(Space current) {
            this._selectedSpace = current;
            // Rebuilds the whole single-cell layout for the new space.
            initSpaceLayout();
        }
        PasswordForm _pwdf = null;
        bool _isSpacePasswordCorrect = false;
        private Setting _setting = Setting.getInstance();        
        private SpaceLayout _sl = null;
        /// <summary>
        /// Builds a single-cell layout; the image slot stays null when the space has no wallpaper
        /// or its file is gone, and Image.FromFile throws if the file is unreadable. The file is
        /// released once it is copied.
        /// </summary>
        private void initSpaceLayout() {
            string[] names = new string[] { this._selectedSpace.name };
            string[] tagIndexes = new string[] { this._selectedSpace.tag.name };            
            Image[] images;
            // Both checks must hold to load an image: a non-empty path and an existing file.
            if (this._selectedSpace.wallpaper.Length !=0 && System.IO.File.Exists(this._selectedSpace.wallpaper))
                using (Image source = Image.FromFile(this._selectedSpace.wallpaper))
                    images = new Image[] { new Bitmap(source) };
            else 
                images = new Image[1];
            // A non-empty password marks the cell as locked.
            bool[] isLocked = new bool[] { this._selectedSpace.password.Length > 0 };            
            this._sl = new SpaceLayout(1, 1, names, tagIndexes, images, isLocked);

            this._sl.ThumbnailTop = 20;
            this._sl.ThumbnailLeft = 20;
            // Leaves a 20-pixel margin on each side, so a 1920×1040 form gives a 1880×1000
            // thumbnail.
            this._sl.ThumbnailWidth = this.Width - this._sl.ThumbnailLeft * 2;
            this._sl.ThumbnailHeight = this.Height - this._sl.ThumbnailTop * 2;
            int left = this.lblQuickPreview.Left;
            // Passes the title label's left edge as an offset and wires in the empty box handlers
            // below.
            Utilities.WindowUtilities.setSpaceLayout(this._sl, this, new SpaceLayout.KeyUpEventHandler(box_KeyUp),
                new SpaceLayout.ClickEventHandler(box_Click), new SpaceLayout.DragDropEventHandler(box_DragDrop), left, 1, false);
        }
        /// <summary>
        /// These handlers do nothing, so key releases, clicks and drops on the thumbnail have no
        /// effect of their own; keys still reach the form's KeyUp through KeyPreview.
        /// </summary>
        void box_KeyUp(object sender, KeyEventArgs args) {
            
        }
        void box_Click(object sender, EventArgs args){
        }
        void box_DragDrop(object sender, DragEventArgs args){
        }
        private Space _selectedSpace = null;

        protected override void Dispose(bool disposing) {
            // Disposes the designer container only on an explicit dispose, not during
            // finalization.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.lblQuickPreview = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblQuickPreview
            // 
            this.lblQuickPreview.AutoSize = true;
            this.lblQuickPreview.ForeColor = System.Drawing.SystemColors.InfoText;
            this.lblQuickPreview.Location = new System.Drawing.Point(3, 1);
            this.lblQuickPreview.Name = "lblQuickPreview";
            this.lblQuickPreview.Size = new System.Drawing.Size(77, 12);
            this.lblQuickPreview.TabIndex = 0;
            this.lblQuickPreview.Text = "QuickPreview";
            // 
            // PreviewSpaceForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 264);
            this.Controls.Add(this.lblQuickPreview);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "PreviewSpaceForm";
            this.ShowInTaskbar = false;
            this.Text = "PreviewSpaceForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
   
    }
}
