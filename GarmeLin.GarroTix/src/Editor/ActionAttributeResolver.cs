/*
 * Supplies default values, visibility rules and value lists for the properties of action elements
 * in the pattern instance editor. Each resolver gets a property bag, recovers the owning pattern
 * instance element from it, and then reads that element's attributes, its ancestors, or model-wide
 * settings. Many resolvers derive from SimpleActionAttributeResolver, which first computes a
 * fallback value meant for non-standard actions. For a standard action, it then replaces that
 * fallback with a field of the action's entry in the pattern's standard-action settings. That
 * entry is found by climbing the element's ancestors to the nearest General/ParalelTransaction or
 * WorkWith/SubWorkWith node, which also decides whether the action counts as part of a grid
 * interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;

using LanviRa.Utils;

namespace GarmeLin.GarroTix.Editor
{ 
    /// <summary>
    /// Shared helpers for action-property resolvers: reach the action element from a property bag,
    /// read its name, and locate its standard-action settings entry.
    /// </summary>
    internal abstract class ActionAttributeResolver
    { 
        /// <summary>
        /// Its result decides whether SimpleActionAttributeResolver looks at the settings at all.
        /// </summary>
        protected bool IsStandardAction(string actionName)
        {
            return StandardAction.IsStandard(actionName); 
        }

        /// <summary>
        /// Precondition: properties must be a PropertyManager whose Owner is a
        /// PatternInstanceElementAttributes; otherwise the cast or the Element access throws.
        /// </summary>
        protected static PatternInstanceElement GetPatternInstanceElement(IPropertyBag properties)
        {
            PatternInstanceElementAttributes attributes = ((PropertyManager)properties).Owner as PatternInstanceElementAttributes;
            return attributes.Element; 
        }

        protected string GetActionName(PatternInstanceElement element)
        {
            // The "name" attribute is the key for both the standard-action check and the settings
            // lookups.
            return element.Attributes.GetPropertyValue<string>("name");
        }

        /// <summary>
        /// The nearest qualifying ancestor picks the settings list and the grid flag. If no
        /// ancestor qualifies, the outputs stay null and false, and callers keep their fallback.
        /// </summary>
        protected void GetSettingsConfiguration(PatternInstanceElement element, out SettingsActionElement settingsElement, out bool isInGridInterface)
        {
            KBModel model = element.Instance.Model;
            PatternInstanceElement parent;

            settingsElement = null;
            isInGridInterface = false;

            //El layout de la acción depende del interfaz al que pertenezca.
            for (parent = element.Parent;
                parent != null;
                parent = parent.Parent)
            {
                if (parent.Type == "General" ||
                    parent.Type == "ParalelTransaction")
                {
                    // General and ParalelTransaction actions are looked up in the tabular-action
                    // list. The result can be null, and GetDefaultValue checks for that.
                    settingsElement = GarroTixSettings.Get(model).StandardActions.FindTabularAction(element.Attributes.GetPropertyValue<string>("name"));
                    isInGridInterface = false;
                    break;
                }
                //WorkWith con grid
                if (parent.Type == "WorkWith" ||
                     parent.Type == "SubWorkWith")
                {
                    // WorkWith-style interfaces show a grid, so their actions are flagged as grid
                    // actions for resolvers such as column width and row selection.
                    settingsElement = GarroTixSettings.Get(model).StandardActions.FindAction(element.Attributes.GetPropertyValue<string>("name"));
                    isInGridInterface = true;
                    break;
                }
            }  
        }
    }

    /// <summary>
    /// Template resolver: subclasses provide only the two hooks below, and GetDefaultValue decides
    /// which hook's value wins.
    /// </summary>
    internal abstract class SimpleActionAttributeResolver : ActionAttributeResolver, IDefaultResolver
    {
        /// <summary>
        /// Called only for standard actions whose settings entry was found. isInGridInterface comes
        /// from the ancestor that supplied that entry.
        /// </summary>
        protected abstract object GetDefaultValueFromSettings(SettingsActionElement actionSettings, IPropertyBag properties, bool isInGridInterface);
        /// <summary>
        /// Fallback value. It is computed for every action, standard or not.
        /// </summary>
        internal abstract object GetNonStandardDefaultValue(IPropertyBag properties);

        /// <summary>
        /// Always returns true, so a default is always reported. That default may be null, as with
        /// the image resolvers for non-standard actions.
        /// </summary>
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            SettingsActionElement actionSettings;
            PatternInstanceElement actionElement = GetPatternInstanceElement(properties); 

            // Computed before the standard check, so it remains the result when the action is not
            // standard, no ancestor matches, or no settings entry exists.
            value = GetNonStandardDefaultValue(properties);
            if (IsStandardAction(GetActionName(actionElement)))
			{
				bool isInGridInterface;
                    GetSettingsConfiguration(actionElement, out actionSettings, out isInGridInterface);
                    if (actionSettings != null)
					{
						value = GetDefaultValueFromSettings(actionSettings, properties, isInGridInterface);
					} 
            }

            return true; 
        }  

        public virtual string[] GetDependencies()
        {
            // The standard check and the settings lookup both depend only on the action name.
            return new string[]{"name"};
        }
    }

    /// <summary>
    /// Caption comes from the settings entry; non-standard actions default to an empty caption.
    /// </summary>
    internal class ActionCaptionResolver  : SimpleActionAttributeResolver, Artech.Common.Properties.IDefaultResolver, Artech.Common.Properties.IResolver
    {
        protected override object GetDefaultValueFromSettings(SettingsActionElement actionSettings, IPropertyBag properties, bool isInGridInterface)
        {
            return actionSettings.Caption;
        }
        internal override object GetNonStandardDefaultValue(IPropertyBag properties)
        {
            return string.Empty; 
        }

    }

    /// <summary>
    /// Wraps the settings image in a KBObjectReference; non-standard actions default to null,
    /// meaning no image.
    /// </summary>
    internal class ActionImageResolver  : SimpleActionAttributeResolver, Artech.Common.Properties.IDefaultResolver, Artech.Common.Properties.IResolver
    {
        protected override object GetDefaultValueFromSettings(SettingsActionElement actionSettings, IPropertyBag properties, bool isInGridInterface)
        {
            return new KBObjectReference(actionSettings.Image);            
        }
        internal override object GetNonStandardDefaultValue(IPropertyBag properties)
        {
            return null; 
        }
    }
    /// <summary>
    /// Same scheme as ActionImageResolver, but for the disabled-state image.
    /// </summary>
    internal class ActionDisabledImageResolver : SimpleActionAttributeResolver, Artech.Common.Properties.IDefaultResolver, Artech.Common.Properties.IResolver
    {
        protected override object GetDefaultValueFromSettings(SettingsActionElement actionSettings, IPropertyBag properties, bool isInGridInterface)
        {
            return new KBObjectReference(actionSettings.DisabledImage);
        }
        internal override object GetNonStandardDefaultValue(IPropertyBag properties)
        {
            return null;
        }
    }

	internal class ActionTooltipResolver : SimpleActionAttributeResolver, Artech.Common.Properties.IDefaultResolver, Artech.Common.Properties.IResolver
    {
		protected override object GetDefaultValueFromSettings(SettingsActionElement actionSettings, IPropertyBag properties, bool isInGridInterface)
        {
            return actionSettings.Tooltip;            
        }

        internal override object GetNonStandardDefaultValue(IPropertyBag properties)
        {
            // If action has any Image we generate the Tooltip taking the name of the action and using the capital
            // letter as a separator (for: AddCustomer we will have Add Customer)
            if (properties.GetPropertyValue<KBObjectReference>("imageReference") != null)
            {
                // The regex only splits where a lowercase letter is followed by an uppercase one.
                // For example, "PDFExport" has no such pair and stays unchanged.
                return System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("name"), "([a-z])([A-Z])", "$1 $2");
            }
            
            return string.Empty;
        }
    }

    /// <summary>
    /// Non-standard actions derive alternate text from the name; for example, "MultipleDelete"
    /// becomes "Multiple Delete".
    /// </summary>
    internal class AlternateTextActionResolver : SimpleActionAttributeResolver, Artech.Common.Properties.IDefaultResolver, Artech.Common.Properties.IResolver
    {
        protected override object GetDefaultValueFromSettings(SettingsActionElement actionSettings, IPropertyBag properties, bool isInGridInterface)
        {
            return actionSettings.AlternateText;
        }
        
        internal override object GetNonStandardDefaultValue(IPropertyBag properties)
        {
            return System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("name"), "([a-z])([A-Z])", "$1 $2");
        }

    }
    
    /// <summary>
    /// CSS-style class names come from settings for standard actions and are empty otherwise.
    /// </summary>
    internal class ActionImageClassResolver  : SimpleActionAttributeResolver, Artech.Common.Properties.IDefaultResolver, Artech.Common.Properties.IResolver
    {
        protected override object GetDefaultValueFromSettings(SettingsActionElement actionSettings, IPropertyBag properties, bool isInGridInterface)
        {
            return actionSettings.ImageClass;
        }

        internal override object GetNonStandardDefaultValue(IPropertyBag properties)
        {
            return string.Empty; 
        }
    }

    internal class ActionButtonClassResolver : SimpleActionAttributeResolver, Artech.Common.Properties.IDefaultResolver, Artech.Common.Properties.IResolver
    {
        protected override object GetDefaultValueFromSettings(SettingsActionElement actionSettings, IPropertyBag properties, bool isInGridInterface)
        {
            return actionSettings.ButtonClass;
        }

        internal override object GetNonStandardDefaultValue(IPropertyBag properties)
        {
            return string.Empty; 
        }
    }
    
    /// <summary>
    /// Column width matters only for actions shown in a grid. IsVisible hides the property unless
    /// the layout is "InGrid".
    /// </summary>
    internal class ActionColumnWidthResolver  : SimpleActionAttributeResolver, Artech.Common.Properties.IDefaultResolver, Artech.Common.Properties.IResolver, Artech.Common.Properties.IVisibleResolver
    {
        protected override object GetDefaultValueFromSettings(SettingsActionElement actionSettings, IPropertyBag properties, bool isInGridInterface)
        {
            // The settings width is used only when the action sits in a grid interface and its
            // entry is the width-carrying subtype. Otherwise the model-wide width is used.
            if (isInGridInterface && actionSettings is SettingsActionWidthElement)
			{
                return ((SettingsActionWidthElement)actionSettings).ColumnWidth;
            }
            else
            {
                return this.GetNonStandardDefaultValue(properties);
            }
        }

        internal override object GetNonStandardDefaultValue(IPropertyBag properties)
        {
            // The model-wide general setting supplies the width for non-standard actions and for
            // standard actions outside a grid.
            Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings settings = Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Get(Artech.Genexus.Common.Resolvers.ResolverHelper.GetModel(properties));
            return settings.GetPropertyValue<int>("ImageActionColumnWidth");
        }

        public override string[] GetDependencies()
        {
            // "layout" is listed because visibility depends on it.
            return new string[] { "layout", "name" };
        }

        public bool IsVisible(Artech.Common.Properties.IPropertyBag properties)
        {
			return properties.GetPropertyValue<string>("layout") == "InGrid";
        }
    }

    /// <summary>
    /// The default target depends only on the action name. "Report" opens either "PopUp" or
    /// "_blank", as chosen by the Report settings, and every other name gets "Standard".
    /// </summary>
    internal class ActionTargetResolver  : ActionAttributeResolver, Artech.Common.Properties.IDefaultResolver, Artech.Common.Properties.IResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            PatternInstanceElement actionElement = GetPatternInstanceElement(properties); 
            if (GetActionName(actionElement) == "Report")
            {
                if (GarroTixSettings.Get(actionElement.Instance.Model).StandardActions.Report.GenerateInPopUp)
                    value = "PopUp";
                else
                    value = "_blank";
            }
            else
            {
                value = "Standard";
            }
            return true;
        }

        public string[] GetDependencies()
        {
            // No dependencies are declared, even though the value is derived from the name.
            return new string[] { };
        }
    }

    /// <summary>
    /// Defaults the row-selection mode. Selection applies only to actions outside the grid, so
    /// IsVisible hides it for the "InGrid" layout.
    /// </summary>
    internal class RowSelectionResolver : SimpleActionAttributeResolver, Artech.Common.Properties.IVisibleResolver, Artech.Common.Properties.IResolver
    {
        public override string[] GetDependencies()
        {
            return new string[] { "layout", "name" };
        }
        public virtual bool IsVisible(Artech.Common.Properties.IPropertyBag properties)
        {
			return properties.GetPropertyValue<string>("layout") != "InGrid";
        }

        protected override object GetDefaultValueFromSettings(SettingsActionElement actionSettings, IPropertyBag properties, bool isInGridInterface)
        {
            // Outside a grid interface, every standard action falls through to "None".
            if (isInGridInterface)
            {
                string actionName = properties.GetPropertyValue<string>("name");

                switch (actionName)
                {
                    case "Display":
                    case "Delete":
                    case "Update":
						// If the settings place Display, Delete or Update inside the grid, each
						// row carries its own action, so no selection is needed. For example,
						// Update with settings Layout "InGrid" breaks out and returns "None".
						if (actionSettings.Layout != "InGrid")
                        {
                            return "Single";
                        }
                        break;
                    case "MultipleDelete":
                        // MultipleDelete always acts on several rows in a grid interface, whatever
                        // its layout.
                        return "Multiple";
                }
            }

            return this.GetNonStandardDefaultValue(properties);
        }

        internal override object GetNonStandardDefaultValue(IPropertyBag properties)
        {
            return "None";
        }
    }
    /// <summary>
    /// Shows a property only when the action is outside the grid and some row selection is active.
    /// </summary>
    internal class VisibleWhenRowSelectionActiveResolver : Artech.Common.Properties.IVisibleResolver, Artech.Common.Properties.IResolver
    {
        public string[] GetDependencies()
        {
            return new string[] { "layout", "rowSelection" };
        }

        public bool IsVisible(Artech.Common.Properties.IPropertyBag properties)
        {
			return (properties.GetPropertyValue<string>("layout") != "InGrid") && (properties.GetPropertyValue<string>("rowSelection") != "None");            
        }
    }

    /// <summary>
    /// The default scope comes from the model's general settings. The property is shown only for
    /// multiple selection on an element whose grandparent persists selected rows.
    /// </summary>
    internal class RowSelectionScopeResolver : Artech.Common.Properties.IDefaultResolver, Artech.Common.Properties.IResolver, Artech.Common.Properties.IVisibleResolver
    {
    
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            value = GarmeLin.SELDAZO.Common.Resolvers.ResolversBasicFunctions.GetK2BGeneralSettingsFromPropertyBag(properties).GetPropertyValue<string>("RowSelectionScope");
            return true;
        }

        public string[] GetDependencies()
        {
            return new string[] { "rowSelection" };
        }

        public virtual bool IsVisible(Artech.Common.Properties.IPropertyBag properties)
        {
            PatternInstanceElementAttributes paramAttri = ((PropertyManager)(properties)).Owner as PatternInstanceElementAttributes;
            if (paramAttri.Element.Attributes["rowSelection"].ToString() == "Multiple")
            {
                // The null-conditional operator turns a missing persistSelectedRows attribute into
                // null, so the comparison fails and the scope stays hidden. The comparison ignores
                // case, so "True" also matches.
                return string.Equals(paramAttri.Element.Parent.Parent.Attributes["persistSelectedRows"]?.ToString(), "true", StringComparison.InvariantCultureIgnoreCase);
            }
            return false;
        }
    }

    /// <summary>
    /// Row selection scope resolver for a combo action.
    /// </summary>
    internal class RowSelectionScopeInComboResolver : RowSelectionScopeResolver
    {
        /// <summary>
        /// Reads persistSelectedRows from the great-grandparent, one level higher than the base
        /// class does.
        /// </summary>
        public override bool IsVisible(Artech.Common.Properties.IPropertyBag properties)
        {
            PatternInstanceElementAttributes paramAttri = ((PropertyManager)(properties)).Owner as PatternInstanceElementAttributes;
            return paramAttri.Element.Attributes["rowSelection"].ToString() == "Multiple" &&
                paramAttri.Element.Parent.Parent.Parent.Attributes["persistSelectedRows"].ToString().ToLowerInvariant() == "true";
        }
    }

    /// <summary>
    /// Singleton property definition whose default resolver derives the entity security name from
    /// the action's related transaction.
    /// </summary>
    public class EntitySecurityNamePatternProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.EntitySecurityNamePropertyBase
    {
        public static EntitySecurityNamePatternProperty Instance { get; } = new EntitySecurityNamePatternProperty();
        /// <summary>
        /// The constructor is protected, so Instance is the only way to get one. It installs the
        /// local resolver as the default.
        /// </summary>
        protected EntitySecurityNamePatternProperty() { DefaultResolver = new LocalDefaultResolver(); }

        private class LocalDefaultResolver : ActionSecurityAttributeResolver, Artech.Common.Properties.IDefaultResolver, Artech.Common.Properties.IResolver
        {
            /// <summary>
            /// Runs only for standard actions with a settings entry. The entry itself is unused;
            /// only the related transaction matters.
            /// </summary>
            protected override object GetDefaultValueFromSettings(SettingsActionElement actionSettings, IPropertyBag properties, bool isInGridInterface)
            {
                var relatedTrn = GetRelatedTransactionForStandardAction(properties);
                // The name is inherited only if the transaction exists and has security enabled;
                // otherwise the default is empty.
                if (relatedTrn != null && Jalnora.SELDAZO.Common.PropertyDefinitions.SecurityTrnProperty.Instance.GetValue(relatedTrn))
                {
                    return Jalnora.SELDAZO.Common.PropertyDefinitions.EntitySecurityNameTrnProperty.Instance.GetValue(relatedTrn);
                }
                return string.Empty;
            }
            internal override object GetNonStandardDefaultValue(IPropertyBag properties)
            {
                return string.Empty;
            }
        }
    }

    internal abstract class ActionSecurityAttributeResolver : SimpleActionAttributeResolver
    {
        /// <summary>
        /// Finds the transaction an action belongs to from the kind of its first qualifying
        /// ancestor.
        /// </summary>
        protected Artech.Genexus.Common.Objects.Transaction GetRelatedTransactionForStandardAction(IPropertyBag properties)
        {
            PatternInstanceElement actionElement = GetPatternInstanceElement(properties);
            PatternInstanceElement parent = actionElement.Parent;
            Artech.Genexus.Common.Objects.Transaction relatedTrn = null;
            // Ancestors of other types are skipped by climbing. The four listed types set
            // relatedTrn directly, without climbing further.
            while (parent != null && relatedTrn == null)
            {
                switch (parent.Type)
                {
                    case "General":
                    case "WorkWith":
                        // General and WorkWith nodes belong to the transaction that is the pattern
                        // instance's parent object.
                        relatedTrn = actionElement.Instance.Parent as Artech.Genexus.Common.Objects.Transaction;
                        break;
                    case "ParalelTransaction":
                    case "SubWorkWith":
                        // ParalelTransaction and SubWorkWith nodes name their own transaction
                        // through a reference attribute, which is resolved in the instance's
                        // model.
                        relatedTrn = parent.Attributes.GetPropertyValue<KBObjectReference>("relatedTransactionReference").GetKBObject(actionElement.Instance.Model) as Artech.Genexus.Common.Objects.Transaction;
                        break;
                    default:
                        parent = parent.Parent;
                        break;
                }
            }

            return relatedTrn;
        }
    }

    /// <summary>
    /// Base for the per-screen-size visibility flags. Those flags are shown only for actions that
    /// are never moved to the overflow menu, and only in responsive-web-design instances.
    /// </summary>
    internal abstract class ShownInXResolver : SimpleActionAttributeResolver
    {
        public override string[] GetDependencies()
        {
            return new string[] { "MoveToOverflowMenu" };
        }

        /// <summary>
        /// This public method fulfils IVisibleResolver for the subclasses that declare that
        /// interface.
        /// </summary>
        public bool IsVisible(IPropertyBag properties)
        {
            // webFormDefaults is read from the pattern part's root element, so one setting governs
            // all actions of the instance.
            PatternInstanceElement element = ((properties as Artech.Common.Properties.PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance.PatternPart.RootElement;
            return properties.GetPropertyValue<string>("MoveToOverflowMenu") == "Never" &&
                    element.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design";
        }
    }

    /// <summary>
    /// For non-standard actions the size flags cascade downward: Large defaults to true, Medium
    /// copies showInLarge, Small copies showInMedium, and ExtraSmall copies showInSmall. So setting
    /// showInLarge to false makes the three smaller sizes default to false too.
    /// </summary>
    internal class ActionShowInExtraSmallResolver : ShownInXResolver, Artech.Common.Properties.IVisibleResolver, Artech.Common.Properties.IResolver, Artech.Common.Properties.IDefaultResolver
    {
        public override string[] GetDependencies()
        {
            // Union keeps distinct items, giving "MoveToOverflowMenu", "showInSmall", "name".
            return base.GetDependencies().Union(new string[] { "showInSmall", "name" }).ToArray();
        }

        protected override object GetDefaultValueFromSettings(SettingsActionElement actionSettings, IPropertyBag properties, bool isInGridInterface)
        {
            return actionSettings.ShowInExtraSmall;
        }

        internal override object GetNonStandardDefaultValue(IPropertyBag properties)
        {
            return properties.GetPropertyValue("showInSmall");
        }
    }

    /// <summary>
    /// Keeps the base dependency list with only "MoveToOverflowMenu". Its non-standard default is a
    /// constant, so it reads no other property.
    /// </summary>
    internal class ActionShowInLargeResolver : ShownInXResolver, Artech.Common.Properties.IVisibleResolver, Artech.Common.Properties.IResolver, Artech.Common.Properties.IDefaultResolver
    {
        protected override object GetDefaultValueFromSettings(SettingsActionElement actionSettings, IPropertyBag properties, bool isInGridInterface)
        {
            return actionSettings.ShowInLarge;
        }

        internal override object GetNonStandardDefaultValue(IPropertyBag properties)
        {
            return true;
        }
    }

    internal class ActionShowInMediumResolver : ShownInXResolver, Artech.Common.Properties.IVisibleResolver, Artech.Common.Properties.IResolver, Artech.Common.Properties.IDefaultResolver
    {
        public override string[] GetDependencies()
        {
            return base.GetDependencies().Union(new string[] { "showInLarge", "name" }).ToArray();
        }

        protected override object GetDefaultValueFromSettings(SettingsActionElement actionSettings, IPropertyBag properties, bool isInGridInterface)
        {
            return actionSettings.ShowInMedium;
        }

        internal override object GetNonStandardDefaultValue(IPropertyBag properties)
        {
            return properties.GetPropertyValue("showInLarge");
        }
    }

    internal class ActionShowInSmallResolver : ShownInXResolver, Artech.Common.Properties.IVisibleResolver, Artech.Common.Properties.IResolver, Artech.Common.Properties.IDefaultResolver
    {
        protected override object GetDefaultValueFromSettings(SettingsActionElement actionSettings, IPropertyBag properties, bool isInGridInterface)
        {
            return actionSettings.ShowInSmall;
        }

        public override string[] GetDependencies()
        {
            return base.GetDependencies().Union(new string[]{"showInMedium", "name"}).ToArray();
        }

        internal override object GetNonStandardDefaultValue(IPropertyBag properties)
        {
            return properties.GetPropertyValue("showInMedium");
        }
    }

	/// <summary>
	/// Offers the overflow-menu choices, defaults to "Never", and shows the property only for
	/// actions in the "InGrid" layout.
	/// </summary>
	internal class MoveToOverflowMenuValuesResolver : IValuesResolver, Artech.Common.Properties.IResolver, Artech.Common.Properties.IVisibleResolver, Artech.Common.Properties.IDefaultResolver
	{
		public bool GetDefaultValue(global::Artech.Common.Properties.IPropertyBag properties, out object value)
		{
			value = "Never";
			return true;
		}

		public string[] GetDependencies()
		{
			return new string[] { "layout" };
		}

		/// <summary>
		/// Names and values are the same strings, so both conversions are identity mappings.
		/// </summary>
		public string GetNameFromValue(object value)
		{
			return (string)value;
		}

		public bool GetNonExclusiveValuesSupported()
		{
			return false;
		}

		public object GetValueFromName(string name)
		{
			return name;
		}

		public IEnumerable<ValuesItem> GetValues(global::Artech.Common.Properties.IPropertyBag properties)
		{
			// Each choice uses its string as both the value and the display name.
			return Jalnora.SELDAZO.Common.CommonGenerationHelpers.MoveToOverflowMenuValues.AllValues.Select((v) => new ValuesItem(v, v));
		}

		public bool IsVisible(global::Artech.Common.Properties.IPropertyBag properties)
		{
			return properties.GetPropertyValue<string>("layout") == "InGrid";
		}
	}

	/// <summary>
	/// Lists the layout regions an action can be placed in and defaults to a region name.
	/// </summary>
	internal class ActionLayoutValuesResolver : SimpleActionAttributeResolver, IValuesResolver, Artech.Common.Properties.IResolver, Artech.Common.Properties.IDefaultResolver
	{
		public string GetNameFromValue(object value)
		{
			return (string)value;
		}

		public bool GetNonExclusiveValuesSupported()
		{
			return false;
		}

		public object GetValueFromName(string name)
		{
			return name;
		}

		/// <summary>
		/// This is an iterator, so the layout lookup runs only when the caller enumerates the
		/// values.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(global::Artech.Common.Properties.IPropertyBag properties)
		{
			PatternInstanceElement element = ((properties as Artech.Common.Properties.PropertyManager).Owner as PatternInstanceElementAttributes).Element;
			foreach (string v in GetAvailableRegionsFromLayout(element))
			{
				yield return new ValuesItem(v, v);
			}
		}

		/// <summary>
		/// Returns the action regions of the layout object named by the nearest qualifying element.
		/// If none is found, the list is empty.
		/// </summary>
		private IEnumerable<string> GetAvailableRegionsFromLayout(PatternInstanceElement element)
		{
			var model = element.Instance.Model;
			// The responsive or classic layout reference is chosen once from the root element's
			// webFormDefaults.
			bool isRWD = element.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design";
			KBObjectReference layoutReference = null;
			// The search starts at the element itself, not at its parent.
			while (element != null && layoutReference == null)
			{
				switch (element.Type)
				{
					case "WorkWith":
					case "SubWorkWith":
						if (isRWD)
						{
							// For example, a responsive WorkWith with EditMode "Master Detail"
							// uses MasterDetailResponsiveLayoutObjectReference.
							if (element.Attributes.GetPropertyValue<string>("EditMode") == "Master Detail")
								layoutReference = element.Attributes.GetPropertyValue<KBObjectReference>("MasterDetailResponsiveLayoutObjectReference");
							else
								layoutReference = element.Attributes.GetPropertyValue<KBObjectReference>("ResponsiveLayoutObjectReference");

						}
						else
						{
							if (element.Attributes.GetPropertyValue<string>("EditMode") == "Master Detail")
								layoutReference = element.Attributes.GetPropertyValue<KBObjectReference>("MasterDetailLayoutObjectReference");
							else
								layoutReference = element.Attributes.GetPropertyValue<KBObjectReference>("LayoutObjectReference");
						}
						break;
					case "General":
					case "EntityManager":
					case "ParalelTransaction":
						if (isRWD)
							layoutReference = element.Attributes.GetPropertyValue<KBObjectReference>("ResponsiveLayoutObjectReference");
						else
							layoutReference = element.Attributes.GetPropertyValue<KBObjectReference>("LayoutObjectReference");
						break;
					default:
						element = element.Parent;
						break;
				}
			}

			// Layout objects are fetched through a cache keyed by the reference's entity key
			// within this model.
			if (layoutReference != null)
				return Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(layoutReference.EntityKey, model).AvailableActionsRegions;

			return Enumerable.Empty<string>();
		}

		protected override object GetDefaultValueFromSettings(SettingsActionElement actionSettings, IPropertyBag properties, bool isInGridInterface)
		{
			return actionSettings.Layout;
		}

		internal override object GetNonStandardDefaultValue(IPropertyBag properties)
		{
			var actionElement = ((properties as Artech.Common.Properties.PropertyManager).Owner as PatternInstanceElementAttributes).Element;
			// Action groups default to "Top (Right)"; every other non-standard element defaults to
			// "Bottom".
			if (actionElement.Type == "ActionGroup")
				return "Top (Right)";
			else
				return "Bottom";
		}
	}
	/// <summary>
	/// Takes the title from the model's general settings. Returning false when the setting is null
	/// reports that no default exists.
	/// </summary>
	internal class AdvancedFiltersTitleResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			var settings = Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Get(Artech.Genexus.Common.Resolvers.ResolverHelper.GetModel(properties));

			value = settings.GetPropertyValue<string>("AdvancedFiltersTitle");
			return value != null;
		}
		public string[] GetDependencies()
		{
			// Declares no dependencies; the value depends only on model-wide settings.
			return null;
		}
	}

	/// <summary>
	/// Same scheme as AdvancedFiltersTitleResolver, using the empty-state text setting.
	/// </summary>
	internal class AdvancedFiltersEmptyStateTextResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			var settings = Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Get(Artech.Genexus.Common.Resolvers.ResolverHelper.GetModel(properties));

			value = settings.GetPropertyValue<string>("AdvancedFiltersEmptyStateText");
			return value != null;
		}
		public string[] GetDependencies()
		{
			return null;
		}
	}
}
