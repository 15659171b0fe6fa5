/*
 * Builds the tray icon and its context menu, and routes each menu action. A Spaces submenu lists
 * every space except the current desktop, and it is rebuilt whenever space settings are saved. The
 * switcher, space-settings, options and lock-password forms are held in fields so that only one of
 * each is open at a time; each form's Closed handler clears its field. Saving settings reloads the
 * shared Setting or Spaces object and then raises SettingDataSaved or SpaceSettingDataSaved.
 * Locking swaps the icon and sets Program.AppIsLocked; while locked, a right-click opens a
 * PasswordForm whose confirmation unlocks.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.Diagnostics;
using nSpaces.Utilities;
using BS_Hotkey_Hook_Service;
using nSpaces.Properties;
using Onyeyiri;
using System.Text;

namespace nSpaces {
	public class MyNotifyIcon {
		private SpaceSwitcherForm _swf;
		private SpaceSettingsForm _ssf;
		private SettingsForm _sf;
		
		private NotifyIcon _nIcon;
		private ToolStripMenuItem _tsmSpace = null;
		private ToolStripItem _mnuLockItem;
		
		private PasswordForm _pf;//the form when you lock the app
		private PasswordForm _pwdf;//the form when you want to enter into a space with a password
		private bool _isSpacePasswordCorrect = false;//flag when you enter a space and its password is correct
		
		/// <summary>
		/// The constructor overwrites these defaults with its arguments, so the instances actually
		/// used are the ones passed in.
		/// </summary>
		private Setting _setting = Setting.getInstance();
		private Spaces _spaces = Spaces.getInstance();
		
		public MyNotifyIcon(Setting s, Spaces ss) {
			_setting = s;
			_spaces = ss;
			
			InitializeComponent();
			
			// The lock entry only shows when a password is configured; the right-click handler
			// re-applies this each time.
			_mnuLockItem.Visible = s.isPasswordNeeded;
		}
		
		private void InitializeComponent() {
			_nIcon = new NotifyIcon();
			ContextMenuStrip menu = new ContextMenuStrip();
			menu.RenderMode = ToolStripRenderMode.System;
			
			_tsmSpace = new ToolStripMenuItem(
			                                  MyResourceManager.getInstance("nSpaces").getString("menuSpaces",
			                                  Thread.CurrentThread.CurrentUICulture), Resources._4dots16);
			initSpacesMenu();
			
			menu.Items.AddRange(new ToolStripItem[] {
			                    _tsmSpace
			});
			menu.Items.Add(MyResourceManager.getInstance("nSpaces").getString("menuSwitcher", 
			                                                         Thread.CurrentThread.CurrentUICulture),
			               Resources.switch16, MenuSwitcherClicked);
			menu.Items.Add(new ToolStripSeparator());
			menu.Items.Add(MyResourceManager.getInstance("nSpaces").getString("menunSpaces",
			                                                         Thread.CurrentThread.CurrentUICulture), Resources.nSpaces16,
			               MenunSpacesSettingClicked);
			menu.Items.Add(MyResourceManager.getInstance("nSpaces").getString("menuOption",
			                                                         Thread.CurrentThread.CurrentUICulture), Resources.setting16,
			               MenuOptionClicked);
			menu.Items.Add(new ToolStripSeparator());
			menu.Items.Add(MyResourceManager.getInstance("nSpaces").getString("menuHelp",
			                                                         Thread.CurrentThread.CurrentUICulture), null,
			               MenuHelpClicked);
			menu.Items.Add(MyResourceManager.getInstance("nSpaces").getString("menuQuickStartGuide",
			                                                         Thread.CurrentThread.CurrentUICulture), null,
			               MenuQuickStartGuideClicked);
			menu.Items.Add(MyResourceManager.getInstance("nSpaces").getString("menuDonation",
			                                                         Thread.CurrentThread.CurrentUICulture), null,
			               MenuDonationClicked);
			menu.Items.Add(MyResourceManager.getInstance("nSpaces").getString("menuUpdate",
			                                                         Thread.CurrentThread.CurrentUICulture), null,
			               MenuUpdateClicked);
			menu.Items.Add(MyResourceManager.getInstance("nSpaces").getString("AboutFormTitle",
			                                                         Thread.CurrentThread.CurrentUICulture), null,
			               MenuAboutClicked);
			menu.Items.Add(new ToolStripSeparator());
			_mnuLockItem = menu.Items.Add(MyResourceManager.getInstance("nSpaces").getString("menuLock",
			                                                         Thread.CurrentThread.CurrentUICulture), Resources.lock16, MenuLockClicked);
			menu.Items.Add(MyResourceManager.getInstance("nSpaces").getString("menuExit",
			                                                         Thread.CurrentThread.CurrentUICulture), null,
			               MenuExitClicked);
			menu.Font = SystemFonts.MenuFont;
			
			_nIcon.MouseClick += new MouseEventHandler(_nIcon_MouseClick);
			_nIcon.ContextMenuStrip = menu;
			StringBuilder toolTip = new StringBuilder(
				MyResourceManager.getInstance("nSpaces").getString("tipTextApplication", 
			                                              Thread.CurrentThread.CurrentUICulture)).Append(" ");
			toolTip.Append(Application.ProductName).Append("\n");
			toolTip.Append(MyResourceManager.getInstance("nSpaces").getString("tipTextVersion",
			                                                         Thread.CurrentThread.CurrentUICulture)).Append(" ")
				.Append(Application.ProductVersion.Substring(0, Application.ProductVersion.Length - 2)).Append("\n");
			toolTip.Append(MyResourceManager.getInstance("nSpaces").getString("tipTextCurrentSpace",
			                                                         Thread.CurrentThread.CurrentUICulture)).Append(" ")
				.Append(SpaceUtilities.getCurrentSpace(_spaces).tag.name);
			_nIcon.Text = toolTip.ToString();
			_nIcon.Icon = Resources.logo;
		}
		
		/// <summary>
		/// Lets callers rebuild the submenu the same way a space-settings save does.
		/// </summary>
		public void updateSpaceMenu() {
			initSpacesMenu();
		}
		
		private void initSpacesMenu() {
			if (_tsmSpace.DropDownItems.Count > 0) {
				// The scaled thumbnails were made for these items; the spaces keep their own. They
				// are released once the items are out of the submenu, which lays them out as it clears.
				ToolStripItem[] items = new ToolStripItem[_tsmSpace.DropDownItems.Count];
				_tsmSpace.DropDownItems.CopyTo(items, 0);
				_tsmSpace.DropDownItems.Clear();
				foreach (ToolStripItem item in items) {
					if (item.Image != null) item.Image.Dispose();
				}
			}
			
			// The current desktop is skipped by comparing its name with space.name, so the submenu
			// only offers spaces to switch to.
			foreach (Space space in _spaces) {
				if (Desktop.GetCurrent().DesktopName.Equals(space.name) == false) {
					Image img = space.getImage();
					if (img != null) {
						// Scales to a fifth using integer division, e.g. 1280×1024 becomes
						// 256×204; ImageScaling.None below keeps that size in the menu.
						img = new Bitmap(img, new Size(img.Width / 5, img.Height / 5));
					}
					ToolStripMenuItem menu = new ToolStripMenuItem(space.tag.name, img, MenuSpaceClicked);
					menu.ImageScaling = ToolStripItemImageScaling.None;
					// MenuSpaceClicked finds the space again by this Name, not by the displayed
					// tag name.
					menu.Name = space.name;
					_tsmSpace.DropDownItems.Add(menu);
				}
			}
		}

		public void show() {
			_nIcon.Visible = true;
		}

		public void hide() {
			_nIcon.Visible = false;
		}

		/**
		 * change the icon of the tray and make it disabled in appearance
		 */
		public void disabled() {
			_nIcon.Icon = Resources.logo_locked;
		}

		/**
		 * change the icon of the tray and make it enabled in appearance
		 */
		public void enabled() {
			_nIcon.Icon = Resources.logo;
		}

		/**
		 * what happend when you right click on the system tray's icon
		 */
		void _nIcon_MouseClick(object sender, MouseEventArgs e) {
			if (e.Button == MouseButtons.Right) {
				bool isPasswordRequired = _setting.isPasswordNeeded;
				_mnuLockItem.Visible = isPasswordRequired;//special case when you change the entry "isPasswordNeeded" in XML file manually
				if (isPasswordRequired && Program.AppIsLocked) {//to lock the app
					if (_pf != null) {//avoid multiple concurrent instances
						return;
					}
					// _pf_Closed clears the field when this form closes, so a later right-click
					// can open a new one.
					_pf = new PasswordForm(_setting);
					_pf.PasswordConfirmed += _pf_PasswordConfirmed;
					_pf.Closed += _pf_Closed;
					_pf.Show();
				}
			}
		}

		void _pf_Closed() {
			_pf = null;
		}

		/// <summary>
		/// Restores the normal icon and clears the lock flag, undoing MenuLockClicked.
		/// </summary>
		void _pf_PasswordConfirmed(object sender, EventArgs e) {
			enabled();
			Program.AppIsLocked = false;
		}

		void MenuLockClicked(object sender, EventArgs e) {
			disabled();
			Program.AppIsLocked = true;
		}
		
		/* set the new settings for all space */
		public delegate void SpaceSettingDataSavedHandler(Spaces spaces);
		public event SpaceSettingDataSavedHandler SpaceSettingDataSaved;
		
		void MenunSpacesSettingClicked(object sender, EventArgs e) {
			if (_ssf != null) {
				return;
			}
			_ssf = new SpaceSettingsForm();
			_ssf.DataSaved += ssf_DataSaved;
			_ssf.Closed += _ssf_Closed;
			_ssf.Show();
		}

		void _ssf_Closed() {
			_ssf = null;
		}

		/// <summary>
		/// Reloads spaces and rebuilds the submenu before raising the event, so subscribers receive
		/// the refreshed Spaces object.
		/// </summary>
		void ssf_DataSaved() {
			_spaces.init();
			initSpacesMenu();
			
			if (SpaceSettingDataSaved != null) {
				SpaceSettingDataSaved(_spaces);
			}
		}

		/* set the new settings for nSpaces app */
		public delegate void SettingDataSavedHandler(Setting settings);
		public event SettingDataSavedHandler SettingDataSaved;

		void MenuOptionClicked(object sender, EventArgs e) {
			if (_sf != null) {
				return;
			}
			_sf = new SettingsForm();
			_sf.DataSaved += sf_DataSaved;
			_sf.Closed += _sf_Closed;
			_sf.Show();
		}

		void _sf_Closed() {
			_sf = null;
		}

		/// <summary>
		/// Reloads the shared Setting before notifying, so handlers read the saved values.
		/// </summary>
		void sf_DataSaved() {
			_setting.init();
			if (SettingDataSaved != null) {
				SettingDataSaved(_setting);
			}
		}

		void MenuHelpClicked(object sender, EventArgs e) {
			var si = new ProcessStartInfo("http://www.vendor-site.example/support.html");
			si.UseShellExecute = true;
			si.Verb = "open";
			Process.Start(si);
		}
		
		void MenuQuickStartGuideClicked(object sender, EventArgs e) {
			var si = new ProcessStartInfo("http://www.vendor-site.example/blog/category/nspaces-virtual-desktops/nspaces-virtual-desktops-tutorials/");
			si.UseShellExecute = true;
			si.Verb = "open";
			Process.Start(si);
		}
		
		void MenuDonationClicked(object sender, EventArgs e) {
			var si = new ProcessStartInfo("http://www.vendor-site.example/donate.html");
			si.UseShellExecute = true;
			si.Verb = "open";
			Process.Start(si);
		}
		
		void MenuUpdateClicked(object sender, EventArgs e) {
			var si = new ProcessStartInfo("http://www.vendor-site.example/update.php?"
				+"app=nSpaces&version="+Application.ProductVersion.Substring(0, Application.ProductVersion.Length - 2));
			si.UseShellExecute = true;
			si.Verb = "open";
			Process.Start(si);
		}

		void MenuAboutClicked(object sender, EventArgs e) {
			var af = new AboutForm();
			af.Show();
		}
		
		void MenuSwitcherClicked(object sender, EventArgs e) {
			if (_swf != null) {//avoid multiple concurrent instances
				return;
			}
			_swf = new SpaceSwitcherForm(_spaces, _setting);
			_swf.Closed += _swf_Closed;
			_swf.Show();
		}

		void _swf_Closed() {
			_swf = null;
		}
		
		/// <summary>
		/// Shows the chosen space, asking for its password first if it has one. ShowDialog blocks
		/// until the form closes, and _pwdf_PasswordConfirmed sets the flag in the meantime. The
		/// flag is reset to false beforehand so that an earlier success doesn't carry over. A space
		/// without a password goes straight to showDesktop.
		/// </summary>
		void MenuSpaceClicked(object sender, EventArgs e) {
			//find the space in Spaces
			var tsmSpace = (ToolStripMenuItem)sender;
			String name = tsmSpace.Name;
			Space space = null;
			foreach (Space s in _spaces) {
				if (s.name.Equals(name)) {
					space = s;
					break;
				}
			}
			bool isCheckPasswordPerformed = false;
			if (space.password.Length > 0) {//space has a password, let's ask password
				isCheckPasswordPerformed = true;
				_isSpacePasswordCorrect = false;
				using (_pwdf = new PasswordForm(space)) {
					_pwdf.PasswordConfirmed += _pwdf_PasswordConfirmed;
					_pwdf.Closed += _pwdf_Closed;
					_pwdf.ShowDialog();
				}
			}
			if (_isSpacePasswordCorrect == false && isCheckPasswordPerformed) {//because check password is performed and it's false
				return;
			}
			SpaceUtilities.showDesktop(space);
		}

		void _pwdf_Closed() {
			_pwdf = null;
		}

		void _pwdf_PasswordConfirmed(object sender, EventArgs e) {
			_isSpacePasswordCorrect = true;
		}
		
		void MenuExitClicked(object sender, EventArgs e) {
			//exiting while the user is in another space than the Default - we'll ask him where to move his windows
			if (Desktop.GetCurrent().DesktopName.Equals(Desktop.Default.DesktopName) == false) {
				// Exiting is left to this modal form; the handler returns without calling
				// Application.Exit.
				var mwf = new Move2DesktopForm(_spaces);
				mwf.ShowDialog();
				return;
			}
			Application.Exit();
		}

		/// <summary>
		/// Closes any open child forms and hides the icon; the icon is hidden, and it and its menu
		/// disposed, before the reference is dropped.
		/// </summary>
		public void release() {
			if (_swf != null) {
				_swf.Close();
				_swf = null;
			}
			if (_ssf != null) {
				_ssf.Close();
				_ssf = null;
			}
			if (_sf != null) {
				_sf.Close();
				_sf = null;
			}
			if (_pf != null) {
				_pf.Close();
				_pf = null;
			}
			
			// After this the instance can't be shown or rebuilt again, since _spaces and _nIcon
			// are null.
			_spaces = null;
			_mnuLockItem = null;
			
			_nIcon.Visible = false;
			_nIcon.ContextMenuStrip.Dispose();
			_nIcon.Dispose();
			_nIcon = null;
		}
	}
}
