/*
 * Holds the SD panel designer's generator settings as named properties, one instance per knowledge
 * base model. Get returns the instance held by a per-model cache, whose Create builds it from the
 * settings attributes registered under Constants.SDDesignerGeneratorGUID. ResetCache discards that
 * instance so the next Get builds a fresh one. Each property reads and writes through
 * GetPropertyValue and SetPropertyValue with a key equal to its own name. Defaults come from
 * DefaultValue attributes or, for every property marked with BaseDesignerNodeDefaultValueResolver
 * except GenerateLevel1ActionsInLayout, from a matching case in GetDefaultValue.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Artech.Packages.Patterns.WorkWithDevices.Objects;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils;
using System.ComponentModel.Design;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings
{
	/// <summary>
	/// Implements INodeGetDefaultValue so that defaults which depend on the model, such as objects
	/// it contains or its translation language, are computed per model rather than fixed in
	/// attributes.
	/// </summary>
	public class SDPanelDesignerSettings : BaseDesignerNodeSettings, INodeGetDefaultValue
	{

		/// <summary>
		/// Static, so one cache object serves every model; the per-model separation is left to
		/// CacheInModelProperty through the model argument passed to GetValue and Reset.
		/// </summary>
		private static readonly SDDesignerSettingsCache SettingsCache = new SDDesignerSettingsCache();

		public override Guid Id => SDPanelDesignerEntryPoint._Id;

		/// <summary>
		/// Returns the cached settings for the model, calling the cache's Create the first time a
		/// model is asked for or after that model's entry was reset.
		/// </summary>
		public static SDPanelDesignerSettings Get(KBModel model)
		{
            return SettingsCache.GetValue(model);
		}

		/// <summary>
		/// Drops only the given model's cached entry; the next Get for that model builds a new
		/// settings object through Create.
		/// </summary>
		public static void ResetCache(KBModel model)
		{
            SettingsCache.Reset(model);
		}

        private class SDDesignerSettingsCache : CacheInModelProperty<SDPanelDesignerSettings>
        {
            /// <summary>
            /// Key under which the instance is stored for each model; it must stay unique among the
            /// caches kept on the same model.
            /// </summary>
            public override string CacheKey => "SDPanelDesignerSettings";

            /// <summary>
            /// Declared true, so saving an object is meant to clear the cached settings and let the
            /// next Get rebuild them from the stored attributes.
            /// </summary>
            public override bool ResetWhenObjectSaved => true;

            public override SDPanelDesignerSettings Create(KBModel model)
            {
                // Loads the settings attributes for the SD designer generator in this model; the
                // GUID selects the generator, so a different GUID would load another generator's
                // settings.
                BaseDesignerNodeSettingsAttributes settings = BaseDesignerNodeSettingsAttributes.GetInstance(Constants.SDDesignerGeneratorGUID, model);
                // Hands the attributes to the generator manager before the settings object is
                // requested, so that object is built over this model's values.
                settings.GeneratorManager.SetAttributes(settings);
                return settings.GeneratorManager.GetSettingsProperties<SDPanelDesignerSettings>();
            }
        }

        /// <summary>
        /// Hidden from the property grid by Browsable(false); the type converter still governs how
        /// the value is converted to and from text.
        /// </summary>
        [NodePropertyDefinition()]
        [TypeConverter(typeof(MobileDSCOptionsConverter))]
        [Browsable(false)]
        public MobileDSCOptions MobileDSCOptions
        {
            get { return GetPropertyValue<MobileDSCOptions>("MobileDSCOptions"); }
            set { SetPropertyValue("MobileDSCOptions", value); }
        }

        /// <summary>
        /// Its default comes from the LayoutObject case in GetDefaultValue, which looks up the
        /// SDPanel named SDDesignerLayout.
        /// </summary>
        [KBObjectReferenceSettings(typeof(SDPanel))]
        [NodePropertyDefinition()]
        [Category("Layout")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public KBObjectReference LayoutObject
        {
            get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
            set { SetPropertyValue("LayoutObject", value); }
        }

        /// <summary>
        /// Default is a filter condition template in which &lt;attName&gt; and &lt;varName&gt; are
        /// placeholders; for example an attribute CustomerName and variable Search would read
        /// CustomerName like "%" + &amp;Search + "%", a contains match.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue("<attName> like \"%\"+ &<varName> + \"%\"")]
        [Category("Grid\\Filters")]
        public string StringSearch
        {
            get { return GetPropertyValue<string>("StringSearch"); }
            set { SetPropertyValue("StringSearch", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(VisualizationModeEnum.Native)]
        [Category("Grid\\Filters")]
        public VisualizationModeEnum SingleFilterDefaultVisualization
        {
            get { return GetPropertyValue<VisualizationModeEnum>("SingleFilterDefaultVisualization"); }
            set { SetPropertyValue("SingleFilterDefaultVisualization", value); }
        }

        /// <summary>
        /// Typed as string, but the Values list limits the choices to FixedPosition and OnDemand,
        /// and the default must be one of them.
        /// </summary>
        [NodePropertyDefinition(Values = "{FixedPosition;OnDemand}")]
        [DefaultValue("OnDemand")]
        [Category("Grid\\Filters")]
        public string MultipleFilterDefaultVisualization
        {
            get { return GetPropertyValue<string>("MultipleFilterDefaultVisualization"); }
            set { SetPropertyValue("MultipleFilterDefaultVisualization", value); }
        }

        /// <summary>
        /// The default is the class name SELDAZOTable_ModalBackground given as a string for a
        /// ClassType property.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Grid\\Filters")]
        [DefaultValue("SELDAZOTable_ModalBackground")]
        public ClassType ModalBackgroundClass
        {
            get { return GetPropertyValue<ClassType>("ModalBackgroundClass"); }
            set { SetPropertyValue("ModalBackgroundClass", value); }
        }

        /// <summary>
        /// Default text comes from GetDefaultValue by translation language: Desde for Spanish and
        /// Portuguese, From otherwise.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition()]
        [Category("Grid\\Filters")]
        public string LabelDateFrom
        {
            get { return GetPropertyValue<string>("LabelDateFrom"); }
            set { SetPropertyValue("LabelDateFrom", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition()]
        [Category("Grid\\Filters")]
        public string LabelDateTo
        {
            get { return GetPropertyValue<string>("LabelDateTo"); }
            set { SetPropertyValue("LabelDateTo", value); }
        }

        /// <summary>
        /// Marked for resolver defaults, yet GetDefaultValue has no case for this name, so that
        /// method returns false and a null value for it.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Actions")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool GenerateLevel1ActionsInLayout
        {
            get { return GetPropertyValue<bool>("GenerateLevel1ActionsInLayout"); }
            set { SetPropertyValue("GenerateLevel1ActionsInLayout", value); }
        }

        [NodePropertyDefinition()]
        [DefaultValue(true)]
        [Category("Actions")]
        public bool CapitalizeAndroidActionDescriptions
        {
            get { return GetPropertyValue<bool>("CapitalizeAndroidActionDescriptions"); }
            set { SetPropertyValue("CapitalizeAndroidActionDescriptions", value); }
        }

        /// <summary>
        /// Default refers to the image LanviRaShowFilters, or is null when the model has no such
        /// image.
        /// </summary>
        [KBObjectReferenceSettings(typeof(Image))]
        [NodePropertyDefinition()]
        [Category("Grid\\Filters")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public KBObjectReference ShowFiltersActionImage
        {
            get { return GetPropertyValue<KBObjectReference>("ShowFiltersActionImage"); }
            set { SetPropertyValue("ShowFiltersActionImage", value); }
        }

        /// <summary>
        /// Default is a confirmation question in Spanish, Portuguese or English, chosen in
        /// GetDefaultValue from the knowledge base translation language.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Actions")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string ConfirmMessage
        {
            get { return GetPropertyValue<string>("ConfirmMessage"); }
            set { SetPropertyValue("ConfirmMessage", value); }
        }

        #region Orders Labels
        /// <summary>
        /// Caption templates for the grid order choices: &lt;AttDescription&gt; is a placeholder
        /// for the attribute description, and the bracketed text shows the direction, such as 1 »
        /// 10 for ascending numbers.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Grid\\Orders\\Labels")]
        [DefaultValue("<AttDescription> (1 » 10)")]
        public string NumericAscendingOrderCaption
        {
            get { return GetPropertyValue<string>("NumericAscendingOrderCaption"); }
            set { SetPropertyValue("NumericAscendingOrderCaption", value); }
        }

        [NodePropertyDefinition]
        [Category("Grid\\Orders\\Labels")]
        [DefaultValue("<AttDescription> (10 » 1)")]
        public string NumericDescendingOrderCaption
        {
            get { return GetPropertyValue<string>("NumericDescendingOrderCaption"); }
            set { SetPropertyValue("NumericDescendingOrderCaption", value); }
        }

        [NodePropertyDefinition]
        [Category("Grid\\Orders\\Labels")]
        [DefaultValue("<AttDescription> (A » Z)")]
        public string CharacterAscendingOrderCaption
        {
            get { return GetPropertyValue<string>("CharacterAscendingOrderCaption"); }
            set { SetPropertyValue("CharacterAscendingOrderCaption", value); }
        }

        [NodePropertyDefinition]
        [Category("Grid\\Orders\\Labels")]
        [DefaultValue("<AttDescription> (Z » A)")]
        public string CharacterDescendingOrderCaption
        {
            get { return GetPropertyValue<string>("CharacterDescendingOrderCaption"); }
            set { SetPropertyValue("CharacterDescendingOrderCaption", value); }
        }

        [NodePropertyDefinition]
        [Category("Grid\\Orders\\Labels")]
        [DefaultValue("<AttDescription> (1 » 31)")]
        public string DateAscendingOrderCaption
        {
            get { return GetPropertyValue<string>("DateAscendingOrderCaption"); }
            set { SetPropertyValue("DateAscendingOrderCaption", value); }
        }

        [NodePropertyDefinition]
        [Category("Grid\\Orders\\Labels")]
        [DefaultValue("<AttDescription> (31 » 1)")]
        public string DateDescendingOrderCaption
        {
            get { return GetPropertyValue<string>("DateDescendingOrderCaption"); }
            set { SetPropertyValue("DateDescendingOrderCaption", value); }
        }

        [NodePropertyDefinition]
        [Category("Grid\\Orders\\Labels")]
        [DefaultValue("<AttDescription> (1 » 10)")]
        public string OtherTypeAscendingOrderCaption
        {
            get { return GetPropertyValue<string>("OtherTypeAscendingOrderCaption"); }
            set { SetPropertyValue("OtherTypeAscendingOrderCaption", value); }
        }

        [NodePropertyDefinition]
        [Category("Grid\\Orders\\Labels")]
        [DefaultValue("<AttDescription> (10 » 1)")]
        public string OtherTypeDescendingOrderCaption
        {
            get { return GetPropertyValue<string>("OtherTypeDescendingOrderCaption"); }
            set { SetPropertyValue("OtherTypeDescendingOrderCaption", value); }
        }
        #endregion Orders Labels

        /// <summary>
        /// Returns true with a computed value for the five names it handles, and false with a null
        /// value for every other name, leaving that property to its other default sources.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "LayoutObject":
                    // Looks up the layout panel by its fixed qualified name in the model that owns
                    // the property bag.
                    SDPanel panel = SDPanel.Get(properties.GetModel(), new QualifiedName("SDDesignerLayout"));				
                    // A missing SDDesignerLayout panel yields a null default rather than a
                    // reference to nothing.
                    value = panel == null ? null : new KBObjectReference(panel);
                    return true;

                case "ShowFiltersActionImage":
                    // Same rule as the layout: a missing LanviRaShowFilters image yields a
                    // null default.
                    Image image = Image.Get(properties.GetModel(), "LanviRaShowFilters");
                    value = image == null ? null : new KBObjectReference(image);
                    return true;
                case "ConfirmMessage":
                    {
                        // Reads the name of the language the knowledge base translates to; the
                        // checks below compare it with exact, case-sensitive string equality.
                        string translation = properties.GetModel().KB.Properties.GetPropertyValue<LanguageReference>("TranslateToLanguageId").ObjName;
                        // Only Spanish and Portuguese are recognised; any other language name
                        // falls through to the English text.
                        if (translation == "Spanish")
                            value = "¿Está seguro?";
                        else if (translation == "Portuguese")
                            value = "Você tem certeza?";
                        else
                            value = "Are you sure?";
                        return true;
                    }
                case "LabelDateFrom":
                    {
                        // Portuguese and Spanish share the text Desde here, so only the English
                        // fallback differs.
                        string translation = properties.GetModel().KB.Properties.GetPropertyValue<LanguageReference>("TranslateToLanguageId").ObjName;
                        if (translation == "Spanish")
                            value = "Desde";
                        else if (translation == "Portuguese")
                            value = "Desde";
                        else
                            value = "From";
                        return true;
                    }
                case "LabelDateTo":
                    {
                        // For example, a knowledge base translating to Portuguese gets Até, one
                        // translating to French gets To.
                        string translation = properties.GetModel().KB.Properties.GetPropertyValue<LanguageReference>("TranslateToLanguageId").ObjName;
                        if (translation == "Spanish")
                            value = "Hasta";
                        else if (translation == "Portuguese")
                            value = "Até";
                        else
                            value = "To";
                        return true;
                    }
                // Names with no computed default report false so the caller does not treat the
                // null value as a real default.
                default:
                    value = null;
                    return false;
            }
        }

        /// <summary>
        /// Persists the shared settings attributes that back these properties, not only this
        /// instance's values.
        /// </summary>
        public void Save()
        {

            // Marks the attributes as changed before saving so the save writes them out.
            SettingsAttributes.Dirty = true;
            SettingsAttributes.Save();
            // Runs after the save so parts whose values derive from defaults are recalculated from
            // the newly stored settings.
            SettingsAttributes.RefreshDefaultDependentParts();
        }
    }
}
