/*
 * Builds an About dialog whose title and button text come from the nSpaces resources for the UI
 * culture, and whose name and version come from the application's product info.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace nSpaces
{
    /// <summary>
    /// Shows the product's name and version.
    /// </summary>
    public class AboutForm : Form
    {
        private Label lblProduct;
        private Label lblVersion;
        private Button btnOK;

        public AboutForm()
        {
            InitializeComponent();
            this.Font = SystemFonts.DialogFont;
            this.Icon = Properties.Resources.logo;
            this.Text = MyResourceManager.getInstance("nSpaces").getString("AboutFormTitle", Thread.CurrentThread.CurrentUICulture);
            this.lblProduct.Text = Application.ProductName;
            // The version line is the localised "tipTextVersion" text, a space, then
            // Application.ProductVersion.
            this.lblVersion.Text = MyResourceManager.getInstance("nSpaces").getString("tipTextVersion", Thread.CurrentThread.CurrentUICulture)
                + " " + Application.ProductVersion;
            this.btnOK.Text = MyResourceManager.getInstance("nSpaces").getString("OKButton", Thread.CurrentThread.CurrentUICulture);
            // OK serves as both accept and cancel button, so Enter and Esc both close the dialog.
            this.AcceptButton = btnOK;
            this.CancelButton = btnOK;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            this.lblProduct = new Label();
            this.lblVersion = new Label();
            this.btnOK = new Button();
            this.SuspendLayout();
            // lblProduct
            this.lblProduct.AutoSize = true;
            this.lblProduct.Font = new Font("Tahoma", 14F, FontStyle.Bold);
            this.lblProduct.Location = new Point(20, 20);
            this.lblProduct.Name = "lblProduct";
            // lblVersion
            this.lblVersion.AutoSize = true;
            this.lblVersion.Location = new Point(22, 60);
            this.lblVersion.Name = "lblVersion";
            // btnOK
            this.btnOK.Location = new Point(180, 95);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(85, 25);
            this.btnOK.Click += new EventHandler(btnOK_Click);
            // AboutForm
            this.ClientSize = new Size(280, 132);
            this.Controls.Add(this.lblProduct);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
