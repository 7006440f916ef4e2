/*
 * Handles the theme and master page steps of the design system wizard. When a theme is selected,
 * the three settings caches are reloaded and the theme's default UX is applied. The wizard's
 * option controls are then refilled from those settings, and the master page, layout, sizes and
 * color scheme steps are reloaded, all while m_RefreshingDesignLayout is true. Master page
 * initialization builds one checkbox row for each element that has controls, and one row of picker
 * buttons for each configured image. InitializingMasterPageControls is held during that build.
 * Checkbox changes, image picks and step activation lead to RefreshSelectedMasterpagePreview.
 */
using System;
using System.Linq;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.UI;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.DesignSystemCfg;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Packages.Common.UI.MasterPage;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using GarmeLin.GarroTix;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common.ExtensionMethods;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
	public partial class DSCwizard : WizardForm
	{
		void SelectedTheme_Changed()
		{
			// With no theme selected, nothing is refreshed and every control and setting keeps its
			// current value.
			if (!WizardResult.SelectedThemeItem.HasValue)
				return;

			// Refreshes the preview's copy of the theme object, identified by the model, the Theme
			// type GUID and the selected theme's name.
			PagePreviewProvider.RefreshObject(new KBObjectNameKey(KBModel, typeof(Jalnora.Genexus.Common.Objects.Theme).GUID, new QualifiedName(WizardResult.SelectedThemeItem.Value.Name)));

			// The caches are reloaded before the theme's default UX is applied, so the controls
			// filled below read the values as they stand after Apply.
			SELDAZOGeneralSettings.InstanceCache.Reload();
			WebPanelDesignerSettings.InstanceCache.Reload();
			GarroTixSettings.InstanceCache.Reload();
			WizardResult.SelectedThemeItem.Value.DefaultUX.Apply();

			// Stays true until the controls and all four dependent steps below have been reloaded.
			m_RefreshingDesignLayout = true;

			InsertPositionCtl.Text = GarroTixSettings.Current.StandardActions.Insert.Position;
			UpdateDeletePositionCtl.Text = GarroTixSettings.Current.StandardActions.UpdateDelete.Position;
			GridActionsPositionCtl.Text = GarroTixSettings.Current.Grid.GridActions.Position;
			DisplayActionEnabledCtl.Checked = GarroTixSettings.Current.StandardActions.Display.Enabled;
			ReportEnabledCtl.Checked = GarroTixSettings.Current.StandardActions.Report.Enabled;
			ExportEnabledCtl.Checked = GarroTixSettings.Current.StandardActions.Export.Enabled;
			ExportReportPositionCtl.Text = GarroTixSettings.Current.StandardActions.Export.Position;
			TransactionLabelsPositionCtl.Text = WebPanelDesignerSettings.TransactionLabelsPosition.ToString();
			FiltersLabelPositionCtl.Text = WebPanelDesignerSettings.FiltersLabelPosition.ToString();
			GenericFilterCtl.Checked = SELDAZOGeneralSettings.GenericFilterEnabled;
			RunTimeColumnSelectionEnabledCtl.Checked = GarroTixSettings.Current.Grid.RuntimeColumnSelection;
			// Shows the inverse of the Hidden flag, so a checked box means rows-per-page is not
			// hidden.
			RowsPerPageEnabledCtl.Checked = !GarroTixSettings.Current.Grid.RowsPerPage.Hidden;
			// Enum.GetName turns the stored value into its member name, and returns null for a
			// value with no named member.
			GridActionsVisibilityCtl.Text = Enum.GetName(typeof(GridActionsVisibility), SELDAZOGeneralSettings.GridActionsVisibility);
			ShowRecordCountCtl.Checked = SELDAZOGeneralSettings.ShowRecordCount;
			ShowPageCountCtl.Checked = GarroTixSettings.Current.Grid.GridActions.ShowPageCount;
			GeneratePanelTitlesCtl.Checked = WebPanelDesignerSettings.GeneratePanelTitles;
			// This is written after the controls are filled, so it changes the current settings
			// but no control here shows it.
			GarroTixSettings.Current.StandardActions.Display.Position = "InGrid";

			// Each of these steps is rebuilt from the theme and settings just applied.
			SelectMasterPage_Reload();
			SelectLayout_Reload();
			SelectSizes_Reload();
			SelectColorScheme_Reload();

			m_RefreshingDesignLayout = false;
		}

		void SelectMasterPage_Initialize()
		{
			// While this flag is true, CheckBox_CheckedChanged returns without refreshing the
			// preview; it is cleared at the end of the method.
			InitializingMasterPageControls = true;
			SetSelectedMasterPage(((LanviRa.Utils.Settings.DesignSystemConfigurationWizard)DSCwizardSettings.InstanceCache).SelectedMasterPageName);
			// A new list replaces any earlier defaults, and stored defaults are copied in only
			// when the settings list is not null, so the result is empty when none are stored.
			WizardResult.MasterPageDefaults = new System.Collections.Generic.List<LanviRa.Utils.Settings.DesignSystemConfigurationWizard.MasterPageElement>();
			if (((LanviRa.Utils.Settings.DesignSystemConfigurationWizard)DSCwizardSettings.InstanceCache).MasterPageDefaults != null)
				WizardResult.MasterPageDefaults.AddRange(((LanviRa.Utils.Settings.DesignSystemConfigurationWizard)DSCwizardSettings.InstanceCache).MasterPageDefaults);

			DesignMasterPageOptionsContainerCtl.Controls.Clear();
			DesignMasterPageOptionsContainerCtl.RowStyles.Clear();
			DesignMasterPageOptionsContainerCtl.ColumnStyles.Clear();

			int y = 0;
			// Only elements with at least one control get a row, and y is taken from the current
			// row count, so rows stay contiguous when elements are skipped; each row also adds an
			// auto-size column style.
			foreach (Jalnora.SELDAZO.Packages.Common.UI.MasterPage.Element pageItem in MasterPageDescription.Elements)
			{
				if (pageItem.Controls.Count >= 1)
				{
					y = DesignMasterPageOptionsContainerCtl.RowStyles.Count;
					DesignMasterPageOptionsContainerCtl.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
					DesignMasterPageOptionsContainerCtl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
					pageItem.CheckBox = new System.Windows.Forms.CheckBox();
					// The handler captures pageItem, and since C# 5 each foreach iteration has its
					// own variable, so each checkbox reports its own element.
					pageItem.CheckBox.CheckedChanged += delegate
					{
						CheckBox_CheckedChanged(pageItem);
					};
					pageItem.CheckBox.Text = pageItem.Title;
					pageItem.CheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
					pageItem.CheckBox.Width = 120;
					pageItem.CheckBox.AutoSize = false;
					DesignMasterPageOptionsContainerCtl.Controls.Add(pageItem.CheckBox, 0, y);
					foreach (Jalnora.SELDAZO.Packages.Common.UI.MasterPage.Control control in pageItem.Controls)
					{
						foreach (Jalnora.SELDAZO.Packages.Common.UI.MasterPage.Control.ConfigProperty property in control.Properties)
						{
							// Clears any control reference held by the element's properties before
							// the page is used again.
							property.Control = null;
						}
					}
				}
			}
			//image collection
			ImagesContainerCtl.Controls.Clear();
			ImagesContainerCtl.RowStyles.Clear();
			ImagesContainerCtl.ColumnStyles.Clear();

			// Each icon column is 17 + 2 * 5 = 27 pixels wide, and the first column takes the rest
			// of the width at 100 percent.
			int standardWidth = 17;
			int cellPadding = 5;
			int cellWidth = standardWidth + 2 * cellPadding;
			ImagesContainerCtl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
			ImagesContainerCtl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, cellWidth));
			ImagesContainerCtl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, cellWidth));

			y = 0;
			foreach (Jalnora.SELDAZO.Common.DesignSystemCfg.Image image in Jalnora.SELDAZO.Common.DesignSystemCfg.DesignSystemCfg.InstanceCache.Images)
			{
				// Both buttons in this row act on this StaticImage, which is also added to
				// WizardResult.Images.
				LanviRa.Utils.Preview.StaticImage staticImage = new LanviRa.Utils.Preview.StaticImage(PagePreviewProvider, ((Jalnora.SELDAZO.Common.DesignSystemCfg.RefToXpz)image).Name);
				WizardResult.Images.Add(staticImage);
				ImagesContainerCtl.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));

				// The label shows the description or name of the knowledge base image that this
				// entry refers to.
				Jalnora.Genexus.Common.Objects.Image kbImage = (Jalnora.Genexus.Common.Objects.Image)((Jalnora.SELDAZO.Common.DesignSystemCfg.RefToXpz)image).GetRefKBObject(KBModel);

				System.Windows.Forms.Label namelbl = new System.Windows.Forms.Label();
				namelbl.Text = kbImage.DescriptionOrName;
				namelbl.AutoSize = true;

				int x = 0;
				ImagesContainerCtl.Controls.Add(namelbl, x, y);

				System.Windows.Forms.PictureBox fromFileImage = new System.Windows.Forms.PictureBox();
				TooltipCtl.SetToolTip(fromFileImage, "Choose from file.");
				fromFileImage.Image = LanviRa.Resources.Icons.OpenFile.ToBitmap();
				fromFileImage.Size = new System.Drawing.Size(standardWidth, standardWidth);
				fromFileImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
				// staticImage is scoped per iteration, so each button edits the image in its own
				// row.
				fromFileImage.Click += delegate { FromFileButton_Clicked(staticImage); };
				x++;
				ImagesContainerCtl.Controls.Add(fromFileImage, x, y);

				System.Windows.Forms.PictureBox fromKBImage = new System.Windows.Forms.PictureBox();
				TooltipCtl.SetToolTip(fromKBImage, "Choose from Knowledge base image.");
				fromKBImage.Image = LanviRa.Resources.Icons.KBImage.ToBitmap();
				fromKBImage.Size = new System.Drawing.Size(standardWidth, standardWidth);
				fromKBImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
				fromKBImage.Click += delegate { FromImageButton_Clicked(staticImage); };
				x++;
				ImagesContainerCtl.Controls.Add(fromKBImage, x, y);

				y++;
			}
			InitializingMasterPageControls = false;
		}
		void CheckBox_CheckedChanged(Jalnora.SELDAZO.Packages.Common.UI.MasterPage.Element pageItem)
		{
			if (InitializingMasterPageControls)
				return;
			RefreshSelectedMasterpagePreview();
		}
		void FromFileButton_Clicked(LanviRa.Utils.Preview.StaticImage img)
		{
			// Limits the dialog to BMP, JPG, GIF and PNG files.
			openApplicationLogoFileDialog.Filter = "Image Files(*.BMP;*.JPG;*.GIF;*.PNG)|*.BMP;*.JPG;*.GIF;*.PNG";

			if (openApplicationLogoFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				// The preview is refreshed only when the import succeeds; IOException is caught
				// first so read errors show their own message, and any other failure is reported
				// as an invalid image, with both cases logged.
				try
				{
					img.ImportImage(openApplicationLogoFileDialog.FileName);
					RefreshSelectedMasterpagePreview();
				}
				catch (System.IO.IOException ex)
				{
					CoreEntityServicesSettings.Logger.Log("IOException opening file", ex);
					System.Windows.Forms.MessageBox.Show(ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
				}
				catch (Exception ex)
				{
					CoreEntityServicesSettings.Logger.Log("Selected file is not a valid image", ex);
					System.Windows.Forms.MessageBox.Show("Selected file is not a valid image.", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
				}
			}
		}
		void FromImageButton_Clicked(LanviRa.Utils.Preview.StaticImage img)
		{
			Jalnora.Genexus.Common.CustomTypes.LocalizableImageReference img1;
			// Returns when the selection service reports no selection; a result without an image
			// reference also leaves the image unchanged.
			if (!ServiceFactory.GetService<Jalnora.Genexus.Common.Services.ISelectImageService>().SelectImage(KBModel, out img1))
				return;
			if (img1.ImageReference != null)
			{
				img.SetCustomImage(img1);
				RefreshSelectedMasterpagePreview();
			}
		}
		/// <summary>
		/// Skipping the step still runs SelectedMasterPage_Changed, so the current selection is
		/// still applied.
		/// </summary>
		void SelectMasterPage_OnSkipped() => SelectedMasterPage_Changed();
		void SelectMasterPage_OnActivate()
		{
			// Shows the wizard's current master page in the list, and rebuilds the preview only
			// when SelectMasterPageUpdated is false.
			AvailableMasterPagesCtl.SelectedItem = WizardResult.SelectedMasterPageItem.Value;
			if (!SelectMasterPageUpdated)
				RefreshSelectedMasterpagePreview();
		}

		void SelectMasterPage_Reload()
		{
			// The list is rebuilt from the selected theme's master pages, then the previous choice
			// is reselected by name, which requires both the theme and the master page selections
			// to have values.
			AvailableMasterPagesCtl.Items.Clear();

			foreach (WebPanelItem item in WizardResult.SelectedThemeItem.Value.MasterPages)
			{
				AvailableMasterPagesCtl.Items.Add(item);
			}
			SetSelectedMasterPage(WizardResult.SelectedMasterPageItem.Value.Name);
		}

	}
}
