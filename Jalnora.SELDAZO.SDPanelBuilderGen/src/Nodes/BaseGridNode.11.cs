/*
 * Builds the generated code, layout markup and variable definitions for a panel grid node, based
 * on how the grid gets its rows. The GridType property decides the data source from the node's
 * settings. The order of precedence is an SDT, then a Data Provider, then grid attributes, then
 * grid variables inferred from attributes, and otherwise no base table. The Load generator,
 * GetVariables, validation and the paging and search queries all branch on that type. Load code is
 * assembled as text in StringBuilders. It combines shared pieces (per-variable initialization,
 * AppendSpecificLoadCode and a call to the LoadRowVars subroutine) with paging counters that match
 * the LoadCount and LoadRow variables declared by GetVariables. Layout is also produced as text,
 * and child FiltersNode, AttributesNode and OrdersNode children are spliced into it when present.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Interactions;
using Artech.Architecture.Common.Collections;
using Artech.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Common.Properties;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Artech.Genexus.Common.Parts;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Cs;
using Artech.Architecture.Common.Events;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.Common.Services;
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The ids in these attributes are the keys later passed to GetVariableNameFromId,
	// GetControlNameFromId and GetEventNameFromId, such as "LoadCount", "Grid" and
	// "SubLoadRowVars". The patterns carry an {InternalName} placeholder, so two grids in one form
	// get distinct names.
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.HasToBeGeneratedAndIsEditable, "ItemSelected_{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.HasToBeGeneratedAndIsEditable, "{InternalName}_SDT", true)]
	[ControlDef("GridSummary", ControlType_Enum.Web, ControlVisibilityType_Enum.HasToBeGeneratedAndIsEditable, "GridSummary_{InternalName}")]
	[MethodDef("SubLoadRowVars", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_LoadRowVars{InternalName}'")]
	[MethodDef("UserDefaultAction", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_GridDefaultAction{InternalName}'")]
	[MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Overridden, "{InternalName}.Load")]
	[ControlDef("GridFilter", ControlType_Enum.Web, ControlVisibilityType_Enum.HasToBeGeneratedAndIsEditable, "GridFilter_{InternalName}")]
	[ControlDef("Grid", ControlType_Enum.Web, ControlVisibilityType_Enum.HasToBeGeneratedAndIsEditable, "{InternalName}")]
	[MethodDef("DefaultAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Overridden, "'E_GridDefaultAction{InternalName}'")]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.HasToBeGeneratedAndIsEditable, "LoadRow_{InternalName}", true)]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.HasToBeGeneratedAndIsEditable, "LoadCount_{InternalName}", true)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.HasToBeGeneratedAndIsEditable, "DP_SDT_ITEM_{InternalName}", true)]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
	{
		// Falls back to the base caption only when InternalName is null or empty.
		public override string InternalCaption	{ get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; } }

		// Adds a single command, the one that changes the grid layout, to the commands this node
		// exposes.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandChangeGridLayout();
		}
		[NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
		[DefaultValue("<default>")]
		public string Page
		{
			get { return GetPropertyValue<string>("Page"); }
			set { SetPropertyValue("Page", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("")]
		public Code AdvancedConditions
		{
			get { return GetPropertyValue<Code>("AdvancedConditions"); }
			set { SetPropertyValue("AdvancedConditions", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public ParseAttributesList DefinedBy
		{
			get { return GetPropertyValue<ParseAttributesList>("DefinedBy"); }
			set { SetPropertyValue("DefinedBy", value); }
		}
		[NodePropertyDefinition]
		[DefaultValue("100%")]
		public string ScrollHeight
		{
			get { return GetPropertyValue<string>("ScrollHeight"); }
			set { SetPropertyValue("ScrollHeight", value); }
		}
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[Category("Data Source")]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Transaction))]
		[Category("Data Source")]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { SetPropertyValue("BaseTrn", value); }
		}
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDT))]
		[Category("SDT")]
		public KBObjectReference GridSDT
		{
			get { return GetPropertyValue<KBObjectReference>("GridSDT"); }
			set { SetPropertyValue("GridSDT", value); }
		}
		public SDT BasedOnSdtObject
		{
			// Yields null when GridSDT is unset, resolving the reference against the model of the
			// form designer part otherwise.
			get { return GridSDT?.GetKBObject((FormDesignerPart as KBObjectPart).Model) as SDT; }
		}
		[NodePropertyDefinition]
		[Category("SDT")]
		public string LevelGridSDT
		{
			get { return GetPropertyValue<string>("LevelGridSDT"); }
			set { SetPropertyValue("LevelGridSDT", value); }
		}
		[NodePropertyDefinition]
		[Category("Grid Summary")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public SummaryLocation_Enum SummaryLocation
		{
			get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
			set { SetPropertyValue("SummaryLocation", value); }
		}
		[NodePropertyDefinition]
		[Category("Refresh timeout")]
		public int Lapse
		{
			get { return GetPropertyValue<int>("Lapse"); }
			set { SetPropertyValue("Lapse", value); }
		}
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// SummaryLocation is only offered once an AttributesNode child exists. BaseTrn is only
			// offered when no Data Provider is set and GridAttributes has entries, which mirrors
			// how GridType would classify such a grid as WithBaseTable.
			if (propertyName == "SummaryLocation")
				return GetChildByType<AttributesNode>() != null;
			if (propertyName == "BaseTrn")
				return DataProvider == null && !GridAttributes.IsEmpty();
			return true;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Only a non-empty FiltersNode in FixedPosition mode wraps the grid in an outer table
			// named after the GridFilter control, with the filters in the first row and the grid
			// in the second. OnDemand filters, or no filters at all, return the bare grid layout.
			FiltersNode searchFilter = GetChildByType<FiltersNode>();
			if (searchFilter != null && !searchFilter.Children.IsEmpty() && searchFilter.VisualizationMode == VisualizationModeEnum.FixedPosition)
			{
				StringBuilder sb = new StringBuilder();

				// Start the GridStructure with the search buttons
				sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter")));

				// Content of the search filters and buttons
				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.BeginTableCell());
                sb.Append(searchFilter.GetLayout(s, layoutRoot));
				sb.Append(SDLayoutHelper.EndTableCell());
				sb.Append(SDLayoutHelper.EndTableRow());
				
				// Concatenate the child Grid control layout. Surround it in
				// a row and a cell
				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(GetGridLayout(s, layoutRoot));
				sb.Append(SDLayoutHelper.EndTableCell());
				sb.Append(SDLayoutHelper.EndTableRow());
				
				// Finally, close the GridStructure
				sb.Append(SDLayoutHelper.EndTable());

				return sb.ToString();
			}

			// No search buttons, just return the layout of the Grid
			return GetGridLayout(s, layoutRoot);
		}
		
		// Returns layout for search button
		internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
		{
			// The search filter is dereferenced without a check, so this must only be called on
			// grids that have a FiltersNode child.
			SDPanelDesignerSettings settings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
			FiltersNode searchFilter = GetChildByType<FiltersNode>();

			return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High)
				+ SDLayoutHelper.Action(searchFilter.GetControlNameFromId("ShowFilters"), searchFilter.GetEventNameFromId("ShowFilters"), 0, 0, string.Empty, true, InvisibleModeEnum.CollapseSpace, true, settings.ShowFiltersActionImage, null, ImagePositionEnum.AboveText, null)
				+ SDLayoutHelper.EndActionBarItem();
		}

		private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// When there is no AttributesNode child, the content layout is returned untouched and
			// never parsed as XML.
			string mainLayout = GetGridContentLayout(s, layoutRoot);

			AttributesNode paging = GetChildByType<AttributesNode>();
			if (paging == null)
				return mainLayout;

			// There's a paging node defined, so we need to insert it in the Grid node def
			XmlDocument doc = new XmlDocument();
			// The content layout must be well-formed XML with a single root, because it is parsed
			// here. "//grid" picks the first grid element at any depth.
			doc.InnerXml = mainLayout;
			XmlNode grid = doc.SelectSingleNode("//grid");

			string pagingLayout = paging.GetLayout(s, layoutRoot);
			// The AttributesNode layout is appended after the existing children of that grid
			// element.
			grid.InnerXml = grid.InnerXml + pagingLayout;

			return doc.InnerXml;
		}

		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string GenerateLoadRowVarsSubroutine()
		{
			return string.Empty;
		}
		/// <summary>
		/// Generates the logic depending on the selected grid type
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer("Load")]
		public string GenerateLoadMethod()
		{
			// Dispatches on GridType, which is recomputed from the current property values on
			// every call. An enum value not listed yields null.
			switch (this.GridType)
			{
				case GridType_Enum.WithBaseTable:
					return GenerateLoadMethodWithBaseTable();
				case GridType_Enum.WithoutBaseTableForEachInfered:
					return GenerateLoadMethodInferredForeach();
				case GridType_Enum.WithoutBaseTable:
					return GenerateLoadMethodNoBaseTable();
				case GridType_Enum.SDTGrid:
					return GenerateLoadMethodSDTGrid();
				case GridType_Enum.DataProviderGrid:
					return GenerateLoadMethodDataProviderGrid();
				default: return null;
			}
		}

		/// <summary>
		/// Method to generate the load method code for a Grid based on a Data Provider
		/// </summary>
		/// <returns></returns>
		private string GenerateLoadMethodDataProviderGrid()
		{
			// The root form supplies the shared start and count paging variables used in the
			// generated conditions below.
			SDForm sdForm = (this.FormDesignerPart as Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart).RootElement as SDForm;
			// Get the Data Provider in the Grid
			Jalnora.Genexus.Common.Objects.DataProvider dataprovider = this.DataProvider.GetKBObject((this.FormDesignerPart as KBObjectPart).Model) as Jalnora.Genexus.Common.Objects.DataProvider;
			// An unresolvable DataProvider reference stops generation with a designer exception
			// instead of emitting a loop over nothing.
			if (dataprovider == null)
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDDataProviderMustBeSpecified);

			StringBuilder sb = new StringBuilder();
			// LoadCount is reset in the generated code before the loop, because it numbers every
			// row, including a summary row.
			sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("LoadCount")));
			// If the Grid defines summary
			if (this.GetChildByType<AttributesNode>() != null && this.SummaryLocation == SummaryLocation_Enum.Top)
			{
				// The top summary row is emitted only on the first page (start = 0). It increments
				// LoadCount, so the data rows after it are numbered from 2.
				sb.AppendLine(string.Format("If &{0} = 0", sdForm.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			// Iterates the Data Provider output through the DataProviderSdtItem variable, passing
			// the arguments built by GenerateParameterOrdering in signature order.
			sb.AppendLine(string.Format("For &{0} in {1}.Udp({2})", this.GetVariableNameFromId("DataProviderSdtItem"), dataprovider.Name, GenerateParameterOrdering(dataprovider)));
			sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
			sb.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("LoadRow")));
			AppendInitializeInGridItemsCode(sb);

			AppendSpecificLoadCode(sb);

			// Generate routine for setting the variables for this Grid
			// This can be empty, since what is important is the execution
			// of the method
			UserMethodGeneratorHelper subRutineMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(subRutineMethodHelper.GetUserSectionStart());
			sb.AppendLine(subRutineMethodHelper.GetUserSectionEnd());

			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			// Without paging parameters, the Data Provider returns every row and the window is
			// applied in the generated code. With start=10 and count=5, only rows whose LoadCount
			// is 11 to 15 reach Load, and count=0 loads all rows. A row the user code marks with
			// LoadRow=False is un-counted, so it does not use up a window slot. With paging
			// parameters the Data Provider already returns only the page, so every item is loaded.
			if (!ParametersHelper.ContainsPagingParameters(dataprovider))
			{
				sb.AppendLine(string.Format("If &{0} = True", this.GetVariableNameFromId("LoadRow")));
				sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", this.GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("start"), sdForm.GetVariableNameFromId("count")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
				sb.AppendLine("Else");
				sb.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			else
			{
				sb.AppendLine("Load");
			}
			
			sb.AppendLine("EndFor");
			if (this.GetChildByType<AttributesNode>() != null)
			{
				// Example without paging parameters: with start=10, count=5 and 12 rows, LoadCount
				// ends at 12, which is less than 15, so the summary row is loaded after the last
				// page.
				if(this.SummaryLocation == SummaryLocation_Enum.Bottom)
				{
					// The bottom summary is added only when fewer rows were loaded than the page
					// window reaches: count with paging parameters, start + count otherwise.
					if (ParametersHelper.ContainsPagingParameters(dataprovider))
						sb.AppendLine(string.Format("If &{0} < &{1}", this.GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("count")));
					else
						sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("start"), sdForm.GetVariableNameFromId("count")));
					sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
					sb.AppendLine("Load");
					sb.AppendLine("EndIf");
				}
			}

			return sb.ToString();
		}

		// Each grid variable contributes its own initialization text. The grid type is passed
		// along so that the text can differ per data source.
		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			GridType_Enum gridtype = this.GridType;
			foreach (IGridVariableNode varNode in this.GridVariables)
			{
				sb.Append(varNode.InitializeGridVariable(gridtype, this));
			}
		}

		private string GenerateParameterOrdering(Jalnora.Genexus.Common.Objects.DataProvider dataprovider)
		{
			SDForm sdForm = (SDForm)(this.FormDesignerPart as Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart).RootElement;
			// Only the first signature of the Data Provider is used.
			Signature signature = dataprovider.GetSignatures().FirstOrDefault();
			if (signature != null)
			{
				IEnumerable<Parameter> parameters = signature.Parameters.Where(p => p.Name != "ReturnValue");
				// The array is sized for all parameters but one, on the basis that the excluded
				// ReturnValue parameter is counted in ParametersCount.
				string[] dpParametersInOrderNeeded = new string[signature.ParametersCount - 1];
				int index = 0;
				foreach (Parameter p in parameters)
				{
					if (p.Object != null)
					{
						// Names are compared in lower case, so OrderBy, Count and Skip are matched
						// regardless of casing and mapped to the form's OrderBy, count and start
						// variables.
						string parameterType = p.Name.ToLowerInvariant();
						if (parameterType == "orderby")
						{
							dpParametersInOrderNeeded[index] = "&" + sdForm.GetVariableNameFromId("OrderBy");
						}
						else if (parameterType == "count")
						{
							dpParametersInOrderNeeded[index] = "&" + sdForm.GetVariableNameFromId("count");
						}
						else if (parameterType == "skip")
						{
							dpParametersInOrderNeeded[index] = "&" + sdForm.GetVariableNameFromId("start");
						}
						else
						{
							// Candidate parameter
							FiltersNode filterNode = this.GetChildByType<FiltersNode>();
							if (filterNode != null)
							{
								// It's either a filter or an attribute
								bool found = false;
								// Each filter is checked against the exact parameter name first
								// and then against its candidate name. The first filter in child
								// order that matches either one wins.
								string candidateParameterName = ParametersHelper.CandidateParameterName(p);
								foreach (FilterNode f in filterNode.GetChildrenByType<FilterNode>())
								{
									if (f.InternalName.Equals(p.Name, StringComparison.InvariantCultureIgnoreCase))
									{
										dpParametersInOrderNeeded[index] = "&" + f.GetVariableNameForLoadEvent();
										found = true;
										break;
									}
									else if (f.InternalName.Equals(candidateParameterName, StringComparison.InvariantCultureIgnoreCase))
									{
										dpParametersInOrderNeeded[index] = "&" + f.GetVariableNameForLoadEvent();
										found = true;
										break;
									}
								}

								// A parameter with no matching filter aborts generation, with the
								// parameter name in the message.
								if (!found)
									throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.ParameterValueNotFoundForParameter, p.Name));
							}
						}
						// The index only advances for parameters whose Object is set. Any other
						// parameter neither fills a slot nor moves the index.
						index++;
					}
				}

				// Example: for parameters (OrderBy, Skip, Count), the result is "&<OrderBy
				// var>,&<start var>,&<count var>".
				return string.Join(",", dpParametersInOrderNeeded);
			}
			else
			{
				// With no signature, the Udp call is generated with an empty argument list.
				return string.Empty;
			}
		}

		/// <summary>
		/// Method to generate load method for a Grid based on an SDT
		/// </summary>
		/// <returns></returns>
		private string GenerateLoadMethodSDTGrid()
		{
			StringBuilder sb = new StringBuilder();

			// SDT grids get no loop or paging counters. Only the specific load code and the
			// LoadRowVars call are emitted.
			AppendSpecificLoadCode(sb);

			// Generate routine for setting the variables for this Grid
			// This can be empty, since what is important is the execution
			// of the method
			UserMethodGeneratorHelper subRutineMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(subRutineMethodHelper.GetUserSectionStart());
			sb.AppendLine(subRutineMethodHelper.GetUserSectionEnd());

			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			return sb.ToString();
		}
		/// <summary>
		/// Generates load method logic for a Grid Without Base Table
		/// </summary>
		/// <returns></returns>
		private string GenerateLoadMethodNoBaseTable()
		{
			StringBuilder sb = new StringBuilder();
			// This block is emitted into the generated code as a comment. No loop is produced, so
			// loading rows for this grid type is left to the user section below.
			sb.AppendLine("/* Usage tips:");
			sb.AppendLine("&SearchText: Contains the text placed in the search field");
			sb.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
			sb.AppendLine("&start: Contains the index of the first record that should be loaded");
			sb.AppendLine("&count: Contains the amount of records that should be loaded");
			sb.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
			sb.AppendLine("*/");

			// Generate routine for setting the variables for this Grid
			// Developer must implement it for this kind of Grids
			// This generated code can be empty
			UserMethodGeneratorHelper subRutineMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(subRutineMethodHelper.GetUserSectionStart());
			sb.AppendLine(subRutineMethodHelper.GetUserSectionEnd());

			// Invoke the method to set the variables
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			return sb.ToString();
		}
		// The yielded conditions come in a fixed order: first filter conditions, then Conditions,
		// then AdvancedConditions. Empty filter conditions and empty Conditions pieces are skipped.
		private IEnumerable<string> GetGridConditions()
		{
			// Because this is an iterator, the conditions are read from the node each time the
			// sequence is enumerated.
			FiltersNode filtersNode = base.GetChildByType<FiltersNode>();
			if (filtersNode != null && !filtersNode.Children.IsEmpty())
			{
				// Every FilterNode is assumed to have a non-null Condition.
				foreach (string condition in filtersNode.GetChildrenByType<FilterNode>().Select((f) => { return f.Condition.Data; }))
				{
					if (!string.IsNullOrWhiteSpace(condition))
						yield return condition;
				}
			}

			if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
			{
				foreach (string condition in this.Conditions.Data.Split(';'))
				{
					if (!string.IsNullOrWhiteSpace(condition))
						yield return condition;
				}
			}

			if (this.AdvancedConditions != null && !string.IsNullOrEmpty(this.AdvancedConditions.StrCode))
			{
				foreach (string condition in this.AdvancedConditions.StrCode.Split(';'))
				{
					yield return condition;
				}
			}
		}
		/// <summary>
		/// Generates the logic required for Load event in a Grid that is based on
		/// base table with attributes but does not specify the SDT to be set
		/// The infered SDT will be used instead
		/// </summary>
		/// <returns></returns>
		private string GenerateLoadMethodInferredForeach()
		{
			// Combines a generated For each loop with the same counting and window scheme as the
			// Data Provider grid, so the start and count paging variables come from the root form.
			SDForm sdForm = (this.FormDesignerPart as Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart).RootElement as SDForm;
			AttributesNode summaryNode = this.GetChildByType<AttributesNode>();

			StringBuilder sb = new StringBuilder();
			sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("LoadCount")));

			// If the Grid defines summary
			if (summaryNode != null && this.SummaryLocation == SummaryLocation_Enum.Top)
			{
				sb.AppendLine(string.Format("If &{0} = 0", sdForm.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}

			// With a base transaction, its fully qualified name follows For each. Without one, a
			// bare For each header is emitted.
			if (this.BaseTrn != null)
				sb.AppendLine(string.Format("\r\nFor each {0}", this.BaseTrn.GetFullQualifiedName((this.FormDesignerPart as KBObjectPart).Model)));
			else
				sb.AppendLine("\r\nFor each");

			// Each condition becomes its own where clause. This includes every non-empty piece of
			// the Conditions and every piece of AdvancedConditions split on ';'.
			foreach (string condition in GetGridConditions())
			{
				sb.AppendLine(string.Format("where {0}", condition));
			}

			// The for each clause can contain a defined by clause
			if (this.DefinedBy != null && !string.IsNullOrEmpty(this.DefinedBy.Data))
				sb.AppendLine(string.Format("\r\n\t\tdefined by {0}", this.DefinedBy.Data));

			// Counting happens before the user code runs, so the user section can clear LoadRow to
			// reject the current row.
			sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
			sb.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("LoadRow")));
			AppendInitializeInGridItemsCode(sb);
			AppendSpecificLoadCode(sb);

			// Add empty user method body to set the variables of the
			// Row on the SDT
			UserMethodGeneratorHelper subRutineMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(subRutineMethodHelper.GetUserSectionStart());
			sb.AppendLine(subRutineMethodHelper.GetUserSectionEnd());

			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			// Rows inside the window are loaded. Example with start=10 and count=5: once LoadCount
			// reaches 16, Exit leaves the For each, so later records are never read. Rows before
			// the window are skipped silently, and a rejected row decrements LoadCount.
			sb.AppendLine(string.Format("If &{0} = True", this.GetVariableNameFromId("LoadRow")));
			sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0",
				this.GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("start"), sdForm.GetVariableNameFromId("count")));
			sb.AppendLine("Load");
			sb.AppendLine("Else");
			sb.AppendLine(string.Format("If  &{0} > &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("start"), sdForm.GetVariableNameFromId("count")));
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("Else");
			sb.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("LoadCount")));
			sb.AppendLine("EndIf");

			sb.AppendLine("EndFor");

			// The summary row is added only when the loop ended before filling the window, that is
			// when LoadCount < start + count (operands written in the order count + start here).
			// This marks the last page.
			if (summaryNode != null && this.SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("count"), sdForm.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}

			return sb.ToString();
		}
		/// <summary>
		/// Method to generate load method for a Grid based on base a base table,
		/// with loading logic and a SDT
		/// </summary>
		/// <returns></returns>
		private string GenerateLoadMethodWithBaseTable()
		{
			StringBuilder sbLoadMethodCode = new StringBuilder();

			// For base-table grids, the Load event only carries the specific load code and the
			// LoadRowVars call. Row retrieval and conditions are described by the grid data
			// conditions from GenerateGridConditionsPropertyValue instead.
			AppendSpecificLoadCode(sbLoadMethodCode);

			// Generate routine for setting the variables for this Grid
			// This can be empty, since what is important is the execution
			// of the method
			UserMethodGeneratorHelper subRutineMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sbLoadMethodCode.AppendLine(subRutineMethodHelper.GetUserSectionStart());
			sbLoadMethodCode.AppendLine(subRutineMethodHelper.GetUserSectionEnd());

			sbLoadMethodCode.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			return sbLoadMethodCode.ToString();
		}

		/// <summary>
		/// Indicates whether the default action event is generated.
		/// </summary>
		public bool ShouldGenerateDefaultAction()
		{
			return true;
		}

		/// <summary>
		/// Generates body of the event.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{
			return string.Empty;
		}

		/// <summary>
		/// Generates header of the event, and 'calls' the user implementation of the event.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		public string GenerateDefaultActionMethod()
		{
			// ShouldGenerateDefaultAction returns true in this class, so the event body with the
			// user section and the Do call of UserDefaultAction is produced.
			if (ShouldGenerateDefaultAction())
			{
				StringBuilder eventCode = new StringBuilder();
				UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("DefaultAction");
				eventCode.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
				eventCode.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());
				eventCode.AppendLine("Do " + this.GetEventNameFromId("UserDefaultAction"));
				return eventCode.ToString();
			}
			return null;
		}
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		// The checks run in precedence order. A set GridSDT wins even when a DataProvider is also
		// set. The inferred case requires at least one grid variable whose BasedOn is Inferred and
		// that is also loaded from an attribute.
		public GridType_Enum GridType
		{
			get
			{
				// Check the type of Grid based on its settings
				if (this.GridSDT != null)
				{
					return GridType_Enum.SDTGrid;
				}
				else if (this.GridSDT == null && this.DataProvider != null)
				{
					return GridType_Enum.DataProviderGrid;
				}
				else
				{
					if (this.GridAttributes.IsEmpty() == false)
					{
						return GridType_Enum.WithBaseTable;
					}
					// If no Base Table BUT the Grid Variables set with the based on INFERED option
					else if (this.GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.Inferred && varNode.LoadFromAttribute == true))
					{
						return GridType_Enum.WithoutBaseTableForEachInfered;
					}
				}

				return GridType_Enum.WithoutBaseTable;
			}
		}
		public string GenerateGridConditionsPropertyValue()
		{
			// Only base-table grids get a conditions value. Each non-empty filter condition is
			// written with a trailing ';' on its own line, then Conditions is written as is. Every
			// other grid type gets null.
			if (this.GridType == GridType_Enum.WithBaseTable)
			{
				StringBuilder sb = new StringBuilder();

				var filters = this.GetChildByType<FiltersNode>();
				if (filters != null)
				{
					foreach (FilterNode f in filters.GetChildrenByType<FilterNode>())
					{
						if (!string.IsNullOrEmpty(f.Condition.Data))
							sb.AppendLine(f.Condition.Data + ";");
					}
				}

				if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
					sb.AppendLine(this.Conditions.Data);

				return sb.ToString();
			}
			return null;
		}
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// The iterator is lazy, and each FormVariable id matches a VariableDef attribute on
			// the class. A Data Provider grid yields DataProviderSdtItem, LoadCount and LoadRow.
			// An inferred For each grid yields only the two counters.
			GridType_Enum gridtype = this.GridType;
			if (gridtype == GridType_Enum.DataProviderGrid)
			{
				var otherKbModel = (this.FormDesignerPart as KBObjectPart).Model;
				var dataProvider = (Jalnora.Genexus.Common.Objects.DataProvider)this.DataProvider.GetKBObject(otherKbModel);
				// When the Data Provider outputs a collection, the item variable is typed as the
				// whole output SDT. Otherwise it is typed at the level named by the root's
				// CollectionItemName.
				Jalnora.Genexus.Common.Objects.SDT sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(otherKbModel) as SDT;
				bool outputCollection = dataProvider.GetPropertyValue<bool>("OutputCollection");
				Variable v = new Variable(varPart);
				if (outputCollection)
				{
					VariableDefinitionHelper.DefineVariableOnSDT(v, sdt);
				}
				else
				{
					string sdtItemName = (string)sdt.SDTStructure.Root.CollectionItemName;
					VariableDefinitionHelper.DefineVariableOnSDTLevel(v, sdt, sdtItemName);
				}
				yield return new FormVariable(v, "DataProviderSdtItem");
			}
			if (gridtype == GridType_Enum.WithoutBaseTableForEachInfered || gridtype == GridType_Enum.DataProviderGrid)
			{
				Variable v = new Variable(varPart);
				v.Type = eDBType.NUMERIC;
				yield return new FormVariable(v, "LoadCount");
				v = new Variable(varPart);
				v.Type = eDBType.Boolean;
				yield return new FormVariable(v, "LoadRow");
			}
			// Only an SDT grid without LevelGridSDT declares its own SDT variable. Level grids
			// reuse the SDT of the node found by GetMainSDT.
			if (GridDefinesSDT())
			{
				Variable v = new Variable(varPart);
				SDT sdt = this.GridSDT.GetKBObject((this.FormDesignerPart as KBObjectPart).Model) as SDT;
				VariableDefinitionHelper.DefineVariableOnSDT(v, sdt);
				yield return new FormVariable(v, "SDTVariable");
			}
			// ItemSelected is declared only when the layout contains a selection variable.
			if (ContainsSelectionVariableInLayout())
			{
				Variable v = new Variable(varPart);
				v.Type = eDBType.Boolean;
				yield return new FormVariable(v, "ItemSelected");
			}
		}
		/// <summary>
		/// Evaluates whether the current Grid has its own SDT defined
		/// </summary>
		/// <returns></returns>
		internal bool GridDefinesSDT()
		{
			// A level is given when LevelGridSDT is non-empty, in which case this grid addresses a
			// member of an SDT owned by another node.
			return this.GridType == GridType_Enum.SDTGrid ? string.IsNullOrEmpty(this.LevelGridSDT) : false;
		}
		/// <summary>
		///  Gets the name of the Grid's SDT variable
		/// </summary>
		/// <returns>The name of the variable</returns>
		internal string GridSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}

		public bool RequiresPagingVariables()
		{
			GridType_Enum type = this.GridType;
			// These are the types whose generated Load code reads the start and count variables.
			// SDT and base-table grids are excluded.
			return type == GridType_Enum.WithoutBaseTable || type == GridType_Enum.WithoutBaseTableForEachInfered || type == GridType_Enum.DataProviderGrid;
		}
		public bool RequiresSearchVariables()
		{
			FiltersNode filters = this.GetChildByType<FiltersNode>();
			// Search variables are needed only for FixedPosition filters with at least one
			// FilterNode child. OnDemand filters instead need the search action checked below.
			if (filters != null && filters.VisualizationMode == VisualizationModeEnum.FixedPosition)
			{
				return !filters.GetChildrenByType<FilterNode>().IsEmpty();
			}
			return false;
		}
		public bool RequiresSearchAction()
		{
			FiltersNode filters = this.GetChildByType<FiltersNode>();
			return filters != null && filters.VisualizationMode == VisualizationModeEnum.OnDemand;
		}

		#region Visual Layout Methods
		/// <summary>
		/// Generates the data layout of the Grid node.
		/// <para>Called during generation of the FreeStyleGrid node for layout of the data</para>
		/// </summary>
		/// <param name="sb"></param>
		internal void AppendGridData(StringBuilder sb)
		{
			FiltersNode filters = this.GetChildByType<FiltersNode>();
			OrdersNode orders = GetChildByType<OrdersNode>();
			// Writes the grid data block: the grid control name, the base-table conditions (null
			// for other types) and the Lapse refresh value, then the orders, then the search
			// attributes.
			sb.Append(SDLayoutHelper.BeginGridData(this.GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue(), this.Lapse));

			// Define orders
			sb.Append(SDLayoutHelper.BeginGridDataOrders());
			if (orders != null)
			{
				// Each order option becomes one order entry listing its attributes with their
				// ascending flags. With no OrdersNode, an empty orders section is still written.
				foreach (OrderOption option in orders.GecyviLorptions())
				{
					sb.Append(SDLayoutHelper.BeginGridDataOrder(option.Description));
					foreach (var pair in option.Attributes)
					{
						Jalnora.Genexus.Common.Objects.Attribute attr = pair.Item1;
						bool ascending = pair.Item2;
						sb.Append(SDLayoutHelper.GridDataOrderAttribute(attr, ascending));
					}
					sb.Append(SDLayoutHelper.EndGridDataOrder());
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataOrders());

			sb.Append(SDLayoutHelper.BeginGridDataSearch());
			// Search attributes are only listed for non-empty FixedPosition filters. Each one
			// refers to the filter's FilterVariable under the filter's Name.
			if (filters != null && !filters.Children.IsEmpty() && filters.VisualizationMode == VisualizationModeEnum.FixedPosition)
			{
				foreach (var f in filters.GetChildrenByType<FilterNode>())
				{
					sb.Append(SDLayoutHelper.GridDataAttribute(string.Format("&{0}", f.GetVariableNameFromId("FilterVariable")), f.Name));
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataSearch());
			sb.Append(SDLayoutHelper.EndGridData());
		}
		#endregion

		internal string GetSDTCollection()
		{
			// Example: if GetMainSDT returns X and LevelGridSDT is Y, the result is "&X.Y". With
			// an empty level the result is "&X".
			string mainSDT = $"&{ this.GetMainSDT()}";
			return !string.IsNullOrEmpty(this.LevelGridSDT) ?
				$"{mainSDT}.{this.LevelGridSDT}" :
				mainSDT;
		}

		internal string GetMainSDT()
		{
			// Resolution walks to the node that defines the SDT. A grid defining its own SDT
			// returns its variable, a grid node recurses, and an AttributesNode returns its level
			// SDT. Any other result throws with the grid name and its SDT element name.
			if (GridDefinesSDT())
			{
				return GridSDTVariableName();
			}
			BaseDesignerNode sdtNode = SDTHandlingHelper.GetSDTDefinerNode(this);
			if(sdtNode is BaseGridNode)
			{
				return (sdtNode as BaseGridNode).GetMainSDT();
			}
			else if(sdtNode is AttributesNode)
			{
				return (sdtNode as AttributesNode).GetLevelSDT();
			}
			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(this.BasedOnSdtObject, this.LevelGridSDT)));
		}

		#region Validate
		protected override bool InternalValidateData(OutputMessages output)
		{ 
			// Data Provider grids are checked only against the output SDT members and skip the
			// orders check. Any other non-base-table grid with an OrdersNode child is rejected.
			if(GridType == GridType_Enum.DataProviderGrid)
			{
				return ValidateDataProviderGrid(output);
			}
			if (GridType != GridType_Enum.WithBaseTable && HasChildNodeType(typeof(OrdersNode)))
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}
		private bool ValidateDataProviderGrid(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			bool result = true;
			// All mismatching variables are reported before returning, instead of stopping at the
			// first one.
			List<string> validDpSDTMemberNames = GetValidNamesFromDataProvider();
			foreach (IGridVariableNode gridVarNode in this.GridVariables)
			{
				// Only variables marked LoadFromDataProvider are checked. Their InternalName must
				// equal a leaf member name of the output SDT, compared case-sensitively by
				// List.Contains.
				if (gridVarNode.LoadFromDataProvider && !validDpSDTMemberNames.Contains(gridVarNode.InternalName))
				{
					output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableDoesNotMatchSDTMember, gridVarNode.InternalName, this.DataProvider.GetFullQualifiedName((this.FormDesignerPart as KBObjectPart).Model))));
					result = false;
				}
			}
			return result;
		}
		private List<string> GetValidNamesFromDataProvider()
		{
			List<string> result = new List<string>();

			Jalnora.Architecture.Common.Objects.KBModel kbmodel = (base.FormDesignerPart as KBObjectPart).Model;
			// Collects the leaf items under the root of the Data Provider's OutputSDT structure,
			// so group items are not valid targets.
			foreach (Jalnora.Genexus.Common.Parts.SDT.SDTItem item in 
				(((Jalnora.Genexus.Common.Objects.DataProvider)this.DataProvider.GetKBObject(kbmodel)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(kbmodel) as SDT)
				.SDTStructure.Root.GetItems<Jalnora.Genexus.Common.Parts.SDT.SDTItem>().Where(i => i.IsLeafItem))
			{
				result.Add(item.Name);
			}

			return result;
		}
		#endregion Validate

		#region IHelpConsumer Members
		public override int GetHelpPageId()
		{
			return 20912;
		}
		#endregion
	}
}
