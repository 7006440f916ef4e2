/*
 * Runs the master page step of an HTML wizard. On activation it checks the chosen master page,
 * resets the preview's content placeholder and sample components, and tells the page script which
 * master page is selected. The nested JavascriptMethods class serves the script's calls under the
 * "dscMasterPage" namespace, stores the user's choices in Result (master page, element enablement,
 * property values, images) and rebuilds the preview after each change. MasterPageItems merges each
 * described element with the values stored in Result into the JSON the script receives. The nested
 * converter writes PropertyType values as strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Designers;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using LanviRa.Utils.DesignSystemCfg;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Services;
using Jalnora.SELDAZO.Packages.Common.UI.MasterPage;
using LanviRa.Resources.Localizable;
using Newtonsoft.Json;
using LanviRa.Utils.Settings.DesignSystemConfigurationWizard;
using CefSharp;
using ContentTypes = LanviRa.Utils.JavascriptHelpers.ContentTypes;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public partial class MasterPagesPage : LanviRa.Utils.UI.HtmlWizard.Page
    {

        /// <summary>
        /// The sender is cast to Result, so this handler only works for events raised by a Result
        /// instance.
        /// </summary>
        void Result_MasterPageChanged(object sender, EventArgs e)
        {
            Helpers.InitializeMasterPage((Result)sender);
        }
        
        public override string Description
        {
            get { return "Master page"; }
        }
        
        /// <summary>
        /// The page markup comes from the MasterPagesPageHtml resource.
        /// </summary>
        public override string Html
        {
            get
            {
                return this.MasterPagesPageHtml.Html;
            }
        }

        public override void OnActivate()
        {
            // The master page check runs before its position is looked up below.
            Helpers.CheckMasterPage(Result);

            LanviRaPreviewProvider PreviewProvider = Result.PreviewProvider;

            // The preview starts this step with no object in the content placeholder and no sample
            // components.
            PreviewProvider.ObjectInContentPlaceHolder = null;
            PreviewProvider.ClearSampleComponents();

            ((JavascriptMethods)this.JavascriptMethodsClass).SetMasterPage(Result.DscTheme.GetMasterPagePosition(Result.MasterPage) + 1);

            // The base activation runs only after the preview and the selection are set up.
            base.OnActivate();
        }

        public override bool OnSkipped()
        {
            // Skipping the step still runs the same master page check as activation.
            Helpers.CheckMasterPage(Result);
            return base.OnSkipped();
        }

        /// <summary>
        /// JavaScript methods
        /// </summary>
        private partial class JavascriptMethods : WebPage.IJavascriptMethods
        {
            public string JsNamespace
            {
                get { return "dscMasterPage"; }
            }

            /// <summary>
            /// This setter is write-only and stores the owning page. Every method below reads Page,
            /// so it must be assigned before any call. A value that is not a MasterPagesPage makes
            /// the cast throw.
            /// </summary>
            public WebPage Parent
            {
                set { Page = (MasterPagesPage)value; }
            }
            
            public void SetMasterPage(int masterPageNo)
            {
                // masterPageNo is one-based. The master page name is delimited as a string literal
                // before it is written to the "selectedMasterPage" field. Unlike
                // MasterPageClicked, no range check is made here.
                Page.SetFieldValue("selectedMasterPage", JavascriptHelpers.DelimitString(Page.Result.DscTheme.GetMasterPageAt(masterPageNo - 1).Name));
                SelectMasterPage(masterPageNo);                
            }

            /// <summary>
            /// The order matters: show the wait content, record the number, update
            /// Result.MasterPage, send the element list, then render the preview from the new
            /// selection.
            /// </summary>
            public void SelectMasterPage(int masterPageNo)
            {
                string arrayOfElements;
                this.Page.SetWaitHtml(Page.PreviewFrame);
                SelectedMasterPageNo = masterPageNo;
                Page.Result.MasterPage = Page.Result.DscTheme.GetMasterPageAt(SelectedMasterPageNo - 1);
                // MasterPageItems is a lazy iterator, so the serializer enumerates it here and
                // reads Result's values at this moment.
                arrayOfElements = JsonConvert.SerializeObject(Page.MasterPageItems);
                // The script receives the serialized element list through the "elements" event.
                Page.RaiseEvent("elements", arrayOfElements);
                UpdatePreview(); 
            }
            
            /// <summary>
            /// Regenerates the preview HTML and shows it.
            /// </summary>
            private void UpdatePreview()
            {
                // The original web form is restored before unused controls are removed. As a
                // result, every update starts from the full form, and controls removed in an
                // earlier update come back once they are enabled again.
                Page.Result.PreviewProvider.RestoreOriginalWebForm();
                Helpers.RemoveUnusedControls(Page.Result.MasterPageItemsValues, Page.Result.PreviewProvider.WebFormDocument);
                string html;
                html = GetMasterPagePreviewHTML();
                this.Page.SetHtml(html, this.Page.PreviewFrame);
            }

            public string GetMasterPagePreviewHTML()
            {
                // The placeholder object and the sample-component flag are cleared only while the
                // HTML is generated. The object is then put back. The flag is set to true
                // afterwards, whatever its earlier value was.
                Jalnora.Genexus.Common.Objects.WebPanel CurrentObject = Page.Result.PreviewProvider.ObjectInContentPlaceHolder;
                Page.Result.PreviewProvider.EnableSampleComponents = false;
                Page.Result.PreviewProvider.ObjectInContentPlaceHolder = null;
                string html = Helpers.GetPreviewHtml(Page.Result);
                Page.Result.PreviewProvider.ObjectInContentPlaceHolder = CurrentObject;
                Page.Result.PreviewProvider.EnableSampleComponents = true;

                return html;
            }

            /// <summary>
            /// The user clicked in a master page element, select the master page where that element is located.
            /// </summary>
            public void MasterPageClicked(int masterPageNo)
            {
                // Valid numbers run from 1 to ActualMasterPages.Count. With three master pages, a
                // click reported as 0 or 4 is ignored.
                if (masterPageNo < 1 || masterPageNo > Page.Result.DscTheme.ActualMasterPages.Count)
                    return;

                // A click on the master page that is already selected does not regenerate the
                // element list or the preview.
                if (masterPageNo == SelectedMasterPageNo)
                    return;

                SelectMasterPage(masterPageNo);
            }

            /// <summary>
            /// This method is called when a master page element is selected and unselected.
            /// </summary>
            public void OptionChecked(string elementId, bool value)
            {
                MasterPageItemValue item = Helpers.GetMasterPageItemValue(Page.Result.MasterPageItemsValues, elementId);
                // An element id that has no stored value is ignored.
                if (item == null)
                    return;

                item.Enabled = value;

                // Each property control of the element is enabled or disabled together with the
                // element itself.
                foreach (MasterPagePropertyValue prop in item.Properties)
                {
                    Page.SetEnable(prop.ControlId, value);
                }

                UpdatePreview();

            }

            /// <summary>
            /// This method is called when a config property is selected and unselected.
            /// </summary>
            public void PropertyChecked(string elementId, string controlName, string propertyName, bool value)
            {
                // The flag is stored as text, so true becomes "True" and false becomes "False".
                SetElementValue(elementId, controlName, propertyName, value.ToString());
            }

            /// <summary>
            /// This method is called when a config property value is changed.
            /// </summary>
            public void PropertyChanged(string elementId, string controlName, string propertyName, string value)
            {
                SetElementValue(elementId, controlName, propertyName, value);
            }

            /// <summary>
            /// Show a dialog to select an image file and replace an image in the preview.
            /// </summary>
            public void SelectImageFromFile(string imageName)
            {
                // An unknown image name returns before any dialog is shown.
                StaticImage img = Page.Result.Images.Find(x => x.Name == imageName);
                if (img == null)
                    return;

                // The dialog and the image update run inside the delegate given to
                // UIServices.Environment.BeginInvoke.
                UIServices.Environment.BeginInvoke(() =>
                {
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.Filter = "Image Files(*.BMP;*.JPG;*.GIF;*.PNG)|*.BMP;*.JPG;*.GIF;*.PNG";

                    if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        try
                        {
                            // Assigning the path can throw. In that case the exception message is
                            // shown in an error box titled with the image description.
                            img.FilePath = openFileDialog.FileName;
                        }
                        catch (Exception ex)
                        {
                            System.Windows.Forms.MessageBox.Show(ex.Message, "Change " + img.Description + " error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }

                        // The preview is rebuilt whenever the user confirmed a file, even if the
                        // assignment failed.
                        UpdatePreview();
                    }
                });
            }

            /// <summary>
            /// Show a dialog to select an image from the KB and replace an image in the preview.
            /// </summary>
            public void SelectImageFromKB(string imageName)
            {
                StaticImage img = Page.Result.Images.Find(x => x.Name == imageName);
                if (img == null)
                    return;

                UIServices.Environment.BeginInvoke(() =>
                {
                    LocalizableImageReference TempVariable;
                    // The image is replaced only when a selection is confirmed and its reference
                    // has an entity key. Otherwise the image and the preview stay unchanged.
                    if (GenexusUIServices.SelectImage.SelectImage(Context.Model, out TempVariable))
                    {
                        if (TempVariable.EntityKey != null)
                        {
                            img.LocalizableImage = TempVariable;

                            UpdatePreview();
                        }
                    }
                });
            }

            /// <summary>
            /// Generic method, called in different situations (selection, unselection and change).
            /// </summary>
            private void SetElementValue(string elementId, string controlName, string propertyName, string value)
            {
                // Shared by PropertyChecked and PropertyChanged. An element id that has no stored
                // value is ignored.
                MasterPageItemValue item = Helpers.GetMasterPageItemValue(Page.Result.MasterPageItemsValues, elementId);
                if (item == null)
                    return;

                // Values are compared as strings. If "True" is already stored and the script sends
                // true again, nothing is written and the preview is not rebuilt.
                if (item.GetPropertyValue(controlName, propertyName) == value)
                    return;

                item.SetPropertyValue(controlName, propertyName, value);

                UpdatePreview();
            }
        }
        
        /// <summary>
        /// Each enumeration builds new items from MasterPageDescription.Elements. Stored values in
        /// Result override the description's defaults where they exist.
        /// </summary>
        private IEnumerable<MasterPageItem> MasterPageItems
        {
            get
            {
                foreach (Jalnora.SELDAZO.Packages.Common.UI.MasterPage.Element e in Result.MasterPageDescription.Elements)
                {
                    MasterPageItem item = new MasterPageItem() 
                    { 
                        Id = e.Id, 
                        Enabled = e.Enabled, 
                        Checked = e.Checked, 
                        Controls = new List<Control>() 
                    };

                    MasterPageItemValue itemValue = Helpers.GetMasterPageItemValue(Result.MasterPageItemsValues, e.Id);

                    // Once a stored value exists, an element counts as checked only if it is
                    // enabled in both places. For example, Enabled true and Checked true in the
                    // description, with stored Enabled false, give Checked false. Without a stored
                    // value, the description's Checked is used as is.
                    if(itemValue != null)
                        item.Checked = itemValue.Enabled && e.Enabled;
                                       
                    foreach (Jalnora.SELDAZO.Packages.Common.UI.MasterPage.Control cc in e.Controls)
                    {
                        
                        // Here Control is the nested class below, not the Windows Forms control.
                        Control c = new Control() { Properties = new List<Control.ConfigProperty>() };
                        foreach (Jalnora.SELDAZO.Packages.Common.UI.MasterPage.Control.ConfigProperty p in cc.Properties)
                        {
                            Control.ConfigProperty cp;
                            string value = null;

                            if (itemValue != null)
                            {
                                // The value comes from the stored property matched by control name
                                // and property name. A missing property, or one with a null value,
                                // leaves value null.
                                value = itemValue.GetPropertyByName(p.ControlName, p.PropertyName)?.Value;
                            }

                            if (value != null)
                            {
                                cp = new Control.ConfigProperty() { ControlId = p.ControlId, Type = p.Type, Value = value };
                            }
                            else
                            {
                                // The fallback is the default value from the master page
                                // description.
                                cp = new Control.ConfigProperty() { ControlId = p.ControlId, Type = p.Type, Value = p.Value };
                            }
                            c.Properties.Add(cp);
                        }
                        item.Controls.Add(c);
                    }
                    yield return item;
                }
            }
        }

        private partial class MasterPageItem
        {
            /// <summary>
            /// The element id is written under the JSON name "id".
            /// </summary>
            [JsonProperty("id")]
            public string Id { get; set; }
        }

        /// <summary>
        /// One or more aspx controls
        /// </summary>
        public partial class Control
        {

            /// <summary>
            /// Control properties serialized to Json
            /// </summary>
            public partial class ConfigProperty
            {
                /// <summary>
                /// A converter between the internal property types and JSON.
                /// </summary>
                public class PropertyTypeJsonConverter : JsonConverter
                {
                    /// <summary>
                    /// Denotes which type will be serialized with this converter. For us, that's only PropertyType.
                    /// </summary>
                    public override bool CanConvert(Type objectType)
                    {
                        // Only the PropertyType of the MasterPage namespace is handled by this
                        // converter.
                        return (objectType == typeof(Jalnora.SELDAZO.Packages.Common.UI.MasterPage.Control.PropertyType));
                    }

                    /// <summary>
                    /// Not used.
                    /// </summary>
                    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
                    {
                        // The converter only writes: any attempt to read through it throws
                        // NotSupportedException.
                        throw new NotSupportedException();
                    }

                    /// <summary>
                    /// Writes a PropertyType value as a JSON value, with the enum value name.
                    /// </summary>
                    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
                    {
                        // The value's ToString() result is written as a JSON string, which for an
                        // enum member is its name.
                        writer.WriteValue(value.ToString());
                    }
                }
            }
        }
    } 
}
