/*
 * Models a filters section that sits under a grid node in a web panel designer, and turns its
 * child filter variables into web form markup and Start event code. Property getters and setters
 * go through the node's property bag. Defaults not stored there come from GetDefaultValue, which
 * mostly reads the designer settings, and visibility rules come from IsVisibleProperty. GetWebForm
 * or GetAbstractWebForm produces the form, depending on the generator in use, and both share
 * ShouldGenerateSearchButton to decide on the button. A generic free-text filter is available only
 * when the layout object supports it, and its default condition text is built from the grid's
 * visible string and numeric columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The three ControlDef entries declare tables and a search control whose runtime names embed
	/// the node's internal name; GetControlNameFromId resolves these ids to names in the abstract
	/// form. The node assumes its Parent is a BaseGridNode: several methods cast Parent directly.
	/// </summary>
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible=false)]

	[ControlDef("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.AlwaysOn, "FilterContainerTable_{InternalName}", true)]
    [ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.AlwaysOn, "MainFilterResponsiveTable_{InternalName}", true)]
    [ControlDef("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.AlwaysOn, "SearchButtonControl_{InternalName}", true)]
    public class FiltersNode: BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		/// <summary>
		/// Restricted to the values Left and Top. When unset, GetDefaultValue supplies
		/// FilterDescriptionLayout from the designer settings.
		/// </summary>
		[NodePropertyDefinition(Values = "{Left;Top}")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string DescriptionsLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<string>("DescriptionsLayout");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("DescriptionsLayout", value);
			}
		}

        /// <summary>
        /// May reference a Procedure or nothing; an unset value falls back to
        /// DefaultSummaryGenerator in the designer settings.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("")]
        [KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
        public KBObjectReference SummaryGenerator
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<KBObjectReference>("SummaryGenerator");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("SummaryGenerator", value);
            }
        }

        /// <summary>
        /// An unset value falls back to the SummaryEmptyStateMessage in the designer settings.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string SummaryEmptyStateMessage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<string>("SummaryEmptyStateMessage");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("SummaryEmptyStateMessage", value);
            }
        }

        /// <summary>
        /// Stored or defaulted from settings, but generation honours it only through
        /// ShouldIncludeGenericFilter, which also requires a layout that supports generic filters.
        /// </summary>
        [Category("Generic Filter")]	
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("")]
        public bool IncludeGenericFilter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<bool>("IncludeGenericFilter");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("IncludeGenericFilter", value);
			}
        }

        /// <summary>
        /// When unset, GetConditionAttributesDefaultValue derives the list from the parent grid's
        /// visible columns, and the list is empty if the parent is not a grid.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Generic Filter")]
        [NodePropertyDefinition(NotNull = false)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        public AttributeReferenceList GenericFilterConditionAttributes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("GenericFilterConditionAttributes", value);
            }
        }

        /// <summary>
        /// The default is condition text built by GetGenericFilterConditionDefaultValue from
        /// GenericFilterConditionAttributes, which is named as the property this default depends
        /// on.
        /// </summary>
        [Category("Generic Filter")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
        public ConditionType GenericFilterCondition
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<ConditionType>("GenericFilterCondition");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("GenericFilterCondition", value);
            }
        }

        
        /// <summary>
        /// An unset value falls back to GenericFilterInviteMessage in the designer settings.
        /// </summary>
        [Category("Generic Filter")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public string GenericFilterInviteMessage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<string>("GenericFilterInviteMessage");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("GenericFilterInviteMessage", value);
            }
        }

        /// <summary>
        /// Has a fixed DefaultValue of true, so GetDefaultValue has no case for it.
        /// </summary>
        [Category("Generic Filter")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
        [DefaultValue(true)]
        public bool GenericFilterSaveState
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<bool>("GenericFilterSaveState");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("GenericFilterSaveState", value);
            }
        }
		
        /// <summary>
        /// Shown only when the form uses the GeneralLayout generator; its default comes from the
        /// shared responsive-sizes helper.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("ResponsiveSizes", value);
			}
		}
    
		/// <summary>
		/// Answers visibility for the property names this node handles. The four generic-filter
		/// detail properties need both layout support and IncludeGenericFilter to be true.
		/// IncludeGenericFilter itself needs only layout support, and ResponsiveSizes needs the
		/// GeneralLayout generator. Any other name throws, so a new property with a visible
		/// resolver must be added here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if(propertyName == "GenericFilterConditionAttributes" || propertyName == "GenericFilterInviteMessage" ||
                propertyName == "GenericFilterCondition" || propertyName == "GenericFilterSaveState")
            {
                return LayoutSupportsGenericFilters() && IncludeGenericFilter;
            }
            else if(propertyName == "ResponsiveSizes")
            {
                // Assumes the form root is a WebFormNode; a different root makes wfNode null and
                // the next line throws.
                WebFormNode wfNode = FormDesignerPart.RootElement as WebFormNode;

                return (wfNode.WebFormGenerator == WebFormGenerators_Enum.GeneralLayout);
            }
            else if (propertyName == "IncludeGenericFilter")
			{
                return LayoutSupportsGenericFilters();
            }

			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Supplies the default for each property whose resolver routes here. Returning true means
		/// value holds the default. Only ResponsiveSizes can return false, when its helper yields
		/// null. An unknown name throws a designer exception rather than returning false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
            switch (propertyName)
			{
				case "DescriptionsLayout":
				{
					// The FormDesignerPart is cast to WebPanelDesignerPart to read the settings;
					// the same cast repeats in every settings-based case.
					value = (FormDesignerPart as WebPanelDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().FilterDescriptionLayout;
					return true;
				}
                case "SummaryGenerator":
                {
                    value = (FormDesignerPart as WebPanelDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().DefaultSummaryGenerator;
                    return true;
                }
                case "SummaryEmptyStateMessage":
                {
                    value = (FormDesignerPart as WebPanelDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().SummaryEmptyStateMessage;
                    return true;
                }
                case "IncludeGenericFilter":
                {
                    WebPanelDesignerSettings settings = (FormDesignerPart as WebPanelDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

                    value = settings.IncludeGenericFilter;

                    return true;
                }
                case "GenericFilterConditionAttributes" :
                {
                    value = GetConditionAttributesDefaultValue();

                    return true;
                }
                case "GenericFilterCondition":
                {
                    value = this.GetGenericFilterConditionDefaultValue();
                    
                    return true;
                }
                case "GenericFilterInviteMessage":
                {
                    WebPanelDesignerSettings settings = (FormDesignerPart as WebPanelDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

                    value = settings.GenericFilterInviteMessage;

                    return true;
                }
                case "ResponsiveSizes":
				{
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    return value != null;
                }
            }

			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

        /// <summary>
        /// Builds the default list of attributes the generic filter searches. Grid attributes are
        /// kept when visible, not formulas, of type character, varchar, long varchar or numeric,
        /// and not already in the list. Grid variables are kept when visible, loaded from an
        /// attribute, not formulas, and of a text type only. Example: visible columns Name
        /// (varchar), Price (numeric) and Date give Name and Price. A variable based on Name is
        /// then skipped as a duplicate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private AttributeReferenceList GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList refs = new AttributeReferenceList();

            // Without a grid parent there are no columns to draw from, and an empty list is
            // returned.
            if (Parent is BaseGridNode)
            {
                BaseGridNode gridNode = Parent as BaseGridNode;
                KBModel model = FormDesignerPart.Model as KBModel;

                foreach (IGridAttributeNode gridAtt in gridNode.GridAttributes.Where(a => a.Visible))
                {
                    Jalnora.Genexus.Common.Objects.Attribute att = gridAtt.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;

                    if (att.GetPropertyValue<bool>("idATTISFORMULA"))
                        continue;
                    else if (att.Type != eDBType.CHARACTER && att.Type != eDBType.VARCHAR &&
                             att.Type != eDBType.LONGVARCHAR && att.Type != eDBType.NUMERIC)
                    {
                        continue;
                    }
                    // The All check fails as soon as any listed reference has the same entity key,
                    // so duplicates are skipped.
                    if (!refs.ReferencedAttributes.All(
                        refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                    {
                        continue;
                    }

                    refs.ReferencedAttributes.Add(gridAtt.Attribute);
                }

                // Variables contribute the attribute they are based on, compared by its object key
                // against the references already listed.
                foreach (IGridVariableNode v in gridNode.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible))
                {
                    Jalnora.Genexus.Common.Objects.Attribute att = v.BasedOn.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Attribute;

                    if (att.GetPropertyValue<bool>("idATTISFORMULA"))
                        continue;
                    else if (att.Type != eDBType.CHARACTER && att.Type != eDBType.VARCHAR && att.Type != eDBType.LONGVARCHAR)
                    {
                        continue;
                    }
                    if (!refs.ReferencedAttributes.All(
                        refAtt => refAtt.EntityKey != v.BasedOn.ObjKey))
                    {
                        continue;
                    }

                    // A new reference is built from the resolved attribute because the variable
                    // carries only its BasedOn type.
                    refs.ReferencedAttributes.Add(new KBObjectReference(att));
                }
            }

			return refs;
        }

        /// <summary>
        /// Builds the default generic filter condition as one text expression: clauses joined by
        /// or, guarded so the filter applies only when the search variable is not empty. Example
        /// with variable name S, varchar Name and numeric Qty: Name like "%" + &amp;S + "%" or
        /// Qty.ToString() like "%" + &amp;S + "%" when not &amp;S.IsEmpty(). Returns null when no
        /// attributes are selected.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetGenericFilterConditionDefaultValue() 
        {
            KBModel model;
            string variableName;
            List<string> conditionList;

            if (GenericFilterConditionAttributes.ReferencedAttributes.Count > 0)
            {
				Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formPart = FormDesignerPart as Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart;
                model = formPart.Model as KBModel;
                variableName = GetGenericFilterVariableName();
                conditionList = new List<string>();

                foreach (Jalnora.Architecture.Common.Objects.KBObjectReference gridAttRef in GenericFilterConditionAttributes.ReferencedAttributes)
                {
                    Jalnora.Genexus.Common.Objects.Attribute att = gridAttRef.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;

                    // For an enumerated domain, one clause is added per enum value. Each clause
                    // matches the attribute to that value and searches the lowercased value
                    // description for the lowercased search text, so users can type a description
                    // rather than a code. Such attributes then skip the like clauses.
                    if (att.DomainBasedOn != null && att.DomainBasedOn.IsEnumerated)
                    {
                        foreach (EnumValue enumVal in att.DomainBasedOn.GetPropertyValue<EnumValues>("IDEnumDefinedValues").Values)
                        {
                            conditionList.Add(
                                "(" + att.Name + " = " + att.DomainBasedOn.Name + "." + enumVal.Name + " and strsearch(\"" +
                                enumVal.Description.ToLowerInvariant() + "\", &" + variableName + ".ToLower()) <> 0)");
                        }
                        continue;
                    }
                    // String-typed attributes are matched with like directly; every other type is
                    // converted with ToString first so the like pattern can apply.
                    if (Helpers.IsStringDataType(att.Type))
                    {
                        conditionList.Add(att.Name + " like \"%\" + &" + variableName + " + \"%\"");
                    }
                    else
                    {
                        conditionList.Add(att.Name + ".ToString() like \"%\" + &" + variableName + " + \"%\"");
                    }
                } 

                // Example with two clauses A and B and variable S: A or B when not &S.IsEmpty().
                return string.Join(" or ", conditionList.ToArray()) + " when not &" + variableName + ".IsEmpty()";
            }
            else
            {
                return null;
            }
        }

		/// <summary>
		/// Delegates to the shared helper that lays out this node's children as rows of cells.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Writes the classic web form. It builds an outer section, then a header section holding
		/// the filters title text block, then a section with FilterContainerTable. That table's
		/// first cell holds the filter attributes, generated with the Table_NoSkipFilters class.
		/// Sections and table are closed in reverse order of opening, so any change must keep the
		/// pairs balanced.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings = (FormDesignerPart as WebPanelDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "FilterContainerTable"));
			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters");

			// With the Right layout the button gets a second cell in the same row. Otherwise the
			// row is closed and a new row is opened for the button. In both cases the closing tags
			// written below end whichever cell is open.
			if(ShouldGenerateSearchButton())
			{
				string searchButton = GenerateSearchButtonWebForm(eventName, settings);

				if(settings.SearchButtonLayout == "Right")
				{
					sb.Append("</TD><TD class=\"SearchButtonCell\">");
				}
				else
				{
					sb.Append("</TD></TR>");
					sb.Append("<TR><TD class=\"SearchButtonCell\">");
				}

                sb.Append(searchButton);
			}

			sb.Append("</TD></TR>");
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
        }

		/// <summary>
		/// Chooses an image control when the settings define a search button image, and a plain
		/// button labelled with the Search text otherwise. An alt attribute is added only for a
		/// non-empty tooltip. The eventName passed in may be empty, which GetWebForm uses when grid
		/// search is not generated.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			string button;
			if(((WebPanelDesignerSettings)settings).SearchButtonImage != null)
			{
				Dictionary<string, object> attributes = new Dictionary<string, object>();

				if(!string.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
				{
					attributes.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
				}

				button = Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Empty,((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(), (string)eventName, ((WebPanelDesignerSettings)settings).SearchButtonTooltip, attributes);
			}
			else
			{
				button = Jalnora.Genexus.Common.Helpers.WebForm.Button(string.Empty,((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).Search, (string)eventName);
			}
			return button;
		}

		/// <summary>
		/// Entry point for the classic generator. The search button is wired to the grid's
		/// GridSearch event only when the parent grid generates grid search; otherwise an empty
		/// event name is passed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
            if (((BaseGridNode)Parent).ShouldGenerateGridSearch())
            {
                GenerateFiltersWebForm(((BaseGridNode)Parent).GetEventNameFromId("GridSearch"), ref sb, webFormPart);
            }
            else
            {
                GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
            }
			return sb.ToString(); 
		}
       
		/// <summary>
		/// Produces a section holding only the hidden form content of the direct VariableNode
		/// children, used where filters are present but not shown.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetHiddenWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb;

			sb = new StringBuilder();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			// Only children that are variable nodes add hidden form content; other children are
			// skipped.
			foreach(object child in Children)
			{
				VariableNode v = child as VariableNode;
				if (v == null)
					continue;
				sb.Append(v.GetHiddenWebForm());
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			return sb.ToString();
		}

		/// <summary>
		/// Entry point for the responsive generator. The outer responsive table uses the settings'
		/// SearchButtonResponsiveSizes. The filter attributes go into FilterContainerTable, sized
		/// by this node's ResponsiveSizes. Row and cell begin and end calls must stay paired, as in
		/// the classic form.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings = (FormDesignerPart as WebPanelDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

            WebFormNode wfNode = FormDesignerPart.RootElement as WebFormNode;

			StringBuilder sb = new StringBuilder();
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

            string controlName = GetControlNameFromId("FilterContainerTable");

            // Registers the filter container table with the form root as non-deletable before its
            // content is generated.
            wfNode.NonDeletableTables.Add(controlName);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

			// Right puts the button in an extra cell of the same row; any other layout ends the
			// row and starts a new one. The closing EndTableRow below ends whichever row is open.
			if(ShouldGenerateSearchButton())
			{
				string searchButton = GenerateSearchButtonAbstractForm(settings);

				if(settings.SearchButtonLayout == "Right")
				{
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                }
                else
				{
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				}
				sb.Append(searchButton);
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());

			return sb.ToString();
		}

        /// <summary>
        /// Builds the responsive search control. Unlike the classic path, it always uses the grid's
        /// GridSearch event name. For an image it sets eventGX and title, even when the tooltip is
        /// empty, and adds alt only when the tooltip is non-empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
        {
            string button;
            string eventName = ((BaseGridNode)Parent).GetEventNameFromId("GridSearch");

            if (settings.SearchButtonImage != null)
            {
                Dictionary<string, object> attributes = new Dictionary<string, object>();
                attributes.Add("eventGX", eventName);
                attributes.Add("title", settings.SearchButtonTooltip);
                if (!string.IsNullOrEmpty(settings.SearchButtonTooltip))
                {
                    attributes.Add("alt", settings.SearchButtonTooltip);
                }
                button = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(),
                    settings.SearchButtonImage.ToString(), attributes);
            }
            else
            {
                button = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, eventName);
            }

            return button;
        }

        /// <summary>
        /// Appends Start event code that must run before the saved grid state is loaded. Advanced
        /// filter code goes first, when such a child exists, then each Variable element's filter
        /// initialization in selection order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
        {
            AdvancedFilters advancedFiltersNode = base.GetChildByType<AdvancedFilters>();
            if (advancedFiltersNode != null)
            {
                advancedFiltersNode.AppendBeforeLoadGridStateInitializationCode(sbStart);
            }
            foreach (VariableNode variableNode in this.SelectElements(".//Variable"))
            {
                variableNode.AppendFilterInitializationCode(sbStart);
            }
        }

        /// <summary>
        /// Appends Start event code that runs after the saved grid state is loaded. Advanced
        /// filters come first, then per variable the multiple-filter start code. When the grid asks
        /// for previous-value filters, each variable also gets its previous-value assignment right
        /// after its own start code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
        {
            AdvancedFilters advancedFiltersNode = base.GetChildByType<AdvancedFilters>();
            if (advancedFiltersNode != null)
            {
                advancedFiltersNode.AppendAfterLoadGridStateInitializationCode(sbStart);
            }
            bool shouldGeneratePreviousValueFilters = base.GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();
            foreach (VariableNode variableNode in this.SelectElements(".//Variable"))
            {
                variableNode.AppendMultipleFiltersStartCode(sbStart);
                if (shouldGeneratePreviousValueFilters)
                {
                    variableNode.AppendPreviousValueFilterAssignment(sbStart);
                }
            }
        }

        /// <summary>
        /// The button is omitted only when the settings hide it and the form also refreshes
        /// automatically. For example, HideSearchButton true with automatic refresh gives false,
        /// while HideSearchButton true without automatic refresh still gives true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ShouldGenerateSearchButton()
        {
            WebPanelDesignerSettings settings = (FormDesignerPart as WebPanelDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

           WebFormNode wfNode = FormDesignerPart.RootElement as WebFormNode;

            return settings.HideSearchButton == false || wfNode.HasAutomaticRefresh() == false;
        }

        /// <summary>
        /// Returns null when no grid ancestor exists; otherwise returns the grid's variable name
        /// for its GenericFilter id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetGenericFilterVariableName()
        {
            BaseGridNode grid = GetParent<BaseGridNode>();

            if(grid == null)
            {
                return null;
            }

            return grid.GetVariableNameFromId("GenericFilter"); ;
        }

        /// <summary>
        /// Generic filters depend on the layout object, which is consulted only under the
        /// GeneralLayout generator; every other generator reports no support.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool LayoutSupportsGenericFilters()
        {    
            WebFormNode wfNode = FormDesignerPart.RootElement as WebFormNode;
            
            if (wfNode.WebFormGenerator == WebFormGenerators_Enum.GeneralLayout)
            {
                LayoutObject layout = wfNode.GetLayoutObject();

                return layout.SupportsGenericFilters;
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ShouldIncludeGenericFilter()
        {
            return IncludeGenericFilter && LayoutSupportsGenericFilters();
        }

        /// <summary>
        /// Maps the two flags to a layout. Generic filter and visible variables give Combined,
        /// generic filter only gives OnlyGeneric, and visible variables only give OnlyDetailed.
        /// Neither gives NoFilters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FilterLayoutEnum GetFiltersLayout()
        {
            if (ShouldIncludeGenericFilter())
            {
                if (HasVisibleDetailedFilters())
                {
                    return FilterLayoutEnum.Combined;
                }
                else
                {
                    return FilterLayoutEnum.OnlyGeneric;
                }
            }
            else
            {
                if (HasVisibleDetailedFilters())
                {
                    return FilterLayoutEnum.OnlyDetailed;
                }
                else
                {
                    return FilterLayoutEnum.NoFilters;
                }
            }
        }

        /// <summary>
        /// True when any element returned for .//Variable is a visible VariableNode; hidden
        /// variables alone count as no detailed filters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool HasVisibleDetailedFilters()
        {
            return SelectElements(".//Variable").Any(v => 
                (v as VariableNode).Visible);
        }

		/// <summary>
		/// Returns a fixed help page identifier for this node type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 20000;
		}
    }
}
