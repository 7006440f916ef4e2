/*
 * Shows a single tool window that previews an object's HTML, supplied by a LanviRaPreviewProvider.
 * GetPreviewWindow reuses the registered window when one exists and only swaps its provider.
 * Refreshes are started by provider change events, which a one-second timer debounces, and by
 * saving the document whose key matches the provider's object. Each refresh shows a loading page,
 * runs the provider's RefreshContents on a BackgroundWorker, and on completion stores PreviewHtml
 * or an error page in m_html. Before display, {{SIZE_CSS}} is replaced with CSS for the width
 * chosen in the combo box, which also sets the browser control's width.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Common.Helpers.IO;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI.Controls;
using Artech.FrameworkDE;
using System.IO.Compression;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Common.Properties;
using LanviRa.Utils.UI;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Common.Helpers;

namespace SELDAZO.Packages.Editors.UI
{
	[System.Runtime.InteropServices.Guid("4A16FAAD-0772-4A7E-8BD6-FC7351064D7C")]
	public partial class LanviRaPreviewWindow : AbstractToolWindow
	{
		/// <summary>
		/// May be null, and every use checks for that first.
		/// </summary>
		private LanviRaPreviewProvider m_provider;

		/// <summary>
		/// Raw page before the size CSS is substituted, so it can be re-rendered whenever the width
		/// selection changes.
		/// </summary>
		public string m_html;
		public static readonly Guid guid = typeof(LanviRaPreviewWindow).GUID;
		readonly string m_noPreviewAvailable;
		readonly string m_loadingPreview;
		readonly string m_previewCannotBeLoaded;

		readonly LanviRa.Utils.UI.Controls.WebBrowser browser;

		public static LanviRaPreviewWindow GetPreviewWindow(LanviRaPreviewProvider provider)
		{
			// The lookup is keyed by the class GUID, so a later call retargets the existing window
			// instead of opening another.
			if (!UIServices.ToolWindows.TryGet(guid, out var window))
			{
				window = new LanviRaPreviewWindow(provider);
				UIServices.ToolWindows.AddMdiToolWindow(window, true);
			}
			else
				(window as LanviRaPreviewWindow).ChangeProvider(provider);

			UIServices.ToolWindows.FocusToolWindow(guid);
			UIServices.ToolWindows.ShowToolWindow(guid);

			return window as LanviRaPreviewWindow;
		}

		public override string ToolName
		{
			get
			{
				return Resources.LanviRaPreviewWindowTitle;
			}
			set
			{
				base.ToolName = value;
			}
		}

		public override Icon Icon
		{
			get
			{
				return LanviRa.Resources.UI.Icons.LanviRa;
			}
			set
			{
				base.Icon = value;
			}
		}

        private void ChangeProvider(LanviRaPreviewProvider provider)
        {
            // Detaching first stops the old provider's change events from refreshing the new
            // preview. The refresh runs before the new subscription is made.
            UnsubscribeFromProvider();
            m_provider = provider;
			RefreshContents();
			SubscribeToProvider();
        }

        private LanviRaPreviewWindow(LanviRaPreviewProvider provider)
		{
			m_noPreviewAvailable = GetNoPreviewAvailableSource();
			m_loadingPreview = GetLoadingPreviewSource();
			m_previewCannotBeLoaded = GetPrevewCannotBeLoaded();
			m_html = m_noPreviewAvailable;

			// The browser has to exist before InitializeComboBox, because setting SelectedIndex
			// raises SelectedIndexChanged, and that handler sizes browser.Control.
			InitializeComponent();

			panel2.BackgroundImage = Resources.DisabledBackground;
			panel2.BackgroundImageLayout = ImageLayout.Tile;
			progressBar.Visible = false;
			browser = new LanviRa.Utils.UI.Controls.WebBrowser(panel2);
			DeveloperToolsCtl.Visible = false;

			browser.Control.Anchor = AnchorStyles.Top | AnchorStyles.Left;
			browser.Control.AllowDrop = false;
			browser.Control.Left = 0;
			browser.Control.Top = 0;
			AutoScroll = true;

			UIServices.DocumentManager.AfterSaveDocument += AfterSaveDocument;
			
			InitializeComboBox();
			AdjustComboboxSize();
			ChangeProvider(provider);
		}

        protected override void OnResize(EventArgs e)
        {
			base.OnResize(e);
			// OnResize can fire inside InitializeComponent, before browser has been assigned.
			if (browser != null)
			{
				browser.Control.Height = Height - 29;
			}
		}

        string GetNoPreviewAvailableSource()
		{
			// Replaces the "URL" placeholder in the page with the wiki link for selecting an
			// object. File.ReadAllText throws if the file is missing, which makes construction
			// fail.
			return System.IO.File.ReadAllText(PathHelper.StartupPath + "Packages\\LanviRa\\preview\\" + "nopreview.html")
				.Replace("URL", LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(LanviRaPatternsConstants.WikiLinks.SELECT_AN_OBJECT_TO_PREVIEW_PAGEID));
		}

		string GetPrevewCannotBeLoaded()
		{
			return System.IO.File.ReadAllText(PathHelper.StartupPath + "Packages\\LanviRa\\preview\\" + "previewcannotbeloaded.html");
		}

		string GetLoadingPreviewSource()
		{
			return System.IO.File.ReadAllText(PathHelper.StartupPath + "Packages\\LanviRa\\preview\\" + "loadingpreview.html");
		}

        public override void OnClose()
        {
			// Stops and disposes the timer so that a pending tick cannot refresh after the browser
			// is closed.
			if (m_changeTimer != null)
			{
				m_changeTimer.Stop();
				m_changeTimer.Dispose();
				m_changeTimer = null;
			}
			browser.Close();
            base.OnClose();
			LanviRaPreviewWindow_FormClosing();
		}
		#region Events

		private void InstanceChanged()
		{		
			StartRefreshTimer();
		}

		private void StartRefreshTimer()
		{
			if (m_changeTimer == null)
			{
				m_changeTimer = new Timer();
				m_changeTimer.Interval = 1000;
				m_changeTimer.Tick += M_changeTimer_Tick;
			}

			m_changeTimer.Enabled = true;
			// Stop followed by Start restarts the one-second countdown. Changes at 0, 400 and 900
			// ms therefore give one refresh, at about 1900 ms.
			m_changeTimer.Stop();
			m_changeTimer.Start();
		}

		private void M_changeTimer_Tick(object sender, EventArgs e)
		{
			// Disables the timer so that each countdown produces a single refresh.
			m_changeTimer.Enabled = false;
			RefreshContents();
		}

		private Timer m_changeTimer;

		private void LanviRaPreviewWindow_FormClosing()
		{
			UIServices.DocumentManager.AfterSaveDocument -= AfterSaveDocument;
			UnsubscribeFromProvider();
		}

		private void UnsubscribeFromProvider()
		{
			if (m_provider != null)
				m_provider.OnInstanceChanged -= InstanceChanged;
		}

		private void SubscribeToProvider()
		{
			if (m_provider != null)
				m_provider.OnInstanceChanged += InstanceChanged;
		}

		public void AfterSaveDocument(object sender, DocumentEventArgs e)
		{
			// Refreshes at once, without the timer, but only for the object this provider
			// previews.
			if (m_provider != null && e.Document.Object.Key == m_provider.GetObjectKey())
				RefreshContents();
		}

		#endregion


		#region general methods

		private void InitializeComboBox()
		{
			// Index 3 is the full-width option.
			sizeCombobox.SelectedIndex = 3;
		}

		internal void SetHtml(string html)
		{
			if (html != null)
				browser.SetHtml(html);
		}
		#endregion
		#region  MyRegion

		private void SizeCombobox_SelectedIndexChanged(object sender, EventArgs e)
		{
			AdjustComboboxSize();
		}

		/// <summary>
		/// Widths by index: 0 gives 480, 1 gives 768, 2 gives 992, and 3 gives the window width
		/// with a floor of 1201. For example, a 900-pixel window still gets 1201 and scrolls,
		/// because AutoScroll is on.
		/// </summary>
		private void AdjustComboboxSize()
		{
			switch (sizeCombobox.SelectedIndex)
			{
				case 0:
					browser.Control.Width = 480;
					break;
				case 1:
					browser.Control.Width = 768;
					break;
				case 2:
					browser.Control.Width = 992;
					break;
				case 3:
					if (Width < 1201)
					{
						browser.Control.Width = 1201;
					}
					else
					{
						browser.Control.Width = Width;
					}
					break;
			}
			var busyHtml = UpdateHTMLForSize(m_html);
			SetHtml(busyHtml);

		}
		#endregion

		private void RefreshContents()
        {
			Cursor.Current = Cursors.WaitCursor;
            progressBar.Visible = true;

            SetHtml(m_loadingPreview);

			// Each call uses a new worker, so overlapping refreshes can both complete, and the one
			// that finishes last sets m_html.
			BackgroundWorker worker = new BackgroundWorker();
			worker.DoWork += RefreshContents_DoWork;
			worker.RunWorkerCompleted += RefreshContents_RunWorkerCompleted;
			worker.RunWorkerAsync();
		}

		public void RefreshContents_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs off the UI thread, and an exception here is delivered to the completion handler
            // as e.Error.
            if (m_provider != null)
                m_provider.RefreshContents();
        }

		public void RefreshContents_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Cursor.Current = Cursors.Default;
            progressBar.Visible = false;

			try
            {
                // With no provider, m_html keeps its previous content.
                if (m_provider != null)
				{
					// An exception in the worker is logged as thrown there and ends on the error
					// page, as does an exception or a null preview here, with OBJECTXXX replaced
					// by the object reference.
					if (e.Error != null)
					{
						ErrorHandler.ExceptionToAllLogs(e.Error, Context.Model);
						m_html = null;
					}
					else
						m_html = m_provider.PreviewHtml;
					if (m_html == null)
						m_html = m_previewCannotBeLoaded.Replace("OBJECTXXX", m_provider.GetCouldNotLoadPreviewErrorMessageReference());
				}
			}
			catch (Exception ex)
			{
				ErrorHandler.ExceptionToAllLogs(ex, Context.Model);
				m_html = m_previewCannotBeLoaded.Replace("OBJECTXXX", m_provider.GetCouldNotLoadPreviewErrorMessageReference());
			}

            // Re-fits the browser to the current window size before the new page is shown.
            browser.Control.Height = Height - 29;
			AdjustComboboxSize();
			var busyHtml = UpdateHTMLForSize(m_html);
			SetHtml(busyHtml);
		}

		private string UpdateHTMLForSize(string html)
		{
			// With null input it returns null, so SetHtml leaves the current page in place.
			if (html != null)
			{
				// These defaults apply when no item is selected (index -1): 100% width with a
				// 480px minimum.
				var width = "100%";
				var minWidth = "480px";

				switch (sizeCombobox.SelectedIndex)
				{
					case 0:
						width = "480px";
						minWidth = width;
						break;
					case 1:
						width = "768px";
						minWidth = width;
						break;
					case 2:
						width = "992px";
						minWidth = width;
						break;
					case 3:
						width = "100%";
						minWidth = "1201px";
						break;
				}
				// For index 1, this gives "width: 768px; min-width: 768px", centred on a grey
				// body.
				return html.Replace("{{SIZE_CSS}}", "[data-abstract-form] {width: " + width + "; min-width: " + minWidth + ";margin: 0 auto;  background: #fff; } body{background-color:#bbb;}");
			}
			else
				return null;
		}

        private void DeveloperToolsCtl_Click(object sender, EventArgs e)
        {
			browser?.OpenDeveloperTools();
        }
	}
}
