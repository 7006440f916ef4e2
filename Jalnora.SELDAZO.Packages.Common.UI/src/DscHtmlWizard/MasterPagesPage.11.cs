/*
 * Runs the wizard page where the user picks a master page and sets the options of its elements.
 * OnActivate syncs Result and selects the current master page. The JavascriptMethods handlers,
 * called with 1-based master page numbers, then update the shared Result state. Each change
 * re-renders the preview. SelectMasterPage sends the items built by MasterPageItems to the page as
 * JSON through the "elements" event.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Utilities;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common.Objects;
using System.Windows.Forms;
using LanviRa.Utils.Settings.DesignSystemConfigurationWizard;
using System;
using Jalnora.SELDAZO.Packages.Common.UI.MasterPage;
using Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard;
using System.Collections.Generic;
using CefSharp;
using LanviRa.Utils.Preview;
using Newtonsoft.Json;
using LanviRa.Utils;
using LanviRa.Utils.UI.Controls;
using Control = Jalnora.SELDAZO.Packages.Common.UI.MasterPage.Control;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class MasterPagesPage : Page
	{
		public override string Description
		{
			get { return "Master page"; }
		}

		public override string Html
		{
			get { return MasterPagesPageHtml.Html; }
		}

		#region Init methods

		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);
			Result.PreviewProvider.ObjectInContentPlaceHolder = null;
			// The page's script methods number master pages from 1, so the theme's position of
			// Result.MasterPage is passed plus one.
			Result.PreviewProvider.ClearSampleComponents();
			((JavascriptMethods)JavascriptMethodsClass).SetMasterPage(Result.DscTheme.GetMasterPagePosition(Result.MasterPage) + 1);
			base.OnActivate();
		}

		public override bool OnSkipped()
		{
			Helpers.CheckMasterPage(Result);
			return base.OnSkipped();
		}

		private void Result_MasterPageChanged(object sender, EventArgs e)
		{
			// The sender must be a State, or the cast throws; the handler re-initializes that
			// state's master page through Helpers.
			Helpers.InitializeMasterPage((State)sender);
		}

		#endregion

		#region JSON data

		private partial class MasterPageItem
		{
			[JsonProperty("id")]
			public string Id { get; set; }
		}

		/// <summary>
		/// Builds the items lazily, one for each element of Result.MasterPageDescription. Checked
		/// starts as the element's availability for the theme's style object. When a stored value
		/// exists, Checked becomes its Enabled AND availability, so an unavailable element is never
		/// checked. Property values start from the description and are replaced by stored ones.
		/// </summary>
		private IEnumerable<MasterPageItem> MasterPageItems
		{
			get
			{
				foreach (Element element in Result.MasterPageDescription.Elements)
				{
					var masterPageItem = new MasterPageItem
					{
						Id = element.Id,
						Enabled = element.Available(Result.DscTheme.StyleObject),
						Checked = element.Available(Result.DscTheme.StyleObject),
						Controls = new List<Control>()
					};
					var masterPageItemValue = Helpers.GetMasterPageItemValue(Result.MasterPageItemsValues, element.Id);
					if (masterPageItemValue != null)
						masterPageItem.Checked = masterPageItemValue.Enabled && element.Available(Result.DscTheme.StyleObject);

					foreach (var controlData in element.Controls)
					{
						Control control = new Control
						{
							Properties = new List<Control.ConfigProperty>()
						};

						foreach (var configProperty in controlData.Properties)
						{
							Control.ConfigProperty configurationProperty = new Control.ConfigProperty
							{
								ControlId = configProperty.ControlId,
								Type = configProperty.Type,
								Value = configProperty.Value
							};

							string value;
							if (masterPageItemValue == null)
								value = null;
							else
							{
								var masterPageItemPropertyValue = masterPageItemValue.GetPropertyByName(configProperty.ControlName, configProperty.PropertyName);
								value = masterPageItemPropertyValue == null ? null : masterPageItemPropertyValue.Value;
							}
							// Only a non-null stored value replaces the default; a missing item
							// value or property leaves the description's value in place.
							if (value != null)
							{
								configurationProperty.Value = value;
							}

							control.Properties.Add(configurationProperty);
						}

						masterPageItem.Controls.Add(control);
					}

					yield return masterPageItem;
				}
			}
		}

		#endregion

		#region JavaScript methods
		private partial class JavascriptMethods : WebPage.IJavascriptMethods
		{
			public string JsNamespace
			{
				get { return "dscMasterPage"; }
			}

			public WebPage Parent
			{
				// Any parent that is not a MasterPagesPage makes this cast throw
				// InvalidCastException.
				set { Page = (MasterPagesPage)value; }
			}

			/// <summary>
			/// For example, number 1 stores the name of GetMasterPageAt(0) in the
			/// "selectedMasterPage" field, then selects that master page.
			/// </summary>
			public void SetMasterPage(int masterPageNo)
			{
				Page.SetFieldValue("selectedMasterPage", JavascriptHelpers.DelimitString(Page.Result.DscTheme.GetMasterPageAt(masterPageNo - 1).Name));
				SelectMasterPage(masterPageNo);
			}

			/// <summary>
			/// The wait HTML is shown first. The selection and Result.MasterPage are set before
			/// serializing, because MasterPageItems reads Result at enumeration time.
			/// </summary>
			public void SelectMasterPage(int masterPageNo)
			{
				Page.SetWaitHtml(Page.PreviewFrame);
				SelectedMasterPageNo = masterPageNo;
				Page.Result.MasterPage = Page.Result.DscTheme.GetMasterPageAt(SelectedMasterPageNo - 1);
				string jsonData = JsonConvert.SerializeObject(((MasterPagesPage)Page).MasterPageItems);

				Page.RaiseEvent("elements", jsonData);
				UpdatePreview();
			}

			private void UpdatePreview()
			{
				string html = null;

				// Every refresh restores the web form and then prunes it against the current item
				// values, so the preview reflects only the present settings.
				Page.Result.PreviewProvider.RestoreOriginalWebForm();
				Helpers.RemoveUnusedControls(Page.Result.MasterPageItemsValues, Page.Result.PreviewProvider.WebFormDocument);
				html = GetMasterPagePreviewHTML();
				Page.SetHtml(html, Page.PreviewFrame);
			}

			public string GetMasterPagePreviewHTML()
			{
				// The content object and sample components are switched off only while the HTML
				// renders. The object is put back afterwards, and sample components are always
				// re-enabled to true.
				Jalnora.Genexus.Common.Objects.WebPanel objectInContainerPlaceHolder = Page.Result.PreviewProvider.ObjectInContentPlaceHolder;
				Page.Result.PreviewProvider.EnableSampleComponents = false;
				Page.Result.PreviewProvider.ObjectInContentPlaceHolder = null;

				var html = Helpers.GetPreviewHtml(Page.Result);

				Page.Result.PreviewProvider.ObjectInContentPlaceHolder = objectInContainerPlaceHolder;
				Page.Result.PreviewProvider.EnableSampleComponents = true;
				return html;
			}

			public void MasterPageClicked(int masterPageNo)
			{
				// Valid numbers run from 1 to ActualMasterPages.Count; with 3 master pages, 0 or 4
				// is ignored. Clicking the current master page is ignored too, which avoids a
				// re-render.
				if (masterPageNo < 1 || masterPageNo > Page.Result.DscTheme.ActualMasterPages.Count)
					return;

				if (masterPageNo == SelectedMasterPageNo)
					return;

				SelectMasterPage(masterPageNo);
			}

			public void OptionChecked(string elementId, bool value)
			{
				// Unknown element ids are ignored. Otherwise the enabled flag is stored, each of
				// the element's property controls is enabled or disabled to match, and the preview
				// is refreshed.
				MasterPageItemValue masterPageItemValue = Helpers.GetMasterPageItemValue(Page.Result.MasterPageItemsValues, elementId);
				if (masterPageItemValue != null)
				{
					masterPageItemValue.Enabled = value;
					foreach (MasterPagePropertyValue item in masterPageItemValue.Properties)
					{
						Page.SetEnable(item.ControlId, value);
					}
					UpdatePreview();
				}
			}

			public void PropertyChecked(string elementId, string controlName, string propertyName, bool value)
			{
				// The flag is stored as bool.ToString() text, "True" or "False".
				SetElementValue(elementId, controlName, propertyName, value.ToString());
			}

			public void PropertyChanged(string elementId, string controlName, string propertyName, string value)
			{
				SetElementValue(elementId, controlName, propertyName, value);
			}

			public void SelectImageFromFile(string imageName)
			{
				// Unknown image names do nothing. The file dialog runs later through BeginInvoke,
				// so this method returns before the user chooses a file.
				StaticImage img = Page.Result.Images.Find((x) => x.Name == imageName);

				if (img != null)
				{
					UIServices.Environment.BeginInvoke(new Action(() =>
					{
						OpenFileDialog of = new OpenFileDialog();
						of.Filter = "Image Files(*.BMP;*.JPG;*.GIF;*.PNG)|*.BMP;*.JPG;*.GIF;*.PNG";
						if (of.ShowDialog() == System.Windows.Forms.DialogResult.OK)
						{
							try
							{
								img.FilePath = of.FileName;
							}
							catch (Exception ex)
							{
								// A failed FilePath assignment is reported in a message box. The
								// preview is still refreshed afterwards, because the user
								// confirmed the dialog.
								System.Windows.Forms.MessageBox.Show(ex.Message, "Change " + img.Description + " error", MessageBoxButtons.OK, MessageBoxIcon.Error);
							}

							this.UpdatePreview();
						}
					}));
				}
			}

			public void SelectImageFromKB(string imageName)
			{
				StaticImage img = Page.Result.Images.Find((x) => x.Name == imageName);

				if (img != null)
				{
					UIServices.Environment.BeginInvoke(new Action(() =>
					{
						Genexus.Common.CustomTypes.LocalizableImageReference reference = null;

						if (Genexus.Common.Services.GenexusUIServices.SelectImage.SelectImage(LanviRa.Utils.Context.Model, out reference))
						{
							// The image is replaced only when the selection succeeds and the
							// returned reference has an EntityKey.
							if (reference.EntityKey != null)
							{
								img.LocalizableImage = reference;

								this.UpdatePreview();
							}
						}
					}));
				}

			}

			private void SetElementValue(string elementId, string controlName, string propertyName, string value)
			{
				MasterPageItemValue masterPageItemValue = Helpers.GetMasterPageItemValue(Page.Result.MasterPageItemsValues, elementId);
				if (masterPageItemValue == null)
				{
					return;
				}
				else
				{
					// An ordinal string comparison makes an unchanged value a no-op, which skips
					// both the write and the preview refresh.
					if (masterPageItemValue.GetPropertyValue(controlName, propertyName) == value)
						return;

					masterPageItemValue.SetPropertyValue(controlName, propertyName, value);
				}
				UpdatePreview();
			}
		}
		#endregion
	}
}
