/*
 * Handles calls from the master page wizard page's script: choosing a master page, toggling items
 * and options, editing property values and picking images. Each call writes into the page's shared
 * Result state and then rebuilds the HTML preview. SetMasterPage and SelectMasterPage store the
 * 1-based selection, send the element list and option flags to the script, and refresh the
 * preview. Edits go through SetElementValue or OptionChecked, which look up the stored item value
 * by element id and ignore unknown ids. Image pickers run through
 * UIServices.Environment.BeginInvoke and refresh the preview only after a choice is made.
 */
using LanviRa.Utils.UI.Controls;
using System;
using System.Linq;
using LanviRa.KBUtilities;
using LanviRa.Utils.DesignSystemCfg;
using Newtonsoft.Json;
using System.ComponentModel;
using Artech.Genexus.Common.Services;
using System.Windows.Forms;
using LanviRa.Utils;
using Artech.Architecture.UI.Framework.Services;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public partial class MasterPagesPage
    {
		private partial class JavascriptMethods : WebPage.IJavascriptMethods
		{
			/// <summary>
			/// Namespace string this method set reports to its WebPage.
			/// </summary>
			public string JsNamespace
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return "dscMasterPage";
				}
			}

			public WebPage Parent
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return this.Page;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					// The setter casts, so assigning a WebPage that is not a MasterPagesPage
					// throws InvalidCastException.
					this.Page = (MasterPagesPage)value;
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void SetMasterPage(int masterPageNo)
			{
				// masterPageNo is 1-based and GetMasterPageAt takes a 0-based index, so 1 selects
				// the first master page; the name is delimited as a script string before it is
				// set.
				this.Page.SetFieldValue("selectedMasterPage", JavascriptHelpers.DelimitString(this.Page.Result.DscTheme.GetMasterPageAt(masterPageNo - 1).Name));
				this.SelectMasterPage(masterPageNo);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void SelectMasterPage(int masterPageNo)
			{
				// The wait content stays in the preview frame until UpdatePreview replaces it.
				this.Page.SetWaitHtml(this.Page.PreviewFrame);
				this.SelectedMasterPageNo = masterPageNo;
				// Assigned before MasterPageItems is serialized, so the element list reads Result
				// after the change.
				this.Page.Result.MasterPage = this.Page.Result.DscTheme.GetMasterPageAt(this.SelectedMasterPageNo - 1);
				string elements = JsonConvert.SerializeObject(this.Page.MasterPageItems);
				this.Page.RaiseEvent("elements", elements);
				// Flags are sent as lowercase "true" or "false" to match script boolean literals.
				this.Page.SetFieldValue("BaseColorSelection", this.Page.Result.EnableBaseColorSelection.ToString().ToLowerInvariant());
				this.Page.SetFieldValue("DarkModeSelection", this.Page.Result.EnableDarkModeSelection.ToString().ToLowerInvariant());
				this.Page.SetFieldValue("LanguageSelection", this.Page.Result.EnableLanguageSelection.ToString().ToLowerInvariant());
				this.UpdatePreview();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private void UpdatePreview()
			{
				// Each rebuild starts from the original web form, so controls pruned for an
				// earlier state come back before RemoveUnusedControls prunes for the current item
				// values.
				this.Page.Result.PreviewProvider.RestoreOriginalWebForm();
				LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.RemoveUnusedControls(this.Page.Result.MasterPageItemsValues, this.Page.Result.PreviewProvider.WebFormDocument);
				string text = this.GetMasterPagePreviewHTML();
				this.Page.SetHtml(text, this.Page.PreviewFrame);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public string GetMasterPagePreviewHTML()
			{
				// The placeholder object and sample components are cleared so the preview shows
				// only the master page; the object is put back afterwards, and
				// EnableSampleComponents is set to true rather than to its earlier value.
				Jalnora.Genexus.Common.Objects.WebPanel webPanel = this.Page.Result.PreviewProvider.ObjectInContentPlaceHolder;
				this.Page.Result.PreviewProvider.EnableSampleComponents = false;
				this.Page.Result.PreviewProvider.ObjectInContentPlaceHolder = null;
				string html = LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.GetPreviewHtml(this.Page.Result);
				this.Page.Result.PreviewProvider.ObjectInContentPlaceHolder = webPanel;
				this.Page.Result.PreviewProvider.EnableSampleComponents = true;
				return html;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void MasterPageClicked(int masterPageNo)
			{
				// Numbers outside 1 to the count of actual master pages are ignored, as is a click
				// on the current selection; with 3 master pages, 0 and 4 do nothing.
				if (masterPageNo >= 1 && masterPageNo <= this.Page.Result.DscTheme.ActualMasterPages.Count)
				{
					if (masterPageNo != this.SelectedMasterPageNo)
					{
						this.SelectMasterPage(masterPageNo);
					}
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void OptionChecked(string elementId, bool value)
			{
				// Unknown element ids leave everything unchanged.
				LanviRa.Utils.Settings.DesignSystemConfigurationWizard.MasterPageItemValue masterPageItemValue = LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.GetMasterPageItemValue(this.Page.Result.MasterPageItemsValues, elementId);
				if (masterPageItemValue == null)
				{
					return;
				}
				// Each of the item's property controls is enabled or disabled together with the
				// item.
				masterPageItemValue.Enabled = value;
				foreach (LanviRa.Utils.Settings.DesignSystemConfigurationWizard.MasterPagePropertyValue current in masterPageItemValue.Properties)
				{
					this.Page.SetEnable(current.ControlId, value);
				}
				// The UIConfiguration item also governs the three selection option controls.
				if (masterPageItemValue.Name == "UIConfiguration")
				{
					this.Page.SetEnable("BaseColorSelection", value);
					this.Page.SetEnable("DarkModeSelection", value);
					this.Page.SetEnable("LanguageSelection", value);
				}
				this.UpdatePreview();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void SetColorPaletteCustomization(bool value)
			{
				// These three setters only store the flag and do not rebuild the preview.
				this.Page.Result.EnableBaseColorSelection = value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void SetDarkModeSelection(bool value)
			{
				this.Page.Result.EnableDarkModeSelection = value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void SetLanguageSelection(bool value)
			{
				this.Page.Result.EnableLanguageSelection = value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void PropertyChecked(string elementId, string controlName, string propertyName, bool value)
			{
				// The bool is stored as its ToString text, "True" or "False".
				this.SetElementValue(elementId, controlName, propertyName, value.ToString());
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void PropertyChanged(string elementId, string controlName, string propertyName, string value)
			{
				this.SetElementValue(elementId, controlName, propertyName, value);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void SelectImageFromFile(string imageName)
			{
				// An unknown name leaves img null and the call does nothing.
				LanviRa.Utils.Preview.StaticImage img = this.Page.Result.Images.Find((LanviRa.Utils.Preview.StaticImage x) => x.Name == imageName);
				if (img != null)
				{
					// The dialog is queued through BeginInvoke, so this method returns before the
					// user picks a file.
					Jalnora.Architecture.UI.Framework.Services.UIServices.Environment.BeginInvoke(new Action(() =>
					{
						OpenFileDialog dialog = new OpenFileDialog();
						dialog.Filter = "Image Files(*.BMP;*.JPG;*.GIF;*.PNG;*.SVG)|*.BMP;*.JPG;*.GIF;*.PNG;*.SVG";
						if (dialog.ShowDialog() == DialogResult.OK)
						{
							try
							{
								// If assigning FilePath throws, the message is shown and the
								// preview is still refreshed.
								img.FilePath = dialog.FileName;
							}
							catch (Exception ex)
							{
								MessageBox.Show(ex.Message, "Change " + img.Description + " error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
							}
							this.UpdatePreview();
						}
					}));
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void SelectImageFromKB(string imageName)
			{
				LanviRa.Utils.Preview.StaticImage img = this.Page.Result.Images.Find((LanviRa.Utils.Preview.StaticImage x) => x.Name == imageName);
				if (img != null)
				{
					Jalnora.Architecture.UI.Framework.Services.UIServices.Environment.BeginInvoke(new Action(() =>
					{
						Jalnora.Genexus.Common.CustomTypes.LocalizableImageReference imageReference;
						// Only a confirmed selection with a non-null entity key replaces the
						// image.
						if (GenexusUIServices.SelectImage.SelectImage(LanviRa.Utils.Context.Model, out imageReference) && imageReference.EntityKey != null)
						{
							img.LocalizableImage = imageReference;
							this.UpdatePreview();
						}
					}));
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private void SetElementValue(string elementId, string controlName, string propertyName, string value)
			{
				LanviRa.Utils.Settings.DesignSystemConfigurationWizard.MasterPageItemValue masterPageItemValue = LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.GetMasterPageItemValue(this.Page.Result.MasterPageItemsValues, elementId);
				if (masterPageItemValue == null)
				{
					return;
				}
				// An unchanged value skips both the store and the preview rebuild.
				if (masterPageItemValue.GetPropertyValue(controlName, propertyName) == value)
				{
					return;
				}
				masterPageItemValue.SetPropertyValue(controlName, propertyName, value);
				this.UpdatePreview();
			}
		}
    }
}
