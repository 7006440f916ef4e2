/*
 * Runs the master-page step of an HTML wizard. On activation it sends the current master page's
 * position to the script side through the nested bridge class. The bridge answers clicks and edits
 * from the page by updating the shared Result state (selected master page, per-element enabled
 * flags, property values and images) and then rebuilding the preview frame. Element descriptions
 * are merged with saved per-element values into items that are serialized to JSON and raised to
 * the script. Master page numbers cross the bridge 1-based and are turned into 0-based theme
 * positions.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.IO;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Packages.Common.UI.WimIntegration;
using Jalnora.SELDAZO.Packages.Common.UI.WimIntegration.MasterPage.Control.Properties.Selector;
using Jalnora.SELDAZO.SDPanelBuilderGen.Implementation.ResponsiveSimpleTables;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Jalnora.SELDAZO.Packages.Common.UI.MasterPage;
using Jalnora.SELDAZO.ObjectDesigner.UI.Controls.DesignerCombos;
using CefSharp;
using LanviRa.Utils.Settings.DesignSystemConfigurationWizard;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class MasterPagesPage : Page
	{
		private void Result_MasterPageChanged(object sender, EventArgs e)
		{
			// The sender must be the wizard State; any other sender type makes the cast throw.
			Helpers.InitializeMasterPage((State)sender);
		}

		public override string Description
		{
			get
			{
				return "Master page";
			}
		}

		public override string Html
		{
			get
			{
				return MasterPagesPageHtml.Html;
			}
		}

		public override void OnActivate()
		{
			// The check runs before the position lookup below reads Result.MasterPage.
			Helpers.CheckMasterPage(Result);
			// Clears the placeholder object and sample components before the first preview of this
			// step is built.
			Result.PreviewProvider.ObjectInContentPlaceHolder = null;
			// The 0-based theme position plus one is sent to SetMasterPage, which subtracts one
			// again: position 0 is sent as 1 and maps back to GetMasterPageAt(0).
			Result.PreviewProvider.ClearSampleComponents();
			((JavascriptMethods)JavascriptMethodsClass).SetMasterPage(Result.DscTheme.GetMasterPagePosition(Result.MasterPage) + 1);
			base.OnActivate();
		}

		public override bool OnSkipped()
		{
			Helpers.CheckMasterPage(Result);
			return base.OnSkipped();
		}

		/// <summary>
		/// Built lazily: each enumeration rebuilds the items from the current Result state. Enabled
		/// comes from availability for the style object. Checked also needs the saved Enabled flag
		/// when a saved value exists, so an available element saved as disabled gives Enabled true
		/// and Checked false.
		/// </summary>
		private IEnumerable<MasterPageItem> MasterPageItems
		{
			get
			{
				foreach (Element masterPageElement in Result.MasterPageDescription.Elements)
				{
					MasterPageItem masterPageItem = new MasterPageItem();
					masterPageItem.Id = (string)masterPageElement.Id;
					masterPageItem.Enabled = masterPageElement.Available(Result.DscTheme.StyleObject);
					masterPageItem.Checked = masterPageElement.Available(Result.DscTheme.StyleObject);
					masterPageItem.Controls = new List<Control>();
					MasterPageItemValue value = Helpers.GetMasterPageItemValue(Result.MasterPageItemsValues, (string)masterPageElement.Id);
					if (value != null)
					{
						masterPageItem.Checked = value.Enabled && masterPageElement.Available(Result.DscTheme.StyleObject);
					}

					foreach (Jalnora.SELDAZO.Packages.Common.UI.MasterPage.Control controlInElement in masterPageElement.Controls)
					{
						Control control = new Control();
						control.Properties = new List<Control.ConfigProperty>();
						foreach (Jalnora.SELDAZO.Packages.Common.UI.MasterPage.Control.ConfigProperty p in controlInElement.Properties)
						{
							Control.ConfigProperty property = new Control.ConfigProperty()
							{
								ControlId = p.ControlId,
								Type = p.Type,
								Value = p.Value
							};

							// if master page item has custom values
							string val = null;
							// Saved values are looked up by control name and property name, not by
							// control id.
							if (value != null)
							{
								MasterPagePropertyValue cfgProperty = value.GetPropertyByName(p.ControlName, p.PropertyName);
								if (cfgProperty != null)
								{
									val = cfgProperty.Value;
								}
							}
							// get theme property value
							if (val != null)
							{
								// A saved value replaces the description's default only when it is
								// non-null; otherwise Value keeps p.Value.
								property.Value = val;
							}
							control.Properties.Add(property);
						}

						masterPageItem.Controls.Add(control);
					}

					yield return masterPageItem;
				}
			}
		}

		partial class JavascriptMethods : WebPage.IJavascriptMethods
		{
			public string JsNamespace
			{
				// Script-side calls into this bridge are made under this namespace.
				get { return "dscMasterPage"; }
			}

			public WebPage Parent
			{
				get { return this.Page; }
				set { this.Page = (MasterPagesPage)value; }
			}

			public void SetMasterPage(int masterPageNo)
			{
				// The field receives the quoted name of the theme master page at masterPageNo - 1;
				// the number itself is not range-checked here.
				this.Page.SetFieldValue(
					"selectedMasterPage",
					JavascriptHelpers.DelimitString(this.Page.Result.DscTheme.GetMasterPageAt(masterPageNo - 1).Name)
				);
				SelectMasterPage(masterPageNo);
			}

			public void SelectMasterPage(int masterPageNo)
			{
				// The wait markup is shown in the preview frame before the slower selection and
				// rendering steps run.
				this.Page.SetWaitHtml(this.Page.PreviewFrame);
				SelectedMasterPageNo = masterPageNo;
				this.Page.Result.MasterPage = this.Page.Result.DscTheme.GetMasterPageAt(SelectedMasterPageNo - 1);
				// Serializing enumerates the lazy item list, so the items reflect the master page
				// just assigned above.
				string elements = JsonConvert.SerializeObject(((MasterPagesPage)this.Page).MasterPageItems);
				this.Page.RaiseEvent("elements", elements);
				UpdatePreview();
			}

			private void UpdatePreview()
			{
				// The web form is restored first and then unused controls are removed according to
				// the current item values, so each render begins from the restored form.
				this.Page.Result.PreviewProvider.RestoreOriginalWebForm();
				Helpers.RemoveUnusedControls(this.Page.Result.MasterPageItemsValues, this.Page.Result.PreviewProvider.WebFormDocument);
				string masterPagePreviewHtml = GetMasterPagePreviewHTML();
				this.Page.SetHtml(masterPagePreviewHtml, this.Page.PreviewFrame);
			}

			public string GetMasterPagePreviewHTML()
			{
				// Renders with sample components off and no placeholder object, then puts back the
				// saved placeholder object and turns sample components back on.
				WebPanel originalObjectInContentPlaceHolder = this.Page.Result.PreviewProvider.ObjectInContentPlaceHolder;

				this.Page.Result.PreviewProvider.EnableSampleComponents = false;
				this.Page.Result.PreviewProvider.ObjectInContentPlaceHolder = null;
				string masterPagePreviewHtml = Helpers.GetPreviewHtml(this.Page.Result);
				this.Page.Result.PreviewProvider.ObjectInContentPlaceHolder = originalObjectInContentPlaceHolder;
				this.Page.Result.PreviewProvider.EnableSampleComponents = true;
				return masterPagePreviewHtml;
			}

			public void MasterPageClicked(int masterPageNo)
			{
				// A click on the already selected master page causes no reload.
				if (masterPageNo == SelectedMasterPageNo)
					return;

				// Only numbers from 1 to ActualMasterPages.Count are accepted; anything else is
				// ignored.
				if (masterPageNo < 1 || masterPageNo > this.Page.Result.DscTheme.ActualMasterPages.Count)
					return;

				SelectMasterPage(masterPageNo);
			}

			public void OptionChecked(string elementId, bool value)
			{
				// Unknown element ids are ignored and leave the preview unchanged.
				MasterPageItemValue itemValue = Helpers.GetMasterPageItemValue(this.Page.Result.MasterPageItemsValues, elementId);
				if (itemValue != null)
				{
					itemValue.Enabled = value;
					foreach (MasterPagePropertyValue p in itemValue.Properties)
					{
						// Each property control of the element follows the element's checkbox
						// state.
						Page.SetEnable(p.ControlId, value);
					}
					UpdatePreview();
				}
			}

			public void PropertyChecked(string elementId, string controlName, string propertyName, bool value)
			{
				// The bool is stored as its ToString text, "True" or "False".
				SetElementValue(elementId, controlName, propertyName, value.ToString());
			}

			public void PropertyChanged(string elementId, string controlName, string propertyName, string value)
			{
				SetElementValue(elementId, controlName, propertyName, value);
			}

			public void SelectImageFromFile(string imageName)
			{
				// An unknown image name does nothing; otherwise the dialog is queued through
				// BeginInvoke on the UI environment.
				StaticImage img = this.Page.Result.Images.Find(x => x.Name == imageName);
				if (img != null)
				{
					UIServices.Environment.BeginInvoke(() =>
					{
						OpenFileDialog dialog = new OpenFileDialog();
						dialog.Filter = "Image Files(*.BMP;*.JPG;*.GIF;*.PNG)|*.BMP;*.JPG;*.GIF;*.PNG";
						OpenFileDialog fileDialog = dialog;
						if (fileDialog.ShowDialog().Equals(DialogResult.OK))
						{
							try
							{
								// If assigning the path throws, the message is shown, and the
								// preview is still rebuilt below.
								img.FilePath = fileDialog.FileName;
							}
							catch (Exception e)
							{
								MessageBox.Show(e.Message, "Change " + img.Description + " error", MessageBoxButtons.OK,
												MessageBoxIcon.Hand);
							}
							UpdatePreview();
						}
					});
				}
			}

			public void SelectImageFromKB(string imageName)
			{
				StaticImage img = this.Page.Result.Images.Find(x => x.Name == imageName);
				if (img != null)
				{
					UIServices.Environment.BeginInvoke(() =>
					{
						Jalnora.Genexus.Common.CustomTypes.LocalizableImageReference imageRef;
						if (Jalnora.Genexus.Common.Services.GenexusUIServices.SelectImage.SelectImage(LanviRa.Utils.Context.Model,
																												 out imageRef))
						{
							bool differentSelectedImage;

							// The image is replaced and the preview rebuilt only when the selected
							// reference has an entity key.
							differentSelectedImage = imageRef.EntityKey != null;
							if (differentSelectedImage)
							{
								img.LocalizableImage = imageRef;
								UpdatePreview();
							}
						}
					});
				}
			}

			private void SetElementValue(string elementId, string controlName, string propertyName, string value)
			{
				MasterPageItemValue itemValue = Helpers.GetMasterPageItemValue(this.Page.Result.MasterPageItemsValues, elementId);
				if (itemValue != null)
				{
					// String values are compared by content, so resending an unchanged value skips
					// both the update and the preview rebuild.
					if (itemValue.GetPropertyValue(controlName, propertyName) != value)
					{
						itemValue.SetPropertyValue(controlName, propertyName, value);
						UpdatePreview();
					}
				}
			}
		}

		partial class MasterPageItem
		{
			/// <summary>
			/// Serialized as "id" for the script side.
			/// </summary>
			[JsonProperty("id")]
			public string Id { get; set; }
		}

		public partial class Control
		{
			public partial class ConfigProperty
			{
				/// <summary>
				/// One-way converter: it writes the property type as its ToString text, and reading
				/// JSON back throws NotSupportedException.
				/// </summary>
				public class PropertyTypeJsonConverter : JsonConverter
				{
					public override bool CanConvert(Type objectType)
					{
						return objectType == typeof(Jalnora.SELDAZO.Packages.Common.UI.MasterPage.Control.PropertyType);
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
