/*
 * Runs the wizard page where the user picks one of the theme's master pages and sets up its
 * optional elements, with a live preview. On activation the page syncs the script side to the
 * current master page. After that, the JavascriptMethods bridge, exposed under the dscMasterPage
 * script namespace, receives clicks, option toggles, property edits and image picks. Each of these
 * writes into the shared wizard state (Result) and then rebuilds the preview HTML. MasterPageItems
 * merges the master page description with the values stored in Result, and the merged list is sent
 * to the script as JSON. Script-facing master page numbers are 1-based, while theme positions are
 * 0-based.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.Packages.Common.UI.MasterPage;
using Newtonsoft.Json;
using LanviRa.Utils.UI.HtmlWizard;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;
using System.Windows.Forms;
using LanviRa.Utils.UI;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.Settings;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public partial class MasterPagesPage : Page
    {
        /// <summary>
        /// Casts the sender to State, so raising this with any other sender type throws, and then
        /// has Helpers rebuild the master page data for that state.
        /// </summary>
        void Result_MasterPageChanged(object sender, EventArgs e)
        {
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

        /// <summary>
        /// Clears the content placeholder object and the sample components so the preview shows
        /// only the master page, then pushes the current selection to the script. The theme
        /// position is 0-based and SetMasterPage subtracts 1 again, so position 0 is sent as 1 and
        /// resolved by GetMasterPageAt(0). The base activation runs last, after the state is
        /// prepared.
        /// </summary>
        public override void OnActivate()
        {
            Helpers.CheckMasterPage(Result);
            Result.PreviewProvider.ObjectInContentPlaceHolder = null;
            Result.PreviewProvider.ClearSampleComponents();
            ((JavascriptMethods)JavascriptMethodsClass).SetMasterPage(Result.DscTheme.GetMasterPagePosition(Result.MasterPage)+1);
            base.OnActivate();
        }

        /// <summary>
        /// Still validates the master page when the page is skipped, so Result stays consistent
        /// even though the page was never shown.
        /// </summary>
        public override bool OnSkipped()
        {
            Helpers.CheckMasterPage(Result);
            return base.OnSkipped();
        }

        /// <summary>
        /// Lazily yields one item per element of the master page description. Because serialization
        /// enumerates it, the items reflect Result at the moment they are serialized. Enabled and
        /// Checked both start from whether the element is available for the theme's style object,
        /// and a stored value can only narrow Checked. Each property takes its default from the
        /// description, and a non-null stored value found by control name and property name
        /// replaces that default.
        /// </summary>
        IEnumerable<MasterPageItem> MasterPageItems
        {
            get
            {
                foreach (var element in Result.MasterPageDescription.Elements)
                {
                    MasterPageItem masterPageItem = new MasterPageItem
                    {
                        Id = element.Id,                        
                        Enabled = element.Available(Result.DscTheme.StyleObject),
                        Checked = element.Available(Result.DscTheme.StyleObject),
                        Controls = new List<DscHtmlWizard.MasterPagesPage.Control>()
                    };

                    var optionValue = Helpers.GetMasterPageItemValue(Result.MasterPageItemsValues, element.Id);
                    if (optionValue != null)
                    {
                        // An element that is stored as enabled but no longer available stays
                        // unchecked, since both conditions must hold.
                        masterPageItem.Checked = optionValue.Enabled && element.Available(Result.DscTheme.StyleObject);
                    }
                    

                    foreach (var control in element.Controls)
                    {
                        DscHtmlWizard.MasterPagesPage.Control c = new DscHtmlWizard.MasterPagesPage.Control();
                        c.Properties = new List<DscHtmlWizard.MasterPagesPage.Control.ConfigProperty>();

                        foreach (var property in control.Properties)
                        {
                            DscHtmlWizard.MasterPagesPage.Control.ConfigProperty p = new DscHtmlWizard.MasterPagesPage.Control.ConfigProperty
                            {
                                ControlId = property.ControlId,
                                Type = property.Type,
                                Value = property.Value
                            };

                            string value = null;
                            if (optionValue != null)
                            {
                                var propertyValue = optionValue.GetPropertyByName(property.ControlName, property.PropertyName);
                                if (propertyValue != null)
                                {
                                    value = propertyValue.Value;
                                }
                            }                            

                            // A null stored value keeps the description's default. A stored empty
                            // string is not null, so it replaces the default.
                            if (value != null)
                            {
                                p.Value = value;
                            }
                            c.Properties.Add(p);
                        }
                        masterPageItem.Controls.Add(c);
                    }                    
                    yield return masterPageItem;
                }
                yield break;
            }
        }

        public partial class Control
        {
            public partial class ConfigProperty
            {
                /// <summary>
                /// Writes the PropertyType value as its ToString text, so the JSON carries a string
                /// instead of a number. Reading throws NotSupportedException, so this converter
                /// only works for serialization.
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

        private partial class JavascriptMethods : LanviRa.Utils.UI.Controls.WebPage.IJavascriptMethods
        {
            /// <summary>
            /// Namespace under which the script side reaches these methods.
            /// </summary>
            public string JsNamespace
            {
                get
                {
                    return "dscMasterPage";
                }
            }

            /// <summary>
            /// Parent is another view of the Page field. The setter casts to MasterPagesPage, so
            /// assigning any other WebPage throws InvalidCastException.
            /// </summary>
            public LanviRa.Utils.UI.Controls.WebPage Parent
            {
                get
                {
                    return (LanviRa.Utils.UI.Controls.WebPage)this.Page;
                }
                set
                {
                    this.Page = (MasterPagesPage)value;
                }
            }

            /// <summary>
            /// Converts the 1-based number to an index, writes that master page's name into the
            /// selectedMasterPage field as a delimited script string, and then performs the full
            /// selection.
            /// </summary>
            public void SetMasterPage(int masterPageNo)
            {
                this.Page.SetFieldValue("selectedMasterPage", JavascriptHelpers.DelimitString(Page.Result.DscTheme.GetMasterPageAt(masterPageNo - 1).Name));
                SelectMasterPage(masterPageNo);
            }

            /// <summary>
            /// Shows the wait HTML in the preview frame before the slower work starts.
            /// Result.MasterPage is updated before the items are serialized, so the elements event
            /// carries items built from the state after the change. The preview is then rebuilt.
            /// </summary>
            public void SelectMasterPage(int masterPageNo)
            {
                Page.SetWaitHtml(Page.PreviewFrame);
                SelectedMasterPageNo = masterPageNo;
                Page.Result.MasterPage = Page.Result.DscTheme.GetMasterPageAt(SelectedMasterPageNo - 1);

                var masterPagesContent = Newtonsoft.Json.JsonConvert.SerializeObject(((MasterPagesPage)this.Page).MasterPageItems);
                this.Page.RaiseEvent("elements", masterPagesContent);
                UpdatePreview();
            }

            /// <summary>
            /// Restores the original web form before removing unused controls, so each pass starts
            /// from the full form. Without this, controls removed while an element was disabled
            /// would stay gone after it is re-enabled.
            /// </summary>
            private void UpdatePreview()
            {
                Page.Result.PreviewProvider.RestoreOriginalWebForm();

                Helpers.RemoveUnusedControls(Page.Result.MasterPageItemsValues, Page.Result.PreviewProvider.WebFormDocument);

                string html = GetMasterPagePreviewHTML();

                this.Page.SetHtml(html, this.Page.PreviewFrame);
            }

            /// <summary>
            /// Renders with no content placeholder object and with sample components off, then puts
            /// back the previous object. Sample components are always switched back on afterwards,
            /// whatever their earlier setting was.
            /// </summary>
            public string GetMasterPagePreviewHTML()
            {
                Jalnora.Genexus.Common.Objects.WebPanel previous = Page.Result.PreviewProvider.ObjectInContentPlaceHolder;
                Page.Result.PreviewProvider.EnableSampleComponents = false;

                Page.Result.PreviewProvider.ObjectInContentPlaceHolder = null;
                string html =  Helpers.GetPreviewHtml(Page.Result);
                Page.Result.PreviewProvider.ObjectInContentPlaceHolder = previous;
                Page.Result.PreviewProvider.EnableSampleComponents = true;

                return html;
            }

            /// <summary>
            /// Ignores numbers outside 1 to ActualMasterPages.Count and ignores repeat clicks. With
            /// three master pages, clicking 4 does nothing, and clicking 2 while 2 is selected also
            /// does nothing, so no preview rebuild happens.
            /// </summary>
            public void MasterPageClicked(int masterPageNo) 
            {
                if (masterPageNo < 1)
                {
                    return;
                }

                if (masterPageNo <= Page.Result.DscTheme.ActualMasterPages.Count)
                {
                    if (masterPageNo != SelectedMasterPageNo)
                    {
                        SelectMasterPage(masterPageNo);
                    }
                }
                return;
            }

            /// <summary>
            /// An unknown element id is ignored. Otherwise the option's Enabled flag is stored,
            /// every property control of that element is enabled or disabled to match, and the
            /// preview is rebuilt. The elements event is not raised again here.
            /// </summary>
            public void OptionChecked(string elementId, bool value) 
            {
                var elementOptionValue = Helpers.GetMasterPageItemValue(Page.Result.MasterPageItemsValues, elementId);
                if (elementOptionValue == null)
                {
                    return;
                }
                elementOptionValue.Enabled = value;

                foreach (var property in elementOptionValue.Properties)
                {
                    this.Page.SetEnable(property.ControlId, value);
                }

                UpdatePreview();
            }

            /// <summary>
            /// The flag is stored as the text "True" or "False" from bool.ToString, the same way as
            /// any other property value.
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
            /// Does nothing if no image has that name. The dialog is queued through BeginInvoke, so
            /// it opens after this script call returns. After OK, the preview is rebuilt even if
            /// setting FilePath failed and an error box was shown. Cancel leaves everything
            /// unchanged.
            /// </summary>
            public void SelectImageFromFile(string imageName) 
            {
                StaticImage img = Page.Result.Images.Find(x => x.Name == imageName);
                if (img != null)
                {
                    Jalnora.Architecture.UI.Framework.Services.UIServices.Environment.BeginInvoke(new Action(delegate ()
                    {
                        OpenFileDialog fileDialog = new OpenFileDialog();
                        fileDialog.Filter = "Image Files(*.BMP;*.JPG;*.GIF;*.PNG)|*.BMP;*.JPG;*.GIF;*.PNG";

                        if (fileDialog.ShowDialog() == DialogResult.OK)
                        {
                            try
                            {
                                img.FilePath = fileDialog.FileName;
                            }
                            catch (Exception ex)
                            {
                                System.Windows.Forms.MessageBox.Show(ex.Message, "Change " + img.Description + " error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            }

                            this.UpdatePreview();
                        }
                    }));
                }
            }

            /// <summary>
            /// Same lookup and deferred dialog as the file variant. The image is replaced and the
            /// preview rebuilt only when the user confirms a selection that has a non-null
            /// EntityKey.
            /// </summary>
            public void SelectImageFromKB(string imageName) 
            {
                StaticImage img = Page.Result.Images.Find(x => x.Name == imageName);
                if (img != null)
                {
                    Jalnora.Architecture.UI.Framework.Services.UIServices.Environment.BeginInvoke(new Action(delegate ()
                    {
                        Jalnora.Genexus.Common.CustomTypes.LocalizableImageReference imageReference;
                        if (Jalnora.Genexus.Common.Services.GenexusUIServices.SelectImage.SelectImage(LanviRa.Utils.Context.Model, out imageReference))
                        {
                            if (imageReference.EntityKey != null)
                            {
                                img.LocalizableImage = imageReference;
                                this.UpdatePreview();
                            }
                        }
                    }));
                }
            }

            /// <summary>
            /// Skips the write and the preview rebuild when the element is unknown or the value is
            /// unchanged. The comparison is ordinal and case-sensitive string equality, so "True"
            /// and "true" count as different.
            /// </summary>
            void SetElementValue(string elementId, string controlName, string propertyName, string value)
            {
                var elementOptionValue = Helpers.GetMasterPageItemValue(Page.Result.MasterPageItemsValues, elementId);
                if (elementOptionValue != null)
                {
                    if (! (elementOptionValue.GetPropertyValue(controlName, propertyName) == value))
                    {
                        elementOptionValue.SetPropertyValue(controlName, propertyName, value);
                        UpdatePreview();
                    }
                }
            }
        }

        private partial class MasterPageItem
        {
            /// <summary>
            /// Serialized under the lowercase key id, which is the name the script side receives.
            /// </summary>
            [JsonProperty("id")]
            public string Id { get; set; }
        }
    }
}
