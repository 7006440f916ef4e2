/*
 * Defines a designer node that holds a grid's filter settings and turns them into form markup and
 * start-event code. Property values live in the node's property bag. IsVisibleProperty and
 * GetDefaultValue resolve visibility and defaults by property name, and most defaults come from
 * the designer settings. GetWebForm and GetAbstractWebForm build the classic and the responsive
 * layout. Each wraps the filter attributes in a container table and may add a search button wired
 * to the parent grid's search event. The generic filter's default condition is built from its
 * attribute list, which defaults to the parent grid's visible columns.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Design;
using Jalnora.Common.Framework.Commands;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.UDM;
using SELDAZO.Packages.Editors.UI.Design.Properties;
using LanviRa.Resources;
using LanviRa.Utils.Business;
using LanviRa.Utils;
using SELDAZO.Common.Base;
using SELDAZO.Packages.WebPanel.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The three ControlDef entries declare hidden tables and the search button control. Their
	/// names carry the node's InternalName, and GetControlNameFromId("MainFilterResponsiveTable"),
	/// ("FilterContainerTable") and ("SearchButtonControl") look them up when the responsive form
	/// is generated.
	/// </summary>
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDef("FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "FilterContainerTable_{InternalName}", true)]
	[ControlDef("SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "SearchButtonControl_{InternalName}", true)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		/// <summary>
		/// Only "Left" and "Top" are offered. When no value is set, the default comes from the
		/// settings' FilterDescriptionLayout through GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")] 
		public string DescriptionsLayout
		{ 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<string>("DescriptionsLayout"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("DescriptionsLayout", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference SummaryGenerator
		{ 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<KBObjectReference>("SummaryGenerator"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("SummaryGenerator", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string SummaryEmptyStateMessage
		{ 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<string>("SummaryEmptyStateMessage"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("SummaryEmptyStateMessage", value); }
		}
		
		/// <summary>
		/// Visibility is decided by IsVisibleProperty. The property is shown only for
		/// WorkWithWebPanel forms whose layout object supports generic filters.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Generic Filter")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")] 
		public bool IncludeGenericFilter
		{ 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<bool>("IncludeGenericFilter"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("IncludeGenericFilter", value); }
		}

		/// <summary>
		/// NotNull is false, so the list may be unset. The default is built by
		/// GetConditionAttributesDefaultValue from the parent grid's visible columns.
		/// </summary>
		[NodePropertyDefinition(NotNull = false)]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Generic Filter")]
		public AttributeReferenceList GenericFilterConditionAttributes
		{ 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<AttributeReferenceList>("GenericFilterConditionAttributes"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("GenericFilterConditionAttributes", value); }
		}

		/// <summary>
		/// The default text is produced by GetGenericFilterConditionDefaultValue, which reads
		/// GenericFilterConditionAttributes. An empty attribute list therefore yields a null
		/// default.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
		[Category("Generic Filter")]
		public ConditionType GenericFilterCondition
		{ 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<ConditionType>("GenericFilterCondition"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("GenericFilterCondition", value); }
		}

		[NodePropertyDefinition]
		[Category("Generic Filter")]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public string GenericFilterInviteMessage
		{ 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<string>("GenericFilterInviteMessage"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("GenericFilterInviteMessage", value); }
		}

		/// <summary>
		/// Unlike the other generic filter properties, this one has no default resolver and is
		/// absent from GetDefaultValue. Its default of true comes only from the DefaultValue
		/// attribute.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[Category("Generic Filter")]
		[DefaultValue(true)]
		public bool GenericFilterSaveState
		{ 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<bool>("GenericFilterSaveState"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("GenericFilterSaveState", value); }
		}
	
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{ 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Property names not listed here throw WebPanelDesignerException, naming the property
			// and the node path. Any new property given a visible resolver must therefore be added
			// to this switch.
			switch(propertyName)
			{
				case "IncludeGenericFilter":
					return this.LayoutSupportsGenericFilters();
				case "ResponsiveSizes":
					// The as-cast assumes the form's root element is a WebFormNode.
					return (this.GetFormDesignerPart().RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWithWebPanel;
				case "GenericFilterCondition":
				case "GenericFilterConditionAttributes":
				case "GenericFilterInviteMessage":
				case "GenericFilterSaveState":
					// The four detail properties need both a supporting layout and
					// IncludeGenericFilter set to true. When the layout has no generic filter
					// support, they stay hidden even if the flag is true.
					if(this.LayoutSupportsGenericFilters())
					{
						return this.IncludeGenericFilter;
					}
					else
					{
						return false;
					}
			}
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName,this.Path));
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Every case except ResponsiveSizes reports success. Unknown names throw, just as in
			// IsVisibleProperty.
			switch (propertyName)
			{
				case "IncludeGenericFilter":
					value = this.GetFormDesignerPart().GetSettingsProperties<WebPanelDesignerSettings>().IncludeGenericFilter;
					return true;

				case "GenericFilterCondition":
					value = this.GetGenericFilterConditionDefaultValue();
					return true;
                
				case "GenericFilterInviteMessage":
					value = this.GetFormDesignerPart().GetSettingsProperties<WebPanelDesignerSettings>().GenericFilterInviteMessage;
					return true;

				case "DescriptionsLayout":
					value = this.GetFormDesignerPart().GetSettingsProperties<WebPanelDesignerSettings>().FilterDescriptionLayout;
					return true;

				case "SummaryGenerator":
					value = this.GetFormDesignerPart().GetSettingsProperties<WebPanelDesignerSettings>().DefaultSummaryGenerator;
					return true;

				case "SummaryEmptyStateMessage":
					value = this.GetFormDesignerPart().GetSettingsProperties<WebPanelDesignerSettings>().SummaryEmptyStateMessage;
					return true;

				case "GenericFilterConditionAttributes":
					value = this.GetConditionAttributesDefaultValue();
					return true;

				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					// The helper may return null. Returning false then tells the caller that no
					// default exists, rather than offering a null value.
					return value != null;
			}
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}
        
		/// <summary>
		/// Returns an empty list when the parent is not a grid. Otherwise it collects the grid's
		/// visible attributes and then its visible attribute-based variables, in grid order, and
		/// leaves out duplicates.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList attList = new AttributeReferenceList();
			if (this.Parent is BaseGridNode grid)
			{
				foreach (IGridAttributeNode att in grid.GridAttributes.Where(att => att.Visible))
				{
					Attribute gridAtt = att.Attribute.GetKBObject(this.GetFormDesignerPart().Model) as Attribute;
					// Formula attributes and all four blob kinds are skipped, since they cannot
					// take part in a text search condition.
					if (gridAtt.GetPropertyValue<bool>("idATTISFORMULA") || gridAtt.Type == eDBType.GX_BLOB || gridAtt.Type == eDBType.GX_BLOB_BITMAP
														 || gridAtt.Type == eDBType.GX_BLOB_VIDEO || gridAtt.Type == eDBType.GX_BLOB_WAV)
					{
						continue;
					}
					 
					// Duplicates are detected by entity key. An attribute shown twice in the grid
					// is added only once, at its first position.
					if (attList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != att.Attribute.EntityKey))
					{
						attList.ReferencedAttributes.Add(att.Attribute);
					}
				}


				// Variables count only when they are visible and ShouldLoadFromAttribute is true.
				// Their underlying attribute is resolved through BasedOn.
				foreach (IGridVariableNode v in grid.GridVariables.Where(v => v.ShouldLoadFromAttribute() && v.Visible))
				{
					Attribute gridAtt = v.BasedOn.GetTypedObject(this.GetFormDesignerPart().Model) as Attribute;
	
					// Same exclusions as for grid attributes, plus LONGVARCHAR, which applies only
					// to variables.
					if (gridAtt.GetPropertyValue<bool>("idATTISFORMULA") || gridAtt.Type == eDBType.GX_BLOB || gridAtt.Type == eDBType.GX_BLOB_BITMAP
														 || gridAtt.Type == eDBType.GX_BLOB_VIDEO || gridAtt.Type == eDBType.GX_BLOB_WAV
															 || gridAtt.Type == eDBType.LONGVARCHAR)
					{
						continue;
					}
					
					// The key checked is v.BasedOn.ObjKey. A variable based on an attribute
					// already taken from the grid's attribute list is not added again. New entries
					// are built as references from the resolved attribute.
					if (attList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != v.BasedOn.ObjKey))
					{
						attList.ReferencedAttributes.Add(new KBObjectReference(gridAtt));
					}
				}
			}
			return attList;
		}
		
		/// <summary>
		/// Builds one clause per attribute, joins them with "or", and guards the whole with a "when
		/// not ... IsEmpty()" clause. Returns null when no attributes are selected.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetGenericFilterConditionDefaultValue()
		{
			KBModel model = (KBModel) this.FormDesignerPart.Model;

			if (this.GenericFilterConditionAttributes.ReferencedAttributes.Count > 0)
			{
				// The parameter is the parent grid's variable registered under "GenericFilter".
				// Every clause refers to it with a leading "&".
				string paramName = this.GetGenericFilterVariableName();
				List<string> assignments = new List<string>();
				
				foreach (KBObjectReference attRef in this.GenericFilterConditionAttributes.ReferencedAttributes)
				{
					Attribute att = (Attribute)attRef.GetKBObject(model);

					// For an enumerated domain D with value A described "Active", the clause is
					// (Att = D.A and strsearch("active", &V.ToLower()) <> 0). The description is
					// lowercased at generation time and the input at run time, so matching ignores
					// case. Each enumerated value adds its own clause.
					if (att.DomainBasedOn != null && att.DomainBasedOn.IsEnumerated)
					{
						foreach(EnumValue enumVal in att.DomainBasedOn.GetPropertyValue<EnumValues>("IDEnumDefinedValues").Values)
						{
							assignments.Add("(" + att.Name + " = " + att.DomainBasedOn.Name + "." + enumVal.Name + 
							                  " and strsearch(\"" + enumVal.Description.ToLowerInvariant() + "\", &" + paramName + ".ToLower()) <> 0)");
						}						
					}
					else if (att.Type.IsStringDataType())
					{
						assignments.Add(att.Name + " like \"%\" + &" + paramName + " + \"%\"");
					}
					else //NUMERIC, TIME AND DATE
					{
						// Types that are neither enumerated nor strings are matched through their
						// ToString() text, so the search still uses a substring pattern.
						assignments.Add(att.Name + ".ToString() like \"%\" + &" + paramName + " + \"%\"");
					}
				}
				
				// With parameter V, a string attribute Name and a numeric attribute Amount, the
				// result is: Name like "%" + &V + "%" or Amount.ToString() like "%" + &V + "%"
				// when not &V.IsEmpty(). An empty search value therefore leaves the condition
				// inactive.
				return string.Join(" or " , assignments.ToArray()) + " when not &" + paramName + ".IsEmpty()" ;
			}

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[][] GetRowsCells ()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		
		/// <summary>
		/// Emits an outer section with a header section holding the title text block. After it
		/// comes a section with the FilterContainerTable, whose first cell holds the filter
		/// attributes. eventName is the event wired to the search button. An empty value is passed
		/// when the parent grid does not generate a grid search.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GenerateFiltersWebForm(string eventName, ref StringBuilder sb, WebFormPart webFormPart)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection("Section_FiltersHeader"));
			sb.Append(WebForm.TextBlock(string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			sb.Append(WebForm.BeginTable("", "FilterContainerTable"));
			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart, "Table_NoSkipFilters" ); 		

			if (ShouldGenerateSearchButton())
			{
				string searchButton = GenerateSearchButtonWebForm(eventName, settings);

				// Layout "Right" puts the button in a new cell of the same row. Any other value
				// closes the row and opens a second row for it. In both cases the closing
				// "</TD></TR>" at the end closes whatever cell and row are open.
				if (settings.SearchButtonLayout == "Right")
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
			sb.Append(WebForm.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]		
		private static string GenerateSearchButtonWebForm(object eventName, object settings)
		{
			// A text button is always built first. It is replaced by an image when the settings
			// define a search button image, and both variants carry the same event and class.
			string searchButton = WebForm.Button("", ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).Search, (string)eventName);

			if (((WebPanelDesignerSettings)settings).SearchButtonImage != null)
			{
				Dictionary<string, object> attributes = new Dictionary<string, object>();
				// The alt attribute is set only for a non-empty tooltip, but the tooltip itself is
				// always passed to the image.
				if (!String.IsNullOrEmpty(((WebPanelDesignerSettings)settings).SearchButtonTooltip))
				{
					attributes.Add("alt", ((WebPanelDesignerSettings)settings).SearchButtonTooltip);
				}
				searchButton = WebForm.Image("", ((WebPanelDesignerSettings)settings).SearchButtonClass.ToString(), ((WebPanelDesignerSettings)settings).SearchButtonImage.ToString(), (string)eventName, ((WebPanelDesignerSettings)settings).SearchButtonTooltip, attributes);
			}

			return searchButton;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			BaseGridNode grid = this.Parent as BaseGridNode;

			// Without a parent grid, or when that grid does not generate a grid search, the search
			// button gets no event.
			if (grid == null || !grid.ShouldGenerateGridSearch())
			{
				this.GenerateFiltersWebForm(string.Empty, ref sb, webFormPart);
			}
			else
			{
				this.GenerateFiltersWebForm(grid.GetEventNameFromId("GridSearch"), ref sb, webFormPart);
			}
			return sb.ToString();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetHiddenWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
			// Only direct VariableNode children are rendered here. The start-event and visibility
			// helpers below instead use the ".//Variable" selector.
			foreach(VariableNode variable in this.Children.OfType<VariableNode>())
			{
				sb.Append(variable.GetHiddenWebForm());
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			WebFormNode parentWebForm = this.FormDesignerPart.RootElement as WebFormNode;
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			// The outer responsive table takes its sizes from the settings'
			// SearchButtonResponsiveSizes. The container table inside it uses this node's
			// ResponsiveSizes property.
			sb.Append(WebLayoutHelper.BeginResponsiveTable(settings.SearchButtonResponsiveSizes, (string)this.GetControlNameFromId("MainFilterResponsiveTable"), "FilterContainerTable"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			string containerName = (string)this.GetControlNameFromId("FilterContainerTable");
			// Registers the container table by name on the root form's NonDeletableTables list.
			parentWebForm.NonDeletableTables.Add(containerName);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(containerName, this.ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(WebLayoutHelper.EndTableCell());

			if (ShouldGenerateSearchButton())
			{
				string searchButtonAbstractForm = GenerateSearchButtonAbstractForm(settings);

				// Mirrors the classic layout. "Right" keeps the button in the same row, and any
				// other value ends the row and starts a new one. The final EndTableRow closes
				// whichever row is open.
				if (settings.SearchButtonLayout != "Right")
				{
					sb.Append(WebLayoutHelper.EndTableRow());
					sb.Append(WebLayoutHelper.BeginTableRow());
				}
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(searchButtonAbstractForm);
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());

			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateSearchButtonAbstractForm(WebPanelDesignerSettings settings)
		{
			// The search event comes from the parent grid. Without a parent grid the event name
			// is empty.
			string searchButtonEventName = (this.Parent as BaseGridNode)?.GetEventNameFromId("GridSearch") ?? string.Empty;
			string searchButtonAbstractForm = null;

			// The image variant carries its event through an "eventGX" attribute, and it always
			// sets "title", even when the tooltip is null or empty. The button variant passes the
			// event directly and uses the settings' Search text as its caption.
			if (settings.SearchButtonImage != null)
			{
				Dictionary<string, object> attributes = new Dictionary<string, object>();
				attributes.Add("eventGX", searchButtonEventName);
				attributes.Add("title", settings.SearchButtonTooltip);

				if (!String.IsNullOrEmpty(settings.SearchButtonTooltip))
				{
					attributes.Add("alt", settings.SearchButtonTooltip);
				}

				searchButtonAbstractForm = WebLayoutHelper.Image((string)this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), attributes);
			}
			else
			{
				searchButtonAbstractForm = WebLayoutHelper.Button((string)this.GetControlNameFromId("SearchButtonControl"), settings.SearchButtonClass.ToString(), settings.Search, searchButtonEventName);
			}

			return searchButtonAbstractForm;
		}

		/// <summary>
		/// Advanced filter code is appended first, then each variable's filter initialization in
		/// selection order. The caller places this text before grid state is loaded.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode(StringBuilder sbStart)
		{
			AdvancedFilters advFilter = this.GetChildByType<AdvancedFilters>();
			
			if (advFilter != null)
			{
				advFilter.AppendBeforeLoadGridStateInitializationCode(sbStart);
			}
			
			foreach (VariableNode v in this.SelectElements(".//Variable"))
			{
				v.AppendFilterInitializationCode(sbStart);
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendStartEventAfterLoadStateInitializationCode(StringBuilder sbStart)
		{
			AdvancedFilters advFilter = this.GetChildByType<AdvancedFilters>();

			// GetParent is called without a null check, so this method expects the node to sit
			// under a grid.
			bool grdPreventAutomaticRefresh = this.GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();
			
			if (advFilter != null)
			{
				advFilter.AppendAfterLoadGridStateInitializationCode(sbStart);
			}
			
			// Each variable adds its multiple-filter start code. When the grid generates
			// previous-value filters, it also adds a previous-value assignment right after.
			foreach (VariableNode v in this.SelectElements(".//Variable"))
			{
				v.AppendMultipleFiltersStartCode(sbStart);
				
				if (grdPreventAutomaticRefresh)
				{
					v.AppendPreviousValueFilterAssignment(sbStart);
				}
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldGenerateSearchButton()
		{
			// The button is left out only when the settings hide it and the root form has
			// automatic refresh. If either condition is false, the button is generated.
			return !this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().HideSearchButton || !(this.GetFormDesignerPart().RootElement as WebFormNode).HasAutomaticRefresh();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetGenericFilterVariableName()
		{
			BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
			// With no parent grid there is no generic filter variable, and null is returned.
			if (parentGrid == null)
			{
				return null;
			}
			return parentGrid.GetVariableNameFromId("GenericFilter");
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool LayoutSupportsGenericFilters()
		{
			WebFormNode webForm = this.GetFormDesignerPart().RootElement as WebFormNode;
			// Both the generator kind and the layout object's SupportsGenericFilters flag must
			// hold.
			return webForm.WebFormGenerator == WebFormGenerators_Enum.WorkWithWebPanel && webForm.GetLayoutObject().SupportsGenericFilters;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool ShouldIncludeGenericFilter()
		{					
			return this.IncludeGenericFilter && this.LayoutSupportsGenericFilters();
		}

		/// <summary>
		/// Combines the generic filter check with visible detailed filters. Both give Combined,
		/// only the generic filter gives OnlyGeneric, only detailed filters give OnlyDetailed, and
		/// neither gives NoFilters.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public FilterLayoutEnum GetFiltersLayout()
		{
			if (this.ShouldIncludeGenericFilter() && this.HasVisibleDetailedFilters())
			{
				return FilterLayoutEnum.Combined;
			}
			else if (this.ShouldIncludeGenericFilter())
			{
				return FilterLayoutEnum.OnlyGeneric;
			}
			else if (this.HasVisibleDetailedFilters())
			{
				return FilterLayoutEnum.OnlyDetailed;
			}
			
			return FilterLayoutEnum.NoFilters;
		}	

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool HasVisibleDetailedFilters()
		{
			// Selected elements that are not VariableNode instances are ignored. A single visible
			// variable is enough to count as having detailed filters.
			return this.SelectElements(".//Variable").Any(v => v as VariableNode != null && ((VariableNode)v).Visible);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId() { return 20000; }
	}
}
