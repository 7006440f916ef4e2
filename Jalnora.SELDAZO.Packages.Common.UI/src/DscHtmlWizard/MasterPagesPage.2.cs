/*
 * Drives the wizard step where the user picks a master page and switches its optional elements on
 * or off, keeping a live preview beside the choices. Activation converts the current master page
 * to a 1-based number and calls SetMasterPage, which leads to SelectMasterPage. That method stores
 * the choice in Result, sends the JSON from MasterPageItems to the page as an "elements" event,
 * and redraws the preview. The page's script then calls the JavascriptMethods members, which
 * change Result.MasterPageItemsValues, the Enable* flags or Result.Images, and most of them redraw
 * the preview afterwards. All state lives in the shared Result object.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using LanviRa.Utils.Settings.DesignSystemConfigurationWizard;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using LanviRa.KBUtilities.DesignSystemConfiguration.UndoRedo;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    /// <summary>
    /// Page that displays master pages available to select.
    /// </summary>
    public partial class MasterPagesPage : Page
    {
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
        /// Resets the preview provider and then selects the current master page. This runs every
        /// time the step is shown.
        /// </summary>
        public override void OnActivate()
        {
            Helpers.CheckMasterPage(Result);
            // Clearing the content placeholder object and the sample components means the preview
            // on this step starts without them.
            Result.PreviewProvider.ObjectInContentPlaceHolder = null;
            Result.PreviewProvider.ClearSampleComponents();
            ((JavascriptMethods)this.JavascriptMethodsClass).SetMasterPage((Result.DscTheme.GetMasterPagePosition(Result.MasterPage) + 1));
            base.OnActivate();
        }

        public override bool OnSkipped()
        {
            // Skipping the step still runs the same CheckMasterPage call that activation does.
            Helpers.CheckMasterPage(Result);
            return base.OnSkipped();
        }

        /// <summary>
        /// The sender is cast to State, so raising this handler from any other sender throws
        /// InvalidCastException.
        /// </summary>
        private void Result_MasterPageChanged(object sender, EventArgs e)
        {
            Helpers.InitializeMasterPage((State)sender);
        }

        /// <summary>
        /// Provides the list of available masters pages with their controls and properties
        /// </summary>
        private List<MasterPageItem> MasterPageItems
        {
            // The list is rebuilt from Result.MasterPageDescription on every access, so each read
            // reflects the latest stored values. Configuration defaults are merged with the user's
            // saved values.
            get
            {
                var items = new List<MasterPageItem>();
                foreach (LanviRa.KBUtilities.DesignSystemConfiguration.Element systemCfgElement in Result.MasterPageDescription.Elements)
                {
                    // Enabled and Checked both start from the element's availability against the
                    // theme's style object.
                    MasterPageItem item = new MasterPageItem()
                    {
                        Id = systemCfgElement.Id,
                        Enabled = systemCfgElement.Available(Result.DscTheme.StyleObject),
                        Checked = systemCfgElement.Available(Result.DscTheme.StyleObject),
                        Controls = new List<Control>()
                    };

                    MasterPageItemValue value = Helpers.GetMasterPageItemValue(Result.MasterPageItemsValues, systemCfgElement.Id);
                    // A stored value can only turn Checked off, never on past availability. If the
                    // element is available and the stored Enabled is false, Checked is false; if
                    // the element is unavailable, Checked is false whatever was stored.
                    if (value != null)
                        item.Checked = value.Enabled && systemCfgElement.Available(Result.DscTheme.StyleObject);


                    foreach (LanviRa.KBUtilities.DesignSystemConfiguration.Control systemCfgControl in systemCfgElement.Controls)
                    {
                        Control itemControl = new Control { Properties = new List<Control.ConfigProperty>() };

                        foreach (LanviRa.KBUtilities.DesignSystemConfiguration.Control.ConfigProperty systemCfgProperty in systemCfgControl.Properties)
                        {
                            var itemProperty = new Control.ConfigProperty
                            {
                                ControlId = systemCfgProperty.ControlId,
                                Type = systemCfgProperty.Type,
                                Value = systemCfgProperty.Value
                            };
                            // The null-conditional chain yields null when there is no stored item
                            // or no matching property. In that case the configuration default set
                            // above is kept.
                            String value2 = value?.GetPropertyByName(systemCfgProperty.ControlName, systemCfgProperty.PropertyName)?.Value;
                            if (value2 != null)
                                itemProperty.Value = value2;
                            itemControl.Properties.Add(itemProperty);
                        }
                        item.Controls.Add(itemControl);
                    }

                    items.Add(item);
                }

                // When UIConfiguration is available, ToggleDark's checkbox follows
                // Result.EnableDarkModeSelection instead of its stored item value. OptionChecked
                // keeps that flag in sync with the checkbox.
                var uiConfigurationMasterPageItem = items.Find(x => x.Id == "UIConfiguration");
                if (uiConfigurationMasterPageItem != null && uiConfigurationMasterPageItem.Enabled)
                {
                    var toggleDarkMasterPageItem = items.Find(x => x.Id == "ToggleDark");
                    if (toggleDarkMasterPageItem != null)
                    {
                        toggleDarkMasterPageItem.Enabled = uiConfigurationMasterPageItem.Enabled;
                        toggleDarkMasterPageItem.Checked = Result.EnableDarkModeSelection;
                    }
                }

                return items;
            }
        }

        /// <summary>
        /// JSON-serializable master page item for the HTML template
        /// </summary>
        partial class MasterPageItem
        {
            /// <summary>
            /// Serialized as "id" because the HTML template reads that key.
            /// </summary>
            [JsonProperty("id")]
            public String Id { get; set; }
        }

        /// <summary>
        /// JavaScript methods that handle master page selection and interaction
        /// </summary>
        partial class JavascriptMethods : IJavascriptMethods
        {
            public string JsNamespace => "dscMasterPage";

            public WebPage Parent
            {
                get { return this.Page; }
                // The setter casts to MasterPagesPage, so assigning any other WebPage throws
                // InvalidCastException.
                set { this.Page = (MasterPagesPage)value; }
            }

            /// <summary>
            /// masterPageNo is 1-based. The selected master page's name is written into the
            /// selectedMasterPage field as a delimited script string before the selection logic
            /// runs.
            /// </summary>
            public void SetMasterPage(int masterPageNo)
            {
                this.Page.SetFieldValue("selectedMasterPage", JavascriptHelpers.DelimitString(this.Page.Result.DscTheme.GetMasterPageAt(masterPageNo - 1).Name));
                SelectMasterPage(masterPageNo);
            }

            public void SelectMasterPage(int masterPageNo)
            {
                // The wait HTML fills the preview frame first, so the frame shows it until
                // UpdatePreview replaces it at the end.
                this.Page.SetWaitHtml(this.Page.PreviewFrame);

                SelectedMasterPageNo = masterPageNo;

                // Result.MasterPage is set before the items are serialized and the preview is
                // rendered, so both are built after the switch.
                this.Page.Result.MasterPage = this.Page.Result.DscTheme.GetMasterPageAt(this.SelectedMasterPageNo - 1);

                string preparePreview = null;

                preparePreview = JsonConvert.SerializeObject((this.Page as MasterPagesPage).MasterPageItems);

                this.Page.RaiseEvent("elements", preparePreview);
                // bool.ToString() gives "True" or "False", and lowering it produces the "true" and
                // "false" literals sent to the page.
                this.Page.SetFieldValue("BaseColorSelection", this.Page.Result.EnableBaseColorSelection.ToString().ToLowerInvariant());
                this.Page.SetFieldValue("LanguageSelection", this.Page.Result.EnableLanguageSelection.ToString().ToLowerInvariant());

                UpdatePreview();
            }

            private void UpdatePreview()
            {
                // Because the form is restored first, removals are applied to the restored form on
                // every call rather than piling up on the previous result.
                this.Page.Result.PreviewProvider.RestoreOriginalWebForm();

                LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.RemoveUnusedControls(this.Page.Result.MasterPageItemsValues, this.Page.Result.PreviewProvider.WebFormDocument);

                string previewHtml = GetMasterPagePreviewHTML();

                this.Page.SetHtml(previewHtml, this.Page.PreviewFrame);
            }

            /// <summary>
            /// The content placeholder object and sample components are switched off only while the
            /// HTML is generated, then put back. EnableSampleComponents always ends as true,
            /// whatever it was before the call.
            /// </summary>
            public string GetMasterPagePreviewHTML()
            {
                WebPanel wp = null;
                wp = this.Page.Result.PreviewProvider.ObjectInContentPlaceHolder;

                this.Page.Result.PreviewProvider.EnableSampleComponents = false;
                this.Page.Result.PreviewProvider.ObjectInContentPlaceHolder = null;

                var html = LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.GetPreviewHtml(this.Page.Result);

                this.Page.Result.PreviewProvider.ObjectInContentPlaceHolder = wp;
                this.Page.Result.PreviewProvider.EnableSampleComponents = true;

                return html;
            }

            public void MasterPageClicked(int masterPageNo)
            {
                // Out-of-range numbers and a click on the already selected master page are
                // ignored. For example, with three master pages a click on 4 or on the current one
                // does nothing and triggers no re-render.
                if (masterPageNo < 1 || masterPageNo > Page.Result.DscTheme.ActualMasterPages.Count || masterPageNo == SelectedMasterPageNo)
                {
                    return;
                }

                SelectMasterPage(masterPageNo);

            }

            /// <summary>
            /// An unknown elementId is ignored without a preview refresh. Otherwise the element's
            /// Enabled flag is stored and every control bound to one of its properties is enabled
            /// or disabled to match.
            /// </summary>
            public void OptionChecked(string elementId, Boolean value)
            {
                MasterPageItemValue itemValue = LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.GetMasterPageItemValue(this.Page.Result.MasterPageItemsValues, elementId);

                if (itemValue == null)
                    return;

                itemValue.Enabled = value;

                foreach (MasterPagePropertyValue prop in itemValue.Properties)
                {
                    Page.SetEnable(prop.ControlId, value);
                }
                // UIConfiguration also gates three related controls. ToggleDark mirrors its state
                // into EnableDarkModeSelection, which MasterPageItems reads for that checkbox.
                if (itemValue.Name == "UIConfiguration")
                {
                    Page.SetEnable("BaseColorSelection", value);
                    Page.SetEnable("ToggleDark", value);
                    Page.SetEnable("LanguageSelection", value);
                }
                else if (itemValue.Name == "ToggleDark")
                {
                    this.Page.Result.EnableDarkModeSelection = value;
                }
                UpdatePreview();

            }
            /// <summary>
            /// Only stores the flag and does not redraw the preview. SelectMasterPage sends the
            /// flag back to the page as a field value.
            /// </summary>
            public void SetColorPaletteCustomization(bool value)
            {
                Page.Result.EnableBaseColorSelection=value;
            }
            public void SetLanguageSelection(bool value)
            {
                Page.Result.EnableLanguageSelection = value;
            }

            public void PropertyChecked(string elementId, string controlName, string propertyName, Boolean value)
            {
                // The bool is stored as "True" or "False" from ToString(). These are not the
                // lowercase forms used when sending flags to the page.
                SetElementValue(elementId, controlName, propertyName, value.ToString());
            }

            public void PropertyChanged(string elementId, string controlName, string propertyName, string value)
            {
                SetElementValue(elementId, controlName, propertyName, value);
            }
            /// <summary>
            /// An unknown image name does nothing. The file dialog is opened through BeginInvoke on
            /// the UI environment, and cancelling it changes nothing.
            /// </summary>
            public void SelectImageFromFile(string imageName)
            {
                StaticImage img = Page.Result.Images.Find(x => x.Name == imageName);
                if (img != null)
                {
                    Jalnora.Architecture.UI.Framework.Services.UIServices.Environment.BeginInvoke(() =>
                    {
                        OpenFileDialog dialog = new OpenFileDialog
                        {
                            Filter = "Image Files(*.BMP;*.JPG;*.GIF;*.PNG;*.SVG)|*.BMP;*.JPG;*.GIF;*.PNG;*.SVG"
                        };
                        if (dialog.ShowDialog() == DialogResult.OK)
                        {
                            try
                            {
                                // If assigning the path throws, the message is shown in an error
                                // box. The preview is redrawn either way once the dialog returned
                                // OK.
                                img.FilePath = dialog.FileName;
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
                StaticImage img = Page.Result.Images.Find(x => x.Name == imageName);
                if (img != null)
                {
                    Jalnora.Architecture.UI.Framework.Services.UIServices.Environment.BeginInvoke(() =>
                    {
                        LocalizableImageReference reference;
                        // The image is replaced, and the preview redrawn, only when the selection
                        // is confirmed and the returned reference has an EntityKey.
                        if (GenexusUIServices.SelectImage.SelectImage(LanviRa.Utils.Context.Model, out reference))
                        {
                            if (reference.EntityKey != null)
                            {
                                img.LocalizableImage = reference;
                                UpdatePreview();
                            }
                        }
                    });
                }
            }
            private void SetElementValue(string elementId, string controlName, string propertyName, string value)
            {
                var itemValue = LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.GetMasterPageItemValue(Page.Result.MasterPageItemsValues, elementId);
                if (itemValue != null)
                {
                    // The new value is compared as a string with the stored one, so sending the
                    // same value again neither writes nor redraws the preview. An unknown
                    // elementId is also ignored.
                    if (itemValue.GetPropertyValue(controlName, propertyName) != value)
                    {
                        itemValue.SetPropertyValue(controlName, propertyName, value);
                        UpdatePreview();
                    }
                }
            }
        }
        /// <summary>
        /// Represents a control within a master page element
        /// </summary>
        public partial class Control
        {
            /// <summary>
            /// Represents a property of a master page control
            /// </summary>
            public partial class ConfigProperty
            {
                /// <summary>
                /// Custom JSON converter for property types
                /// </summary>
                public class PropertyTypeJsonConverter : JsonConverter
                {
                    /// <summary>
                    /// Only the configuration PropertyType is handled by this converter.
                    /// </summary>
                    public override bool CanConvert(Type objectType)
                    {
                        return objectType == typeof(LanviRa.KBUtilities.DesignSystemConfiguration.Control.PropertyType);
                    }

                    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
                    {
                        // The converter is write-only: it serializes data for the HTML page, and
                        // reading JSON back throws NotSupportedException.
                        throw new NotSupportedException();
                    }

                    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
                    {
                        // The type is written as its ToString() text rather than as a nested
                        // object.
                        writer.WriteValue(value.ToString());

                    }
                }
            }
        }
    }
}
