/*
 * Runs the wizard step where the user picks a master page from the theme, switches its elements on
 * or off and edits their properties, with a live preview. On activation the page checks Result's
 * master page and clears the preview's placeholder object and sample components. It then hands the
 * page's 1-based position to the script bridge. The nested JavascriptMethods class receives calls
 * from the page script under "dscMasterPage" and reads and writes the same Page.Result. Selecting
 * a master page stores it in Result, sends the element list as JSON through the "elements" event,
 * sets three selection fields and rebuilds the preview. Script numbers master pages from 1, while
 * theme lookups subtract 1.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Services;
using Newtonsoft.Json;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using DesignSystemConfiguration = LanviRa.KBUtilities.DesignSystemConfiguration;
using DesignSystemConfigurationWizard = LanviRa.Utils.Settings.DesignSystemConfigurationWizard;
namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class MasterPagesPage : Page
	{
		public override string Description => "Master page";
		public override string SelectedIconName => "MasterPage_Selected.svg";
		public override string UnselectedIconName => "MasterPage_Normal.svg";

		public override string Html => MasterPagesPageHtml.Html;

		public override void OnActivate()
		{
			// The same check also runs in OnSkipped, so Result gets it whether this step is shown
			// or skipped.
			DesignSystemConfiguration.Helpers.CheckMasterPage(Result);
			Result.PreviewProvider.ObjectInContentPlaceHolder = null;
			// The next line converts the 0-based theme position to the script's 1-based number:
			// position 0 becomes 1, and SetMasterPage subtracts 1 again when indexing the theme.
			Result.PreviewProvider.ClearSampleComponents();
			((JavascriptMethods)this.JavascriptMethodsClass).SetMasterPage(this.Result.DscTheme.GetMasterPagePosition(this.Result.MasterPage) + 1);
			base.OnActivate();
		}

		public override bool OnSkipped()
		{
			DesignSystemConfiguration.Helpers.CheckMasterPage(Result);
			return base.OnSkipped();
		}

		/// <summary>
		/// The sender is cast to State, so raising this from any other object type throws
		/// InvalidCastException.
		/// </summary>
		private void Result_MasterPageChanged(object sender, EventArgs e)
		{
			DesignSystemConfiguration.Helpers.InitializeMasterPage(((DesignSystemConfiguration.State)sender));
		}

		/// <summary>
		/// This is an iterator, so items are built anew each time it is enumerated and reflect
		/// Result's values at that moment. Enabled is the element's availability under the theme's
		/// style object, and Checked starts out equal to it.
		/// </summary>
		private IEnumerable<MasterPageItem> MasterPageItems
		{
			get
			{
				foreach(DesignSystemConfiguration.Element designSystemConfigurationElement in this.Result.MasterPageDescription.Elements)
				{
                    var elementId = designSystemConfigurationElement.Id;
                    MasterPageItem masterPageItem = new MasterPageItem();
                    masterPageItem.Id = designSystemConfigurationElement.Id;
                    masterPageItem.Enabled = designSystemConfigurationElement.Available(this.Result.DscTheme.StyleObject);
                    masterPageItem.Checked = designSystemConfigurationElement.Available(this.Result.DscTheme.StyleObject);
                    masterPageItem.Controls = new List<Control>();
                    MasterPageItem masterPageItem2 = masterPageItem; 
                    // A null item value means nothing is stored for this element, so it keeps
                    // Checked equal to availability and keeps the description's property defaults.
                    DesignSystemConfigurationWizard.MasterPageItemValue itemValue = DesignSystemConfiguration.Helpers.GetMasterPageItemValue(Result.MasterPageItemsValues, elementId);
                    if(itemValue != null)
                    {
						// A stored choice can only turn an element off. If Enabled is true but the
						// element is unavailable, Checked stays false.
						masterPageItem2.Checked = itemValue.Enabled && designSystemConfigurationElement.Available(this.Result.DscTheme.StyleObject);
                    }
					foreach(DesignSystemConfiguration.Control designSystemConfigurationControl in designSystemConfigurationElement.Controls)
					{
						Control control = new Control();
						control.Properties = new List<Control.ConfigProperty>();
						Control control2 = control; 
						foreach(DesignSystemConfiguration.Control.ConfigProperty configProperty in designSystemConfigurationControl.Properties)
						{
							Control.ConfigProperty configProperty2 = new Control.ConfigProperty();
							configProperty2.ControlId = configProperty.ControlId;
							configProperty2.Type = configProperty.Type;
							configProperty2.Value = configProperty.Value;
                            Control.ConfigProperty property = configProperty2;
							// The stored override is looked up by control name and property name.
							// A missing item, a missing property or a null value all leave the
							// description's default in place.
							string value = (itemValue == null) ? (null) : (itemValue.GetPropertyByName(configProperty.ControlName, configProperty.PropertyName)?.Value);
							if(value != null)
                            {
                                property.Value = value;
                            }
							control2.Properties.Add(property);
						}
						masterPageItem2.Controls.Add(control2);
					}
					yield return masterPageItem2;
				}
			}
		}
		public partial class Control
        {
			public partial class ConfigProperty
			{
				/// <summary>
				/// Writes PropertyType values as their ToString name. ReadJson throws
				/// NotSupportedException, so this converter can only serialize.
				/// </summary>
				public class PropertyTypeJsonConverter :
				 JsonConverter
				{
					public override bool CanConvert(Type objectType)
					{
						return objectType == typeof(DesignSystemConfiguration.Control.PropertyType);
					}
					public override object ReadJson(JsonReader reader, Type objectType,
					 object existingValue, JsonSerializer serializer)
					{
						throw new NotSupportedException();
					}
					public override void WriteJson(JsonWriter writer, object value,
					 JsonSerializer serializer)
					{
						writer.WriteValue(value.ToString());
					}
				}
			}
		}

		private partial class MasterPageItem
        {
			/// <summary>
			/// Serialized under the lowercase key "id" in the elements JSON.
			/// </summary>
			[JsonProperty("id")]
			public string Id { get; set; }
		}
		private partial class JavascriptMethods : WebPage.IJavascriptMethods
		{ 
			public string JsNamespace => "dscMasterPage";

			/// <summary>
			/// The setter casts to MasterPagesPage, so assigning any other WebPage throws
			/// InvalidCastException.
			/// </summary>
			public WebPage Parent { get => (WebPage)(Page); set => Page = (MasterPagesPage)value; }

			/// <summary>
			/// Fills the selectedMasterPage field with the delimited name of the master page at
			/// masterPageNo - 1, then performs the full selection.
			/// </summary>
			public void SetMasterPage(int masterPageNo)
			{
         		Page.SetFieldValue("selectedMasterPage", LanviRa.Utils.JavascriptHelpers.DelimitString(Page.Result.DscTheme.GetMasterPageAt(masterPageNo -1).Name));
				SelectMasterPage(masterPageNo);
			}
			public void SelectMasterPage(int masterPageNo)
			{
                // Shows the wait content in the preview frame. UpdatePreview at the end replaces
                // it with the rendered HTML.
                Page.SetWaitHtml(Page.PreviewFrame);
				// Remembered so MasterPageClicked can ignore clicks on the page that is already
				// selected.
				SelectedMasterPageNo = masterPageNo;
				Page.Result.MasterPage = Page.Result.DscTheme.GetMasterPageAt(SelectedMasterPageNo - 1);
				// Enumerating the iterator here builds the items after Result.MasterPage has been
				// assigned.
				var masterPageItemsJson = JsonConvert.SerializeObject(((MasterPagesPage)this.Page).MasterPageItems);
				((WebPage)Page).RaiseEvent("elements", masterPageItemsJson);
				// The flags are lowercased, so the script receives "true" or "false" rather than
				// "True" or "False".
				Page.SetFieldValue("BaseColorSelection", (Page.Result.EnableBaseColorSelection).ToString().ToLowerInvariant());
				Page.SetFieldValue("DarkModeSelection", (Page.Result.EnableDarkModeSelection).ToString().ToLowerInvariant());
				Page.SetFieldValue("LanguageSelection", (Page.Result.EnableLanguageSelection).ToString().ToLowerInvariant());
                UpdatePreview();
			}
			private void UpdatePreview()
			{
				// Restores the original form before removing controls. Each refresh therefore
				// trims the original document instead of one already trimmed.
				Page.Result.PreviewProvider.RestoreOriginalWebForm();
                DesignSystemConfiguration.Helpers.RemoveUnusedControls(Page.Result.MasterPageItemsValues, Page.Result.PreviewProvider.WebFormDocument);
				string html = GetMasterPagePreviewHTML();
				Page.SetHtml(html, Page.PreviewFrame);
            }
			public string GetMasterPagePreviewHTML()
			{
				// Saves the placeholder object and renders with it and the sample components
				// turned off. Afterwards the object is put back and samples are set to true,
				// whatever they were before.
				Jalnora.Genexus.Common.Objects.WebPanel masterPage;
				masterPage = (Jalnora.Genexus.Common.Objects.WebPanel)Page.Result.PreviewProvider.ObjectInContentPlaceHolder;
				Page.Result.PreviewProvider.EnableSampleComponents = false;
				Page.Result.PreviewProvider.ObjectInContentPlaceHolder = null;
				var previewHTML = DesignSystemConfiguration.Helpers.GetPreviewHtml(Page.Result);
				Page.Result.PreviewProvider.ObjectInContentPlaceHolder = masterPage;
				Page.Result.PreviewProvider.EnableSampleComponents = true;
				return previewHTML;
			}
			public void MasterPageClicked(int masterPageNo)
			{
				// Numbers outside 1..ActualMasterPages.Count are ignored. With 3 master pages, 0
				// and 4 do nothing.
				if (masterPageNo < 1 || masterPageNo > Page.Result.DscTheme.ActualMasterPages.Count) 
				{ 
					return;
				} 
				if (masterPageNo == this.SelectedMasterPageNo) 
				{ 
					return;
				} 
				SelectMasterPage(masterPageNo);
			}

			/// <summary>
			/// Unknown element ids are ignored. Otherwise the stored Enabled flag changes, each
			/// property's control is enabled or disabled to match, and the "UIConfiguration"
			/// element also toggles the three selection controls.
			/// </summary>
			public void OptionChecked(string elementId, bool value)
			{
				var itemValue = DesignSystemConfiguration.Helpers.GetMasterPageItemValue(Page.Result.MasterPageItemsValues, elementId);
				if(itemValue == null)
                {
					return;
                }
				itemValue.Enabled = value;
				foreach (var controlProperty in itemValue.Properties)
				{
					Page.SetEnable(controlProperty.ControlId, value);
				}
				if(itemValue.Name == "UIConfiguration")
				{
					Page.SetEnable("BaseColorSelection", value);
					Page.SetEnable("DarkModeSelection", value);
					Page.SetEnable("LanguageSelection", value);
				}
				UpdatePreview();
			}

			/// <summary>
			/// This and the next two setters only store the flag in Result and do not refresh the
			/// preview.
			/// </summary>
			public void SetColorPaletteCustomization(bool value)
			{
				Page.Result.EnableBaseColorSelection = value;
			}

			public void SetDarkModeSelection(bool value)
			{
				Page.Result.EnableDarkModeSelection = value;
			}
			
			public void SetLanguageSelection(bool value)
			{
				Page.Result.EnableLanguageSelection = value;
			}
			
			/// <summary>
			/// bool.ToString yields "True" or "False", capitalized, unlike the lowercased flags
			/// sent when a master page is selected.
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
			/// An image name that is not in Result.Images does nothing. The file dialog is queued
			/// through BeginInvoke instead of being shown inside the script call.
			/// </summary>
			public void SelectImageFromFile(string imageName)
            {
				var img = Page.Result.Images.Find(x => x.Name == imageName);
				if (img != null)
				{
					Action a = delegate
					{
						var ofd = new OpenFileDialog(); 
						ofd.Filter = "Image Files(*.BMP;*.JPG;*.GIF;*.PNG;*.SVG)|*.BMP;*.JPG;*.GIF;*.PNG;*.SVG";
						if (ofd.ShowDialog() == DialogResult.OK)
						{
                            try
							{
								// If assigning the path throws, the message is shown in a dialog
								// and the preview is still refreshed.
								img.FilePath = ofd.FileName;
							}
							catch (Exception ex)
							{
								MessageBox.Show(ex.Message, "Change " + img.Description + " error", MessageBoxButtons.OK, MessageBoxIcon.Error);
							}
							UpdatePreview();
						}
					};
					UIServices.Environment.BeginInvoke(a);
				}
            }

			/// <summary>
			/// The chosen image is applied only when the user confirms the selection and the result
			/// has a non-null EntityKey.
			/// </summary>
			public void SelectImageFromKB(string imageName)
            {
				var img = Page.Result.Images.Find(x => x.Name == imageName);
				if (img != null)
				{
					Action a = delegate
					{
						Jalnora.Genexus.Common.CustomTypes.LocalizableImageReference selectedImage;
						if (GenexusUIServices.SelectImage.SelectImage(LanviRa.Utils.Context.Model, out selectedImage))
						{
							if (selectedImage.EntityKey != null)
							{
								img.LocalizableImage = selectedImage;
								UpdatePreview();
							}
						}
					};
					UIServices.Environment.BeginInvoke(a);
				}
			}
            #region Helper functions
            /// <summary>
            /// Returns early for an unknown element or an unchanged value, so repeated identical
            /// script events do not rebuild the preview. The comparison is string equality by
            /// value.
            /// </summary>
            private void SetElementValue(string elementId, string controlName, string propertyName, string value)
            {
				var itemValue = DesignSystemConfiguration.Helpers.GetMasterPageItemValue(Page.Result.MasterPageItemsValues, elementId);
				if(itemValue == null)
				{ 
					return;
				}
				var current = itemValue.GetPropertyValue(controlName, propertyName);
				if(current == value)
				{
					return;
				}
				itemValue.SetPropertyValue(controlName, propertyName, value);
				UpdatePreview();
			}
			
			#endregion
		}
	}
}
