/*
 * Shows a dialog where the user picks theme colors and an application logo, with a live preview in
 * an embedded browser. On load it fills the scheme combo, reads the stored colors and builds a
 * grid with one row per theme color. After that, each edit, selection change, scheme switch or
 * logo pick calls UpdateUIAfterColorChange, which reads the grid back into a fresh map and
 * rebuilds the preview. The preview is the theme's template file with the default scheme's colors
 * swapped for the chosen ones, tagged images recolored, a dashed border on elements tied to the
 * selected row, and the logo inlined. Callers read SelectedColors, SelectedColorScheme and the
 * logo properties after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.InteractionWizard;
using Jalnora.SELDAZO.Common.ThemesManagment;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Packages.Common.UI.InteractionWizard
{
	public class ThemeColorPicker : Form
	{
		public InteractionVariant Variant { get; private set; }
		/// <summary>
		/// Maps each color id to its HTML color string. It is null until Load and is replaced as a
		/// whole on a scheme change.
		/// </summary>
		public Dictionary<string, string> SelectedColors { get; private set; }

		public Image ApplicationLogo { get; private set; }
		/// <summary>
		/// Set to true only when btn_Choose_Click loads a picked file; the constructor starts it
		/// false.
		/// </summary>
		public bool ApplicationLogoChanged { get; private set; }
		/// <summary>
		/// Holds the picked file name up to its first dot, so "my.logo.png" gives "my".
		/// </summary>
		public string ApplicationLogoName { get; private set; }

		public string SelectedColorScheme { get; private set; }

		/// <summary>
		/// False while the grid is being rebuilt, so selection events raised by adding rows don't
		/// build the preview from a partly filled grid.
		/// </summary>
		private bool colorsLoaded;

		public ThemeColorPicker(InteractionVariant variant)
		{
			this.Variant = variant;			

			InitializeComponent();
			// InitializeImage reads Variant, so it has to run after Variant is assigned.
			this.InitializeImage();
			this.ApplicationLogoChanged = false;
			this.ApplicationLogoName = null;
			//Fix datagridview crashing when changing color after selecting a new row
			colorSelector.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			//Events need to be assigned from code to avoid unintended trigger when importing resources from GX xml
			colorSelector.SelectionChanged += colorSelector_SelectionChanged;
			colorSelector.CellValueChanged += colorSelector_CellValueChanged;
		}

		private void InitializeImage()
		{
			// The logo from the model properties wins; the preview template's logo is only the
			// fallback.
			var logoFromModelProperty = ModelThemeProperties.GetApplicationLogo(UIServices.KB.CurrentModel)?.DefaultImageReference?.Image.GetImage().Image as Image;
			if (logoFromModelProperty != null)
			{
				ApplicationLogo = logoFromModelProperty;
			}
			else
			{
				//If no logo in model properties, get from preview template
				var previewHtml = File.ReadAllText(System.IO.Path.Combine(Constants.ToolsDirectory, ThemesCache.GetTheme(Variant.ThemeObjectName).PreviewPath));
				var previewTemplateXml = new XmlDocument();
				// With no resolver, external entities and DTDs in the template are not fetched.
				// The template must still be well-formed XML, or LoadXml throws.
				previewTemplateXml.XmlResolver = null;
				previewTemplateXml.LoadXml(previewHtml);
				var previewLogoNode = previewTemplateXml.SelectSingleNode("//img[@id='productLogo']");

				if (previewLogoNode != null)
				{
					ApplicationLogo = GetImageFromImgTagInPreview(previewLogoNode);
				}
			}
			UpdateLogoPreview();
		}

		private void UpdateLogoPreview()
		{
			if (ApplicationLogo != null)
				logoPreview.Image = ApplicationLogo;
		}

		private Image GetImageFromImgTagInPreview(XmlNode logo)
		{
			// Only inline PNG data URIs are decoded; any other src returns null and leaves the
			// logo unset.
			var base64Image = logo.Attributes["src"].Value;
			string header = "data:image/png;base64,";
			if (base64Image.IndexOf(header, StringComparison.InvariantCulture) == 0)
			{
				//We can skip header
				using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(base64Image.Substring(22))))
				{
					// Image.FromStream needs its stream for the image's whole lifetime, so the
					// clone keeps a usable copy after the stream is disposed.
					return Image.FromStream(ms).Clone() as Image;
				}
			}

			return null;
		}

		private void colorSelector_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			var c = colorSelector.Rows[e.RowIndex];
			// Fires for user edits in the Color column, which keeps the map in step with the typed
			// text.
			this.SelectedColors[(string)c.Cells[this.ColorIdColumn.Name].Value] = (string)c.Cells[ColorColumn.Name].Value;
			this.UpdateUIAfterColorChange();
		}

		private void colorSelector_SelectionChanged(object sender, EventArgs e)
		{
			if (colorSelector.SelectedRows.Count > 0)
			{
				var currentRow = colorSelector.SelectedRows[0];
				// Paints the selected row's sample cell in its own color, since the selection
				// highlight would otherwise cover it.
				currentRow.Cells[ColorSampleColumn.Name].Style.SelectionBackColor = ColorTranslator.FromHtml((string)currentRow.Cells[ColorColumn.Name].Value);
			}
			this.UpdateUIAfterColorChange();
		}

		private void ThemeColorPicker_Load(object sender, EventArgs e)
		{
			// Setting the combo selection here raises cb_ColorScheme_SelectedIndexChanged, which
			// fills the grid from the scheme. The stored colors read next then replace that map,
			// and the grid is built a second time from them.
			this.UpdateColorSchemeCombo();
			this.SelectedColors = ThemeColorsProperty.GetColors(Context.Model);
			UpdateColorGridContents();
			this.UpdateUIAfterColorChange();
		}

		private void UpdateColorSchemeCombo()
		{
			var theme = ThemesCache.GetTheme(Variant.ThemeObjectName);
			this.cb_ColorScheme.Items.AddRange(ThemesCache.ColorSchemes.Select(cs => cs.Name).ToArray());
			this.SelectedColorScheme = ModelThemeProperties.GetSelectedColorScheme(UIServices.KB.CurrentModel);
			// A missing or unknown stored scheme falls back to the first combo entry and the
			// default scheme's name.
			if (this.SelectedColorScheme == null || !ThemesCache.HasColorScheme(this.SelectedColorScheme))
			{
				cb_ColorScheme.SelectedIndex = 0;
				this.SelectedColorScheme = ThemesCache.DefaultColorScheme.Name;
			}
			else
			{
				this.cb_ColorScheme.SelectedItem = this.SelectedColorScheme;
			}
		}

		private void UpdateColorGridContents()
		{
			colorsLoaded = false;
			var colors = colorSelector.Rows;
			colors.Clear();
			var chosenColorScheme = ThemesCache.GetColorScheme(cb_ColorScheme.SelectedItem as string);
			var loadedcolorScheme = chosenColorScheme.ColorsDictionary;
			// With no stored colors, the chosen scheme's colors are used as they are.
			if (this.SelectedColors == null || this.SelectedColors.Count == 0)
			{
				this.SelectedColors = loadedcolorScheme;
			}
			foreach (var c in ThemesCache.Colors)
			{
				// Cells follow the column order: id, color, sample (painted later), and the link
				// text of the Change column.
				colors.Add(new object[] { 
						c.Name, 
						this.SelectedColors[c.Name] == null ? loadedcolorScheme[c.Name] : this.SelectedColors[c.Name], 		
						"", 
						"Change"
					 });
				colors[colors.Count - 1].Cells[0].ToolTipText = c.Description;
			}
			colorsLoaded = true;
		}

		private void UpdateUIAfterColorChange()
		{
			if (colorsLoaded == false)
			{
				return;
			}
			// Built from the grid rather than from SelectedColors, so the preview matches what the
			// grid shows.
			var selectedColors = new Dictionary<string, string>();
			string previewHtml;
			foreach (DataGridViewRow c in colorSelector.Rows)
			{
				c.Cells[this.ColorSampleColumn.Name].Style.BackColor = ColorTranslator.FromHtml((string)c.Cells[ColorColumn.Name].Value);
				selectedColors.Add((string)c.Cells[ColorIdColumn.Name].Value, (string)c.Cells[ColorColumn.Name].Value);
			}
			previewHtml = GetPreviewHTML(selectedColors);
			this.SetHtml(previewHtml);
		}

		private String GetPreviewHTML(Dictionary<string, string> selectedColors)
		{
			var theme = ThemesCache.GetTheme(Variant.ThemeObjectName);
			string html = File.ReadAllText(System.IO.Path.Combine(Constants.ToolsDirectory, theme.PreviewPath));
			foreach (ThemeColor c in ThemesCache.Colors)
			{
				// Each default-scheme color string in the template is swapped for the chosen one,
				// matched literally and ignoring case. For example, if the default is "#FFAA00"
				// and the user picked "#123456", both "#FFAA00" and "#ffaa00" become "#123456".
				string textToBeReplaced = ThemesCache.DefaultColorScheme.GetHtmlColor(c.Name);
				string replaceWith = selectedColors[c.Name];
				html = Regex.Replace(html, Regex.Escape(textToBeReplaced), replaceWith, RegexOptions.IgnoreCase);
			}

			// Image replacement
			var previewTemplateXml = new XmlDocument();
			previewTemplateXml.XmlResolver = null;
			previewTemplateXml.LoadXml(html);

			// Images tagged with a known color id are recolored from that id's default color to
			// its chosen color and written back as a PNG data URI. Unknown ids and non-PNG sources
			// are left as they are.
			foreach (XmlNode node in previewTemplateXml.SelectNodes("//img[@data-lanvira-imageColor]"))
			{
				string colorCode = node.Attributes["data-lanvira-imageColor"]?.Value;

				if (colorCode != null && ThemesCache.HasColor(colorCode))
				{
					var base64Image = node.Attributes["src"].Value;
					string header = "data:image/png;base64,";
					if (base64Image.IndexOf(header, StringComparison.InvariantCulture) == 0)
					{
						//We can skip header
						using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(base64Image.Substring(22))))
						{
							Bitmap bitmap = new Bitmap(Image.FromStream(ms));

							var convertedImage = ImageColorConverter.ConvertImage(bitmap, ColorTranslator.FromHtml(ThemesCache.DefaultColorScheme.GetHtmlColor(colorCode)),
								ColorTranslator.FromHtml(selectedColors[colorCode]));
							using (var outputStream = new MemoryStream())
							{
								convertedImage.Save(outputStream, System.Drawing.Imaging.ImageFormat.Png);
								var outputBase64 = Convert.ToBase64String(outputStream.ToArray());
								node.Attributes["src"].Value = "data:image/png;base64," + outputBase64;
							}
						}
					}
				}

			}

			//Color column highlight

			string selectedRowColorId = null;
			if (colorSelector.SelectedRows.Count > 0)
			{
				selectedRowColorId = colorSelector.SelectedRows[0]
					.Cells[ColorIdColumn.Name].Value as string;
			}

			if (selectedRowColorId != null)
			{
				foreach (XmlNode node in previewTemplateXml.SelectNodes("//*[@data-lanvira-highlightColors]"))
				{
					// The attribute holds a comma-separated id list that is matched exactly, so
					// ids must be written without spaces.
					if (node.Attributes["data-lanvira-highlightColors"].Value.Split(',').Contains(
					    selectedRowColorId))
					{
						// Append replaces any style attribute the element already had with the
						// dashed border.
						XmlAttribute attribute = previewTemplateXml.CreateAttribute("style");
						attribute.Value = "border: 5px dashed #000;";
						node.Attributes.Append(attribute);
					}
				}
			}

			//Product logo
			if (this.ApplicationLogo != null)
			{
				// The logo, whether it came from the model, the template or a picked file, is
				// re-encoded as PNG into the productLogo image.
				XmlNode productLogoNode = previewTemplateXml.SelectSingleNode("//img[@id='productLogo']");
				if (productLogoNode != null)
				{
					using (var outputStream = new MemoryStream())
					{
						ApplicationLogo.Save(outputStream, System.Drawing.Imaging.ImageFormat.Png);
						var outputBase64 = Convert.ToBase64String(outputStream.ToArray());
						productLogoNode.Attributes["src"].Value = "data:image/png;base64," + outputBase64;
					}
				}
			}

			return previewTemplateXml.OuterXml;
		}

		internal void SetHtml(string html)
		{
			//Using blank fixes an issue with browser not refreshing properly
			webBrowser1.Navigate("about:blank");
			webBrowser1.Document.Write(string.Empty);
			webBrowser1.DocumentText = html;
		}

		private void colorSelector_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			Color color;

			//Change column
			if (e.ColumnIndex == 3)
			{
				colorDialog1.FullOpen = true;
				if (colorDialog1.ShowDialog() == DialogResult.OK)
				{
					color = colorDialog1.Color;
					var c = colorSelector.Rows[e.RowIndex];
					// Writing the cell also raises colorSelector_CellValueChanged, which writes
					// the same map entry and rebuilds the preview.
					c.Cells[ColorColumn.Name].Value = ColorTranslator.ToHtml(color);
					this.SelectedColors[(string)c.Cells[this.ColorIdColumn.Name].Value] = (string)c.Cells[ColorColumn.Name].Value;
					this.UpdateUIAfterColorChange();
				}
				return;
			}
			//Color column
			if (e.ColumnIndex != 1)
				return;
			// Opens the clicked color cell for editing with its text selected.
			colorSelector.BeginEdit(true);
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Only a bare Escape cancels the dialog; Escape with a modifier goes to the base
			// handling.
			if (Control.ModifierKeys == Keys.None && keyData == Keys.Escape)
			{
				this.DialogResult = DialogResult.Cancel;
				this.Close();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		private void btn_Confirm_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void btn_Choose_Click(object sender, EventArgs e)
		{
			// The filter limits the dialog to BMP, JPG, GIF and PNG files. A file that still fails
			// to load shows an error and leaves the current logo unchanged.
			openFileDialog1.Filter = "Image Files(*.BMP;*.JPG;*.GIF;*.PNG)|*.BMP;*.JPG;*.GIF;*.PNG";
			if (openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				try
				{
					Image newImage = Image.FromFile(openFileDialog1.FileName);
					this.ApplicationLogo = newImage;
					this.ApplicationLogoChanged = true;
					this.ApplicationLogoName = openFileDialog1.SafeFileName.Split('.')[0];
					lbl_FileName.Text = openFileDialog1.SafeFileName;
					this.UpdateLogoPreview();
					// Rebuilds the preview so the new logo is inlined there too.
					this.UpdateUIAfterColorChange();
				}
				catch (Exception)
				{
					MessageBox.Show("Selected File is not a valid image.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		private void cb_ColorScheme_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.SelectedColorScheme = cb_ColorScheme.SelectedItem as string;
			// Switching scheme discards all edits: the map becomes the new scheme's colors before
			// the grid is refilled from it.
			this.SelectedColors = ThemesCache.GetColorScheme(this.SelectedColorScheme).ColorsDictionary;
			UpdateColorGridContents();
			this.UpdateUIAfterColorChange();
		}

		protected override void Dispose(bool disposing)
		{
			// components is disposed only when called through Dispose(), not from a finalizer.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the controls, applies localized resources, and wires the combo, button,
		/// grid-click and Load handlers. The grid's selection and value handlers are attached in
		/// the constructor instead.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(ThemeColorPicker));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.webBrowser1 = new System.Windows.Forms.WebBrowser();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.cb_ColorScheme = new System.Windows.Forms.ComboBox();
			this.btn_Confirm = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.lbl_FileName = new System.Windows.Forms.Label();
			this.btn_Choose = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.logoPreview = new System.Windows.Forms.PictureBox();
			this.colorSelector = new System.Windows.Forms.DataGridView();
			this.ColorIdColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColorColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColorSampleColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ChangeColorLink = new System.Windows.Forms.DataGridViewLinkColumn();
			this.colorDialog1 = new System.Windows.Forms.ColorDialog();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.groupBox1.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.logoPreview)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.colorSelector)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.webBrowser1);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// webBrowser1
			// 
			resources.ApplyResources(this.webBrowser1, "webBrowser1");
			this.webBrowser1.Name = "webBrowser1";
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.colorSelector);
			this.groupBox3.Controls.Add(this.label1);
			this.groupBox3.Controls.Add(this.cb_ColorScheme);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// cb_ColorScheme
			// 
			resources.ApplyResources(this.cb_ColorScheme, "cb_ColorScheme");
			this.cb_ColorScheme.FormattingEnabled = true;
			this.cb_ColorScheme.Name = "cb_ColorScheme";
			this.cb_ColorScheme.SelectedIndexChanged += new System.EventHandler(this.cb_ColorScheme_SelectedIndexChanged);
			// 
			// btn_Confirm
			// 
			resources.ApplyResources(this.btn_Confirm, "btn_Confirm");
			this.btn_Confirm.Name = "btn_Confirm";
			this.btn_Confirm.UseVisualStyleBackColor = true;
			this.btn_Confirm.Click += new System.EventHandler(this.btn_Confirm_Click);
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.logoPreview);
			this.groupBox2.Controls.Add(this.lbl_FileName);
			this.groupBox2.Controls.Add(this.btn_Choose);
			this.groupBox2.Controls.Add(this.label2);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// lbl_FileName
			// 
			resources.ApplyResources(this.lbl_FileName, "lbl_FileName");
			this.lbl_FileName.Name = "lbl_FileName";
			// 
			// btn_Choose
			// 
			resources.ApplyResources(this.btn_Choose, "btn_Choose");
			this.btn_Choose.Name = "btn_Choose";
			this.btn_Choose.UseVisualStyleBackColor = true;
			this.btn_Choose.Click += new System.EventHandler(this.btn_Choose_Click);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// logoPreview
			// 
			resources.ApplyResources(this.logoPreview, "logoPreview");
			this.logoPreview.BackColor = System.Drawing.SystemColors.AppWorkspace;
			this.logoPreview.Name = "logoPreview";
			this.logoPreview.TabStop = false;
			// 
			// colorSelector
			// 
			resources.ApplyResources(this.colorSelector, "colorSelector");
			this.colorSelector.AllowUserToAddRows = false;
			this.colorSelector.AllowUserToDeleteRows = false;
			this.colorSelector.AllowUserToResizeColumns = false;
			this.colorSelector.AllowUserToResizeRows = false;
			this.colorSelector.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.colorSelector.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.colorSelector.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.colorSelector.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColorIdColumn,
            this.ColorColumn,
            this.ColorSampleColumn,
            this.ChangeColorLink});
			this.colorSelector.Name = "colorSelector";
			this.colorSelector.RowHeadersVisible = false;
			this.colorSelector.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.colorSelector_CellContentClick);
			// 
			// ColorIdColumn
			// 
			resources.ApplyResources(this.ColorIdColumn, "colorId");
			this.ColorIdColumn.Name = "colorId";
			this.ColorIdColumn.ReadOnly = true;
			this.ColorIdColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.ColorIdColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColorColumn
			// 
			this.ColorColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
			resources.ApplyResources(this.ColorColumn, "Color");
			this.ColorColumn.Name = "Color";
			this.ColorColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColorSampleColumn
			// 
			this.ColorSampleColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			resources.ApplyResources(this.ColorSampleColumn, "ColorSample");
			this.ColorSampleColumn.Name = "ColorSample";
			this.ColorSampleColumn.ReadOnly = true;
			this.ColorSampleColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ChangeColorLink
			// 
			this.ChangeColorLink.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
			resources.ApplyResources(this.ChangeColorLink, "ChangeColorLink");
			this.ChangeColorLink.Name = "ChangeColorLink";
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.FileName = "openFileDialog1";
			resources.ApplyResources(this.openFileDialog1, "openFileDialog1");
			// 
			// ThemeColorPicker
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.btn_Confirm);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ThemeColorPicker";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.ThemeColorPicker_Load);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.colorSelector)).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.logoPreview)).EndInit();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.ResumeLayout(false);

		}

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.WebBrowser webBrowser1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cb_ColorScheme;
		private System.Windows.Forms.Button btn_Confirm;
		private System.Windows.Forms.DataGridView colorSelector;
		private System.Windows.Forms.ColorDialog colorDialog1;
		private System.Windows.Forms.DataGridViewLinkColumn ChangeColorLink;
		/// <summary>
		/// These columns' Name values ("ColorSample", "Color", "colorId") are the keys used to
		/// index row cells throughout the class.
		/// </summary>
		public System.Windows.Forms.DataGridViewTextBoxColumn ColorSampleColumn;
		public System.Windows.Forms.DataGridViewTextBoxColumn ColorColumn;
		public System.Windows.Forms.DataGridViewTextBoxColumn ColorIdColumn;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.Button btn_Choose;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.PictureBox logoPreview;
		private System.Windows.Forms.Label lbl_FileName;
		private System.Windows.Forms.GroupBox groupBox3;
	}
}
