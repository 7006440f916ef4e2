/*
 * Drives the "Master page" step of the design system configuration HTML wizard, where the user
 * picks a master page from the theme and configures its elements while a preview frame shows the
 * result. On activation the page selects the current master page through its script bridge,
 * `JavascriptMethods`. That selection stores the choice in the shared `Result` state, sends the
 * page's elements to the script as JSON and re-renders the preview. Later callbacks from the
 * script edit the element values and image choices in `Result` and refresh the preview after each
 * change. Master pages are numbered from 1 on the script side and converted to 0-based theme
 * positions here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LanviRa.KBUtilities;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.PowerTools;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.Extensions;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.Preview;
using Newtonsoft.Json;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using LanviRa.Utils.Settings.DesignSystemConfigurationWizard;
using Artech.Genexus.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using LanviRa.Utils.UI;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class MasterPagesPage : Page
	{
		public override string Description
		{
			get 
			{
				return "Master page";
			}
		}

		public override string SelectedIconName
		{
			get
			{
				return "MasterPage_Selected.svg";
			}
		}

		public override string UnselectedIconName
		{
			get
			{
				return "MasterPage_Normal.svg";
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
			// Validates the master page in `Result` first, so the position lookup below works on a
			// checked value.
			Helpers.CheckMasterPage(Result);
			((LanviRa.Utils.Preview.LanviRaPreviewProvider)Result.PreviewProvider).ObjectInContentPlaceHolder = null;
			Result.PreviewProvider.ClearSampleComponents();
			((JavascriptMethods)JavascriptMethodsClass).SetMasterPage(((DscTheme)Result.DscTheme).GetMasterPagePosition(Result.MasterPage) + 1);
			base.OnActivate();
		}

        private void Result_MasterPageChanged(object sender, EventArgs e)
        {
			Helpers.InitializeMasterPage((DesignSystemConfiguration.State)sender);
		}

		public override bool OnSkipped()
		{
			// Skipping the step still validates the master page, so `Result` holds a checked value
			// even if this page is never shown.
			Helpers.CheckMasterPage(Result);
			return base.OnSkipped();
		}
		
		/// <summary>
		/// Builds the items serialized for the script side, one per element of the current master
		/// page description. The enumeration is lazy, so it reads `Result` when it is serialized,
		/// after `SelectMasterPage` has set the new master page.
		/// </summary>
		private IEnumerable<MasterPageItem> MasterPageItems
        {
			get
            {
                foreach (var e in Result.MasterPageDescription.Elements)
                {
                    MasterPageItem mpi = new MasterPageItem();
                    mpi.Id = e.Id;
                    // An element is enabled only if the theme's style object makes it available.
                    mpi.Enabled = e.Available(Result.DscTheme.StyleObject);
                    // By default an available element starts checked.
                    mpi.Checked = e.Available(Result.DscTheme.StyleObject);
                    mpi.Controls = new List<Control>();

                    MasterPageItemValue val = Helpers.GetMasterPageItemValue(Result.MasterPageItemsValues, e.Id);
                    // A stored value overrides the default checked state, but an unavailable
                    // element stays unchecked even if its stored value is enabled.
                    if (val != null)
                        mpi.Checked = val.Enabled && e.Available(Result.DscTheme.StyleObject);

                    foreach (var c in e.Controls)
                    {
                        var control = new Control();
                        control.Properties = new List<Control.ConfigProperty>();

                        foreach (var conf in c.Properties)
                        {
                            // Looks up the stored value of this control property; with no stored
                            // item value there is nothing to look up.
                            MasterPagePropertyValue mpval = (val == null) ? null : (MasterPagePropertyValue)val.GetPropertyByName(conf.ControlName, conf.PropertyName);
                            String defaultValue = (mpval != null) ? mpval.Value : null;

                            var propertyHTML = new Control.ConfigProperty();
                            propertyHTML.ControlId = conf.ControlId;
                            propertyHTML.Type = conf.Type;
                            propertyHTML.Value = (String)conf.Value;
                            // A stored value wins over the description's default, e.g. a default
                            // of "Left" with a stored "Right" sends "Right"; a null stored value
                            // keeps "Left".
                            if (defaultValue != null)
                                propertyHTML.Value = defaultValue;
                            control.Properties.Add(propertyHTML);
                        }
                        mpi.Controls.Add(control);
                    }
                    yield return mpi;
                }
            }
		}


		/// <summary>
		/// JSON shape of one element as the script side receives it: id, enabled, checked and its
		/// controls' properties.
		/// </summary>
		private class MasterPageItem
		{
			[JsonProperty("id")]
			public String Id { get; set; }

			[JsonProperty("enabled")]
			public bool Enabled;

			[JsonProperty("checked")]
			public bool Checked;

			[JsonProperty("controls")]
			public List<Control> Controls;
		}
        /// <summary>
        /// JSON shape of a control, holding only its list of configurable properties.
        /// </summary>
        public class Control
        {
            [JsonProperty("properties")]
            public List<ConfigProperty> Properties;

            public Control()
            {
            }
            public class ConfigProperty
            {
                [JsonProperty("controlId")]
                public string ControlId;

                [JsonProperty("type")]
                [JsonConverter(typeof(PropertyTypeJsonConverter))]
                public LanviRa.KBUtilities.DesignSystemConfiguration.Control.PropertyType Type;

                [JsonProperty("value")]
                public string Value;

                public ConfigProperty()
                {
                }

                /// <summary>
                /// Writes the property type enum as its name string instead of a number. Reading
                /// throws, so this type can only be serialized.
                /// </summary>
                public class PropertyTypeJsonConverter : JsonConverter
                {
                    public override bool CanConvert(Type objectType)
                    {
                        return (objectType == typeof(DesignSystemConfiguration.Control.PropertyType));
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
        /// Bridge whose public methods are exposed to the page's script under `JsNamespace`. It
        /// keeps the 1-based number of the selected master page so repeated clicks on it are
        /// ignored.
        /// </summary>
        private class JavascriptMethods : WebPage.IJavascriptMethods
        {
            private MasterPagesPage Page;
            private int SelectedMasterPageNo;

            public string JsNamespace { get { return "dscMasterPage"; } }

            public WebPage Parent
            {
                get { return Page; }
                // The parent must be a `MasterPagesPage`; any other page type fails the cast.
                set { Page = (MasterPagesPage)value; }
            }

            public void SetMasterPage(int masterPageNo)
            {
                // Sends the chosen master page's name to the script field before selecting it. The
                // number is not range-checked here, unlike in `MasterPageClicked`.
                Page.SetFieldValue("selectedMasterPage", JavascriptHelpers.DelimitString(((DscTheme)Page.Result.DscTheme).GetMasterPageAt(masterPageNo - 1).Name));
                SelectMasterPage(masterPageNo);
            }

            public void SelectMasterPage(int masterPageNo)
            {
                string elements;
                // Shows the wait content in the preview frame while the selection is applied and
                // the preview is rebuilt.
                Page.SetWaitHtml(Page.PreviewFrame);

                SelectedMasterPageNo = masterPageNo;

                // Stores the new master page in `Result` before serializing, because
                // `MasterPageItems` reads the element descriptions from it.
                Page.Result.MasterPage = ((DscTheme)Page.Result.DscTheme).GetMasterPageAt(SelectedMasterPageNo - 1);
                elements = JsonConvert.SerializeObject(((MasterPagesPage)Page).MasterPageItems);

                Page.RaiseEvent("elements", elements);

                // Boolean flags are sent as lowercase "true" or "false" text.
                Page.SetFieldValue("BaseColorSelection", (Page.Result.EnableBaseColorSelection).ToString().ToLowerInvariant());
                Page.SetFieldValue("DarkModeSelection", (Page.Result.EnableDarkModeSelection).ToString().ToLowerInvariant());
                Page.SetFieldValue("LanguageSelection", (Page.Result.EnableLanguageSelection).ToString().ToLowerInvariant());

                UpdatePreview();
            }

            /// <summary>
            /// Rebuilds the preview from the original web form each time. It removes controls
            /// according to the current element values, so edits start from a fresh form instead of
            /// an already-pruned one.
            /// </summary>
            private void UpdatePreview()
            {
                String previewHtml;
                Page.Result.PreviewProvider.RestoreOriginalWebForm();
                LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.RemoveUnusedControls(Page.Result.MasterPageItemsValues, Page.Result.PreviewProvider.WebFormDocument);
                previewHtml = GetMasterPagePreviewHTML();
                Page.SetHtml(previewHtml, Page.PreviewFrame);
            }

            /// <summary>
            /// Renders the master page alone by detaching the placeholder object and turning sample
            /// components off. It then puts the saved object back and sets sample components to
            /// true, whatever their earlier state.
            /// </summary>
            public string GetMasterPagePreviewHTML()
            {
                Jalnora.Genexus.Common.Objects.WebPanel bodyContent;
                bodyContent = (Jalnora.Genexus.Common.Objects.WebPanel)((LanviRa.Utils.Preview.LanviRaPreviewProvider)Page.Result.PreviewProvider).ObjectInContentPlaceHolder;
                ((LanviRa.Utils.Preview.LanviRaPreviewProvider)Page.Result.PreviewProvider).EnableSampleComponents = false;
                ((LanviRa.Utils.Preview.LanviRaPreviewProvider)Page.Result.PreviewProvider).ObjectInContentPlaceHolder = null;
                var ret = LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.GetPreviewHtml(Page.Result);
                ((LanviRa.Utils.Preview.LanviRaPreviewProvider)Page.Result.PreviewProvider).ObjectInContentPlaceHolder = bodyContent;
                ((LanviRa.Utils.Preview.LanviRaPreviewProvider)Page.Result.PreviewProvider).EnableSampleComponents = true;
                return ret;
            }

            public void MasterPageClicked(int masterPageNo)
            {
                // Ignores numbers outside 1 to the count of master pages; with 3 master pages, 0
                // and 4 are dropped.
                if (masterPageNo < 1)
                    return;
                if (masterPageNo > ((DscTheme)Page.Result.DscTheme).ActualMasterPages.Count)
                    return;
                // Clicking the already selected master page does nothing, which avoids a needless
                // reload.
                if (masterPageNo == SelectedMasterPageNo)
                    return;

                SelectMasterPage(masterPageNo);
            }

            public void OptionChecked(string elementId, bool value)
            {
                MasterPageItemValue page = LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.GetMasterPageItemValue(Page.Result.MasterPageItemsValues, elementId);
                // Unknown element ids are ignored.
                if (page == null)
                    return;

                page.Enabled = value;

                // Enables or disables every property control of the element in the page to match
                // its checkbox.
                foreach (var control in page.Properties)
                {
                    Page.SetEnable(control.ControlId, value);
                }

                // The element named "UIConfiguration" also owns the three selection checkboxes, so
                // they follow its state.
                if (page.Name == "UIConfiguration")
                {
                    Page.SetEnable("BaseColorSelection", value);
                    Page.SetEnable("DarkModeSelection", value);
                    Page.SetEnable("LanguageSelection", value);
                }

                UpdatePreview();
            }

            /// <summary>
            /// Set new config color for Color Palette Customiztion.
            /// </summary>
            /// <param name="value">true is pickers enable</param>
            public void SetColorPaletteCustomization(bool value)
            {
                // Only stores the flag; the preview is not refreshed here.
                Page.Result.EnableBaseColorSelection = value;
            }

            /// <summary>
            /// Set new config color for Dark Mode Customiztion.
            /// </summary>
            /// <param name="value">true is check enable</param>
            public void SetDarkModeSelection(bool value)
            {
                Page.Result.EnableDarkModeSelection = value;
            }

            /// <summary>
            /// Set new config color for Language Customiztion.
            /// </summary>
            /// <param name="value">true is check enable</param>
            public void SetLanguageSelection(bool value)
            {
                Page.Result.EnableLanguageSelection = value;
            }

            public void PropertyChecked(string elementId, string controlName, string propertyName, bool value)
            {
                // `bool.ToString` yields "True" or "False", which is the text stored as the
                // property value.
                SetElementValue(elementId, controlName, propertyName, value.ToString());
            }

            public void PropertyChanged(string elementId, string controlName, string propertyName, string value)
            {
                SetElementValue(elementId, controlName, propertyName, value);
            }

            public void SelectImageFromFile(string imageName)
            {
                // Image names that match no entry in `Result` are ignored before any dialog opens.
                var img = Page.Result.Images.Find(x => x.Name == imageName);
                if (img == null)
                    return;
                // The dialog is opened through `BeginInvoke`, so it runs later on the UI
                // environment's dispatcher and not inside the script callback.
                UIServices.Environment.BeginInvoke(() =>
                {
                    var fileDialog = new OpenFileDialog();
                    fileDialog.Filter = "Image Files(*.BMP;*.JPG;*.GIF;*.PNG;*.SVG)|*.BMP;*.JPG;*.GIF;*.PNG;*.SVG";
                    if (fileDialog.ShowDialog() == DialogResult.OK)
                    {
                        try
                        {
                            // Setting the path can throw; the error is shown to the user, and the
                            // preview is refreshed either way once a file was picked.
                            img.FilePath = fileDialog.FileName;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, "Change " + img.Description + " error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        UpdatePreview();
                    }
                });
            }

            public void SelectImageFromKB(string imageName)
            {
                var img = Page.Result.Images.Find(x => x.Name == imageName);
                if (img == null)
                    return;
                UIServices.Environment.BeginInvoke(() =>
                {
                    ISelectImageService svc = GenexusUIServices.SelectImage;
                    // Opens the knowledge base image picker for the current model.
                    if (svc.SelectImage(Context.Model, out Jalnora.Genexus.Common.CustomTypes.LocalizableImageReference selectedImage))
                    {
                        // A selection without an entity key is ignored, so the image is kept and
                        // no refresh happens.
                        if (selectedImage.EntityKey != null)
                        {
                            img.LocalizableImage = selectedImage;
                            UpdatePreview();
                        }
                    }
                });
            }

            private void SetElementValue(string elementId, string controlName, string propertyName, string value)
            {
                MasterPageItemValue page = Helpers.GetMasterPageItemValue(Page.Result.MasterPageItemsValues, elementId);
                if (page == null)
                    return;
                // An unchanged value returns early, so the costly preview rebuild runs only on a
                // real change.
                if (page.GetPropertyValue(controlName, propertyName) == value)
                    return;
                page.SetPropertyValue(controlName, propertyName, value);
                UpdatePreview();
            }
        }
    }
}
