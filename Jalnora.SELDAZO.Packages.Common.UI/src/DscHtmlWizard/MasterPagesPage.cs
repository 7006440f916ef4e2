/*
 * Drives the wizard page where the user picks a master page and toggles its optional elements. On
 * activation it checks the state's master page and selects its 1-based position. Each selection
 * stores the master page in the shared State (Result). It then sends the page script a JSON list
 * of options, built from the master page description merged with saved item values. Script
 * callbacks on the nested JavascriptMethods class write changes back into that State and re-render
 * the preview frame. Master page numbers from the script are 1-based throughout and converted to
 * 0-based indexes only when calling GetMasterPageAt.
 */
using static LanviRa.Utils.Settings.DesignSystemConfigurationWizard;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.Wizard;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class MasterPagesPage : Page
    {
        private readonly MasterPagesPageHtml MasterPagesPageHtml;
        /// <summary>
        /// The JavascriptMethods instance reaches this page only through its Parent setter, so its
        /// callbacks depend on that setter having been assigned.
        /// </summary>
        public MasterPagesPage(State result) : base(result, new JavascriptMethods())
        {
            MasterPagesPageHtml = new MasterPagesPageHtml(this);
            // The handler casts the sender to State and runs InitializeMasterPage on it, so the
            // event must be raised by a State.
            result.MasterPageChanged += Result_MasterPageChanged;
        }

        private void Result_MasterPageChanged(object sender, EventArgs e)
        {
            LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.InitializeMasterPage( (State) sender);
        }

        public override string Description => "Master page";
        public override string SelectedIconName => "MasterPage_Selected.svg";
        public override string UnselectedIconName => "MasterPage_Normal.svg";
        public override string Html => MasterPagesPageHtml.Html;

        public override void OnActivate()
        {
            // Runs before the position lookup below, which reads Result.MasterPage.
            LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.CheckMasterPage(Result);
            // Clears the content placeholder object and the sample components before the first
            // preview is rendered. The next call adds one to the position because the script
            // methods number master pages from 1: position 0 becomes 1, and SetMasterPage
            // subtracts it again for GetMasterPageAt.
            Result.PreviewProvider.ObjectInContentPlaceHolder = null;
            Result.PreviewProvider.ClearSampleComponents();

            ((JavascriptMethods)JavascriptMethodsClass).SetMasterPage(Result.DscTheme.GetMasterPagePosition(Result.MasterPage) + 1);
            base.OnActivate();
        }

        public override bool OnSkipped()
        {
            // The master page check also runs when the page is skipped, so it happens whether or
            // not the page is shown.
            LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.CheckMasterPage(Result);
            return base.OnSkipped();
        }

        /// <summary>
        /// Rebuilt on every read, with one item per description element. Enabled and Checked
        /// default to the element's availability in the theme's style object. A saved value can
        /// only narrow Checked: an available element whose saved value has Enabled false gives
        /// Enabled true, Checked false. Each control property starts from the description's value.
        /// </summary>
        private List<MasterPageItem> MasterPageItems
        {
            get
            {
                List<MasterPageItem> masterPages = new List<MasterPageItem>();
                foreach (Element element in Result.MasterPageDescription.Elements)
                {
                    MasterPageItem masterPageItem = new MasterPageItem
                    {
                        Id = element.Id,
                        Enabled = element.Available(Result.DscTheme.StyleObject),
                        Checked = element.Available(Result.DscTheme.StyleObject),
                        Controls = new List<Control>()
                    };
                    MasterPageItemValue masterPageItemValue = LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.GetMasterPageItemValue(Result.MasterPageItemsValues, element.Id);
                    if (masterPageItemValue != null)
                    {
                        masterPageItem.Checked = masterPageItemValue.Enabled && element.Available(Result.DscTheme.StyleObject);
                    }
                    foreach (LanviRa.KBUtilities.DesignSystemConfiguration.Control elementControl in element.Controls)
                    {
                        Control control = new Control
                        {
                            Properties = new List<Control.ConfigProperty>()
                        };
                        foreach (LanviRa.KBUtilities.DesignSystemConfiguration.Control.ConfigProperty property in elementControl.Properties)
                        {
                            Control.ConfigProperty configProperty = new Control.ConfigProperty
                            {
                                ControlId = property.ControlId,
                                Type = property.Type,
                                Value = property.Value
                            };
                            // The null-conditional chain keeps the description's default when
                            // there is no saved item, no matching control/property pair, or a null
                            // value.
                            string propertyValue = masterPageItemValue?.GetPropertyByName(property.ControlName, property.PropertyName)?.Value;
                            if (propertyValue != null)
                            {
                                configProperty.Value = propertyValue;
                            }
                            control.Properties.Add(configProperty);
                        }
                        masterPageItem.Controls.Add(control);
                    }
                    masterPages.Add(masterPageItem);
                }
                // ToggleDark is adjusted only when a UIConfiguration item exists and is enabled.
                // Its Enabled is then copied from that item, so it becomes true. Its Checked comes
                // from Result.EnableDarkModeSelection rather than from the saved item value.
                MasterPageItem colorPaletteItem = masterPages.Find((x => { return x.Id == "UIConfiguration"; }));
                if (colorPaletteItem != null && colorPaletteItem.Enabled)
                {
                    MasterPageItem toggleDarkItem = masterPages.Find((x => { return x.Id == "ToggleDark"; }));
                    if (toggleDarkItem != null)
                    {
                        toggleDarkItem.Enabled = colorPaletteItem.Enabled;
                        toggleDarkItem.Checked = Result.EnableDarkModeSelection;
                    }
                }

                return masterPages;
            }
        }

        /// <summary>
        /// The JSON shape of one option sent to the page script; the JsonProperty attributes fix
        /// the lowercase key names the script reads.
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

                /// <summary>
                /// Serialized as the enum member name through the converter below rather than as
                /// its number.
                /// </summary>
                [JsonProperty("dataType")]
                [JsonConverter(typeof(PropertyTypeJsonConverter))]
                public LanviRa.KBUtilities.DesignSystemConfiguration.Control.PropertyType Type;

                [JsonProperty("value")]
                public string Value;

                /// <summary>
                /// WriteJson writes the enum's ToString name. ReadJson parses the reader's text
                /// back with Enum.Parse, which throws ArgumentException for a name that is not a
                /// member.
                /// </summary>
                public class PropertyTypeJsonConverter : JsonConverter
                {
                    public override bool CanConvert(Type objectType)
                    {
                        return objectType == typeof(LanviRa.KBUtilities.DesignSystemConfiguration.Control.PropertyType);
                    }

                    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
                    {
                        return Enum.Parse(objectType, reader.Value.ToString());
                    }

                    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
                    {
                        writer.WriteValue(value.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Methods the page script calls under the "dscMasterPage" namespace. Every master page
        /// number they take is 1-based.
        /// </summary>
        private class JavascriptMethods : IJavascriptMethods
        {
            private MasterPagesPage Page;
            /// <summary>
            /// The 1-based number of the last selection, 0 until SelectMasterPage first runs.
            /// MasterPageClicked uses it to ignore clicks on the current master page.
            /// </summary>
            private int SelectedMasterPageNo;

            public string JsNamespace { get { return "dscMasterPage"; } }
            public WebPage Parent { get { return Page; } set { Page = (MasterPagesPage)value; } }


            public void SetMasterPage(int masterPageNo)
            {
                // Writes the chosen master page's name, delimited as a script string, into the
                // selection field before selecting it.
                Page.SetFieldValue("selectedMasterPage", JavascriptHelpers.DelimitString(Page.Result.DscTheme.GetMasterPageAt(masterPageNo - 1).Name));
                SelectMasterPage(masterPageNo);
            }

            public void SelectMasterPage(int masterPageNo)
            {
                // Shows the wait content in the preview frame while options and preview are
                // rebuilt; UpdatePreview replaces it at the end.
                Page.SetWaitHtml(Page.PreviewFrame);

                SelectedMasterPageNo = masterPageNo;
                // The master page is stored before the option list is serialized, because
                // MasterPageItems reads its data from Result after this change.
                Page.Result.MasterPage = Page.Result.DscTheme.GetMasterPageAt(SelectedMasterPageNo - 1);

                string elements = JsonConvert.SerializeObject(Page.MasterPageItems);
                Page.RaiseEvent(MasterPagesPageHtml.OptionsChangedEventName, elements);

                // Lowercased so the values read "true" or "false", matching script boolean
                // literals.
                Page.SetFieldValue(@"BaseColorSelection", Page.Result.EnableBaseColorSelection.ToString().ToLowerInvariant());
                Page.SetFieldValue(@"LanguageSelection", Page.Result.EnableLanguageSelection.ToString().ToLowerInvariant());
                UpdatePreview();
            }

            private void UpdatePreview()
            {
                // Restores the original web form before pruning controls by the current item
                // values, so each preview starts from the unpruned form rather than one already
                // cut down by an earlier call.
                Page.Result.PreviewProvider.RestoreOriginalWebForm();
                LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.RemoveUnusedControls(Page.Result.MasterPageItemsValues, Page.Result.PreviewProvider.WebFormDocument);
                string previewHtml = GetMasterPagePreviewHTML();
                Page.SetHtml(previewHtml, Page.PreviewFrame);
            }

            public string GetMasterPagePreviewHTML()
            {
                // Renders the master page alone: the placeholder object is saved and cleared and
                // sample components are turned off for the render. Afterwards the object is put
                // back and sample components are set to true, whatever their previous value.
                WebPanel objectInContentPlaceHolder = Page.Result.PreviewProvider.ObjectInContentPlaceHolder;
                Page.Result.PreviewProvider.EnableSampleComponents = false;
                Page.Result.PreviewProvider.ObjectInContentPlaceHolder = null;
                string previewHtml = LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.GetPreviewHtml(Page.Result);
                Page.Result.PreviewProvider.ObjectInContentPlaceHolder = objectInContentPlaceHolder;
                Page.Result.PreviewProvider.EnableSampleComponents = true;

                return previewHtml;
            }

            public void MasterPageClicked(int masterPageNo)
            {
                // Out-of-range numbers are ignored; with three master pages, 0 and 4 do nothing.
                if (masterPageNo < 1 || masterPageNo > Page.Result.DscTheme.ActualMasterPages.Count)
                {
                    return;
                }
                // Clicking the master page already shown does nothing, which avoids rebuilding
                // options and preview.
                if (masterPageNo == SelectedMasterPageNo)
                {
                    return;
                }
                SelectMasterPage(masterPageNo);
            }

            /// <summary>
            /// Unknown element ids are ignored. Otherwise the saved Enabled flag is set, every
            /// property control of the item is enabled or disabled to match, and the preview is
            /// refreshed.
            /// </summary>
            public void OptionChecked(string elementId, bool value)
            {
                MasterPageItemValue item = LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.GetMasterPageItemValue(Page.Result.MasterPageItemsValues, elementId);
                if (item == null)
                {
                    return;
                }
                item.Enabled = value;

                //Enable/disable controls
                foreach (MasterPagePropertyValue control in item.Properties)
                {
                    Page.SetEnable(control.ControlId, value);
                }

                // This item has controls specifics of its logic we must take care ...
                if (item.Name == "UIConfiguration")
                {
                    // UIConfiguration also governs the three sub-option controls, which are
                    // switched along with it.
                    Page.SetEnable("BaseColorSelection", value);
                    Page.SetEnable("ToggleDark", value);
                    Page.SetEnable("LanguageSelection", value);
                }
                else if (item.Name == "ToggleDark")
                {
                    // Kept in the State because MasterPageItems takes ToggleDark's Checked from
                    // this flag.
                    Page.Result.EnableDarkModeSelection = value;
                }

                UpdatePreview();
            }

            /// <summary>
            /// Only stores the flag; the preview is not re-rendered.
            /// </summary>
            public void SetColorPaletteCustomization(bool value)
            {
                Page.Result.EnableBaseColorSelection = value;
            }

            /// <summary>
            /// Only stores the flag; the preview is not re-rendered.
            /// </summary>
            public void SetLanguageSelection(bool value)
            {
                Page.Result.EnableLanguageSelection = value;
            }

            public void PropertyChecked(string elementId, string controlName, string propertyName, bool value)
            {
                // bool.ToString gives "True" or "False", and that text is what gets stored and
                // compared.
                SetElementValue(elementId, controlName, propertyName, value.ToString());
            }

            public void PropertyChanged(string elementId, string controlName, string propertyName, string value)
            {
                SetElementValue(elementId, controlName, propertyName, value);
            }

            public void SelectImageFromFile(string imageName)
            {
                // An unknown image name does nothing.
                StaticImage img = Page.Result.Images.Find(x => x.Name == imageName);
                if (img == null)
                {
                    return;
                }

                // The dialog is opened through BeginInvoke on the UI environment. After OK the
                // preview is re-rendered even when setting FilePath threw, in which case the error
                // text is shown first.
                UIServices.Environment.BeginInvoke(() =>
                {
                    OpenFileDialog openFileDialog = new OpenFileDialog
                    {
                        Filter = "Image Files(*.BMP;*.JPG;*.GIF;*.PNG;*.SVG)|*.BMP;*.JPG;*.GIF;*.PNG;*.SVG"
                    };
                    if (openFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        try
                        {
                            img.FilePath = openFileDialog.FileName;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, "Change " + img.Description + " error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                        UpdatePreview();
                    }
                });
            }

            public void SelectImageFromKB(string imageName)
            {
                StaticImage img = Page.Result.Images.Find(x => x.Name == imageName);
                if (img == null)
                {
                    return;
                }

                UIServices.Environment.BeginInvoke(() =>
                {
                    //Select image
                    if (GenexusUIServices.SelectImage.SelectImage(LanviRa.Utils.Context.Model, out LocalizableImageReference localizableImage) && localizableImage.EntityKey != null)
                    {
                        img.LocalizableImage = localizableImage;
                        UpdatePreview();
                    }
                });
            }

            private void SetElementValue(string elementId, string controlName, string propertyName, string value)
            {
                MasterPageItemValue item = LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.GetMasterPageItemValue(Page.Result.MasterPageItemsValues, elementId);
                if (item == null)
                {
                    return;
                }

                // An unchanged value returns early, so repeated script events with the same value
                // do not re-render the preview.
                if (item.GetPropertyValue(controlName, propertyName) == value)
                {
                    return;
                }
                item.SetPropertyValue(controlName, propertyName, value);

                UpdatePreview();
            }
        }

    }
}
