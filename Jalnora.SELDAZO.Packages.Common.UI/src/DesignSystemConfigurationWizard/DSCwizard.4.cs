/*
 * Drives the wizard's master-page choice and its sizes step. Choosing a master page looks it up in
 * the selected theme, sends its XML into the page preview provider's cache, and clears all four
 * preview flags. A refresh then redraws the preview and marks only the master-page preview as
 * current. The sizes step fills a two-column table from the theme's item groups: each property is
 * seeded from the updated web panel's CSS, given an editor, and recorded in the wizard's selected
 * sizes. These flags are shared across steps and decide whether activating a step redraws its
 * preview.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.DesignSystemCfg;
using Jalnora.SELDAZO.Packages.Common.UI.DesignSystemWizard;
using LanviRa.Utils.Preview;
using Jalnora.Common.Helpers.Structure;
namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
	public partial class DSCwizard : WizardForm
	{
		/// <summary>
		/// The name match ignores case. If nothing matches, the first master page of the theme is
		/// used, so the result is null only when the theme has no master pages.
		/// </summary>
		private void SetSelectedMasterPage(string name)
		{
			WizardResult.SelectedMasterPageItem.Value = (from c in WizardResult.SelectedThemeItem.Value.MasterPages
			where string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)
			select c).FirstOrDefault<DSCwizard.WebPanelItem>();
			if (WizardResult.SelectedMasterPageItem.Value == null)
			{
				WizardResult.SelectedMasterPageItem.Value = WizardResult.SelectedThemeItem.Value.MasterPages.FirstOrDefault<DSCwizard.WebPanelItem>();
			}
		}

		private void AvailableMasterPagesCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The `as` cast gives null for an item that is not a WebPanelItem.
			// SelectedMasterPage_Changed then returns false, and no refresh happens.
			WizardResult.SelectedMasterPageItem.Value = (this.AvailableMasterPagesCtl.SelectedItem as DSCwizard.WebPanelItem);
			if (this.SelectedMasterPage_Changed())
			{
				this.RefreshSelectedMasterpagePreview();
			}
		}

		/// <summary>
		/// Returns true only when both a selected item and its XML node exist. Decoded is replaced
		/// as soon as an item is selected, even if no node is found afterwards.
		/// </summary>
		private bool SelectedMasterPage_Changed()
		{
			ImportOptions importOptions = null;
			if (this.WizardResult.SelectedMasterPageItem.Value != null)
			{
				importOptions = new ImportOptions();
				importOptions.AllVersions.Value = false;
				this.PagePreviewProvider.Decoded = new WebPanel(UIServices.KB.CurrentModel);
				XmlNode xmlNode = this.WizardResult.SelectedMasterPageItem.Value.GetXmlNode();
				if (xmlNode != null)
				{
					// The parent of the master page's node is submitted, not the node itself. It
					// is loaded into the same cache the preview provider renders from.
					PageThemeSubmitter.SubmitTheme(xmlNode.ParentNode, importOptions, this.PagePreviewProvider.DecodedObjectProvidersCache);
					this.PagePreviewProvider.KeepThreadAlive();
					// Clearing every flag makes each preview stale. The sizes step, for example,
					// redraws on its next activation because SelectedSizesPreviewUpdated is false.
					this.SelectMasterPageUpdated = false;
					this.SelectThemeColorsPreviewUpdated = false;
					this.SelectLayoutPreviewUpdated = false;
					this.SelectedSizesPreviewUpdated = false;
					return true;
				}
			}
			return false;
		}

		private void RefreshSelectedMasterpagePreview()
		{
			// After the redraw, only the master-page flag is set to true. The other steps still
			// redraw their own previews when next shown.
			this.PagePreviewProvider.Refresh();
			this.SelectMasterPageUpdated = true;
			this.SelectLayoutPreviewUpdated = false;
			this.SelectedSizesPreviewUpdated = false;
			this.SelectThemeColorsPreviewUpdated = false;
		}

		private void SelectSizes_Initialize()
		{
			// This starts a new empty list, so any earlier selections are dropped. Reload then
			// adds items to this list.
			this.WizardResult.SelectedSizes = new List<SizableItem>();
			this.SizesPreviewSelectorCtl.SelectedIndexChanged += new EventHandler(this.SizesPreviewSelectorCtl_SelectedIndexChanged);
		}

		private void SizesPreviewSelectorCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The combo's items are bools. True only marks the sizes preview stale. False, or no
			// selection at all, falls to the else branch, which syncs the other selectors and
			// refreshes now.
			if (((ComboBox)sender).SelectedItem != null && (bool)((ComboBox)sender).SelectedItem)
			{
				this.SelectedSizesPreviewUpdated = false;
			}
			else
			{
				this.SynchPreviewSelectorsSelection(this.SizesPreviewSelectorCtl);
				this.RefreshSelectSizesPreview();
			}
		}

		private bool SelectSizes_Applies()
		{
			// The step is shown only when the theme has at least one items group.
			return this.WizardResult.SelectedThemeItem.Value.ItemsGroup.Count > 0;
		}

		private void SelectSizes_OnActivate()
		{
			// The preview is redrawn only when it is stale. That is the case after a master-page
			// change or after picking the true entry in the selector.
			if (!this.SelectedSizesPreviewUpdated)
			{
				this.RefreshSelectSizesPreview();
			}
		}

		private void SelectSizes_OnSkiped()
		{
		}

		/// <summary>
		/// Rebuilds the whole table from scratch. The first column (65%) holds labels and the
		/// second (35%) holds editors.
		/// </summary>
		private void SelectSizes_Reload()
		{
			this.SizableItemsCtl.Controls.Clear();
			this.SizableItemsCtl.RowCount = 0;
			this.SizableItemsCtl.RowStyles.Clear();
			this.SizableItemsCtl.ColumnCount = 0;
			this.SizableItemsCtl.ColumnStyles.Clear();
			this.SizableItemsCtl.ColumnCount = 2;
			this.SizableItemsCtl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 65f));
			this.SizableItemsCtl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 35f));
			// Each property value below is read from this CSS by the item's class name. The
			// property's current value is passed as the second argument.
			CSS cSS = new CSS(this.PagePreviewProvider.WebPanelUpdatedCSS);
			foreach (ItemsGroup g in this.WizardResult.SelectedThemeItem.Value.ItemsGroup)
			{
				Label label = new Label();
				label.AutoSize = true;
				label.Text = g.Title;
				label.Margin = new Padding(0, 5, 0, 0);
				label.Padding = new Padding(0, 2, 0, 5);
				label.Dock = DockStyle.Top;
				label.BackColor = Color.LightGray;
				label.TextAlign = ContentAlignment.MiddleLeft;
				label.RightToLeft = RightToLeft.Inherit;
				label.Font = new Font(this.Font.FontFamily, this.Font.Size + 2f);
				Label label2 = label;
				label2.Font = new Font(label2.Font, FontStyle.Bold);
				// RowCount is raised before the add, so RowCount - 1 is the new row's index. For
				// example, the first group header goes in row 0, and its first item goes in row 1.
				this.SizableItemsCtl.RowCount++;
				this.SizableItemsCtl.RowStyles.Add(new RowStyle(SizeType.AutoSize));
				this.SizableItemsCtl.Controls.Add(label2, 0, this.SizableItemsCtl.RowCount - 1);
				this.SizableItemsCtl.SetColumnSpan(label2, 2);
				foreach (SizableItem item in g.SizableItems)
				{
					this.SizableItemsCtl.RowCount++;
					this.SizableItemsCtl.RowStyles.Add(new RowStyle(SizeType.AutoSize));
					Label label3 = new Label();
					label3.Text = item.Title;
					label3.AutoSize = true;
					label3.TextAlign = ContentAlignment.MiddleLeft;
					label3.RightToLeft = RightToLeft.Inherit;
					Label label4 = label3;
					this.SizableItemsCtl.Controls.Add(label4, 0, this.SizableItemsCtl.RowCount - 1);
					Control control;
					// The editor depends on the property type. Size and font get size controls,
					// vertical alignment gets a drop-down, and font family gets no editor.
					if (item.CfgProperty is SizeCfgProperty)
					{
						item.CfgProperty.Value = cSS.GetProperty(item.ClassName, (string)item.CfgProperty.Value);
						control = this.CreateSizeControl(cSS, item, (SizeCfgProperty)item.CfgProperty);
					}
					else if (item.CfgProperty is AlignVerticalCfgProperty)
					{
						item.CfgProperty.Value = cSS.GetProperty(item.ClassName, (string)item.CfgProperty.Value);
						AlignVerticalCfgProperty alignVerticalCfgProperty = (AlignVerticalCfgProperty)item.CfgProperty;
						ComboBox comboBox = new ComboBox
						{
							DropDownStyle = ComboBoxStyle.DropDownList
						};
						comboBox.Items.AddRange(AlignVerticalCfgProperty.Values);
						this.AdjustComboBoxWidth(comboBox);
						comboBox.SelectedItem = alignVerticalCfgProperty.Value;
						// The handler writes each selection straight back into the property
						// object, which the wizard result's list refers to.
						comboBox.SelectedIndexChanged += delegate(object s, EventArgs args)
						{
							alignVerticalCfgProperty.Value = (string)comboBox.SelectedItem;
						};
						control = comboBox;
					}
					else if (item.CfgProperty is FontFamilyCfgProperty)
					{
						item.CfgProperty.Value = cSS.GetProperty(item.ClassName, (string)item.CfgProperty.Value);
						// The value is still read from the CSS and the item is still recorded
						// below, but its row shows only the label.
						control = null;
					}
					else if (item.CfgProperty is FontCfgProperty)
					{
						FontCfgProperty fontCfgProperty = (FontCfgProperty)item.CfgProperty;
						// Family and size are both seeded from the CSS before the size control is
						// built from fontCfgProperty.Size.
						fontCfgProperty.Family.Value = cSS.GetProperty(item.ClassName, (string)fontCfgProperty.Family.Value);
						fontCfgProperty.Size.Value = cSS.GetProperty(item.ClassName, (string)fontCfgProperty.Size.Value);
						TableLayoutPanel tableLayoutPanel = new TableLayoutPanel();
						tableLayoutPanel.AutoSize = true;
						tableLayoutPanel.ColumnCount = 2;
						tableLayoutPanel.RowCount = 1;
						tableLayoutPanel.Dock = DockStyle.Fill;
						tableLayoutPanel.Margin = new Padding(0);
						tableLayoutPanel.Padding = new Padding(0);
						tableLayoutPanel.Controls.Clear();
						tableLayoutPanel.RowStyles.Clear();
						tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
						tableLayoutPanel.ColumnStyles.Clear();
						tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
						tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
						Control sizeCtl = this.CreateSizeControl(cSS, item, fontCfgProperty.Size);
						tableLayoutPanel.Controls.Add(sizeCtl, 0, 0);
						Button button = new Button();
						button.AutoSize = true;
						button.AutoSizeMode = AutoSizeMode.GrowAndShrink;
						button.Text = "...";
						button.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
						Button button2 = button;
						button2.Click += delegate(object s, EventArgs args)
						{
							// The picker is modal and edits fontCfgProperty and the item. The
							// preview is redrawn only when the user confirms with OK.
							if (new FontPicker(fontCfgProperty, item).ShowDialog(this) == DialogResult.OK)
							{
								this.UpdatePreview();
							}
						};
						tableLayoutPanel.Controls.Add(button2, 1, 0);
						control = tableLayoutPanel;
					}
					else
					{
						// For any other property type, the label row stays in the table, but no
						// editor is added and the item is not recorded in SelectedSizes.
						continue;
					}
					if (control != null)
					{
						control.Dock = DockStyle.None;
						control.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
						this.SizableItemsCtl.Controls.Add(control, 1, this.SizableItemsCtl.RowCount - 1);
					}
					SizableItem foundItem;
					// The item is added only when IsInList reports it is not already in
					// SelectedSizes. Reload does not clear that list, and foundItem is not used.
					if (!item.IsInList(this.WizardResult.SelectedSizes, out foundItem))
					{
						this.WizardResult.SelectedSizes.Add(item);
					}
				}
			}
		}
	}
}
