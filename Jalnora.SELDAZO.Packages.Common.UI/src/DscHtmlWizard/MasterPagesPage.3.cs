/*
 * Lets the user choose a master page from the design system theme and turn its elements on or off
 * and set their properties, rebuilding an HTML preview after each change. OnActivate calls
 * SetMasterPage, and SelectMasterPage stores the choice in Result, sends the element list to the
 * page script as JSON through the "elements" event, then refreshes the preview. The nested
 * JavascriptMethods class receives the script's callbacks for clicks, option and property changes
 * and image choices. It writes each one into Result.MasterPageItemsValues or a Result flag, and
 * most of them then call UpdatePreview. Master page numbers passed to and from the script are
 * 1-based, while the theme's lookups are 0-based.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.Settings.DesignSystemConfigurationWizard;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.KBUtilities;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using LanviRa.Utils;
using Newtonsoft.Json;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class MasterPagesPage : Page
	{
		#region Protected

		public override string Description
		{
			get { return "Master page"; }
		}

		public override string SelectedIconName
		{
			get { return "MasterPage_Selected.svg"; }
		}

		public override string UnselectedIconName
		{
			get { return "MasterPage_Normal.svg"; }
		}

		public override string Html
		{
			get { return MasterPagesPageHtml.Html; }
		}

		/// <summary>
		/// GetMasterPagePosition is 0-based and the script numbering is 1-based, so position 0 is
		/// sent as 1 and SetMasterPage subtracts it back.
		/// </summary>
		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);

			Result.PreviewProvider.ObjectInContentPlaceHolder = null;
			Result.PreviewProvider.ClearSampleComponents();

			((JavascriptMethods)JavascriptMethodsClass).SetMasterPage(Result.DscTheme.GetMasterPagePosition(Result.MasterPage) + 1);

			base.OnActivate();
		}

		/// <summary>
		/// Calls the same CheckMasterPage as OnActivate, so Result goes through that call even when
		/// the page is skipped.
		/// </summary>
		public override bool OnSkipped()
		{
			Helpers.CheckMasterPage(Result);
			return base.OnSkipped();
		}

		#endregion

		/// <summary>
		/// The sender is cast to DesignSystemConfiguration.State, so raising this event with any
		/// other sender type throws InvalidCastException.
		/// </summary>
		private void Result_MasterPageChanged(object sender, EventArgs e)
		{
			Helpers.InitializeMasterPage((DesignSystemConfiguration.State)sender);
		}

		/// <summary>
		/// Builds a new list on every read, merging the theme's element description with the saved
		/// item values, and is serialized to JSON in SelectMasterPage.
		/// </summary>
		private List<MasterPageItem> MasterPageItems
		{
			get
			{
				List<MasterPageItem> items = new List<MasterPageItem>();

				foreach (DesignSystemConfiguration.Element element in Result.MasterPageDescription.Elements)
				{
					// Both flags start from availability against the theme's style object, so an
					// unavailable element is disabled and unchecked.
					MasterPageItem item = new MasterPageItem
					{
						Id = element.Id,
						Enabled = element.Available(Result.DscTheme.StyleObject),
						Checked = element.Available(Result.DscTheme.StyleObject),
						Controls = new List<Control>()
					};

					MasterPageItemValue itemValue = Helpers.GetMasterPageItemValue(Result.MasterPageItemsValues, element.Id);
					// A saved value can only uncheck an available element, never check an
					// unavailable one: Checked is the saved Enabled AND availability.
					if (itemValue != null)
					{
						item.Checked = itemValue.Enabled && element.Available(Result.DscTheme.StyleObject);
					}

					foreach (DesignSystemConfiguration.Control elementControl in element.Controls)
					{
						Control control = new Control
						{
							Properties = new List<Control.ConfigProperty>()
						};

						foreach (DesignSystemConfiguration.Control.ConfigProperty elementProperty in elementControl.Properties)
						{
							Control.ConfigProperty property = new Control.ConfigProperty
							{
								ControlId = elementProperty.ControlId,
								Type = elementProperty.Type,
								Value = elementProperty.Value
							};

							// The saved override is matched by control and property name, and a
							// missing item or property keeps the description's default value.
							string value = itemValue?.GetPropertyByName(elementProperty.ControlName, elementProperty.PropertyName)?.Value;
							if (value != null)
							{
								property.Value = value;
							}

							control.Properties.Add(property);
						}

						item.Controls.Add(control);
					}

					items.Add(item);
				}

				// ToggleDark is handled only when UIConfiguration exists and is enabled. Its
				// Checked then comes from Result.EnableDarkModeSelection rather than its saved
				// value, and its Enabled becomes true.
				MasterPageItem uiConfiguration = items.Find(x => x.Id == "UIConfiguration");
				if (uiConfiguration != null && uiConfiguration.Enabled)
				{
					MasterPageItem toggleDark = items.Find(x => x.Id == "ToggleDark");
					if (toggleDark != null)
					{
						toggleDark.Enabled = uiConfiguration.Enabled;
						toggleDark.Checked = Result.EnableDarkModeSelection;
					}
				}

				return items;
			}
		}

		#region JavascriptMethods

		private partial class JavascriptMethods : IJavascriptMethods
		{
			#region Public

			public JavascriptMethods()
			{
			}

			public string JsNamespace
			{
				get { return "dscMasterPage"; }
			}

			public WebPage Parent
			{
				get { return Page; }
				set { Page = (MasterPagesPage)value; }
			}

			/// <summary>
			/// Writes the chosen master page's name, delimited as a JavaScript string, into the
			/// selectedMasterPage field, for example number 2 reads GetMasterPageAt(1).
			/// </summary>
			public void SetMasterPage(int masterPageNo)
			{
				Page.SetFieldValue("selectedMasterPage", JavascriptHelpers.DelimitString(Page.Result.DscTheme.GetMasterPageAt(masterPageNo - 1).Name));
				SelectMasterPage(masterPageNo);
			}

			/// <summary>
			/// Shows the wait HTML in the preview frame first, and records SelectedMasterPageNo so
			/// MasterPageClicked can ignore repeat clicks.
			/// </summary>
			public void SelectMasterPage(int masterPageNo)
			{
				Page.SetWaitHtml(Page.PreviewFrame);

				SelectedMasterPageNo = masterPageNo;
				Page.Result.MasterPage = Page.Result.DscTheme.GetMasterPageAt(SelectedMasterPageNo - 1);

				Page.RaiseEvent("elements", JsonConvert.SerializeObject(Page.MasterPageItems));

				// Booleans are lowercased so "True" becomes "true" as the script expects.
				Page.SetFieldValue("BaseColorSelection", Page.Result.EnableBaseColorSelection.ToString().ToLowerInvariant());
				Page.SetFieldValue("LanguageSelection", Page.Result.EnableLanguageSelection.ToString().ToLowerInvariant());

				UpdatePreview();
			}

			/// <summary>
			/// Renders with sample components disabled and no placeholder object, then puts back
			/// the saved placeholder object and sets sample components to true.
			/// </summary>
			public string GetMasterPagePreviewHTML()
			{
				WebPanel objectInContentPlaceHolder = Page.Result.PreviewProvider.ObjectInContentPlaceHolder;
				Page.Result.PreviewProvider.EnableSampleComponents = false;
				Page.Result.PreviewProvider.ObjectInContentPlaceHolder = null;

				string html = Helpers.GetPreviewHtml(Page.Result);

				Page.Result.PreviewProvider.ObjectInContentPlaceHolder = objectInContentPlaceHolder;
				Page.Result.PreviewProvider.EnableSampleComponents = true;
				return html;
			}

			/// <summary>
			/// Ignores out-of-range numbers, so with 3 master pages 0 and 4 are dropped, and
			/// clicking the current page does not rebuild the preview.
			/// </summary>
			public void MasterPageClicked(int masterPageNo)
			{
				if (masterPageNo < 1 || masterPageNo > Page.Result.DscTheme.ActualMasterPages.Count)
				{
					return;
				}

				if (masterPageNo != SelectedMasterPageNo)
				{
					SelectMasterPage(masterPageNo);
				}
			}

			/// <summary>
			/// Unknown element ids are ignored. Otherwise every property control of the item is
			/// enabled or disabled with the option.
			/// </summary>
			public void OptionChecked(string elementId, bool value)
			{
				MasterPageItemValue item = Helpers.GetMasterPageItemValue(Page.Result.MasterPageItemsValues, elementId);

				if (item != null)
				{
					item.Enabled = value;

					foreach (MasterPagePropertyValue property in item.Properties)
					{
						Page.SetEnable(property.ControlId, value);
					}

					// UIConfiguration also switches its three related controls, and ToggleDark is
					// stored in EnableDarkModeSelection, which MasterPageItems reads.
					if (item.Name == "UIConfiguration")
					{
						Page.SetEnable("BaseColorSelection", value);
						Page.SetEnable("ToggleDark", value);
						Page.SetEnable("LanguageSelection", value);
					}
					else if (item.Name == "ToggleDark")
					{
						Page.Result.EnableDarkModeSelection = value;
					}

					UpdatePreview();
				}
			}

			/// <summary>
			/// Only stores the flag, and the preview is not refreshed here.
			/// </summary>
			public void SetColorPaletteCustomization(bool value)
			{
				Page.Result.EnableBaseColorSelection = value;
			}

			public void SetLanguageSelection(bool value)
			{
				Page.Result.EnableLanguageSelection = value;
			}

			/// <summary>
			/// The bool is stored as text from ToString, giving "True" or "False".
			/// </summary>
			public void PropertyChecked(string elementId, string controlName, string propertyName, bool value)
			{
				SetElementValue(elementId, controlName, propertyName, value.ToString());
			}

			public void PropertyChanged(string elementId, string controlName, string propertyName, string value)
			{
				SetElementValue(elementId, controlName, propertyName, value);
			}

			/// <summary>
			/// An unknown image name is ignored. The file dialog runs through the UI environment's
			/// BeginInvoke.
			/// </summary>
			public void SelectImageFromFile(string imageName)
			{
				var img = Page.Result.Images.Find(x => x.Name == imageName);
				if (img != null)
				{
					UIServices.Environment.BeginInvoke(() =>
					{
						OpenFileDialog d = new OpenFileDialog();
						d.Filter = "Image Files(*.BMP;*.JPG;*.GIF;*.PNG;*.SVG)|*.BMP;*.JPG;*.GIF;*.PNG;*.SVG";
						if (d.ShowDialog() == DialogResult.OK)
						{
							// If setting FilePath throws, a message box shows the error and the
							// preview is still refreshed.
							try
							{
								img.FilePath = d.FileName;
							}
							catch (Exception ex)
							{
								MessageBox.Show(ex.Message, "Change " + img.Description + " error", MessageBoxButtons.OK, MessageBoxIcon.Error);
							}

							UpdatePreview();
						}
					});
				}
			}

			public void SelectImageFromKB(string imageName)
			{
				var img = Page.Result.Images.Find(x => x.Name == imageName);
				if (img != null)
				{
					UIServices.Environment.BeginInvoke(() =>
					{
						ISelectImageService x = GenexusUIServices.SelectImage;

						if (x.SelectImage(Context.Model, out LocalizableImageReference selected))
						{
							// A selection without an EntityKey is ignored and leaves the image
							// unchanged, as does cancelling the dialog.
							if (selected.EntityKey != null)
							{
								img.LocalizableImage = selected;
								UpdatePreview();
							}
						}
					});
				}
			}

			#endregion

			#region Private

			/// <summary>
			/// Each refresh calls RestoreOriginalWebForm and then RemoveUnusedControls on the web
			/// form document before rendering into the preview frame.
			/// </summary>
			private void UpdatePreview()
			{
				Page.Result.PreviewProvider.RestoreOriginalWebForm();
				Helpers.RemoveUnusedControls(Page.Result.MasterPageItemsValues, Page.Result.PreviewProvider.WebFormDocument);

				string html = GetMasterPagePreviewHTML();
				Page.SetHtml(html, Page.PreviewFrame);
			}

			/// <summary>
			/// Writes the value and refreshes only when it differs from the stored one, and an
			/// unknown element id is ignored.
			/// </summary>
			private void SetElementValue(string elementId, string controlName, string propertyName, string value)
			{
				var item = Helpers.GetMasterPageItemValue(Page.Result.MasterPageItemsValues, elementId);

				if (item != null && item.GetPropertyValue(controlName, propertyName) != value)
				{
					item.SetPropertyValue(controlName, propertyName, value);
					UpdatePreview();
				}
			}

			#endregion
		}

		#endregion

		#region MasterPageItem

		private partial class MasterPageItem
		{
			/// <summary>
			/// Serialized under the lowercase key "id" in the elements JSON.
			/// </summary>
			[JsonProperty("id")]
			public string Id { get; set; }
		}

		#endregion

		#region Control

		public partial class Control
		{
			#region Nested type: ConfigProperty

			public partial class ConfigProperty
			{
				#region Nested type: PropertyTypeJsonConverter

				/// <summary>
				/// Writes a PropertyType value as its enum name string. Reading is not supported
				/// and throws NotSupportedException, so the converter only serializes.
				/// </summary>
				public class PropertyTypeJsonConverter : JsonConverter
				{
					public override bool CanConvert(Type objectType)
					{
						return objectType == typeof(DesignSystemConfiguration.Control.PropertyType);
					}

					public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
						JsonSerializer serializer)
					{
						throw new NotSupportedException();
					}

					public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
					{
						writer.WriteValue(value.ToString());
					}
				}

				#endregion
			}

			#endregion
		}

		#endregion
	}
}
