/*
 * Builds an HTML preview of a knowledge-base object's web form. PreviewHtml wraps HtmlBody in
 * template.html. GetHtmlBody parses the form's editable XML, inlines footer components, expands
 * the forms, and hands the first node to XmlFormToHtml. That method walks the XML tree recursively
 * and appends markup to one shared StringBuilder. For each node, ProcessAttributes fills an
 * AttributeValues struct and builds an attribute string, and the node name picks the emitter. The
 * rendered HTML is cached until the preview object, theme, placeholder object or live form
 * changes. Image paths are cached per style and image, and the static maps are loaded once per
 * process.
 */
using System;
using System.IO;
using System.Xml;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using Artech.Udm.Framework;
using System.Text.RegularExpressions;
using Artech.Genexus.Common.Parts.WebForm;
using Theme = Artech.Genexus.Common.Objects.Theme;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Architecture.Common.Services;
using LanviRa.Utils.Helpers;
using Artech.Genexus.Common.Objects;
using System.Net;
using Artech.Genexus.Common.Properties;
using LanviRa.Utils.Preview.StaticMaps;
using Artech.Common.Properties;
using Artech.Genexus.Common.Entities;
using Artech.Architecture.Common.Cache;
using System.Linq;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Services.UserControls;
using Artech.Architecture.Common.Descriptors;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.CustomTypes;
using System.Security;
using ControlType_Enum = Artech.Genexus.Common.Properties.ATT.ControlType_Enum;

namespace LanviRa.Utils.Preview
{
    /// <summary>
    /// Each instance renders one preview object with one theme. Subclasses supply grid action
    /// groups, invisible controls, grid actions, template variables and the object lookup through
    /// the virtual hooks near the end of the class.
    /// </summary>
    public class LanviRaPreviewProvider
    {
        public const string GeneralComponentCode = "General";

        public const string SubWWComponentCode = "SubWW";

        public const string NoResultsFoundText = "There are no objects to show.";

        /// <summary>
        /// Image name that GetEmptyImage passes to GetImagePath for image cells with no known
        /// picture. It is resolved through the theme CSS cache or the static maps like any other
        /// image name.
        /// </summary>
        public const string PreviewImageSample = "K2BT_PreviewImageSample";

        /// <summary>
        /// Standard event names in both spellings, the E_ form and the Do form. Each is a key in
        /// EventToImageMap, so an event set through either spelling renders the same action image.
        /// </summary>
        public const string UpdateStandardEvent = "E_Update";

        public const string DeleteStandardEvent = "E_Delete";

        public const string UpdateStandardEventF = "DoUpdate";

        public const string DeleteStandardEventF = "DoDelete";

        public const string DisplayStandardEvent = "DoDisplay";

        protected readonly KBModel Model;

        /// <summary>
        /// Folder next to the tools that holds template.html, the static maps XML and the image
        /// files the static maps point to. Its path is also put into the template as {{PATH}} with
        /// forward slashes.
        /// </summary>
        public static readonly string PreviewDirectory = Path.Combine(Constants.ToolsDirectory, "Preview");

        /// <summary>
        /// Compared case-insensitively, so "firstpagecell" is dropped as well. XmlFormToHtml
        /// returns before writing anything for these names, so none of their children are rendered
        /// either.
        /// </summary>
        public static readonly HashSet<string> HiddenControls = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase) { "FirstPageCell", "SpacingLeftCell", "PreviousPageCell" };

        /// <summary>
        /// Maps a control name without its first character to a standard event. GetStandardImage
        /// then chains this map with EventToImageMap, e.g. "&amp;Update" becomes "Update", then
        /// "E_Update", then "SELDAZOActionUpdate".
        /// </summary>
        public static readonly Dictionary<string, string> ActionToEvent = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
        {
            { "Update", UpdateStandardEvent },
            { "Delete", DeleteStandardEvent },
            { "Display", DisplayStandardEvent }
        };
        /// <summary>
        /// Read from disk on first access and kept for the lifetime of the instance, so later edits
        /// to template.html show up only in a new provider. A missing file throws from this getter.
        /// </summary>
        public string Template
        {
            get
            {
                if (m_template == null)
                {
                   m_template = File.ReadAllText(Path.Combine(PreviewDirectory, "template.html"));
                }
                return m_template;
            }
        }

        private string m_template;

        /// <summary>
        /// Keys are case-insensitive. GeneratedAsImage looks up the event attribute after
        /// RemoveDelimiters, and GetStandardImage reaches this map through ActionToEvent.
        /// </summary>
        private static readonly Dictionary<string, string> EventToImageMap = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
        {
            { UpdateStandardEvent, "SELDAZOActionUpdate" },
            { DeleteStandardEvent, "SELDAZOActionDelete" },
            { UpdateStandardEventF, "SELDAZOActionUpdate" },
            { DeleteStandardEventF, "SELDAZOActionDelete" },
            { DisplayStandardEvent, "SELDAZOActionDisplay" }
        };

        /// <summary>
        /// Parsed case-insensitively from a node's CaptionPosition attribute by ProcessAttributes.
        /// </summary>
        public enum CaptionPosition
        {
            Left = 0,
            Top = 1,
            None = 2
        }

        /// <summary>
        /// A mutable struct holding one node's resolved rendering settings. ProcessAttributes and
        /// the field helpers take it by ref and fill it in. The emitters receive copies, so changes
        /// they make, such as caption overrides, do not return to the caller. Initialize has to run
        /// first, because a default value has zero rows and columns and null strings.
        /// </summary>
        protected struct AttributeValues
        {
            public string controlName;
            public eDBType itemDatatype;
            public int itemPrecision;
            public int itemScale;
            public int itemRows;
            public int itemColumns;
            public string itemClass;
            public string itemContainerClass;
            public bool itemAutoResize;
            public int itemWidth;
            public string itemWidthUnit;
            public ControlType_Enum controlInput;
            public CT_GXTXVAL_type controlValues;
            public int itemHeightInLines;
            public string itemStyle;
            public CaptionPosition captionPosition;
            public string captionClass;
            public string captionExpression;
            public bool captionIsHtml;
            public string cellSpacing;
            public string cellPadding;
            public string onClickEvent;
            public string semanticContent;
            public bool readOnlyProp;
            public int columnsXS;
            public int columnsSM;
            public int columnsMD;
            public int columnsLG;
            public string defaultDescription;
            public bool Visible;

            /// <summary>
            /// Resets the struct before each node is processed. The grid renderers rely on this
            /// because they reuse one struct for every column. The responsive column counts are set
            /// only for gxFreeStyle, so for other node names they keep whatever the struct held
            /// before.
            /// </summary>
            public void Initialize(string nodeName)
            {
                controlName = null;
                itemDatatype = eDBType.INT16;
                itemPrecision = 0;
                itemScale = 0;
                // One row keeps edit fields as single-line inputs, because GetEditAttributeHtml
                // switches to a textarea only above one row. The ten columns become the textarea
                // cols value when no field overrides ColCount.
                itemRows = 1;
                itemColumns = 10;
                itemClass = string.Empty;
                itemContainerClass = string.Empty;
                itemWidth = 0;
                itemWidthUnit = string.Empty;
                itemAutoResize = true;

                itemHeightInLines = 0;
                itemStyle = null;
                controlInput = ControlType_Enum.EDIT;
                // A fresh empty value list keeps controlValues non-null for plain nodes. Only
                // GetFieldControlInfo can replace it with the property value of a variable or
                // attribute.
                controlValues = new CT_GXTXVAL_type();
                captionPosition = CaptionPosition.Left;
                captionClass = string.Empty;
                captionExpression = string.Empty;
                captionIsHtml = false;
                // Fields default to read-only, so edit inputs appear only where ReadOnly is
                // explicitly false or where inline editing applies.
                readOnlyProp = true;
                defaultDescription = string.Empty;

                // Freestyle grids default to a single column on every breakpoint so that
                // GetResponsiveColumnSize never divides by zero.
                if (nodeName == "gxFreeStyle")
                {
                    columnsXS = 1;
                    columnsSM = 1;
                    columnsMD = 1;
                    columnsLG = 1;
                }

                // Grids get default cellpadding 1 and cellspacing 2. ProcessAttributes writes
                // these as HTML attributes unless the node's own cellPadding or cellSpacing
                // overrides them. Other nodes get null, so they write neither attribute.
                if (nodeName == "gxGrid")
                {
                    cellPadding = "1";
                    cellSpacing = "2";
                }
                else
                {
                    cellSpacing = null;
                    cellPadding = null;
                }

                onClickEvent = null;
                semanticContent = null;
                Visible = true;
            }
        }

        /// <summary>
        /// A minimal user-control wrapper around a control definition with its default property
        /// values. It lets WebUserRender run a definition's XSL design render in GetHTMLForUC2_0.
        /// It reports no clicked element.
        /// </summary>
        private class WebControl : IWebUserControl, IUserControlInfo
        {
            public WebControl(ControlDefinition controlDefinition)
            {
                Definition = controlDefinition;
                this.Properties = new PropertiesObject(Definition.GetPropertiesDefinition());
            }
            public ControlDefinition Definition { get; }

            public PropertiesObject Properties { get; }

            public string GetClickedElementId()
            {
                return null;
            }
        }

        /// <summary>
        /// Deserializes the static maps XML from PreviewDirectory on first read. If the result is
        /// not a PreviewStaticMaps, the as cast leaves the field null and the next read tries to
        /// load the file again.
        /// </summary>
        public static LanviRa.Utils.Preview.StaticMaps.PreviewStaticMaps PreviewStaticMaps
        {
            get
            {
                // Loaded once for each process and shared by all providers.
                if (m_PreviewStaticMaps == null)
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(LanviRa.Utils.Preview.StaticMaps.PreviewStaticMaps));
                    TextReader textReader = new StreamReader(Path.Combine(PreviewDirectory, Constants.previewStaticMapsFile));
                    m_PreviewStaticMaps = serializer.Deserialize(textReader) as LanviRa.Utils.Preview.StaticMaps.PreviewStaticMaps;
                    textReader.Close();
                }
                return m_PreviewStaticMaps;
            }
        }
        private static LanviRa.Utils.Preview.StaticMaps.PreviewStaticMaps m_PreviewStaticMaps;
        /// <summary>
        /// The export file supplies the sample footer in UpdateReferencedComponents and the image
        /// fallback in GeneratedAsImage. The translator copies ExportFile only when it is first
        /// created, so a value set after that first translation does not reach CurrentTranslator.
        /// </summary>
        public ImportExport.Xpz ExportFile
        {
            get { return exportFile; }
            set
            {
                exportFile = value;
                // Keeps a separate sample provider on the same export file.
                if (SampleProvider != this)
                {
                    SampleProvider.ExportFile = value;
                }
            }
        }
        private ImportExport.Xpz exportFile;

        /// <summary>
        /// Raised only by InstanceChanged. The provider never raises it on its own.
        /// </summary>
        public event Action OnInstanceChanged;
        public void InstanceChanged()
        {
            OnInstanceChanged?.Invoke();
        }

        /// <summary>
        /// The provider whose GetSampleHtml renders the web panel shown inside a
        /// gxContentPlaceHolder. The setter reads value.CurrentTranslator, so the value must not be
        /// null.
        /// </summary>
        public LanviRaPreviewProvider SampleProvider
        {
            get
            {
                return this.sampleProvider;
            }
            set
            {
                this.sampleProvider = value;
                if (value != this)
                {
                    // The sample provider shares this translator object.
                    value.CurrentTranslator = CurrentTranslator;
                }
            }
        }
        private LanviRaPreviewProvider sampleProvider;

        /// <summary>
        /// Sample web panels keyed by control name. When SampleProvider is a separate instance,
        /// XmlFormToHtml makes it use this same dictionary.
        /// </summary>
        private Dictionary<string, WebPanel> m_sampleComponents = new Dictionary<string, WebPanel>();

        /// <summary>
        /// Checked each time SampleComponents is enumerated, so the flag can be changed between
        /// renders.
        /// </summary>
        public bool EnableSampleComponents = true;

        /// <summary>
        /// Setting SampleProvider to this skips the translator copy, because the setter only copies
        /// to other instances. The installation check then runs against the model, so constructing
        /// a provider can import a package into the knowledge base.
        /// </summary>
        public LanviRaPreviewProvider(KBModel model)
        {
            this.Model = model;
            // A provider renders its own embedded screens by default. Setting another
            // SampleProvider moves that work to a separate instance.
            this.SampleProvider = this;
            if (!this.AreRequiredUserControlsInstalled)
            {
                this.InstallRequiredUserControls();
            }
        }

        /// <summary>
        /// Chains to the model constructor first. Setting PreviewObject then snapshots the object's
        /// form and clears the cached HTML.
        /// </summary>
        public LanviRaPreviewProvider(KBObject kbobject) : this(kbobject.Model)
        {
            this.PreviewObject = kbobject;
        }

        private KBObject m_previewObject;

        /// <summary>
        /// Assigning any value, null included, takes a new snapshot of the form. For null the
        /// snapshot becomes null, because WebFormPart returns null.
        /// </summary>
        public KBObject PreviewObject
        {
            get
            {
                return this.m_previewObject;
            }
            set
            {
                if (this.m_previewObject != value)
                {
                    this.m_previewObject = value;
                }
                // Setting the object again always refreshes the form copy and clears the cached
                // HTML, even when the value is unchanged.
                this.WebFormDocumentChanged();
                this.InvalidateCachedHtml();
            }
        }

        private string m_colorVariant;

        /// <summary>
        /// A null value falls back to the Light variant. The value is written into the body
        /// element's data attribute when HtmlBody renders. Image lookups always use
        /// DefaultDesignSystemOptions.
        /// </summary>
        public string ColorVariant
        {
            get { return m_colorVariant ?? DesignSystemOptions.Definitions.ColorVariantDefinition.Light; }
            set { this.m_colorVariant = value; }
        }

        private string m_baseColor;

        /// <summary>
        /// A null value falls back to the option's default base color. It is written into the body
        /// element's data attribute.
        /// </summary>
        public string BaseColor
        {
            get
            {
                return m_baseColor ?? DesignSystemOptions.Definitions.BaseColor.DefaultValue;
            }
            set
            {
                m_baseColor = value;
            }
        }

        private string m_defaultBaseColor;

        /// <summary>
        /// Falls back through two levels. If neither this value nor BaseColor has been set, it
        /// returns the option's default. If only BaseColor is set, it returns that color.
        /// </summary>
        public string DefaultBaseColor
        {
            get
            {
                return m_defaultBaseColor ?? BaseColor;
            }
            set
            {
                m_defaultBaseColor = value;
            }
        }

        /// <summary>
        /// A new dictionary is built on every read and passed to ThemeCSSCache for image lookups.
        /// The color variant here is always Light, whatever ColorVariant holds.
        /// </summary>
        private Dictionary<string, string> DefaultDesignSystemOptions
        {
            get
            {
                return new Dictionary<string, string> {
                    { DesignSystemOptions.Definitions.BaseColor.OptionName, DefaultBaseColor },
                    { DesignSystemOptions.Definitions.ColorVariant.OptionName, DesignSystemOptions.Definitions.ColorVariantDefinition.Light }
                };
            }
        }

        /// <summary>
        /// Stores a deep copy of the live form so that RestoreOriginalWebForm can later return to
        /// it. With no form part, the copy is null.
        /// </summary>
        public void WebFormDocumentChanged()
        {
            OriginalWebFormDocument = WebFormPart?.Document;
        }

        /// <summary>
        /// Attached to the live form document only in RestoreOriginalWebForm. After that, any edit
        /// to that document clears the cached HTML.
        /// </summary>
        private void WebFormDocument_NodeChanged(object sender, XmlNodeChangedEventArgs e)
        {
            this.InvalidateCachedHtml();
        }

        /// <summary>
        /// Requires an earlier snapshot. If OriginalWebFormDocument is null, reading OuterXml
        /// throws before the form is touched.
        /// </summary>
        public void RestoreOriginalWebForm()
        {
            this.WebFormPart.EditableContent = OriginalWebFormDocument.OuterXml;
            // EditableContent replaces the document, so the change handler is attached again to
            // the new document.
            this.WebFormPart.Document.NodeChanged += WebFormDocument_NodeChanged;
        }

        private XmlDocument m_originalWebFormDocument;

        public XmlDocument OriginalWebFormDocument
        {
            get
            {
                return this.m_originalWebFormDocument;
            }
            set
            {
                // A deep copy is kept so later edits to the live form do not change the stored
                // original.
                this.m_originalWebFormDocument = (XmlDocument)value?.CloneNode(true);
            }
        }

        private KBObject m_styleKBObject;

        /// <summary>
        /// Reads the theme through the virtual GetStyleObject on every access and compares it with
        /// the last one seen. The StyleObject wrapper is not rebuilt here. It keeps the one created
        /// on its first read until StyleObject is assigned.
        /// </summary>
        public KBObject StyleKBObject
        {
            get
            {
                KBObject styleKBObject = GetStyleObject();

                // Reading this property can change state. When the resolved theme changes, it
                // clears the cached HTML and raises OnStyleChanged.
                if (styleKBObject != this.m_styleKBObject)
                {
                    this.InvalidateCachedHtml();
                    this.m_styleKBObject = styleKBObject;
                    OnStyleChanged?.Invoke();
                }
                return this.m_styleKBObject;
            }
        }

        public event Action OnStyleChanged;

        private StyleObject m_styleObject;

        /// <summary>
        /// Built lazily from StyleKBObject on first read. Assigning a value, null included, raises
        /// OnStyleChanged but does not clear the cached HTML.
        /// </summary>
        public StyleObject StyleObject
        {
            get
            {
                if (this.m_styleObject == null)
                {
                    this.m_styleObject = new StyleObject(this.StyleKBObject);
                }
                return this.m_styleObject;
            }
            set
            {
                this.m_styleObject = value;
                OnStyleChanged?.Invoke();
            }
        }

        /// <summary>
        /// Goes through StyleObject, so the first read can create the wrapper. A StyleObject
        /// without a KB object throws here.
        /// </summary>
        public string StyleQualifiedName
        {
            get
            {
                return this.StyleObject.KBObject.QualifiedNameString;
            }
        }

        /// <summary>
        /// A Theme object gives its palette through the ColorPalette property. Any other style
        /// object is looked up in the static maps by its qualified name. Reading StyleKBObject here
        /// can clear the cached HTML and raise OnStyleChanged.
        /// </summary>
        public string ThemeColorPaletteQualifiedName
        {
            get
            {
                    Theme theme = StyleKBObject as Theme;
                    if (theme != null)
                    {
                        return ColorPaletteProperty.Instance.GetValue(theme)?.GetFullQualifiedName(Model)?.ToString();
                    }
                    else
                    {
                        ThemeStaticMap staticMap = PreviewStaticMaps.GetObject(PreviewStaticMaps.ObjectType.theme, StyleQualifiedName) as ThemeStaticMap;
                        return staticMap?.ColorPalette;
                    }
            }
        }
        public event EventHandler SampleObjectChanged;

        private WebPanel m_objectInContentPlaceHolder;

        /// <summary>
        /// The web panel rendered inside the form's content placeholder. Only a real change clears
        /// the cache and raises SampleObjectChanged, so assigning the same panel again does
        /// nothing.
        /// </summary>
        public WebPanel ObjectInContentPlaceHolder
        {
            get
            {
                return this.m_objectInContentPlaceHolder;
            }
            set
            {
                if (this.m_objectInContentPlaceHolder != value)
                {
                    this.m_objectInContentPlaceHolder = value;
                    this.InvalidateCachedHtml();
                    SampleObjectChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
  
        /// <summary>
        /// Matches codes with ordinal, case-sensitive equality. With duplicate codes the first
        /// tuple in enumeration order wins. A null sequence gives false and a (null, null)
        /// component.
        /// </summary>
        public static bool HasComponentByCode(IEnumerable <(string code, WebPanel wp)> SampleComponents, string code, out (string code, WebPanel wp) component)
        {
            if (SampleComponents != null)
            {
                component = SampleComponents.FirstOrDefault(x => x.code == code);
            }
            else
            {
                component = (null, null);
            }
            // A code is found only when a matching tuple with a non-null code exists.
            // FirstOrDefault returns (null, null) when nothing matches.
            return (component.code != null);
        }

        public bool HasComponentByCode(string code, out (string code, WebPanel wp) component)
        {
            return HasComponentByCode(this.SampleComponents, code, out component);
        }
        /// <summary>
        /// A lazy iterator over the dictionary. Adding or removing components while a caller is
        /// still enumerating makes the dictionary enumerator throw InvalidOperationException.
        /// </summary>
        public IEnumerable<(string code, WebPanel wp)> SampleComponents {
            get {
                // Turning this off hides the components without removing them from the dictionary.
                if (!EnableSampleComponents)
                {
                    yield break;
                }
                foreach ((string code, WebPanel wp) webpanelData in m_sampleComponents.Select(x=> (x.Key, x.Value)))
                {
                    yield return webpanelData;
                }
            }
        }

        /// <summary>
        /// Replaces any panel already stored under the same control name instead of adding a second
        /// entry.
        /// </summary>
        public void AddSampleComponent(string controlName, WebPanel webPanel)
        {
            m_sampleComponents[controlName] = webPanel;
        }

        public void ClearSampleComponents()
        {
            m_sampleComponents.Clear();
        }

        /// <summary>
        /// Names that are not present are ignored.
        /// </summary>
        public void RemoveSampleComponent(string controlName)
        {
            if (m_sampleComponents.ContainsKey(controlName))
            {
                m_sampleComponents.Remove(controlName);
            }
        }

        private string m_previewHtml;

        /// <summary>
        /// Clears only the rendered page. The image path cache, the theme palette and the static
        /// maps stay loaded.
        /// </summary>
        public void InvalidateCachedHtml()
        {
            this.m_previewHtml = null;
        }

        private bool m_themeColorPaletteLoaded;

        private ColorPalette m_themeColorPalette;

        /// <summary>
        /// The palette is resolved once per provider. No member of this class clears the loaded
        /// flag, so the palette found for the first theme read is kept even after StyleKBObject
        /// reports a new theme.
        /// </summary>
        public ColorPalette ThemeColorPalette
        {
            get
            {
                if (!this.m_themeColorPaletteLoaded)
                {
                    // The flag is set before the lookup so that a null result is also cached and
                    // not resolved again.
                    this.m_themeColorPaletteLoaded = true;
                    if (ThemeColorPaletteQualifiedName != null)
                    {
                        this.m_themeColorPalette = ColorPalette.Get(this.Model, ThemeColorPaletteQualifiedName);
                    }
                    else
                    {
                        this.m_themeColorPalette = null;
                    }
                }
                return this.m_themeColorPalette;
            }
        }

        /// <summary>
        /// Reassigns PreviewObject from the virtual GetObjectForElement. In the base class that
        /// returns the same object, which still takes a new form snapshot and clears the cached
        /// HTML.
        /// </summary>
        public void RefreshContents()
        {
            this.PreviewObject = GetObjectForElement();
        }

        /// <summary>
        /// Returns null both when there is no preview object and when the part lookup throws
        /// UdmException. Callers must handle null.
        /// </summary>
        public WebFormPart WebFormPart
        {
            get
            {
                try
                {
                    return this.PreviewObject?.Parts.Get<WebFormPart>();
                }
                catch (Artech.Udm.Framework.Exceptions.UdmException)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Throws when WebFormPart is null. Callers must first make sure the preview object has a
        /// web form.
        /// </summary>
        public XmlDocument WebFormDocument
        {
            get
            {
                return this.WebFormPart.Document;
            }
        }

        /// <summary>
        /// Renders the body again and parses it. The body has to be well-formed XML with a single
        /// root element, or LoadXml throws.
        /// </summary>
        public XmlDocument HtmlBodyDocument
        {
            get
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml(this.HtmlBody);
                return document;
            }
        }

        /// <summary>
        /// Not cached. Each read renders the whole form again, while PreviewHtml keeps the wrapped
        /// result.
        /// </summary>
        public string HtmlBody
        {
            get
            {
                return GetHtmlBody(this.PreviewObject, this.StyleObject, this.StyleQualifiedName, this.ColorVariant, this.ObjectInContentPlaceHolder);
            }
        }

        public string GetHtmlBody(KBObject previewObject, StyleObject style, string styleName, string colorVariant, WebPanel sampleWebPanel)
        {
            // Both scoped caches are active only while one render runs, so model objects and
            // property values read during the tree walk are reused within that render and dropped
            // after it.
            using (new ScopedModelObjectCache())
            using (new ScopedValuesCache())
            {
                // The form is parsed from EditableContent into a new document. Footer inlining and
                // the tbody rewrite in ProcessContainerNode therefore change this copy and not the
                // live form part.
                XmlDocument xmlOriginal = new XmlDocument();
                xmlOriginal.LoadXml(previewObject.Parts.Get<WebFormPart>().EditableContent);
                XmlDocument xmlNodes = MultiFormSerializer.ExpandForms(previewObject, UpdateReferencedComponents(xmlOriginal), GetXmlOptions.Preview);

                // MultiFormSerializer reports this particular failure as body text instead of an
                // exception, so the text is matched exactly and turned into an error.
                if (xmlNodes.InnerText == "Internal Error, convertion of formId=1 returned null")
                {
                    throw new ApplicationException("Error showing the preview");
                }
                StringBuilder html = new StringBuilder();

                // The walk starts at the first child of the expanded document. The
                // invisible-control list is built once here and shared by every node in the tree.
                this.XmlFormToHtml(
                    xmlNodes.FirstChild,
                    previewObject.Parts.Get<VariablesPart>(),
                    style,
                    styleName,
                    colorVariant,
                    GetInvisibleControlNames(),
                    sampleWebPanel,
                    html);

                string result = html.ToString();

                // Without a style object, img tags that have an id and a class but no src get a
                // src from the static image map. The regex needs id to come before class inside
                // the tag.
                if (style == null)
                {
                    // For example, in <img id="Logo" class="Brand"/> group 2 is Logo and group 3
                    // is Brand, and the src is inserted just before "/>". Because both groups use
                    // \w+, an id or class with a space or hyphen is not matched and the tag stays
                    // unchanged.
                    result = Regex.Replace(result, "(<img\\b[^<>]*?id=\\\"(\\w+)\\\"[^<>]*?class=\\\"(\\w+)\\\"[^<>]*?)/>", (m) =>
                    m.Groups[1].Value + GetSrcHtmlAttribute(m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value, styleName) + "/>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                }

                return result;
            }
        }

        private XmlDocument UpdateReferencedComponents(XmlDocument formDoc)
        {
            // Footer components are replaced by the table from the referenced web panel. When
            // there is no reference, the sample footer from the export file is used. This inlines
            // the footer into the preview.
            foreach (XmlNode wcNode in formDoc.SelectNodes("//component").Cast<XmlNode>().Where(wc => wc.Attributes["controlName"]?.Value == "FooterComponent"))
            {
                string webObject = wcNode.Attributes["webObject"]?.Value;
                WebPanel wp = null;
                if (!string.IsNullOrEmpty(webObject))
                {
                    // A reference that does not resolve to a web panel leaves wp null, and that
                    // component node stays in the form.
                    wp = KBObjectUtils.KBObjectReferenceFromString(webObject, Model).GetKBObject(Model) as WebPanel;
                }
                else
                {
                    // The new web panel is not saved. It only gets the sample footer's content
                    // imported into it, and the import happens only when the export file contains
                    // that object.
                    wp = new WebPanel(Model);

                    XmlNode sampleNode = this.ExportFile?.GetObjectXml(new QualifiedName("LanviRa.DesignSystems.Aries.SampleFooterComponent"));
                    if (sampleNode != null)
                    {
                        ImportExport.ImportInObject(sampleNode.OuterXml, ImportExport.DoNotUpdateToolsImportOptions, wp);
                    }
                }

                if (wp != null)
                {
                    XmlDocument componentDoc = new XmlDocument();
                    // Only the first table under layout in the component's form is copied.
                    // ImportNode with deep true copies it into the host document before it is
                    // appended.
                    componentDoc.LoadXml(wp.WebForm.EditableContent);

                    // The table is appended at the end of the parent, not where the component was,
                    // so the footer moves to be the parent's last child.
                    wcNode.ParentNode.AppendChild(formDoc.ImportNode(componentDoc.SelectSingleNode("//layout/table"), true));
                    wcNode.ParentNode.RemoveChild(wcNode);
                }
            }

            return formDoc;
        }
        private string GetSrcHtmlAttribute(string html, string controlName, string className, string styleName)
        {
            if (html.Contains("src="))
            {
                return string.Empty;
            }

            string imageFileName = PreviewStaticMaps.GetImageFileName(controlName, className);

            string qualifiedName, styleTheme;

            if (imageFileName != null)
            {
                if (GetImageObjectNameByFileName(imageFileName, out styleTheme, out qualifiedName))
                {
                    imageFileName = GetImagePath(styleName, qualifiedName);
                    if (imageFileName != null)
                    {
                        return " src=\"file:///" + imageFileName.Replace("\\", "/") + "\"";
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Renders and wraps the page only when the cache is empty. Every invalidation point above
        /// sets the field back to null, so the next read renders again.
        /// </summary>
        public string PreviewHtml
        {
            get
            {
                if (this.m_previewHtml == null)
                {
                    this.m_previewHtml = WrapHtmlBody(Model, this.HtmlBody);
                }
                return this.m_previewHtml;
            }
        }

        private K2BTLanguage m_currentTranslator;

        /// <summary>
        /// Created on first use from the knowledge base's language property. The same object is
        /// handed to a separate SampleProvider, so both render captions the same way.
        /// </summary>
        private K2BTLanguage CurrentTranslator
        {
            get
            {
                if (this.m_currentTranslator == null)
                {
                    this.m_currentTranslator = new K2BTLanguage(KBLanguageProperty.Instance.GetValue(Model.KB.Properties), Model) { ExportFile = ExportFile };
                }
                return this.m_currentTranslator;
            }
            set
            {
                this.m_currentTranslator = value;
            }
        }

        /// <summary>
        /// Renders one node and, through the container and grid helpers, everything below it. The
        /// struct is reset for each node from the node's name.
        /// </summary>
        public virtual void XmlFormToHtml(XmlNode node, VariablesPart variables, StyleObject style, string styleName, string colorVariant, List<string> invisibleControlList, WebPanel sampleWebPanel, StringBuilder html)
        {
            AttributeValues attributeValues = default(AttributeValues);
            attributeValues.Initialize(node.Name);
            // Attributes are processed before the hidden checks because the control name they test
            // comes from id, ControlName, AttID and similar attributes.
            string atts = this.ProcessAttributes(node, variables, style, styleName, invisibleControlList, ref attributeValues);

            // Hidden controls and PopOver_ controls produce no output at all, not even an empty
            // placeholder.
            if (HiddenControls.Contains(attributeValues.controlName))
            {
                return;
            }

            if (attributeValues.controlName != null && attributeValues.controlName.StartsWith("PopOver_"))
            {
                return;
            }

            switch (node.Name)
            {
                case "gxAttribute":
                    // Only these five control types produce markup. An attribute with any other
                    // input type writes nothing.
                    switch (attributeValues.controlInput)
                    {
                        case ControlType_Enum.COMBO:
                        case ControlType_Enum.GXDDLISTVALUES:
                            html.Append("<select");
                            html.Append(atts);
                            html.Append(">");
                            if (attributeValues.controlValues != null)
                            {
                                // Each pair writes its value into the option's value attribute and
                                // its translated key as the visible text. Both are HTML-encoded.
                                foreach (KeyValuePair<string, string> controlValue in attributeValues.controlValues.Data)
                                {
                                    html.Append("<option value=\"" + WebUtility.HtmlEncode(controlValue.Value) + "\">");
                                    html.Append(WebUtility.HtmlEncode(CurrentTranslator.GetTranslation(controlValue.Key)));
                                    html.Append("</option>");
                                }
                            }
                            else
                            {
                                html.Append("<option value=\"none\">");
                                html.Append("Null controlvalues");
                                html.Append("</option>");
                            }
                            html.Append("</select>");
                            break;
                        case ControlType_Enum.EDIT:
                            // Read-only fields ignore atts. GetReadonlyAttributeHtml writes its
                            // own span with the class and id.
                            if (attributeValues.readOnlyProp)
                            {
                                this.GetReadonlyAttributeHtml(attributeValues, html, style);
                            }
                            else
                            {
                                this.GetEditAttributeHtml(attributeValues, atts, styleName, html);
                            }
                            break;
                        case ControlType_Enum.CHECKBOX:
                            this.GetCheckBoxAttributeHtml(attributeValues, atts, html, false);
                            break;
                        case ControlType_Enum.RADIO:
                            // Radio choices are laid out as one table row per value, each holding
                            // an unchecked radio input followed by its translated label.
                            html.Append("<table");
                            html.Append(atts);
                            html.Append(">");
                            html.Append("<tbody>");
                            if (attributeValues.controlValues != null)
                            {
                                foreach (KeyValuePair<string, string> controlValue in attributeValues.controlValues.Data)
                                {
                                    html.Append("<tr>");
                                    html.Append("<td>");
                                    html.Append("<input type=\"radio\" value=\"" + WebUtility.HtmlEncode(controlValue.Value) + "\"/>");
                                    html.Append(WebUtility.HtmlEncode(CurrentTranslator.GetTranslation(controlValue.Key)));
                                    html.Append("</td>");
                                    html.Append("</tr>");
                                }
                            }
                            html.Append("</tbody>");
                            html.Append("</table>");
                            break;
                        case ControlType_Enum.IMAGE:
                            this.GetImageAttributeHtml(attributeValues, atts, styleName, html, style);
                            break;
                    }
                    break;
                case "gxButton":
                    this.GetButtonAttributeHtml(attributeValues, atts, styleName, html);
                    break;
                case "gxTextBlock":
                    // The text block's raw id attribute is tested, not the resolved control name.
                    // ApplicationName and any block with a non-empty Event render as links, and
                    // blocks directly inside a container render as a bare anchor without atts.
                    if (node.Attributes["id"]?.Value == "ApplicationName")
                    {
                       this.GetLinkTextBlockHtml(attributeValues, atts, html);
                    }
                    else if (node.ParentNode.Name == "container")
                    {
                       this.GetContextTextBlockHtml(attributeValues, html);
                    }
                    else if (node.Attributes["Event"] == null || string.IsNullOrEmpty(node.Attributes["Event"].Value))
                    {
                       this.GetTextBlockHtml(attributeValues, atts, html);
                    }
                    else
                    {
                       this.GetLinkTextBlockHtml(attributeValues, atts, html);
                    }
                    break;
                case "gxErrorViewer":
                    // The fixed caption still goes through translation in SetCaptionExpression.
                    attributeValues.captionExpression = "Error viewer";
                    this.GetTextBlockHtml(attributeValues, atts, html);
                    break;
                case "gxGrid":
                    html.Append("<div class=\"gx-grid gx-standard-grid\">");
                    html.Append("<table");
                    html.Append(atts);
                    html.Append(">");
                    // The sample header and rows are written between the table's opening and
                    // closing tags. The grid's own AttributeValues supply the row class names.
                    html.Append(this.GetGridSampleHtml(node, variables, style, styleName, invisibleControlList, attributeValues));
                    html.Append("</table>");
                    html.Append("</div>");
                    break;
                case "gxFreeStyle":
                    // For example, columns of xs 1, sm 2, md 3 and lg 4 give each item the classes
                    // "col-xs-12 col-sm-6 col-md-4 col-lg-3".
                    html.Append("<div id=\"" + attributeValues.controlName + "\" class=\"gx-grid gx-responsive-grid gx-freestyle-grid\">");
                    CssClasses gridClasses = new CssClasses("FreeStyleGrid");
                    gridClasses.AddClass(attributeValues.itemClass);
                    html.Append("<div class=\"" + gridClasses.GetValueForWebFormProperty() + "\">");
                    html.Append("<div class =\"row\">");
                    // A freestyle grid is shown with four sample items, and each repeats all child
                    // controls once.
                    for (int index = 0; index < 4; index++)
                    {
                        html.Append("<div class= \""
                            + $"{this.GetResponsiveSizeString("xs", attributeValues.columnsXS)}"
                            + $" {this.GetResponsiveSizeString("sm", attributeValues.columnsSM)}"
                            + $" {this.GetResponsiveSizeString("md", attributeValues.columnsMD)}"
                            + $" {this.GetResponsiveSizeString("lg", attributeValues.columnsLG)}"
                            + "\">");
                        foreach (XmlNode childNode in node.ChildNodes)
                        {
                            this.XmlFormToHtml(childNode, variables, style, styleName, colorVariant, invisibleControlList, sampleWebPanel, html);
                        }
                        html.AppendLine("</div>");
                    }
                    html.AppendLine("</div>");
                    html.Append("</div>");
                    html.Append("</div>");
                    break;
                case "gxContentPlaceHolder":
                    // With no sample panel, a labelled placeholder span is written. The
                    // ContentPlaceholder class is added as one more attribute after the processed
                    // ones.
                    if (sampleWebPanel == null)
                    {
                        attributeValues.captionExpression = "Content Placeholder";
                        atts += " class=\"ContentPlaceholder\"";
                        this.GetTextBlockHtml(attributeValues, atts, html);
                    }
                    else
                    {
                        html.Append("<div");
                        html.Append(atts);
                        html.Append(">");
                        // The embedded screen is rendered by SampleProvider, which may be this
                        // same instance. Only a separate instance receives the sample object and
                        // style, so a shared instance keeps this object's state.
                        if (SampleProvider != this)
                        {
                            SampleProvider.PreviewObject = sampleWebPanel;
                            // This shares the dictionary object itself, not a copy, so components
                            // added or removed on either provider show up in both.
                            SampleProvider.m_sampleComponents = this.m_sampleComponents;
                            SampleProvider.StyleObject = style;
                        }
                        // GetSampleHtml renders the panel with no sample panel of its own, so a
                        // placeholder inside the embedded panel shows the "Content Placeholder"
                        // text and nesting stops after one level.
                        html.Append(SampleProvider.GetSampleHtml(sampleWebPanel, style, styleName, colorVariant));
                        html.Append("</div>");
                    }
                    break;
                case "div":
                    // SemanticContent replaces the tag name. For example,
                    // SemanticContent="section" gives <section ...> ... </section>, because
                    // ProcessContainerNode receives the same name for the closing tag.
                    string semanticElementType = attributeValues.semanticContent ?? node.Name;
                    html.Append("<" + semanticElementType);
                    html.Append(atts);
                    this.ProcessContainerNode(semanticElementType, node, variables, style, styleName, colorVariant, invisibleControlList, sampleWebPanel, html);
                    break;
                case "img":
                    // An img node with a known event or standard image is written by GetImageHtml,
                    // and nothing more is appended for it here.
                    if (GeneratedAsImage(attributeValues, styleName, atts, html)) { break; }
                    html.Append("<" + node.Name);
                    html.Append(atts);
                    html.Append("/>");
                    break;
                case "#text":
                    // Text nodes are written as stored inside a span, so each one becomes its own
                    // element in the output.
                    html.Append("<span>");
                    html.Append(((XmlText)node).Data);
                    html.Append("</span>");
                    break;
                case "gxWebComponent":
                    if (attributeValues.controlName == "NotificationsComponent")
                    {
                        // Themes whose qualified name contains "Aries" use a bell button made with
                        // CSS. Other themes use the notifications image.
                        if (this.StyleObject.QualifiedNameString.Contains("Aries"))
                        {
                            html.Append("<div class=\"K2BT_NotificationsBellButton\"></div>");
                        }
                        else
                        {
                        this.GetImageHtml("SELDAZONotificationsActive", styleName, atts, html);
                        }
                    }
                    else if (attributeValues.controlName == "UIConfiguration")
                    {
                        html.Append("<div class=\"K2BT_UIConfigurationButton\"></div>");
                    }
                    else if(attributeValues.controlName.StartsWith("PopOver_"))
                    {
                        break;
                    }
                    else
                    {
                        // Other web components show their control name behind a "WC:" prefix
                        // instead of being rendered.
                        html.Append("<span ");
                        html.Append(atts);
                        html.Append(">");
                        html.Append("WC:" + attributeValues.controlName);
                        html.Append("</span>");
                    }                    
                    break;
                case "gxTab":
                    // The tab is written as a nav-tabs list of titles followed by a tab-content
                    // block of panels. Each title and each panel is rendered through
                    // XmlFormToHtml.
                    CssClasses tabClasses = new CssClasses("gx_usercontrol");
                    tabClasses.AddClass("Tab");
                    tabClasses.AddClass(attributeValues.itemClass);
                    html.Append("<div class=\"gx_usercontrol " + tabClasses.GetValueForWebFormProperty() + "\" data-gx-class=\"" + tabClasses.GetValueForWebFormProperty() + "\">");
                    html.Append("<ul class=\"nav nav-tabs\">");
                    int tabPosition = 0;
                    // The XPath is relative to this tab, so only its own titles and panels are
                    // collected.
                    foreach (XmlNode tabProperty in node.SelectNodes("./container[starts-with(@containerId, 'title')]"))
                    {
                        // Only the first tab title and the first panel are marked active, so the
                        // preview shows the first page.
                        string className = (tabPosition == 0) ? "active" : string.Empty;
                        html.Append("<li class=\"" + className + "\">");
                        // Only the first gxTextBlock in each title container is rendered. Other
                        // content in the title is not shown.
                        this.XmlFormToHtml(tabProperty.SelectSingleNode("./gxTextBlock"), variables, style, styleName, colorVariant, invisibleControlList, sampleWebPanel, html);
                        html.Append("</li>");
                        tabPosition++;
                    }
                    html.Append("</ul>");
                    html.Append("<div class=\"tab-content\">");
                    tabPosition = 0;
                    foreach (XmlNode tagProperty in node.SelectNodes("./container[starts-with(@containerId, 'panel')]"))
                    {
                        string className = "tab-pane" + ((tabPosition == 0) ? " active" : string.Empty);
                        html.Append("<div class=\"" + className + "\">");                        
                        this.XmlFormToHtml(tagProperty.SelectSingleNode("./div"), variables, style, styleName, colorVariant, invisibleControlList, sampleWebPanel, html);
                        html.Append("</div>");
                        tabPosition++;
                    }
                    html.Append("</div>");
                    html.Append("</div>");
                    break;
                case "body":
                    html.Append("<" + node.Name);
                    html.Append(atts);
                    // The color variant comes from the argument, but the base color always comes
                    // from this provider's BaseColor property, even when a sample provider renders
                    // the body.
                    html.Append(" gx-data-" + DesignSystemOptions.Definitions.ColorVariant.OptionName + "=\"" + colorVariant + "\"");
                    html.Append(" gx-data-" + DesignSystemOptions.Definitions.BaseColor.OptionName + "=\"" + this.BaseColor + "\"");
                    this.ProcessContainerNode(node.Name, node, variables, style, styleName, colorVariant, invisibleControlList, sampleWebPanel, html);
                    break;
                default:
                    // Unknown gx-prefixed nodes are handled as user controls. Any other element is
                    // copied with its processed attributes, as a container when it has children
                    // and self-closed otherwise.
                    if (node.Name.StartsWith("gx"))
                    {
                        GetHTMLForUC2_0(node,variables, style, styleName, colorVariant, invisibleControlList, sampleWebPanel, html, attributeValues);
                    }
                    else
                    {
                        html.Append("<" + node.Name);
                        html.Append(atts);
                        if (node.ChildNodes.Count > 0)
                        {
                            this.ProcessContainerNode(node.Name, node, variables, style, styleName, colorVariant, invisibleControlList, sampleWebPanel, html);
                        }
                        else
                        {
                            html.Append("/>");
                        }
                    }
                    break;
            }
        }

        
        private void GetHTMLForUC2_0(XmlNode node, VariablesPart variables, StyleObject style, string styleName, string colorVariant, List<string> invisibleControlList, 
            WebPanel sampleWebPanel, StringBuilder html, AttributeValues attributeValues)
        {
            // Drops the "gx" prefix from the node name to get the user control name, e.g.
            // "gxK2BT_Component" becomes "K2BT_Component".
            string userControlName = node.Name.Substring(2);
            switch (userControlName) {

                case "K2BT_ActionGroup":
                    AppendActionGroupHTML(node, variables, style, styleName, colorVariant, invisibleControlList, sampleWebPanel, html);
                    break;
                case "K2BT_Component":
                    AppendComponentHTML(node, variables, style, styleName, colorVariant, invisibleControlList, sampleWebPanel, html);
                    break;
                case "K2BT_ModalWindow":
                    AppendModalWindowHTML(html, userControlName);
                    break;
                case "LanviRa.Controls.PagingBar":
                    AppendPagingBarHTML(html);
                    break;
                default:
                    // The confirm dialog produces no output in the preview, just like hidden
                    // controls.
                    if (userControlName != "K2BT_ConfirmDialog")
                    {
                        // Unknown user control names have no definition and produce no output.
                        ControlDefinition definition = GenexusBLServices.UserControlsManager.GetDefinition(Model, userControlName);
                        if(definition != null)
                        {
                            IWebUserControl webUserControl = new WebControl(definition);
                            // The design render is chosen by file extension. An .xsl file is
                            // transformed, an .html file is inlined, any other file is shown as an
                            // image from the definition directory, and a missing render gives an
                            // inline error span.
                            if(!string.IsNullOrEmpty(definition.DesignRender) && definition.DesignRender.ToLower().EndsWith(".xsl"))
                            {
                                attributeValues.captionExpression = new WebUserRender(webUserControl).GetHTMLControl(definition.Name, definition.GetTransform());
                            }
                            else if (!string.IsNullOrEmpty(definition.DesignRender) && definition.DesignRender.ToLower().EndsWith(".html"))
                            {
                                attributeValues.captionExpression = definition.RenderContent();
                            }
                            else if(!string.IsNullOrEmpty(definition.DesignRender))
                            {
                                attributeValues.captionExpression = $"<span atomicselection =\"true\"><img src=\"{Path.Combine(definition.DefinitionDirectory, definition.DesignRender)}\" /></span>";
                            }
                            else
                            {
                                attributeValues.captionExpression = "<span atomicselection=\"true\">" +
                                    $"Internal Error: User control '{node.Name}' doesn't have a Design Render</span>";
                            }

                            html.Append(attributeValues.captionExpression);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// The name is written inside a hidden span, so the modal window adds an element but
        /// nothing visible.
        /// </summary>
        private static void AppendModalWindowHTML(StringBuilder html, string userControlName)
        {
            html.Append($"<span style=\"display:none;\">{userControlName}</span>");
        }

        /// <summary>
        /// Fills the component template's placeholders, renders the child containers into its
        /// slots, and then adjusts the container class. The template has to parse as XML at each
        /// step, because both the slot filling and the class edits load it with LoadXml.
        /// </summary>
        private void AppendComponentHTML(XmlNode node, VariablesPart variables, StyleObject style, string styleName, string colorVariant, List<string> invisibleControlList, WebPanel sampleWebPanel, StringBuilder html)
        {
            UserControl userControl = Artech.Genexus.Common.Objects.UserControl.Get(Model, new QualifiedName("K2BT_Component"));
            if (userControl != null)
            {
                string source = userControl.UserControlScreenTemplatePart.Source;
                // The title is XML-escaped before translation because the template is later loaded
                // as XML by PopulateSlotsInUserControl.
                source = source.Replace("{{Title}}", this.CurrentTranslator.GetTranslation(SecurityElement.Escape(node.Attributes["Title"]?.Value ?? string.Empty)));
                source = source.Replace("{{Icon}}", string.Empty);
                source = source.Replace("{{TitleClass}}", "TextBlock_Subtitle");
                source = PopulateSlotsInUserControl(node, variables, style, styleName, colorVariant, invisibleControlList, sampleWebPanel, source);

                // The XPath matches the class attribute exactly, so the template's container must
                // carry only the LanviRaTable_ComponentContainer class for these edits to find it.
                if (node.Attributes["ShowBorders"]?.Value == "False")
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(source);
                    // Clearing the class makes the component render without a border. With
                    // ShowBorders set to False, Collapsible is not applied.
                    doc.SelectSingleNode("//div[@class='LanviRaTable_ComponentContainer']").Attributes["class"].Value = "";

                    source = doc.OuterXml;
                }
                else if(node.Attributes["Collapsible"]?.Value == "True")
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(source);
                    var componentContainer = doc.SelectSingleNode("//div[@class='LanviRaTable_ComponentContainer']");
                    // Classes are added onto the container's existing class. A collapsed card
                    // needs both K2BT_CollapsibleCard and K2BT_CollapsedCard.
                    componentContainer.Attributes["class"].Value = componentContainer.Attributes["class"].Value + " K2BT_CollapsibleCard";
                    // For example, with Collapsible True and Open False the class becomes
                    // "LanviRaTable_ComponentContainer K2BT_CollapsibleCard K2BT_CollapsedCard".
                    if(node.Attributes["Open"]?.Value == "False")
                    {
                        componentContainer.Attributes["class"].Value = componentContainer.Attributes["class"].Value + " K2BT_CollapsedCard";
                    }
                    source = doc.OuterXml;
                }

                html.Append(source);
            }
        }

        /// <summary>
        /// Not in RequiredUserControls, so it is never installed here. When the control is missing
        /// from the model, the paging bar writes nothing.
        /// </summary>
        private void AppendPagingBarHTML(StringBuilder html)
        {
            UserControl userControl = Artech.Genexus.Common.Objects.UserControl.Get(Model, new QualifiedName("LanviRa.Controls.PagingBar"));
            if(userControl != null)
            {
                string source = userControl.UserControlScreenTemplatePart.Source;
                // Fixed sample page numbers give a middle page of 3 with neighbours 2 and 4, out
                // of 10 pages. The page-link placeholders are emptied.
                source = source.Replace("{{PreviousPageNumber}}", "2"); 
                source = source.Replace("{{CurrentPageNumber}}", "3");
                source = source.Replace("{{NextPageNumber}}", "4");
                source = source.Replace("{{LastPageNumber}}", "10");
                source = source.Replace("{{FirstPage}}", "");
                source = source.Replace("{{PreviousPage}}", "");
                source = source.Replace("{{CurrentPage}}", "");
                source = source.Replace("{{NextPage}}", "");
                source = source.Replace("{{LastPage}}", "");
                html.Append(source);
            }
        }

        private void AppendActionGroupHTML(XmlNode node,  VariablesPart variables, StyleObject style, string styleName, string colorVariant, List<string> invisibleControlList, WebPanel sampleWebPanel, StringBuilder html)
        {
            UserControl userControl = Artech.Genexus.Common.Objects.UserControl.Get(Model, new QualifiedName("K2BT_ActionGroup"));
            if (userControl != null)
            {
                string source = userControl.UserControlScreenTemplatePart.Source;
                source = source.Replace("{{HeaderCaption}}", this.CurrentTranslator.GetTranslation(SecurityElement.Escape(node.Attributes["HeaderCaption"]?.Value ?? string.Empty)));
                // The header image URI is XML-escaped but not translated, unlike the caption on
                // the line above.
                source = source.Replace("{{HeaderImageURI}}", SecurityElement.Escape(node.Attributes["HeaderImageURI"]?.Value ?? string.Empty));
                source = PopulateSlotsInUserControl(node, variables, style, styleName, colorVariant, invisibleControlList, sampleWebPanel, source);
                html.Append(source);
            }
        }

        /// <summary>
        /// For example, for a node with ControlName "Grp", a template slot named "Actions" is
        /// replaced by the rendering of the first child of the container whose containerId is
        /// "Grp_Actions".
        /// </summary>
        private string PopulateSlotsInUserControl(XmlNode node, VariablesPart variables, StyleObject style, string styleName, string colorVariant, List<string> invisibleControlList, WebPanel sampleWebPanel, string source)
        {
            XmlDocument actionGroupMarkupDoc = new XmlDocument();
            actionGroupMarkupDoc.LoadXml(source);

            // ToList takes a snapshot of the slot nodes first, because the loop replaces them in
            // the same document while it iterates.
            foreach (XmlNode slot in actionGroupMarkupDoc.SelectNodes(".//slot").Cast<XmlNode>().ToList())
            {
                string slotName = slot.Attributes["name"].Value;
                // A slot is filled by the child container whose containerId equals
                // "<ControlName>_<slotName>", compared case-insensitively. Slots with no matching
                // container are left as they are.
                XmlNode slottedContainer = node.SelectNodes("./container").Cast<XmlNode>().FirstOrDefault(c => c.Attributes["containerId"]?.Value.EqualsIgnoreCase(node.Attributes["ControlName"]?.Value + "_" + slotName) == true);
                if (slottedContainer != null)
                {
                    StringBuilder token = new StringBuilder();
                    XmlFormToHtml(slottedContainer.FirstChild, variables, style, styleName, colorVariant, invisibleControlList, sampleWebPanel, token);

                    XmlDocument document = new XmlDocument();
                    // The rendered slot content has to be well-formed XML with a single root
                    // element, because otherwise LoadXml throws. This is why the emitters above
                    // always write self-closed or fully closed tags.
                    document.LoadXml(token.ToString());

                    // The rendered root is imported into the template's document before the swap,
                    // because ReplaceChild only accepts nodes owned by the same document.
                    XmlNode slotContent = slot.OwnerDocument.ImportNode(document.DocumentElement, true);

                    slot.ParentNode.ReplaceChild(slotContent, slot);
                }
            }

            return actionGroupMarkupDoc.OuterXml;
        }

        /// <summary>
        /// For example, size "md" with 3 columns gives "col-md-4".
        /// </summary>
        public string GetResponsiveSizeString(string size, int columns)
        {
            return $"col-{size}-{GetResponsiveColumnSize(columns)}";
        }

        public int GetResponsiveColumnSize(int columns)
        {
            // Integer division: 12 columns split by the per-breakpoint column count, e.g. 3
            // columns gives 4 and 5 columns gives 2. A count of 0 throws DivideByZeroException;
            // only gxFreeStyle nodes get a default of 1 from Initialize, so other nodes must set
            // the multi_columns_* values before this is reached.
            return 12 / columns;
        }

        private void ProcessContainerNode(string tagName, XmlNode node, VariablesPart variables, StyleObject style, string styleName, string colorVariant, List<string> invisibleControlList, WebPanel sampleWebPanel, StringBuilder html)
        {
            // Finishes the opening tag the caller started with "<" and the name plus attributes.
            // The closing tag written at the end uses tagName, which may differ from the node's
            // name.
            html.AppendLine(">");
            // Written straight after the opening tag so the container never renders as an empty
            // element. The same reason explains the placeholder comments in SetCaptionExpression
            // and GetEmptyImage.
            html.Append("<!-- Comment included to correct preview render -->");
            // Direct tr children are moved under a tbody that was created here. This changes the
            // source XmlNode, which is a working copy expanded for the preview, not the stored
            // form.
            if (node.Name == "table" && node.FirstChild != null && node.FirstChild.Name != "tbody")
            {
                // For example, <table><tr/><tr/></table> becomes
                // <table><tbody><tr/><tr/></tbody></table>. Clones are used, so the original rows
                // are dropped by RemoveAll.
                XmlElement tbody = node.OwnerDocument.CreateElement("tbody");
                foreach (XmlNode child in node.ChildNodes)
                {
                    tbody.AppendChild(child.Clone());
                }
                XmlElement tmp = node.OwnerDocument.CreateElement("tmp");
                foreach (XmlAttribute attr in node.Attributes)
                {
                    tmp.SetAttribute(attr.Name, attr.Value);
                }
                // RemoveAll also drops attributes. They are stashed on a temporary element first
                // and copied back once the children have been wrapped in a tbody.
                node.RemoveAll();
                foreach (XmlAttribute attr in tmp.Attributes)
                {
                    ((XmlElement)node).SetAttribute(attr.Name, attr.Value);
                }
                node.AppendChild(tbody);
            }
            // After the wrap, the table's only child is the new tbody. It renders through the
            // generic branch of XmlFormToHtml, which writes the rows inside it.
            foreach (XmlNode child in node.ChildNodes)
            {
                this.XmlFormToHtml(child, variables, style, styleName, colorVariant, invisibleControlList, sampleWebPanel, html);
            }
            html.AppendLine("</" + tagName + ">");
        }

        /// <summary>
        /// Writes the caption text for text blocks, links and edit values. A few well-known control
        /// names get fixed sample text before the caption is written.
        /// </summary>
        private void SetCaptionExpression(StringBuilder html, AttributeValues attributeValues)
        {
            // The values set here change only this copy of the struct, which is passed by value.
            // The caller's captionExpression is not affected.
            switch (attributeValues.controlName)
            {
                case "GridRecordCount":
                    // The translated record-count caption uses %0, %1 and so on. The regex
                    // rewrites them to {0}, {1} so string.Format can fill them. Here %0 becomes
                    // empty, %1 becomes 10, %2 becomes 1 and %3 becomes 4. A caption with %4 or
                    // higher would make string.Format throw FormatException.
                    attributeValues.captionExpression = string.Format(Regex.Replace(this.CurrentTranslator.GetTranslation("K2BT_RecordCountCaption"), @"%([0-9])", "{$1}"), "", 10, 1, 4);
                    break;
                case "CurrentPageTextBlock":
                    attributeValues.captionExpression = "1";
                    break;
                case "NextPageTextBlock":
                    attributeValues.captionExpression = "2";
                    break;
                case "LastPageTextBlock":
                    attributeValues.captionExpression = "3";
                    break;
                case "SELDAZOPgmDesc":
                    if (string.IsNullOrEmpty(attributeValues.captionExpression))
                    {
                        attributeValues.captionExpression = "Object description";
                    }
                    break;
                case "&UserAvatarSmall":
                    attributeValues.captionExpression = string.Empty;
                    break;
                case "UserInitialsTextBlockSmall":
                    attributeValues.captionExpression = "JD";
                    break;
            }
            // An empty caption writes a comment instead of text so the element is not empty. A
            // null caption is not equal to string.Empty, so it takes this branch and is passed to
            // translation.
            if (attributeValues.captionExpression != string.Empty)
            {
                if(attributeValues.captionIsHtml)
                {
                    // HTML-format captions are decoded and then XML-escaped, so the markup shows
                    // as text and the output stays well-formed XML.
                    html.Append(SecurityElement.Escape(System.Net.WebUtility.HtmlDecode(attributeValues.captionExpression)));
                }
                else
                {
                    html.Append(WebUtility.HtmlEncode(this.CurrentTranslator.GetTranslation(attributeValues.captionExpression)));
                }
            }
            else
            {
                html.Append("<!-- Comment added to avoid problems with empty captions in previews -->");
            }
        }

        protected string AddStandardGXColumnClass(string themeClass)
        {
            CssClasses classes = new CssClasses("gx-attribute");

            classes.AddClass(themeClass);
            return classes.GetValueForWebFormProperty();
        }

        /// <summary>
        /// Builds the attribute string in two parts. Values that need to be combined go into the
        /// struct and are written after the loop in a fixed order: cellpadding, cellspacing, id,
        /// class, style, size. Attributes that are passed through as they are follow at the end
        /// from attsToAdd. The struct is returned through ref for the emitters.
        /// </summary>
        protected string ProcessAttributes(XmlNode node, VariablesPart variables, StyleObject style, string styleName, List<string> invisibleControlList, ref AttributeValues attributeValues)
        {
            StringBuilder atts = new StringBuilder();

            if (node.Attributes != null)
            {
                var activeControlWidth = 0;
                System.Text.StringBuilder attsToAdd = new System.Text.StringBuilder();
                string imageName = null;
                foreach (XmlAttribute att in node.Attributes)
                {
                    switch (att.Name)
                    {
                        case "id":
                        case "ControlName":
                        case "cellControlName":
                            // Several attributes set the control name. The last one in document
                            // order wins, so an AttID after an id replaces it with the field's
                            // name.
                            attributeValues.controlName = att.Value;
                            break;
                        case "class":
                        case "Class":
                        case "classref":
                            // Classes from all three spellings are merged through ParseClasses, so
                            // repeated names appear once.
                            attributeValues.itemClass = ParseClasses(attributeValues.itemClass, att.Value, Model);
                            break;
                        case "ColumnClass":
                            attributeValues.itemContainerClass = AddStandardGXColumnClass(attributeValues.itemContainerClass);
                            attributeValues.itemContainerClass = ParseClasses(attributeValues.itemContainerClass, att.Value, Model);
                            break;
                        case "CaptionPosition":
                            // An unknown CaptionPosition value leaves the field at the default
                            // value of the enum, which is Left.
                            Enum.TryParse(att.Value, true, out attributeValues.captionPosition);
                            break;
                        // These design-time attributes are consumed without output, so they never
                        // appear in the preview HTML.
                        case "ControlWhere":
                        case "ControlOrder":
                        case "inviteMessage":
                        case "ReturnOnClick":
                        case "AllowSelection":
                        case "data-gx-image":
                        case "MaxRows":
                        case "data-gx-base-lib":
                        case "data-gx-att":
                        case "USE_DATEPICKER":
                        case "data-gxcontrol":
                        case "LayoutClass":
                        case "ColVisible":
                        case "IsAbstractLayoutControl":
                            break;
                        case "CaptionExpression":
                        case "captionexpression":
                        case "ColTitleExpression":
                            // Captions are either token XML or raw text. Raw text fails to parse,
                            // leaves capDoc empty, and then gives no expression, so the caption
                            // stays unchanged.
                            XmlDocument capDoc = new XmlDocument();
                            try
                            {
                                capDoc.LoadXml((att.Value));
                            }
                            catch (XmlException)
                            {
                                //Nothing to be done here, we assume that the value of the attribute is a raw text value if it can't be parsed in XML
                            }
                            // A dynamic description token takes precedence. Otherwise the first
                            // Data node's value or text child is used as the caption.
                            string expression = this.CheckCaptionExpressionIsDynamicDescription(capDoc);
                            if (expression == null)
                            {
                                XmlNode captionDataNode = capDoc.SelectSingleNode("//Data");
                                if (captionDataNode != null)
                                {
                                    if (captionDataNode.Value != null)
                                    {
                                        expression = captionDataNode.Value;
                                    }
                                    else if (captionDataNode.FirstChild != null && captionDataNode.FirstChild.Value != null)
                                    {
                                        expression = captionDataNode.FirstChild.Value;
                                    }
                                }
                            }
                            if(expression == null)
                            {
                                break;
                            }
                            attributeValues.captionExpression = this.CurrentTranslator.GetTranslation(expression);
                            break;
                        case "CaptionClass":
                            attributeValues.captionClass = ParseClasses(attributeValues.captionClass, att.Value, Model);
                            break;
                        case "GxFormat":
                            attributeValues.captionIsHtml = att.Value.EqualsIgnoreCase("html");
                            break;
                        case "AttID":
                        case "ColAttId":
                            Variable variable;
                            // For example, "var:12" looks up variable 12 and names the control "&"
                            // plus the variable's name, the same form as names such as &Update
                            // that the grid helpers test.
                            if (att.Value.StartsWith("var:", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // After the "var:" prefix comes the variable id. Non-numeric text
                                // leaves varId at 0, and the lookup usually returns null, so no
                                // field info is applied.
                                Int32.TryParse(att.Value.Substring(4), out var varId);
                                variable = Variables.GetById(varId, variables);
                                if (variable != null)
                                {
                                    this.GetFieldInfo(variable, ref attributeValues);
                                    this.GetFieldControlInfo(variable, ref attributeValues);
                                    attributeValues.controlName = "&" + variable.Name;
                                }
                            }
                            else
                            {
                                // Skips a fixed four-character prefix before the numeric attribute
                                // id. If parsing fails, attId stays 0 and the Attribute lookup
                                // simply finds nothing.
                                Int32.TryParse(att.Value.Substring(4), out var attId);
                                Artech.Genexus.Common.Objects.Attribute attribute = Artech.Genexus.Common.Objects.Attribute.Get(this.Model, attId);
                                if (attribute != null)
                                {
                                    this.GetFieldInfo(attribute, ref attributeValues);
                                    this.GetFieldControlInfo(attribute, ref attributeValues);
                                    attributeValues.controlName = attribute.Name;
                                    attributeValues.defaultDescription = attribute.Description;
                                }
                            }
                            // Datetime width is precision plus scale. Other types use the length,
                            // capped at the knowledge base's maximum web edit length, e.g. length
                            // 100 with a cap of 80 gives size 80.
                            if (attributeValues.itemDatatype == eDBType.DATETIME)
                            {
                                // For example, a datetime with precision 8 and scale 5 gets size
                                // 13.
                                activeControlWidth = attributeValues.itemPrecision + attributeValues.itemScale;
                            }
                            else
                            {
                                // This reads properties from Context.ActiveKnowledgBase and not
                                // from Model.
                                activeControlWidth = Math.Min(attributeValues.itemPrecision, Artech.Genexus.Common.Properties.KB.GetWebMaximumEditLength(Context.ActiveKnowledgBase.Properties));
                            }
                            // Numeric, date and datetime fields are right-aligned through the
                            // style the struct collects.
                            if (EnumUtils.IsNumericDataType(attributeValues.itemDatatype) || attributeValues.itemDatatype == eDBType.DATETIME || attributeValues.itemDatatype == eDBType.DATE)
                            {
                                attributeValues.itemStyle = AddToStyle(attributeValues.itemStyle, "text-align", "right");
                            }
                            break;
                        case "eventGX":
                        case "Event":
                            attributeValues.onClickEvent = att.Value;
                            break;
                        case "data-abstract-form":
                        case "data-align-outer":
                        case "data-align-inner":
                            // Abstract-layout markers add the Section class once per marker
                            // attribute, so several markers can produce repeated "Section"
                            // entries.
                            attributeValues.itemClass = !string.IsNullOrWhiteSpace(attributeValues.itemClass) ? attributeValues.itemClass + " Section" : "Section";
                            // The marker attribute itself is also kept in the output.
                            attsToAdd.Append(" " + att.Name + "=\"" + att.Value + "\"");
                            break;
                        case "ReadOnly":
                        case "readonly":
                        case "ColReadOnly":
                            // A value that does not parse as a boolean leaves the read-only
                            // default from Initialize.
                            if (bool.TryParse(att.Value, out var isReadonly))
                            {
                                attributeValues.readOnlyProp = isReadonly;
                            }
                            break;
                        // Any parsable integer is accepted, including zero or negative counts.
                        // These values go straight into the twelve-column division in
                        // GetResponsiveColumnSize.
                        case "multi_columns_xs":
                            if (int.TryParse(att.Value, out var columnsXS))
                            {
                                attributeValues.columnsXS = columnsXS;
                            }
                            break;
                        case "multi_columns_sm":
                            if (int.TryParse(att.Value, out var columnsSM))
                            {
                                attributeValues.columnsSM = columnsSM;
                            }
                            break;
                        case "multi_columns_md":
                            if (int.TryParse(att.Value, out var columnsMD))
                            {
                                attributeValues.columnsMD = columnsMD;
                            }
                            break;
                        case "multi_columns_lg":
                            if (int.TryParse(att.Value, out var columnsLG))
                            {
                                attributeValues.columnsLG = columnsLG;
                            }
                            break;
                        case "imagereference":
                            // Images referenced by entity key add a src when a path resolves, and
                            // always add data-gx-imageobject. GetImageHtml later checks for both
                            // and skips writing them a second time. The image name is kept for the
                            // img class.
                            if (EntityKey.TryParse(att.Value, out EntityKey imageObjectRef))
                            {
                                Artech.Genexus.Common.Objects.Image image = KBObject.Get(Model, imageObjectRef) as Artech.Genexus.Common.Objects.Image;
                                if (image != null)
                                {
                                    imageName = image.Name;
                                    // style.KBObject is read here, so a null style throws when the
                                    // node has an imagereference.
                                    string imagePath = GetImagePath(image, image.Name, style.KBObject, styleName);
                                    if(imagePath != null)
                                    {
                                        attsToAdd.Append(" src=\"" + FileUtils.FileToUrl(imagePath) + "\"");
                                    }

                                    attsToAdd.Append(string.Format(" {0}=\"{1}\"", "data-gx-imageobject", image.QualifiedName));
                                }
                            }
                            break;
                        case "AutoResize":
                        case "ColAutoResize":
                            attributeValues.itemAutoResize = att.Value.EqualsIgnoreCase("true");
                            break;
                        case "GxWidth":
                        case "ColWidth":
                            // Only the first run of digits is kept, e.g. "50%" parses as 50 with
                            // unit "%" and "120" becomes 120px. Decimal values lose their fraction
                            // part.
                            Match match = Regex.Match(att.Value, @"(\d+)(\w*)");
                            if (match.Success)
                            {
                                int.TryParse(match.Groups[1].Value, out attributeValues.itemWidth);
                                attributeValues.itemWidthUnit = match.Groups[2].Value;
                                if (string.IsNullOrEmpty(attributeValues.itemWidthUnit))
                                {
                                    attributeValues.itemWidthUnit = "px";
                                }
                                // Widths in "chr" become the HTML size attribute, not a CSS width.
                                // For example, "20chr" gives size="20" with no width style.
                                if (attributeValues.itemWidthUnit.EqualsIgnoreCase("chr"))
                                {
                                    activeControlWidth = attributeValues.itemWidth;
                                    attributeValues.itemWidth = 0;
                                    attributeValues.itemWidthUnit = string.Empty;
                                }

                                if (attributeValues.itemWidth != 0)
                                {
                                    attributeValues.itemStyle = AddToStyle(attributeValues.itemStyle, "width", string.Format("{0}{1}", attributeValues.itemWidth, attributeValues.itemWidthUnit));
                                }
                            }
                            break;
                        case "SemanticContent":
                            attributeValues.semanticContent = att.Value;
                            break;
                        case "cellPadding":
                            attributeValues.cellPadding = att.Value;
                            break;
                        case "cellSpacing":
                            attributeValues.cellSpacing = att.Value;
                            break;
                        case "title":
                            // Titles are translated and HTML-encoded before they are passed
                            // through.
                            attsToAdd.Append(" " + att.Name + "=\"" + WebUtility.HtmlEncode(this.CurrentTranslator.GetTranslation(att.Value)) + "\"");
                            break;
                        case "PATTERN_ELEMENT_CUSTOM_PROPERTIES":
                            // Of the custom properties, only ControlName is used, and it overrides
                            // the control name like the id attributes do.
                            WebFormAttributes.Custom attributes = new WebFormAttributes.Custom(att.Value);
                            foreach (var item in attributes.Values)
                            {
                                if (item.Key == "ControlName")
                                {
                                    attributeValues.controlName = item.Value;
                                }
                            }
                            break;
                        default:
                            // Any attribute not listed above is copied through with its value
                            // HTML-encoded.
                            attsToAdd.Append(" " + att.Name + "=\"" + WebUtility.HtmlEncode(att.Value) + "\"");
                            break;
                    }
                }
                // List lookup with a null controlName just returns false.
                if (invisibleControlList.Contains(attributeValues.controlName))
                {
                    attributeValues.Visible = false;
                }
                if (attributeValues.cellPadding != null)
                {
                    atts.Append(" cellpadding=\"" + WebUtility.HtmlEncode(attributeValues.cellPadding) + "\"");
                }
                if (attributeValues.cellSpacing != null)
                {
                    atts.Append(" cellspacing=\"" + WebUtility.HtmlEncode(attributeValues.cellSpacing) + "\"");
                }
                if (attributeValues.controlName != null)
                {
                    atts.Append(" id=\"" + WebUtility.HtmlEncode(attributeValues.controlName) + "\"");
                }
                if (attributeValues.controlName == "NotificationsComponent")
                {
                    attributeValues.itemClass = ParseClasses(attributeValues.itemClass, "Image_Action K2BT_NotificationToggle", Model);
                }
                if (attributeValues.itemClass != string.Empty)
                {
                    // Edit attributes and columns gain form-control, tables gain
                    // gx-tab-spacing-fix-2, buttons gain btn btn-default, and images gain a class
                    // built from the image name. If no imagereference was seen, an img gets
                    // "GX_Image__Class".
                    if ((node.Name == "gxAttribute" || node.Name == "gxColumn") && attributeValues.controlInput == ControlType_Enum.EDIT)
                    {
                        atts.Append(" class=\"" + attributeValues.itemClass + " form-control\"");
                    }
                    else if (node.Name == "table")
                    {
                        atts.Append(" class=\"" + attributeValues.itemClass + " gx-tab-spacing-fix-2\"");
                    }
                    else if (node.Name == "gxButton")
                    {
                        atts.Append(" class=\"" + attributeValues.itemClass + " btn btn-default\"");
                    }
                    else if(node.Name == "img")
                    {
                        atts.Append(" class=\"" + attributeValues.itemClass + " GX_Image_" + imageName + "_Class\"");
                    }
                    else
                    {
                        atts.Append(" class=\"" + attributeValues.itemClass + "\"");
                    }
                }
                if (!attributeValues.Visible)
                {
                    // A leading ";" keeps hidden styling valid even when it is appended after an
                    // existing style.
                    attributeValues.itemStyle = (attributeValues.itemStyle ?? string.Empty) + ";display:none;";
                }
                if (attributeValues.itemStyle != null)
                {
                    atts.Append(" style=\"" + attributeValues.itemStyle + "\"");
                }
                // Combos are always shown as a single line, and dropdown lists show
                // itemHeightInLines lines. Only other control types get the calculated character
                // width.
                if (attributeValues.controlInput == ControlType_Enum.COMBO)
                {
                    atts.Append(" size=\"1\"");
                }
                else if (attributeValues.controlInput == ControlType_Enum.GXDDLISTVALUES)
                {
                    atts.Append(string.Format(" size=\"{0}\"", attributeValues.itemHeightInLines));
                }
                else
                {
                    // A width of zero writes no size attribute. The width comes from the field
                    // length or from a chr width.
                    if (activeControlWidth != 0)
                    {
                        atts.Append(string.Format(" size=\"{0}\"", activeControlWidth));
                    }
                }
                if (attsToAdd.Length > 0)
                {
                    atts.Append(attsToAdd);
                }
            }
            return atts.ToString();
        }

        /// <summary>
        /// Expects token XML such as
        /// &lt;Tokens&gt;&lt;Token&gt;&lt;Type&gt;Attribute&lt;/Type&gt;&lt;Data&gt;42&lt;/Data&gt;&lt;/Token&gt;&lt;/Tokens&gt;,
        /// for which the type "Attribute" gives "42". A missing type gives null.
        /// </summary>
        private string GetDataValueFromType(XmlDocument tokenDocument, string type)
        {
            // The type value is put straight into the XPath. The values passed here are fixed
            // literals.
            XmlNode typeNode = tokenDocument.SelectSingleNode("Tokens/Token/Type[text()=\"" + type + "\"]");
            if (typeNode != null)
            {
                XmlNode dataNode = typeNode.ParentNode.SelectSingleNode("Data");
                if (dataNode != null)
                {
                    // A Data node without a text child makes SelectSingleNode return null, which
                    // throws.
                    return dataNode.SelectSingleNode("text()").InnerText;
                }
            }
            return null;
        }

        /// <summary>
        /// Only numeric attribute ids are resolved. A name or an unknown id gives null, and the
        /// caller then falls back to the Data text.
        /// </summary>
        private string CheckCaptionExpressionIsDynamicDescription(XmlDocument xmlExpression)
        {
            string attributeNameOrId = this.GetDataValueFromType(xmlExpression, "Attribute");
            if (attributeNameOrId != null)
            {
                if (int.TryParse(attributeNameOrId, out int attributeId))
                {
                    Artech.Genexus.Common.Objects.Attribute att = Artech.Genexus.Common.Objects.Attribute.Get(this.Model, attributeId);
                    if (att != null)
                    {
                        string property = this.GetDataValueFromType(xmlExpression, "Property");
                        return DynamicDescriptionResolver.GetDescriptionValue(att, property);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Field length becomes precision and decimals become scale. ProcessAttributes later turns
        /// these into a size attribute and the right-aligned style.
        /// </summary>
        private void GetFieldInfo(ITypedObject field, ref AttributeValues attributeValues)
        {
            attributeValues.itemDatatype = field.Type;
            attributeValues.itemPrecision = field.Length;
            attributeValues.itemScale = field.Decimals;
        }

        /// <summary>
        /// Row and column counts come from the field's RowCount and ColCount properties. They
        /// replace the Initialize defaults that decide between an input and a textarea.
        /// </summary>
        private void GetFieldControlInfo(PropertiesObject field, ref AttributeValues attributeValues)
        {
            attributeValues.controlInput = ControlTypeProperty.Instance.GetValue(field);
            attributeValues.controlValues = ControlValuesProperty.Instance.GetValue(field);
            attributeValues.itemRows = field.GetPropertyValue<int>("RowCount");
            attributeValues.itemColumns = field.GetPropertyValue<int>("ColCount");
            attributeValues.itemHeightInLines = 1;
        }

        /// <summary>
        /// Writes a header row and four sample body rows for a grid. The grid node must have a
        /// ControlName attribute, because it is read without a null check to fetch the grid's
        /// action groups.
        /// </summary>
        private string GetGridSampleHtml(XmlNode xmlNode, VariablesPart variables, StyleObject style, string styleName, List<string> invisibleControlList, AttributeValues gridAttributesValues)
        {
            StringBuilder html = new StringBuilder();

            IEnumerable < ActionGroupPreviewMetadata > actionGroups = GetActionGroupsForGrid(xmlNode.Attributes["ControlName"].Value);

            // One struct is reused for every header cell and is then passed by ref into both row
            // renderings. Each column still calls Initialize first.
            AttributeValues attributeValues = default(AttributeValues);

            html.AppendLine("<thead>");
            html.AppendLine("<tr>");
            bool hasInlineEdition = false;
            foreach (XmlNode gridNode in xmlNode.ChildNodes)
            {
                // Columns whose ColVisible is anything other than "True" are skipped in the header
                // and in the rows alike, so they stay aligned.
                if (gridNode.Attributes["ColVisible"] != null && gridNode.Attributes["ColVisible"].Value != "True")
                {
                    continue;
                }
                attributeValues.Initialize(gridNode.Name);
                html.Append("<th");

                // Setting this before ProcessAttributes is not enough if ColumnClass is present,
                // because that case rebuilds the container class from itemContainerClass.
                attributeValues.itemContainerClass = "gx-tab-padding-fix-1";
                this.ProcessAttributes(gridNode, variables, style, styleName, invisibleControlList, ref attributeValues);
                string columnName = attributeValues.controlName;
                string itemContainerClass = attributeValues.itemContainerClass;
                // First() throws if an action group has no items. A column whose variable heads an
                // action group gets its invisible-column class removed, so the overflow menu
                // column shows.
                if(actionGroups.Any((g)=>g.Items.First().VariableName == columnName))
                {
                    // For example, a container class "gx-attribute K2BT_InvisibleColumn" becomes
                    // "gx-attribute  Grid_WorkWithTitle", so the column heading shows.
                    itemContainerClass = attributeValues.itemContainerClass.Replace("K2BT_InvisibleColumn", "") + " Grid_WorkWithTitle";
                }
                if (IsInlineEditVariable(attributeValues))
                {
                    hasInlineEdition = true;
                }
                if (itemContainerClass != string.Empty)
                {
                    html.Append(" class=\"" + itemContainerClass + "\"");
                }
                if (attributeValues.itemWidth != 0)
                {
                    attributeValues.itemStyle = AddToStyle(attributeValues.itemStyle, "width", string.Format("{0}{1}", attributeValues.itemWidth, attributeValues.itemWidthUnit));
                }
                if (!string.IsNullOrWhiteSpace(attributeValues.itemStyle))
                {
                    html.Append(" style=\"" + attributeValues.itemStyle + "\"");
                }
                html.AppendLine(" nowrap=\"\">");
                html.Append("<span>");
                // The caption was already translated in ProcessAttributes and is written without
                // further encoding.
                html.Append(attributeValues.captionExpression);
                html.Append("</span>");

                html.AppendLine("</th>");
            }
            html.AppendLine("</tr>");
            html.AppendLine("</thead>");
            html.AppendLine("<tbody>");

            StringBuilder firstRowHtml = new StringBuilder();
            firstRowHtml.Append("<tr");
            if (!string.IsNullOrEmpty(gridAttributesValues.itemClass))
            {
                // The row class is the grid class with "Odd" or "Even" appended straight onto it,
                // e.g. "Grid" becomes "GridOdd". This only works when itemClass holds a single
                // class name.
                firstRowHtml.Append(" class=\"" + gridAttributesValues.itemClass + "Odd\"");
            }
            firstRowHtml.AppendLine(">");
            // Only odd rows pass selectValues as true, which renders checkbox columns checked.
            // Even rows render them unchecked, so the preview shows both states.
            firstRowHtml.Append(GetRowHtml(xmlNode, variables, style, styleName, invisibleControlList, ref attributeValues, selectValues: true, hasInlineEdition, actionGroups));
            firstRowHtml.AppendLine("</tr>");

            StringBuilder secondRowHtml = new StringBuilder();
            secondRowHtml.Append("<tr");
            if (!string.IsNullOrEmpty(gridAttributesValues.itemClass))
            {
                secondRowHtml.Append(" class=\"" + gridAttributesValues.itemClass + "Even\"");
            }
            secondRowHtml.AppendLine(">");
            secondRowHtml.Append(GetRowHtml(xmlNode, variables, style, styleName, invisibleControlList, ref attributeValues, false, hasInlineEdition, actionGroups));
            secondRowHtml.AppendLine("</tr>");

            // Two passes of the odd/even pair give four sample rows. The row HTML is built once
            // and reused, so all odd rows are identical, and so are all even rows.
            for (int rowCounter = 0; rowCounter < 2; rowCounter++)
            {
                html.Append(firstRowHtml);
                html.Append(secondRowHtml);
            }
            html.AppendLine("</tbody>");

            return html.ToString();
        }

        /// <summary>
        /// The base class has no action groups, so every column renders as a plain record cell.
        /// </summary>
        protected virtual IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
        {
            return Enumerable.Empty<ActionGroupPreviewMetadata>();
        }

        /// <summary>
        /// The base class hides no controls. Subclasses return names that ProcessAttributes marks
        /// with display:none.
        /// </summary>
        protected virtual List<string> GetInvisibleControlNames()
        {
            return new List<string>();
        }

        /// <summary>
        /// Builds the cells for one sample row, using the same column filter as the header so each
        /// cell lines up with its heading.
        /// </summary>
        private StringBuilder GetRowHtml(XmlNode xmlNode, VariablesPart variables, StyleObject style, string styleName, List<string> invisibleControlList, ref AttributeValues attributeValues, bool selectValues, bool hasInlineEdition, IEnumerable<ActionGroupPreviewMetadata> actionGroups)
        {
            StringBuilder rowHtml = new StringBuilder();
            foreach (XmlNode gridNode in xmlNode.ChildNodes)
            {
                if (gridNode.Attributes["ColVisible"] != null && gridNode.Attributes["ColVisible"].Value != "True")
                {
                    continue;
                }
                attributeValues.Initialize(gridNode.Name);
                string attsString = this.ProcessAttributes(gridNode, variables, style, styleName, invisibleControlList, ref attributeValues);

                string columnName = attributeValues.controlName;
                string itemContainerClass = attributeValues.itemContainerClass;
                if (actionGroups.Any((g) => g.Items.First().VariableName == columnName))
                {
                    itemContainerClass = attributeValues.itemContainerClass.Replace("K2BT_InvisibleColumn", "");
                }

                rowHtml.Append("<td");                
                if (itemContainerClass != string.Empty)
                {
                    rowHtml.Append(" class=\"" + itemContainerClass + "\"");
                }
                if (attributeValues.itemWidth != 0)
                {
                    attributeValues.itemStyle = AddToStyle(attributeValues.itemStyle, "width", string.Format("{0}{1}", attributeValues.itemWidth, attributeValues.itemWidthUnit));
                }
                if (!string.IsNullOrWhiteSpace(attributeValues.itemStyle))
                {
                    rowHtml.Append(" style=\"" + attributeValues.itemStyle + "\"");
                }
                rowHtml.Append(">");

                if (actionGroups.Any((g) => g.Items.Any((i) => i.VariableName == columnName)))
                {
                    // The outer Any test matches any item in the group, but this lookup matches
                    // only the group's first item. Columns for the other items therefore render an
                    // empty cell.
                    ActionGroupPreviewMetadata actionGroup = actionGroups.FirstOrDefault((g) => g.Items.First().VariableName == columnName);
                    if (actionGroup != null)
                    {
                        rowHtml.Append("<div class=\"K2BT_OverflowActionsCellContainer\">");
                        rowHtml.Append("<span class=\"K2BT_OverflowActionsToggleText\"><a>" + this.CurrentTranslator.GetTranslation(actionGroup.Caption) + "</a></span>");
                        rowHtml.Append("<div class=\"K2BT_OverflowActionsContainer\" style=\"\">");

                        foreach (ActionGroupItemPreviewMetadata action in actionGroup.Items)
                        {
                            rowHtml.Append("<span class=\"K2BT_OverflowMenuAction\">" + action.Caption + "</span>");
                        }

                        rowHtml.Append("</div>");
                        rowHtml.Append("</div>");
                    }
                }
                else
                {
                    AppendGridRecord(styleName, attributeValues, selectValues, rowHtml, attsString, hasInlineEdition, style);
                }

                rowHtml.AppendLine("</td>");
            }
            return rowHtml;
        }

        /// <summary>
        /// Picks the cell content by control type. Checkboxes show the row's checked state, images
        /// go through the image rules, inline-edit variables show an input, and everything else
        /// shows static text.
        /// </summary>
        private void AppendGridRecord(string styleName, AttributeValues attributeValues, bool selectValues, StringBuilder rowHtml, string attsString, bool hasInlineEdition, StyleObject style)
        {
            // When the grid has inline editing, the standard &Update and &Delete cells are left
            // empty. The td is still written, so the column count stays aligned with the header.
            if (hasInlineEdition && IsStandardGridAction(attributeValues))
            {
                return;
            }
            switch (attributeValues.controlInput)
            {
                case ControlType_Enum.CHECKBOX:
                    this.GetCheckBoxAttributeHtml(attributeValues, attsString, rowHtml, selectValues);
                    break;
                case ControlType_Enum.IMAGE:
                    this.GetImageAttributeHtml(attributeValues, attsString, styleName, rowHtml, style);
                    break;
                default:                    
                    if (IsInlineEditVariable(attributeValues))
                    {
                        this.GetEditAttributeHtml(attributeValues, attsString, styleName, rowHtml);
                    }
                    else
                    {
                        this.GetReadonlyAttributeHtml(attributeValues, rowHtml, style);
                    }
                    break;
            }
        }

        /// <summary>
        /// Names are compared exactly, including the &amp; prefix and case.
        /// </summary>
        private bool IsStandardGridAction(AttributeValues attributeValues)
        {
            return (attributeValues.controlName == "&Update") || (attributeValues.controlName == "&Delete");
        }

        private bool IsInlineEditVariable(AttributeValues attributeValues)
        {
            // Throws on a null controlName, so every grid column must resolve a name through id,
            // ControlName, AttID and similar attributes.
            return (attributeValues.controlName.StartsWith("&") && attributeValues.controlName.EndsWith("_InGridVariable"));
        }

        /// <summary>
        /// For example, a string field captioned "Name" shows "Name value", and a numeric field
        /// always shows "99". The control name fallback is XML-escaped, but the caption and
        /// description fallbacks are not.
        /// </summary>
        private string GetValueForField(AttributeValues attributeValues)
        {
            // Sample values are fixed by type. Other types fall back to the caption, then the
            // description, then the control name.
            if (attributeValues.itemDatatype == eDBType.NUMERIC)
            {
                return "99";
            }
            else if (attributeValues.itemDatatype == eDBType.DATE)
            {
                return "12/25/2019";
            }
            else if (attributeValues.itemDatatype == eDBType.DATETIME)
            {
                return "12/25/2019 12 AM";
            }
            else if(!string.IsNullOrEmpty(attributeValues.captionExpression))
            {
                return attributeValues.captionExpression + " value";
            }
            else if (!string.IsNullOrEmpty(attributeValues.defaultDescription))
            {
                return attributeValues.defaultDescription + " value";
            }
            else if (!string.IsNullOrEmpty(attributeValues.controlName))
            {
                return SecurityElement.Escape(attributeValues.controlName);
            }
            return string.Empty;
        }

        /// <summary>
        /// Writes the static text form of a field. Inline save and cancel actions become links with
        /// translated captions, and other fields show the sample value from GetValueForField.
        /// </summary>
        private void GetReadonlyAttributeHtml(AttributeValues attributeValues, StringBuilder rowHtml, StyleObject style)
        {
            rowHtml.Append("<p class=\"form-control-static\">");
            rowHtml.Append("<span");
            if (!string.IsNullOrEmpty(attributeValues.itemClass))
            {
                // Needs a non-null style whenever itemClass is set.
                rowHtml.Append(" class=\"" + style.ReadonlyClassName(attributeValues.itemClass) + "\"" + style.ReadonlyCssAttribute());
            }
            if (!string.IsNullOrEmpty(attributeValues.controlName))
            {
                rowHtml.Append(" id=\"" + SecurityElement.Escape(attributeValues.controlName) + "\"");
            }
            if (!attributeValues.Visible)
            {
                rowHtml.Append(" style=\"display:none;\"");
            }
            rowHtml.Append(">");
            if (IsInlineEditActon(attributeValues.controlName))
            {
                rowHtml.Append("<a href=\"#\">" + GetInlineEditActionCaption(attributeValues.controlName) + "</a>");
            }
            else
            {
                rowHtml.Append((GetValueForField(attributeValues)));
            }

            rowHtml.Append("</span>");
            rowHtml.Append("</p>");
        }

        /// <summary>
        /// Only these two exact names get the link rendering in GetReadonlyAttributeHtml.
        /// </summary>
        private bool IsInlineEditActon(string controlName)
        {
            return (controlName == "&LanviRa_InlineSave") || (controlName == "&LanviRa_InlineCancel");
        }

        private string GetInlineEditActionCaption(string controlName)
        {
            if (controlName == "&LanviRa_InlineSave")
            {
                return this.CurrentTranslator.GetTranslation("K2BT_InlineSave");
            }
            if (controlName == "&LanviRa_InlineCancel")
            {
                return this.CurrentTranslator.GetTranslation("K2BT_InlineCancel");
            }
            return controlName;
        }

        /// <summary>
        /// Writes a plain anchor with only the collected style. The processed attributes, such as
        /// id and class, are left out.
        /// </summary>
        private void GetContextTextBlockHtml(AttributeValues attributeValues, StringBuilder html)
        {
            html.Append("<a");
            if (attributeValues.itemStyle != null)
            {
                html.Append(" style=\"" + attributeValues.itemStyle + "\"");
            }
            html.Append(">");
            this.SetCaptionExpression(html, attributeValues);
            html.Append("</a>");
        }

        /// <summary>
        /// The collected style is written before the other processed attributes, and the caption
        /// goes inside an anchor wrapped in a span.
        /// </summary>
        private void GetLinkTextBlockHtml(AttributeValues attributeValues, string htmlAttributes, StringBuilder html)
        {
            html.Append("<span");
            if (attributeValues.itemStyle != null)
            {
                html.Append(" style=\"" + attributeValues.itemStyle + "\"");
            }
            html.Append(htmlAttributes);
            html.Append(">");
            html.Append("<a>");
            this.SetCaptionExpression(html, attributeValues);
            html.Append("</a>");
            html.Append("</span>");
        }

        private void GetTextBlockHtml(AttributeValues attributeValues, string htmlAttributes, StringBuilder html)
        {
            html.Append("<span");
            html.Append(htmlAttributes);
            html.Append(">");
            this.SetCaptionExpression(html, attributeValues);
            html.Append("</span>");
        }

        /// <summary>
        /// A string field with more than one row that is not an inline-edit variable becomes a
        /// textarea. For example, RowCount 3 and ColCount 40 give rows="3" cols="40", with the
        /// translated control name as its text. Everything else becomes a text input, wrapped with
        /// a calendar button for dates.
        /// </summary>
        private void GetEditAttributeHtml(AttributeValues attributeValues, string attsString, string styleName, StringBuilder html)
        {
            if (attributeValues.itemRows > 1 && EnumUtils.IsStringDataType(attributeValues.itemDatatype) && !IsInlineEditVariable(attributeValues))
            {
                html.Append("<textarea");
                html.Append(string.Format(" rows=\"{0}\"", attributeValues.itemRows));
                html.Append(string.Format(" cols=\"{0}\"", attributeValues.itemColumns));
                html.Append(attsString);
                html.Append(">");
                html.Append(WebUtility.HtmlEncode(this.CurrentTranslator.GetTranslation(attributeValues.controlName)));
                html.Append("</textarea>");
            }
            else
            {
                if (attributeValues.itemDatatype == eDBType.DATE || attributeValues.itemDatatype == eDBType.DATETIME)
                {
                    html.Append("<div class=\"input-group dp_container\">");
                }
                html.Append("<input type=\"text\"");
                html.Append(attsString);

                if (IsInlineEditVariable(attributeValues))
                {
                    html.Append(" value=\"" + GetValueForField(attributeValues) + "\"");
                }
                else if(attributeValues.itemDatatype == eDBType.NUMERIC
                    && attributeValues.controlName.EndsWith("_from", StringComparison.InvariantCultureIgnoreCase)) {
                    html.Append(" value=\"0\"");
                }
                else if (attributeValues.itemDatatype == eDBType.NUMERIC
                    && attributeValues.controlName.EndsWith("_to", StringComparison.InvariantCultureIgnoreCase))
                {
                    html.Append(" value=\"99\"");
                }
                else if (attributeValues.itemDatatype == eDBType.DATE)
                {
                    html.Append(" value=\"  /  /  \" text-align=\"right\"");
                }
                else if (attributeValues.itemDatatype == eDBType.DATETIME)
                {
                    html.Append(" value=\"  /  /   12:00 AM\" text-align=\"right\"");
                }
                else if (attributeValues.captionExpression != null)
                {
                    html.Append(" value=\"");
                    // The control name is used as the sample text value. It goes through
                    // translation and HTML-encoding inside the value attribute.
                    attributeValues.captionExpression = attributeValues.controlName;
                    this.SetCaptionExpression(html, attributeValues);
                    html.Append("\"");
                }

                html.Append("/>");
                if (attributeValues.itemDatatype == eDBType.DATE || attributeValues.itemDatatype == eDBType.DATETIME)
                {
                    html.Append("<span class=\"input-group-btn\">");
                    html.Append("<a class=\"btn btn-default\">");
                    // The calendar icon resolves through the same image lookup as any named image,
                    // so it depends on the current style's mappings.
                    this.GetImageHtml("calendar", styleName, " class=\"gx-disabled\"", html);
                    html.Append("</a>");
                    html.Append("</span>");
                    html.Append("</div>");
                }
            }
        }

        /// <summary>
        /// Buttons with a known event image become images. Otherwise they are text buttons whose
        /// translated caption is the value.
        /// </summary>
        private void GetButtonAttributeHtml(AttributeValues attributeValues, string attsString, string styleName, StringBuilder html)
        {
            if (GeneratedAsImage(attributeValues, styleName, attsString, html))
            {
                return;
            }
            html.Append("<input type=\"button\"");
            html.Append(attsString);
            if (attributeValues.captionExpression != null)
            {
                html.Append(" value=\"" + WebUtility.HtmlEncode(this.CurrentTranslator.GetTranslation(attributeValues.captionExpression)) + "\"");
            }
            html.Append("/>");
        }

        /// <summary>
        /// The empty label after the input is written for every checkbox.
        /// </summary>
        private void GetCheckBoxAttributeHtml(AttributeValues attributeValues, string attsString, StringBuilder strBuilder, bool @checked)
        {
            strBuilder.Append("<input type=\"checkbox\"");
            strBuilder.Append(attsString);
            if (attributeValues.captionExpression != null)
            {
                strBuilder.Append(" value=\"" + WebUtility.HtmlEncode(this.CurrentTranslator.GetTranslation(attributeValues.captionExpression)) + "\"");
            }
            if (@checked)
            {
                strBuilder.Append(" checked=\"checked\"");
            }
            strBuilder.Append("/>");
            strBuilder.Append("<label data-gx-sr-only=\"\" />");
        }

        /// <summary>
        /// An image column whose container class contains ActionColumn renders as an edit input.
        /// Other image cells without a resolvable image show the sample picture.
        /// </summary>
        private void GetImageAttributeHtml(AttributeValues attributeValues, string attsString, string styleName, StringBuilder strBuilder, StyleObject style)
        {
            if (GeneratedAsImage(attributeValues, styleName, attsString, strBuilder))
            {
                return;
            }
            if (attributeValues.itemContainerClass.Contains("ActionColumn"))
            {
                this.GetEditAttributeHtml(attributeValues, attsString, styleName, strBuilder);
            }
            else
            {
                this.GetEmptyImage(attributeValues, strBuilder, style);
            }
        }

        /// <summary>
        /// Uses StyleQualifiedName through the one-argument GetImagePath, not the styleName of the
        /// render. Needs a non-null style for the class name and CSS attribute.
        /// </summary>
        private void GetEmptyImage(AttributeValues attributeValues, StringBuilder html, StyleObject style)
        {
            html.Append("<img"
                        + " id=\"" + SecurityElement.Escape(attributeValues.controlName) + "\""
                        + " class=\"" + style.ReadonlyClassName(attributeValues.itemClass) + "\""   + style.ReadonlyCssAttribute()
                        + " alt=\"" + SecurityElement.Escape(attributeValues.controlName) + "\""
                        + " src=\"" + GetImagePath(PreviewImageSample) + "\"><!-- Comment included for correct preview render --></img>");
        }

        /// <summary>
        /// Picks an image name in order of precedence: the event map, then the standard image rules
        /// for IMAGE controls, then the image recorded for this control in the exported object.
        /// When a name is found, GetImageHtml writes the img and the caller writes nothing more.
        /// </summary>
        bool GeneratedAsImage(AttributeValues attributeValues, string styleName, string attsString, StringBuilder html)
        {
            string imageName = null;
            // onClickEvent is null unless an event attribute was set. This relies on
            // RemoveDelimiters handling null input.
            string eventAttribute = attributeValues.onClickEvent.RemoveDelimiters();
            if (eventAttribute != null && EventToImageMap.ContainsKey(eventAttribute))
            {
                imageName = EventToImageMap[eventAttribute];
            }
            else if (attributeValues.controlInput == ControlType_Enum.IMAGE)
            {
                imageName = GetStandardImage(attributeValues, imageName);
            }

            if (string.IsNullOrWhiteSpace(imageName))
            {
                // Falls back to the image assigned to this control in the preview object's
                // exported instance source.
                XmlNode objectXml = ExportFile?.GetObjectXml(m_previewObject?.Name);
                // Reads the text of the exported object's part with that fixed type GUID. That
                // text is itself XML and is parsed on the next lines.
                string instanceSource = objectXml?.SelectSingleNode(".//Part[@type='d24a58ad-57ba-41b7-9e6e-eaca3543c778']/Source/text()")?.Value;
                if (!string.IsNullOrWhiteSpace(instanceSource))
                {
                    XmlDocument instanceSourceXml = new XmlDocument();
                    instanceSourceXml.LoadXml(instanceSource);
                    // Substring(37) drops a fixed 37-character prefix from the image attribute and
                    // keeps the rest as the image name. A value shorter than 37 characters throws
                    // ArgumentOutOfRangeException.
                    imageName = instanceSourceXml.SelectSingleNode(".//image[@controlName='" + attributeValues.controlName + "']")?.Attributes["image"]?.Value.Substring(37);
                }
            }


            if (!string.IsNullOrWhiteSpace(imageName))
            {
                GetImageHtml(imageName, styleName, attsString, html);
                return true;
            }
            return false;
        }

        /// <summary>
        /// For example, "&amp;Delete" maps to "SELDAZOActionDelete" through ActionToEvent, and
        /// "&amp;RemoveSelectedItem_3" gives "LanviRaDeleteSelectedItem". Other names return the
        /// incoming imageName unchanged.
        /// </summary>
        private static string GetStandardImage(AttributeValues attributeValues, string imageName)
        {
            // Drops the first character of the control name, e.g. "&Delete" becomes "Delete". An
            // empty or null controlName throws here, so IMAGE controls are expected to carry a
            // name.
            string controlName = attributeValues.controlName.Substring(1);
            if (controlName == "Delete" || controlName == "Display" || controlName == "Update")
            {
                imageName = EventToImageMap[ActionToEvent[controlName]];
            }
            if (string.IsNullOrWhiteSpace(imageName) && controlName.StartsWith("RemoveSelectedItem_"))
            {
                imageName = "LanviRaDeleteSelectedItem";
            }

            return imageName;
        }

        /// <summary>
        /// Writes a self-closed img with the processed attributes. The file path becomes a URL
        /// through FileUtils.FileToUrl.
        /// </summary>
        private void GetImageHtml(string imageName, string styleName, string attsString, StringBuilder strBuilder)
        {
            strBuilder.Append("<img");
            strBuilder.Append(attsString);
            string imagePath = GetImagePath(styleName, imageName);
            if (string.IsNullOrWhiteSpace(imagePath))
            {
                // A marker path that stands out is used when the image cannot be resolved, so the
                // missing mapping shows in the output.
                imagePath = "NoMapInPreviewStaticMaps";
            }
            // An existing src or data-gx-imageobject in the attributes is kept and not written
            // twice.
            if (!attsString.Contains(" src="))
            {
                strBuilder.Append(" src=\"" + FileUtils.FileToUrl(imagePath) + "\"");
            }
            if (!attsString.Contains(" data-gx-imageobject="))
            {
                string dataGXImageObject = "data-gx-imageobject";
                strBuilder.Append(" "+ dataGXImageObject + "=\"" + imageName + "\"");
            }
            strBuilder.Append("/>");
        }

        /// <summary>
        /// Renders the sample panel as a full body and then returns only the body's first child as
        /// XML for embedding. If the root is not body, the whole document is returned.
        /// </summary>
        public virtual string GetSampleHtml(KBObject sampleWebPanel, StyleObject style, string styleName, string colorVariant)
        {
            string html = this.GetHtmlBody(sampleWebPanel, style, styleName, colorVariant, null);

            XmlDocument document = new XmlDocument();
            document.LoadXml(html);

            XmlNode result = document;
            // Unwraps the body so only its first child is embedded in the placeholder. Any other
            // top-level body children are dropped.
            if (result.FirstChild.Name.EqualsIgnoreCase("body"))
            {
                result = result.FirstChild.FirstChild;
            }
            return result.OuterXml;
        }

        /// <summary>
        /// For example, AddToStyle(null, "width", "50%") gives "width:50%;", and adding
        /// "text-align" and "right" to that gives "width:50%;text-align:right;".
        /// </summary>
        private static string AddToStyle(string itemStyle, string styleItemName, string styleItemValue)
        {
            if (itemStyle == null)
            {
                return styleItemName + ":" + styleItemValue + ";";
            }
            return itemStyle + styleItemName + ":" + styleItemValue + ";";
        }

        /// <summary>
        /// For example, an existing value "Attribute" with new classes "Attribute internal Title"
        /// gives "Attribute Title". Entity keys inside parentheses become the names of the
        /// design-system or theme classes they point to.
        /// </summary>
        private static string ParseClasses(string styleClass, string newClasses, KBModel model)
        {
            IList<string> classes = new List<string>();
            // Splitting also on parentheses pulls object references out of class expressions. The
            // word "internal" and empty pieces are dropped, and names are de-duplicated in
            // first-seen order.
            foreach (string cl in (styleClass + " " + newClasses).Split(new char[] { ' ', '(', ')' }))
            {
                if (!(cl == "internal" || cl == ""))
                {
                    // Entity-key tokens resolve to design-system or theme class names. Keys that
                    // do not resolve are dropped rather than emitted raw.
                    if (EntityKey.TryParse(cl, out EntityKey objectReference))
                    {
                        string name = default(string);
                        if (objectReference.Type == typeof(DesignSystemClass).GUID)
                        {
                            name = DesignSystemClass.Get(model.KB, objectReference.Id)?.Name;
                        }
                        else
                        {
                            name = (KBObject.Get(model, objectReference) as ThemeClass)?.Name;
                        }
                        if (!string.IsNullOrWhiteSpace(name) && !classes.Contains(name))
                        {
                            classes.Add(name);
                        }
                    }
                    else if (!classes.Contains(cl))
                    {
                        classes.Add(cl);
                    }
                }
            }
            if (classes.Count > 0)
            {
                return string.Join(" ", classes.ToArray());
            }
            return string.Empty;
        }

        /// <summary>
        /// Uses the current style's qualified name as the cache and static-map key.
        /// </summary>
        public string GetImagePath(string imageName)
        {
            return GetImagePath(this.StyleQualifiedName, imageName);
        }

        /// <summary>
        /// A null name gives null without a lookup. Otherwise the image object is found by name,
        /// and a missing object still reaches the static-map fallback in ExtractImage.
        /// </summary>
        public string GetImagePath(string styleName, string imageName)
        {
            if (imageName == null)
            {
                return null;
            }
            return GetImagePath( Artech.Genexus.Common.Objects.Image.Get(this.Model, imageName),  styleName, imageName);
        }

        /// <summary>
        /// Always resolves against this provider's StyleObject, even when the styleName passed in
        /// belongs to another theme.
        /// </summary>
        public string GetImagePath(Artech.Genexus.Common.Objects.Image image, string styleName, string imageName)
        {
            return GetImagePath(image, imageName, this.StyleObject.KBObject, styleName);
        }

        /// <summary>
        /// Removes one entry, so the next lookup for that pair runs ExtractImage again.
        /// </summary>
        public void ClearImagePathCache(string styleName, string imageName)
        {
            m_ImagePathsCache.Remove((styleName, imageName));
        }

        /// <summary>
        /// The cache key is only the style name and the image name. Whichever image and style
        /// objects are passed on the first call for a pair decide the cached path.
        /// </summary>
        private string GetImagePath(Artech.Genexus.Common.Objects.Image image, string imageName, KBObject style, string styleName)
        {
            // Results are cached per style name and image name, including null results, so a
            // failed lookup is not retried until ClearImagePathCache is called.
            if (m_ImagePathsCache.ContainsKey((styleName, imageName)))
            {
                return m_ImagePathsCache[(styleName, imageName)];
            }

            string filePath = null;
            ImageItem imageItem;
            ExtractImage(image, styleName, imageName, style, out imageItem, ref filePath);
            m_ImagePathsCache[(styleName, imageName)] = filePath;

            return filePath;
        }

        private readonly Dictionary<(string, string), string> m_ImagePathsCache = new Dictionary<(string, string), string>();

        /// <summary>
        /// Tries the theme CSS cache first when both objects exist. Otherwise the image is looked
        /// up in the static maps, first for this style name and then for the any-theme entry.
        /// </summary>
        private void ExtractImage(Artech.Genexus.Common.Objects.Image image, string styleName, string imageName, KBObject style, out ImageItem imageItem, ref string filePath)
        {
            imageItem = null;
            if (image != null && style != null)
            {
                // Images from the theme CSS cache are preferred. The static map is used only when
                // there is no image, no style, or an empty source.
                filePath = ThemeCSSCache.GetImageSource(image, style, this.DefaultDesignSystemOptions);
                if(!string.IsNullOrWhiteSpace(filePath))
                {
                    return;
                }
            }

            ImageStaticMap imageMap = LanviRaPreviewProvider.PreviewStaticMaps.GetObject(styleName, imageName) ?? LanviRaPreviewProvider.PreviewStaticMaps.GetObject(Constants.AnyThemeName, imageName);
            if (imageMap != null)
            {
                if (string.IsNullOrWhiteSpace(filePath))
                {
                    // Static map images are copied to the temp folder under their map file name,
                    // overwriting any earlier copy.
                    filePath = Path.Combine(Path.GetTempPath(), imageMap.FileName);
                }
                try
                {
                    File.Copy(Path.Combine(LanviRaPreviewProvider.PreviewDirectory, imageMap.FileName), filePath, true);
                }
                catch (IOException)
                {
                    //When there are multiple ImageItems in memory, the second instance of the image can not access the located file cause is already in use
                }
                // imageItem is always null at this point, so this block does not run.
                if (imageItem != null)
                {
                    imageItem.Image = Artech.Genexus.Common.Objects.SingleImage.FromFile(this.Model, filePath);
                    imageItem.Image.Name = Path.GetFileName(filePath);
                }
            }
        }

        /// <summary>
        /// Asks the theme CSS cache directly with the virtual style lookup. There is no static-map
        /// fallback and no cache.
        /// </summary>
        protected string GetImageUrl(Image image)
        {           
            return FileUtils.FileToUrl(ThemeCSSCache.GetImageSource(image, GetStyleObject(), DefaultDesignSystemOptions));
        }

        /// <summary>
        /// Uses the current StyleObject's CSS content as the theme CSS.
        /// </summary>
        public string WrapHtmlBody(KBModel model, string previewHTML)
        {
            return this.WrapHtmlBody(model, previewHTML, this.StyleObject.CSS.Content);
        }

        public string WrapHtmlBody(KBModel model, string previewHTML, string cssText)
        {
            string previewPath = PreviewDirectory.Replace("\\", "/");
                // The replacements run in order, and BODY_CONTENT comes after THEME_CSS and
                // GRID_ACTIONS. Placeholders inside the body text after that point would still be
                // replaced by PREVIEW_VARIABLES.
                return
                this.Template
                    .Replace("{{PATH}}", previewPath)
                    .Replace("{{THEME_CSS}}", cssText)
                    .Replace("{{GRID_ACTIONS}}", GetGridActionsMap())
                    .Replace("{{BODY_CONTENT}}", previewHTML)
                    .Replace("{{PREVIEW_VARIABLES}}", PreviewVariables(model));
        }

        /// <summary>
        /// The base class adds nothing in place of {{PREVIEW_VARIABLES}}.
        /// </summary>
        public virtual string PreviewVariables(KBModel model)
        {
            return string.Empty;
        }

        /// <summary>
        /// True only when the file name maps to an object of the img type. Matches of other types
        /// return false, though the out values may still be set.
        /// </summary>
        public static bool GetImageObjectNameByFileName(string fileName, out string themeName, out string qualifiedName)
        {
            PreviewStaticMaps.ObjectType objectType;
            return PreviewStaticMaps.GetObjectByFileName(fileName, out objectType, out themeName, out qualifiedName) && objectType == PreviewStaticMaps.ObjectType.img;
        }

        /// <summary>
        /// The base class supplies an empty script array for {{GRID_ACTIONS}}.
        /// </summary>
        protected virtual string GetGridActionsMap()
        {
            return "[];";
        }

        /// <summary>
        /// RefreshContents uses this to choose the object to preview again. The base class keeps
        /// the current one.
        /// </summary>
        protected virtual KBObject GetObjectForElement()
        {
            return PreviewObject;
        }

        public virtual EntityKey GetObjectKey()
        {
            return this.PreviewObject?.Key;
        }

        /// <summary>
        /// Follows the preview object's Theme property to a KB object. A missing preview object or
        /// theme gives null.
        /// </summary>
        protected virtual KBObject GetStyleObject()
        {
            return ThemeProperty.Instance.GetValue(PreviewObject)?.GetKBObject(Model);
        }

        public virtual string GetCouldNotLoadPreviewErrorMessageReference()
        {
            return string.Empty;
        }

        public bool AreRequiredUserControlsInstalled
        {
            get {
                // Every required control must exist in the model. If any is missing, the
                // constructor imports the full package.
                return RequiredUserControls.All(x => UserControl.Get(this.Model, x) != null);
            }
        }

        /// <summary>
        /// Imports the controls package from the packages folder into the model, without updating
        /// the tools. The constructor calls this without checking the result.
        /// </summary>
        public bool InstallRequiredUserControls()
        {
            string toolControlsPath = Artech.Common.Helpers.IO.PathHelper.PackagesPath + "\\LanviRa\\UserControls.xml";
            return ImportExport.ImportXPZ(toolControlsPath, Model, ImportExport.DoNotUpdateToolsImportOptions);
        }
        /// <summary>
        /// The controls checked at construction. K2BT_ConfirmDialog is listed here, although the
        /// preview renders nothing for it.
        /// </summary>
        public static readonly List<QualifiedName> RequiredUserControls = new List<QualifiedName>()
        {
            new QualifiedName("K2BT_ActionGroup"),
            new QualifiedName("K2BT_Component"),
            new QualifiedName("K2BT_ConfirmDialog"),
            new QualifiedName("K2BT_ModalWindow")
        };

    }
}
