/*
 * Runs the master page step of an HTML-based design-system wizard. It builds the selectable master
 * page elements as JSON for the page script and keeps the shared Result state in step with the
 * script's callbacks. On activation the step validates the master page, clears the preview's
 * content object and sample components, and tells the script helper which master page is current.
 * The nested JavascriptMethods class, whose JsNamespace is dscMasterPage, handles selecting master
 * pages, toggling elements, editing properties and choosing images. Most of these changes
 * re-render the preview frame.
 */
using LanviRa.Utils;
using LanviRa.Utils.Settings.DesignSystemConfigurationWizard;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Services;
using CefSharp;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using LanviRa.Utils.UI.HtmlWizard;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class MasterPagesPage : Page
	{
		/// <summary>
		/// The sender is cast to State, so this handler expects the wizard state object as its
		/// sender.
		/// </summary>
		private void Result_MasterPageChanged(object sender, EventArgs e)
		{
			Helpers.InitializeMasterPage((State)sender);
		}

		public override string Description => "Master page";
		public override string SelectedIconName => "MasterPage_Selected.svg";
		public override string UnselectedIconName => "MasterPage_Normal.svg";
		public override string Html => MasterPagesPageHtml.Html;
		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);
			// Clearing the content placeholder object and sample components lets the preview show
			// the master page on its own.
			Result.PreviewProvider.ObjectInContentPlaceHolder = null;
			Result.PreviewProvider.ClearSampleComponents();

			((JavascriptMethods)JavascriptMethodsClass).SetMasterPage(Result.DscTheme.GetMasterPagePosition(Result.MasterPage) + 1);

			// SetMasterPage above gets the 0-based theme position plus one. For example, position
			// 0 is sent as master page 1, and JavascriptMethods subtracts one again when indexing
			// DscTheme.
			base.OnActivate();
		}

		public override bool OnSkipped()
		{
			// The master page is checked here as well, so it is validated whether the step is
			// shown or skipped.
			Helpers.CheckMasterPage(Result);
			return base.OnSkipped();
		}

		/// <summary>
		/// This is a lazy iterator, so each enumeration rebuilds the items from the current
		/// Result.MasterPage state. Here it is enumerated when SelectMasterPage serializes it.
		/// </summary>
		private IEnumerable<MasterPageItem> MasterPageItems
		{
			get
			{
				foreach (var element in Result.MasterPageDescription.Elements)
				{
					// Enabled and Checked both start from whether the element is available for the
					// theme's style object.
					var item = new MasterPageItem
					{
						Id = element.Id,
						Enabled = element.Available(Result.DscTheme.StyleObject),
						Checked = element.Available(Result.DscTheme.StyleObject),
						Controls = new List<Control>()
					};

					// This is null for elements with no stored settings, and then every default
					// from the description is kept.
					var propertyValue = Helpers.GetMasterPageItemValue(Result.MasterPageItemsValues, (string)element.Id);
					if (propertyValue != null)
					{
						// A stored value can only clear the check: an element that is not
						// available stays unchecked even if it was saved as enabled.
						item.Checked = propertyValue.Enabled && element.Available(Result.DscTheme.StyleObject);
					}

					foreach (var propertyControl in element.Controls)
					{
						var control = new Control
						{
							Properties = new List<Control.ConfigProperty>()
						};
						foreach (var configProperty in propertyControl.Properties)
						{
							Control.ConfigProperty props = new Control.ConfigProperty
							{
								ControlId = configProperty.ControlId,
								Type = configProperty.Type,
								Value = configProperty.Value
							};

							string configPropertyValue;
							if (propertyValue == null)
							{
								configPropertyValue = null;
							}
							else
							{
								// The stored value overrides the description default only when the
								// lookup returns a MasterPagePropertyValue with a non-null Value.
								// Any other result leaves the default in props.Value.
								object pv = propertyValue.GetPropertyByName(configProperty.ControlName, configProperty.PropertyName);
								configPropertyValue = (pv as MasterPagePropertyValue)?.Value ?? null;
							}

							if (configPropertyValue != null)
							{
								props.Value = configPropertyValue;
							}

							control.Properties.Add(props);
						}

						item.Controls.Add(control);
					}

					yield return item;
				}
			}
		}

		/// <summary>
		/// These are the JSON records sent to the script through the elements event, with lowercase
		/// names set by JsonProperty.
		/// </summary>
		private class MasterPageItem
		{
			[JsonProperty("id")]
			public string Id { get; set; }

			[JsonProperty("enabled")]
			public bool Enabled;

			[JsonProperty("checked")]
			public bool Checked;

			[JsonProperty("controls")]
			public List<Control> Controls;
		}
		public class Control
		{
			[JsonProperty("properties")]
			public List<ConfigProperty> Properties;

			public class ConfigProperty
			{
				[JsonProperty("controlId")]
				public string ControlId;

				[JsonProperty("type")]
				[JsonConverter(typeof(PropertyTypeJsonConverter))]
				public LanviRa.KBUtilities.DesignSystemConfiguration.Control.PropertyType Type;

				[JsonProperty("value")]
				public string Value;

				/// <summary>
				/// The converter only writes: it emits the enum's ToString name, and ReadJson
				/// throws, so these classes can be serialized but not read back.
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

		/// <summary>
		/// Parent's setter casts to MasterPagesPage, so assigning any other WebPage throws.
		/// </summary>
		class JavascriptMethods : WebPage.IJavascriptMethods
		{
			private MasterPagesPage Page;
			/// <summary>
			/// Holds a 1-based master page number, and stays 0 until the first selection.
			/// </summary>
			private int SelectedMasterPageNo;

			public string JsNamespace => "dscMasterPage";
			public WebPage Parent
			{
				get { return this.Page; }
				set { this.Page = (MasterPagesPage)value; }
			}

			/// <summary>
			/// The master page's name is written to selectedMasterPage before selecting. Unlike
			/// MasterPageClicked, there is no same-number check, so activation always refreshes the
			/// elements and the preview.
			/// </summary>
			public void SetMasterPage(int masterPageNo)
			{
				this.Page.SetFieldValue("selectedMasterPage", JavascriptHelpers.DelimitString(((Page)this.Page).Result.DscTheme.GetMasterPageAt(masterPageNo - 1).Name));
				SelectMasterPage(masterPageNo);
			}

			public void SelectMasterPage(int masterPageNo)
			{
				// The wait HTML is shown first, because serializing the items and rendering the
				// preview come after.
				this.Page.SetWaitHtml(this.Page.PreviewFrame);
				SelectedMasterPageNo = masterPageNo;
				((Page)this.Page).Result.MasterPage = ((Page)this.Page).Result.DscTheme.GetMasterPageAt(SelectedMasterPageNo - 1);
				// Serializing after Result.MasterPage is assigned makes the iterator describe the
				// newly chosen master page.
				var elements = JsonConvert.SerializeObject(this.Page.MasterPageItems);
				this.Page.RaiseEvent("elements", elements);
				this.Page.SetFieldValue("BaseColorSelection", ((Page)this.Page).Result.EnableBaseColorSelection.ToString().ToLowerInvariant());
				this.Page.SetFieldValue("DarkModeSelection", ((Page)this.Page).Result.EnableDarkModeSelection.ToString().ToLowerInvariant());
				this.Page.SetFieldValue("LanguageSelection", ((Page)this.Page).Result.EnableLanguageSelection.ToString().ToLowerInvariant());

				UpdatePreview();
			}

			/// <summary>
			/// The original web form is restored before unused controls are removed, so each pass
			/// starts from the unmodified document rather than from an earlier pass's removals.
			/// </summary>
			private void UpdatePreview()
			{
				string html;

				((Page)this.Page).Result.PreviewProvider.RestoreOriginalWebForm();
				Helpers.RemoveUnusedControls(((Page)this.Page).Result.MasterPageItemsValues, ((Page)this.Page).Result.PreviewProvider.WebFormDocument);
				html = GetMasterPagePreviewHTML();

				this.Page.SetHtml(html, this.Page.PreviewFrame);

			}

			public string GetMasterPagePreviewHTML()
			{
				// The content object and sample-component flag are saved and then cleared only for
				// this render. Afterwards the content object is put back and sample components are
				// switched back on.
				WebPanel originalObject = (WebPanel)((Page)this.Page).Result.PreviewProvider.ObjectInContentPlaceHolder;

				((Page)this.Page).Result.PreviewProvider.EnableSampleComponents = false;
				((Page)this.Page).Result.PreviewProvider.ObjectInContentPlaceHolder = null;
				object html = Helpers.GetPreviewHtml(((Page)this.Page).Result);

				((Page)this.Page).Result.PreviewProvider.ObjectInContentPlaceHolder = originalObject;
				((Page)this.Page).Result.PreviewProvider.EnableSampleComponents = true;

				return (string)html;
			}

			public void MasterPageClicked(int masterPageNo)
			{
				// Numbers outside 1 to ActualMasterPages.Count are ignored; for example, with
				// three master pages, 0 and 4 do nothing.
				if (masterPageNo < 1 ||
					masterPageNo > ((Page)this.Page).Result.DscTheme.ActualMasterPages.Count)
				{
					return;
				}

				// Clicking the already selected master page skips the reload and re-render.
				if (masterPageNo == SelectedMasterPageNo)
				{
					return;
				}

				SelectMasterPage(masterPageNo);
			}

			public void OptionChecked(string elementId, bool value)
			{
				// Unknown element ids return without changes or a preview update.
				MasterPageItemValue setting = Helpers.GetMasterPageItemValue(((Page)this.Page).Result.MasterPageItemsValues, elementId);
				if (setting == null)
				{
					return;
				}

				setting.Enabled = value;

				foreach (var property in setting.Properties)
				{
					this.Page.SetEnable(property.ControlId, value);
				}

				// The UIConfiguration element also gates the three selection fields that
				// SelectMasterPage fills.
				if (setting.Name == "UIConfiguration")
				{
					this.Page.SetEnable("BaseColorSelection", value);
					this.Page.SetEnable("DarkModeSelection", value);
					this.Page.SetEnable("LanguageSelection", value);
				}

				UpdatePreview();
			}

			/// <summary>
			/// The three setters below only store their flag in Result and do not refresh the
			/// preview.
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
				// The bool is stored as text through ToString, that is, as "True" or "False".
				SetElementValue(elementId, controlName, propertyName, value.ToString());
			}
			public void PropertyChanged(string elementId, string controlName, string propertyName, string value)
			{
				SetElementValue(elementId, controlName, propertyName, value);
			}
			public void SelectImageFromFile(string imageName)
			{
				var img = ((Page)this.Page).Result.Images.Find(x => x.Name == imageName);
				if (img == null)
				{
					return;
				}

				// The dialog is posted through BeginInvoke, so this callback returns before the
				// user picks a file.
				UIServices.Environment.BeginInvoke(() =>
				{
					var fileDialog = new OpenFileDialog { Filter = "Image Files(*.BMP;*.JPG;*.GIF;*.PNG;*.SVG)|*.BMP;*.JPG;*.GIF;*.PNG;*.SVG" };

					if (fileDialog.ShowDialog() == DialogResult.OK)
					{
						try
						{
							img.FilePath = fileDialog.FileName;
						}
						catch (Exception e)
						{
							// A failed FilePath assignment is shown to the user, and the preview
							// below is still refreshed after the error.
							MessageBox.Show(e.Message, "Change " + img.Description + " error", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}

						UpdatePreview();
					}
				});
			}
			public void SelectImageFromKB(string imageName)
			{
				var img = ((Page)this.Page).Result.Images.Find(x => x.Name == imageName);

				if (img == null)
				{
					return;
				}

				UIServices.Environment.BeginInvoke(() =>
				{
					var selectImageService = GenexusUIServices.SelectImage;

					// The image is replaced only when the user confirms a selection that has a
					// non-null EntityKey.
					if (selectImageService.SelectImage(Context.Model, out Jalnora.Genexus.Common.CustomTypes.LocalizableImageReference image)
						&& image.EntityKey != null)
					{
						img.LocalizableImage = image;
						UpdatePreview();
					}
				});
			}

			private void SetElementValue(string elementId, string controlName, string propertyName, string value)
			{
				MasterPageItemValue setting = Helpers.GetMasterPageItemValue(((Page)this.Page).Result.MasterPageItemsValues, elementId);
				if (setting == null)
				{
					return;
				}

				// An unchanged value returns early, so repeated events from the script do not
				// re-render the preview.
				if (setting.GetPropertyValue(controlName, propertyName) == value)
				{
					return;
				}

				setting.SetPropertyValue(controlName, propertyName, value);
				UpdatePreview();
			}
		}
	}
}
