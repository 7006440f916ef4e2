/*
 * Drives the wizard step where the user picks a master page from the design-system theme and turns
 * its elements and their properties on or off, with an embedded HTML page calling back through
 * JavascriptMethods. Choosing a master page stores it in Result, builds the element items from the
 * master page description merged with any saved values, sends them to the page as JSON, and
 * rebuilds the preview. Each preview rebuild restores the web form, prunes unused controls, and
 * renders with sample components and the content placeholder object cleared for the duration.
 * Master page numbers exchanged with JavaScript are 1-based, while theme lookups are 0-based.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using LanviRa.Utils.Settings;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class MasterPagesPage : Page
	{
		private void Result_MasterPageChanged(object sender, EventArgs e)
		{
			// The sender is cast to State, so this handler only works when the raising object is a
			// State.
			Helpers.InitializeMasterPage((State)sender);
		}

		public override string Description => "Master page";

		public override string SelectedIconName => "MasterPage_Selected.svg";

		public override string UnselectedIconName => "MasterPage_Normal.svg";

		public override string Html => MasterPagesPageHtml.Html;

		public override void OnActivate()
		{
			// The master page check runs first, because the position sent to JavaScript below is
			// read from Result.MasterPage.
			Helpers.CheckMasterPage(Result);
			// Clearing the content placeholder object and the sample components keeps the preview
			// focused on the master page alone.
			Result.PreviewProvider.ObjectInContentPlaceHolder = null;
			Result.PreviewProvider.ClearSampleComponents();
			((JavascriptMethods)JavascriptMethodsClass).SetMasterPage(Result.DscTheme.GetMasterPagePosition(Result.MasterPage) + 1);
			base.OnActivate();
		}

		public override bool OnSkipped()
		{
			// The same master page check runs when the step is skipped, so Result goes through it
			// whether or not the page is shown.
			Helpers.CheckMasterPage(Result);
			return base.OnSkipped();
		}

		/// <summary>
		/// Lazy iterator that yields one item per description element and reads Result only when it
		/// is enumerated. Enabled reflects the element's availability for the theme style. Checked
		/// starts from that availability, but a saved value overrides it with Enabled &amp;&amp;
		/// available, so an unavailable element is never checked.
		/// </summary>
		private IEnumerable<MasterPageItem> MasterPageItems
		{
			get
			{
				foreach (LanviRa.KBUtilities.DesignSystemConfiguration.Element element in Result.MasterPageDescription.Elements)
				{
					MasterPageItem masterPageItem = new MasterPageItem
					{
						Id = element.Id,
						Enabled = element.Available(Result.DscTheme.StyleObject),
						Checked = element.Available(Result.DscTheme.StyleObject),
						Controls = new List<Control>()
					};
					LanviRa.Utils.Settings.DesignSystemConfigurationWizard.MasterPageItemValue masterPageItemValue = Helpers.GetMasterPageItemValue(Result.MasterPageItemsValues, (string)element.Id);
					if (masterPageItemValue != null)
					{
						masterPageItem.Checked = masterPageItemValue.Enabled && element.Available(Result.DscTheme.StyleObject);
					}
					foreach (LanviRa.KBUtilities.DesignSystemConfiguration.Control control in element.Controls)
					{
						Control item = new Control
						{
							Properties = new List<Control.ConfigProperty>()
						};
						foreach (LanviRa.KBUtilities.DesignSystemConfiguration.Control.ConfigProperty property in control.Properties)
						{
							string value = null;
							// Stays null when there is no saved item, no matching property, or a
							// saved value that is not a string.
							if (masterPageItemValue?.GetPropertyByName(property.ControlName, property.PropertyName)?.Value is string str)
							{
								value = str;
							}
							Control.ConfigProperty item2 = new Control.ConfigProperty
							{
								ControlId = property.ControlId,
								Type = property.Type,
								Value = property.Value
							};
							// Only a saved string replaces the description's default, and an empty
							// string counts as saved.
							if (value != null)
							{
								item2.Value = value;
							}
							item.Properties.Add(item2);
						}
						masterPageItem.Controls.Add(item);
					}
					yield return masterPageItem;
				}
			}
		}

		private partial class JavascriptMethods : WebPage.IJavascriptMethods
		{
			public string JsNamespace => "dscMasterPage";

			public WebPage Parent
			{
				get
				{
					return Page;
				}
				set
				{
					Page = (MasterPagesPage)value;
				}
			}

			/// <summary>
			/// masterPageNo is 1-based: for example, 1 reads GetMasterPageAt(0). The selection
			/// always runs here, even when the number matches the current one.
			/// </summary>
			public void SetMasterPage(int masterPageNo)
			{
				((MasterPagesPage)this.Page).SetFieldValue("selectedMasterPage", JavascriptHelpers.DelimitString(((Page)this.Page).Result.DscTheme.GetMasterPageAt(masterPageNo - 1).Name));
				SelectMasterPage(masterPageNo);
			}

			public void SelectMasterPage(int masterPageNo)
			{
				((Page)this.Page).SetWaitHtml(((Page)this.Page).PreviewFrame);
				// Result.MasterPage must change before the items are serialized, because
				// MasterPageItems reads Result when JsonConvert enumerates it.
				SelectedMasterPageNo = masterPageNo;
				((Page)this.Page).Result.MasterPage = ((Page)this.Page).Result.DscTheme.GetMasterPageAt(SelectedMasterPageNo - 1);
				string json = JsonConvert.SerializeObject(((MasterPagesPage)Page).MasterPageItems);
				((MasterPagesPage)this.Page).RaiseEvent("elements", json);
				((MasterPagesPage)this.Page).SetFieldValue("BaseColorSelection", ((Page)this.Page).Result.EnableBaseColorSelection.ToString().ToLowerInvariant());
				((MasterPagesPage)this.Page).SetFieldValue("DarkModeSelection", ((Page)this.Page).Result.EnableDarkModeSelection.ToString().ToLowerInvariant());
				((MasterPagesPage)this.Page).SetFieldValue("LanguageSelection", ((Page)this.Page).Result.EnableLanguageSelection.ToString().ToLowerInvariant());
				// The selection flags above are sent as lowercase "true" or "false".
				UpdatePreview();
			}

			/// <summary>
			/// The original web form is restored before pruning, so each refresh prunes from the
			/// same starting document and not from one pruned earlier.
			/// </summary>
			private void UpdatePreview()
			{
				((Page)this.Page).Result.PreviewProvider.RestoreOriginalWebForm();
				Helpers.RemoveUnusedControls(((Page)this.Page).Result.MasterPageItemsValues, ((Page)this.Page).Result.PreviewProvider.WebFormDocument);
				string html = GetMasterPagePreviewHTML();
				((Page)this.Page).SetHtml(html, ((Page)this.Page).PreviewFrame);
			}

			public string GetMasterPagePreviewHTML()
			{
				// The current placeholder object is kept so it can be put back after rendering.
				// EnableSampleComponents is then set to true, not to its earlier value.
				WebPanel objectInContentPlaceHolder = ((Page)this.Page).Result.PreviewProvider.ObjectInContentPlaceHolder;
				((Page)this.Page).Result.PreviewProvider.EnableSampleComponents = false;
				((Page)this.Page).Result.PreviewProvider.ObjectInContentPlaceHolder = null;
				string previewHtml = Helpers.GetPreviewHtml(((Page)this.Page).Result);
				((Page)this.Page).Result.PreviewProvider.ObjectInContentPlaceHolder = objectInContentPlaceHolder;
				((Page)this.Page).Result.PreviewProvider.EnableSampleComponents = true;
				return previewHtml;
			}

			public void MasterPageClicked(int masterPageNo)
			{
				// Numbers outside 1..ActualMasterPages.Count are ignored: with three master pages,
				// 0 and 4 do nothing. Clicking the page that is already selected does not reselect
				// it.
				if (masterPageNo >= 1 && masterPageNo <= ((Page)this.Page).Result.DscTheme.ActualMasterPages.Count)
				{
					if (masterPageNo != SelectedMasterPageNo)
					{
						SelectMasterPage(masterPageNo);
					}
				}
			}

			public void OptionChecked(string elementId, bool value)
			{
				// An element id with no saved value is ignored, and no preview refresh happens.
				LanviRa.Utils.Settings.DesignSystemConfigurationWizard.MasterPageItemValue masterPageItemValue = Helpers.GetMasterPageItemValue(((Page)this.Page).Result.MasterPageItemsValues, elementId);
				if (masterPageItemValue != null)
				{
					masterPageItemValue.Enabled = value;
					foreach (LanviRa.Utils.Settings.DesignSystemConfigurationWizard.MasterPagePropertyValue property in masterPageItemValue.Properties)
					{
						((MasterPagesPage)this.Page).SetEnable(property.ControlId, value);
					}
					// Only the UIConfiguration element also enables or disables the three
					// selection switches.
					if (masterPageItemValue.Name == "UIConfiguration")
					{
						((MasterPagesPage)this.Page).SetEnable("BaseColorSelection", value);
						((MasterPagesPage)this.Page).SetEnable("DarkModeSelection", value);
						((MasterPagesPage)this.Page).SetEnable("LanguageSelection", value);
					}
					UpdatePreview();
				}
			}

			/// <summary>
			/// These three setters only store the flag and do not refresh the preview.
			/// </summary>
			public void SetColorPaletteCustomization(bool value)
			{
				((Page)this.Page).Result.EnableBaseColorSelection = value;
			}

			public void SetDarkModeSelection(bool value)
			{
				((Page)this.Page).Result.EnableDarkModeSelection = value;
			}

			public void SetLanguageSelection(bool value)
			{
				((Page)this.Page).Result.EnableLanguageSelection = value;
			}

			public void PropertyChecked(string elementId, string controlName, string propertyName, bool value)
			{
				// The bool is stored as "True" or "False" from bool.ToString, unlike the lowercase
				// strings sent to the page fields.
				SetElementValue(elementId, controlName, propertyName, value.ToString());
			}

			public void PropertyChanged(string elementId, string controlName, string propertyName, string value)
			{
				SetElementValue(elementId, controlName, propertyName, value);
			}

			public void SelectImageFromFile(string imageName)
			{
				// An unknown image name does nothing.
				StaticImage img = ((Page)this.Page).Result.Images.Find((StaticImage x) => x.Name == imageName);
				if (img != null)
				{
					// The dialog is queued through the UI environment and is not shown inside the
					// JavaScript callback.
					UIServices.Environment.BeginInvoke(delegate
					{
						OpenFileDialog openFileDialog = new OpenFileDialog();
						openFileDialog.Filter = "Image Files(*.BMP;*.JPG;*.GIF;*.PNG;*.SVG)|*.BMP;*.JPG;*.GIF;*.PNG;*.SVG";
						OpenFileDialog openFileDialog2 = openFileDialog;
						if (openFileDialog2.ShowDialog() == DialogResult.OK)
						{
							try
							{
								img.FilePath = openFileDialog2.FileName;
							}
							catch (Exception ex)
							{
								// The preview is still refreshed after this error message, because
								// UpdatePreview runs after the try block either way.
								MessageBox.Show(ex.Message, "Change " + img.Description + " error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
							}
							UpdatePreview();
						}
					});
				}
			}

			public void SelectImageFromKB(string imageName)
			{
				StaticImage img = ((Page)this.Page).Result.Images.Find((StaticImage x) => x.Name == imageName);
				if (img != null)
				{
					UIServices.Environment.BeginInvoke(delegate
					{
						// The selection is accepted only when the dialog reports success and the
						// chosen image has an EntityKey.
						if (Jalnora.Genexus.Common.Services.GenexusUIServices.SelectImage.SelectImage(LanviRa.Utils.Context.Model, out LocalizableImageReference selectedImage) && selectedImage.EntityKey != null)
						{
							img.LocalizableImage = selectedImage;
							UpdatePreview();
						}
					});
				}
			}

			private void SetElementValue(string elementId, string controlName, string propertyName, string value)
			{
				LanviRa.Utils.Settings.DesignSystemConfigurationWizard.MasterPageItemValue masterPageItemValue = Helpers.GetMasterPageItemValue(((Page)this.Page).Result.MasterPageItemsValues, elementId);
				// Writing an unchanged value is skipped, which avoids a needless preview rebuild.
				if (masterPageItemValue != null && (string)masterPageItemValue.GetPropertyValue(controlName, propertyName) != value)
				{
					masterPageItemValue.SetPropertyValue(controlName, propertyName, value);
					UpdatePreview();
				}
			}
		}

		private partial class MasterPageItem
		{
			/// <summary>
			/// Serialized as "id" in the elements JSON sent to the page.
			/// </summary>
			[JsonProperty("id")]
			public string Id { get; set; }
		}

		public partial class Control
		{
			public partial class ConfigProperty
			{
				/// <summary>
				/// One-way converter: it writes a PropertyType as its ToString text, and reading
				/// throws NotSupportedException.
				/// </summary>
				public class PropertyTypeJsonConverter : JsonConverter
				{
					public override bool CanConvert(Type objectType)
					{
						return objectType == typeof(LanviRa.KBUtilities.DesignSystemConfiguration.Control.PropertyType);
					}

					public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
					{
						throw new NotSupportedException();
					}

					public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
					{
						writer.WriteValue(value.ToString());
					}
				}
			}
		}
	}
}
