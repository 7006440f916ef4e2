/*
 * Describes a grid node in a panel designer and turns its settings into layout XML and generated
 * source text. The attributes on the class declare ids and name templates for variables, controls
 * and methods. GridType is derived from which properties are set: GridSDT, then DataProvider, then
 * grid attributes, then grid variables. It decides which Load body is produced, which variables
 * GetVariables yields, how validation runs and whether paging variables are needed. The generated
 * Load bodies share the LoadCount and LoadRow variables with the start and count variables of the
 * root SDForm, and each ends with an empty user section followed by a Do of SubLoadRowVars.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.Packages.Patterns;
using Jalnora.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	#region VariableDefs y MethodDefs

	#region Variables

	// The id strings declared in these attributes are the keys later passed to
	// GetVariableNameFromId, GetControlNameFromId, GetEventNameFromId and FormVariable, so
	// renaming an id here means renaming every use of it below.
	[VariableDef("DataProviderSdtItem",
							 VariableVisibilityType_Enum.Always,
							 "DP_SDT_ITEM_{InternalName}",
							 initialize: true)]
	[VariableDef("ItemSelected",
							 VariableVisibilityType_Enum.Always,
							 "ItemSelected_{InternalName}",
							 initialize: true)]
	[VariableDef("LoadRow",
							 VariableVisibilityType_Enum.Always,
							 "LoadRow_{InternalName}",
							 initialize: true)]
	[VariableDef("SDTVariable",
							 VariableVisibilityType_Enum.Always,
							 "{InternalName}_SDT",
							 initialize: true)]
    [VariableDef("LoadCount",
							 VariableVisibilityType_Enum.Always,
							 "LoadCount_{InternalName}",
							 initialize: true)]

	#endregion Variables

	#region Controls

	[ControlDef("Grid",
							 ControlType_Enum.WebForm,
							 ControlVisibilityType_Enum.Always,
							 "{InternalName}",
							 isVisualControl: false)]
	[ControlDef("GridFilter",
							 ControlType_Enum.WebForm,
							 ControlVisibilityType_Enum.Always,
							 "GridFilter_{InternalName}",
							 isVisualControl: false)]
	[ControlDef("GridSummary",
							 ControlType_Enum.WebForm,
							 ControlVisibilityType_Enum.Always,
							 "GridSummary_{InternalName}",
							 isVisualControl: false)]

	#endregion Controls

	#region Methods

	[MethodDef("DefaultAction",
						 MethodType_Enum.Event,
						 MethodVisibilityType_Enum.GridOnly,
						 "'E_GridDefaultAction{InternalName}'",
						 hasParameters: false)]
	[MethodDef("SubLoadRowVars",
						 MethodType_Enum.Procedure,
						 MethodVisibilityType_Enum.Always,
						 "'U_LoadRowVars{InternalName}'",
						 hasParameters: false)]
	[MethodDef("Load",
						 MethodType_Enum.Event,
						 MethodVisibilityType_Enum.GridOnly,
						 "{InternalName}.Load",
						 hasParameters: false)]
	[MethodDef("UserDefaultAction",
						 MethodType_Enum.Procedure,
						 MethodVisibilityType_Enum.Always,
						 "'U_GridDefaultAction{InternalName}'",
						 hasParameters: false)]
	#endregion Methods

	#endregion VariableDefs y MethodDefs

	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
	{
		// Uses InternalName as the caption and falls back to the base caption only when
		// InternalName is null or empty.
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				return InternalName;
			}
		}

		// The iterator yields exactly one command each time it is enumerated, creating a new
		// CommandChangeGridLayout on each enumeration.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandChangeGridLayout();
		}

		#region Public properties

		// The property definition offers the values "<default>", "<unlimited>" and "*", and
		// "<default>" is the declared default.
		[DefaultValue("<default>")]
		[NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
		public string Page
		{
			get { return GetPropertyValue<string>("Page"); }

			set { this.SetPropertyValue("Page", value); }
		}

		// Conditions.Data is split on ';' when building For each where clauses, but
		// GenerateGridConditionsPropertyValue appends it whole.
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }

			set { this.SetPropertyValue("Conditions", value); }
		}

		// StrCode is split on ';' in GetGridConditions, and each piece becomes its own where line
		// in the inferred For each Load body.
		[DefaultValue("")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public Code AdvancedConditions
		{
			get { return GetPropertyValue<Code>("AdvancedConditions"); }

			set { this.SetPropertyValue("AdvancedConditions", value); }
		}

		// When Data is not empty it is emitted as a "defined by" clause after the where lines of
		// the inferred For each.
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
		public ParseAttributesList DefinedBy
		{
			get { return GetPropertyValue<ParseAttributesList>("DefinedBy"); }

			set { this.SetPropertyValue("DefinedBy", value); }
		}

		// When set, and GridSDT is not, GridType becomes DataProviderGrid. Setting it also hides
		// BaseTrn in IsVisibleProperty.
		[NodePropertyDefinition, Category("Data Source"), KBObjectReferenceSettings(typeof(DataProvider))]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }

			set { this.SetPropertyValue("DataProvider", value); }
		}


		// Used as the table named after For each in the inferred Load body; without it a bare For
		// each is emitted.
		[NodePropertyDefinition, Category("Data Source"), KBObjectReferenceSettings(typeof(Transaction)), BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }

			set { this.SetPropertyValue("BaseTrn", value); }
		}
		
		// Takes priority over every other source in GridType: a set GridSDT always makes the grid
		// an SDTGrid, even when DataProvider is also set.
		[NodePropertyDefinition, Category("SDT"), KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference GridSDT
		{
			get { return GetPropertyValue<KBObjectReference>("GridSDT"); }

			set { this.SetPropertyValue("GridSDT", value); }
		}


		// Resolves GridSDT through the form's model. The result is null when GridSDT is null or
		// the resolved object is not an SDT.
		public SDT BasedOnSdtObject
		{
			get
			{
				return GridSDT?.GetKBObject(FormDesignerPart.Model) as SDT;
			}
		}
	
		// An empty value makes the grid define its own SDT variable (see GridDefinesSDT). A
		// non-empty value is appended after a dot in GetSDTCollection.
		[NodePropertyDefinition, Category("SDT")]
		public string LevelGridSDT
		{
			get { return GetPropertyValue<string>("LevelGridSDT"); }

			set { this.SetPropertyValue("LevelGridSDT", value); }
		}

		// Only shown when an AttributesNode child exists. Top or Bottom decides where the Load
		// bodies emit the extra summary row.
		[NodePropertyDefinition, Category("Grid Summary"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public SummaryLocation_Enum SummaryLocation
		{
			get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }

			set { this.SetPropertyValue("SummaryLocation", value); }
		}
		#endregion Public properties

		#region IIsVisibleProperty implementation

		// BaseTrn is hidden once a DataProvider is set, and otherwise is shown only when the grid
		// has attributes. SummaryLocation requires an AttributesNode child. Every other property
		// is visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "BaseTrn")
			{
				if (DataProvider != null)
					return false;
				return GridAttributes.Any();
			}

			if (propertyName == "SummaryLocation")
				return GetChildByType<AttributesNode>() != null;

			return true;
		}

		#endregion IIsVisibleProperty implementation

		#region ISDLayoutGenerator implementation

		// Wraps filters and grid in a table only when a FiltersNode has children and uses
		// FixedPosition mode; in every other case only the grid layout is returned.
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			if (filtersNode != null && filtersNode.Children.Any())
			{
				if (filtersNode.VisualizationMode == VisualizationModeEnum.FixedPosition)
				{
					var builder = new StringBuilder();
					// The table is named by the GridFilter control. The filter layout goes in the
					// first row and the grid layout in the second, so the filters render above the
					// grid.
					builder.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("GridFilter"), null, null));
					builder.Append(SDLayoutHelper.BeginTableRow());
					builder.Append(SDLayoutHelper.BeginTableCell());
					builder.Append(filtersNode.GetLayout(s, layoutRoot));
					builder.Append(SDLayoutHelper.EndTableCell());
					builder.Append(SDLayoutHelper.EndTableRow());
					builder.Append(SDLayoutHelper.BeginTableRow());
					builder.Append(SDLayoutHelper.BeginTableCell());
					builder.Append(GetGridLayout(s, layoutRoot));
					builder.Append(SDLayoutHelper.EndTableCell());
					builder.Append(SDLayoutHelper.EndTableRow());
					builder.Append(SDLayoutHelper.EndTable());
					return builder.ToString();
				}
			}
			return GetGridLayout(s, layoutRoot);
		}

		// Builds a high-priority action bar item bound to the FiltersNode's ShowFilters control
		// and event, with the image taken from the designer settings. It relies on a FiltersNode
		// child being present, because that node is used directly.
		internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
		{
			SDPanelDesignerSettings sdSettings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			FiltersNode filtersNode = GetChildByType<FiltersNode>();

            return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High)
                                 + SDLayoutHelper.Action(
                filtersNode.GetControlNameFromId("ShowFilters"),
                filtersNode.GetEventNameFromId("ShowFilters"),
                0,
                0,
                string.Empty,
                true,
                InvisibleModeEnum.CollapseSpace,
                true,
                sdSettings.ShowFiltersActionImage,
                null,
                ImagePositionEnum.AboveText,
                null) + 
                SDLayoutHelper.EndActionBarItem();
		}

		// Takes the content layout and, when an AttributesNode child exists, injects that node's
		// row layout into the grid element. Without that child the content layout is returned
		// unchanged.
		private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{			
			string gridLayout = GetGridContentLayout(s, layoutRoot);
			AttributesNode rowLayoutNode = GetChildByType<AttributesNode>();

			if (rowLayoutNode != null)
			{
				// Must inject the grid item layout in the grid
				XmlDocument xmlDocument = new XmlDocument();
				// Assigning InnerXml parses the text, so gridLayout must be a well-formed XML
				// fragment with a single root element.
				xmlDocument.InnerXml = gridLayout;
				// The "//grid" expression selects the first grid element in document order, at any
				// depth.
				XmlNode gridNode = xmlDocument.SelectSingleNode("//grid");
				string itemLayout = rowLayoutNode.GetLayout(s, layoutRoot);
				// The item layout is concatenated after the grid's existing inner XML, so it
				// always ends up as the grid's last content.
				gridNode.InnerXml = gridNode.InnerXml + itemLayout;
				return xmlDocument.InnerXml;
			}

			return gridLayout;
		}
		#endregion ISDLayoutGenerator implementation

		#region IMethodsGenerator implementation

		// The SubLoadRowVars procedure gets an empty generated body. Every Load body ends with a
		// Do of this procedure, placed after the LoadRowVars user section.
		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string GenerateLoadRowVarsSubroutine()
		{
			return string.Empty;
		}

		// Dispatches on GridType to one generator per grid kind. A value not listed here yields
		// null, meaning no Load body.
		[BaseDesignerNodeMethodImplementer("Load")]
		public string GenerateLoadMethod()
		{
			switch (GridType)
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

				default:
					return null;
			}

		}

		// Emits a For loop over the data provider items. Each item is counted in LoadCount and
		// paged against start and count, unless the data provider takes paging parameters itself.
		// An optional summary row is emitted before or after the loop.
		private string GenerateLoadMethodDataProviderGrid()
		{
			StringBuilder loadCode = new StringBuilder();

			AttributesNode rowLayoutNode = GetChildByType<AttributesNode>();
			SDForm sdForm = FormDesignerPart.RootElement as SDForm;
			DataProvider dataprovider = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;
			// Throws when the DataProvider reference does not resolve to a DataProvider object in
			// the model.
			if (dataprovider == null)
				throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);

			// LoadCount is reset on every Load, so the paging window is measured from the first
			// item each time.
			loadCode.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));
			// The top summary is loaded only when start is 0, that is, on the first page. It is
			// counted in LoadCount, so with count 10 the first page holds the summary plus items 2
			// to 10 of the window.
			if (rowLayoutNode != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
				// Insert grid summary layout - it should only be used when the beginning of page is reached
				loadCode.AppendLine(string.Format("If &{0} = 0", sdForm.GetVariableNameFromId("start")));
				loadCode.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				loadCode.AppendLine("Load");
				loadCode.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
				loadCode.AppendLine("EndIf");
			}

			// The loop argument list comes from GenerateParameterOrdering, which fills in paging,
			// order and filter variables by parameter name.
			loadCode.AppendLine(string.Format("For &{0} in {1}.Udp({2})", GetVariableNameFromId("DataProviderSdtItem"), dataprovider.Name, GenerateParameterOrdering(dataprovider)));
			loadCode.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			// LoadRow starts True for each item. The generated check further down skips the item
			// and undoes its count when the code run before that check has set LoadRow to False.
			loadCode.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));
			// Grid variables are initialized before the specific load code, so that code sees
			// freshly initialized values for each item.
			AppendInitializeInGridItemsCode(loadCode);
			AppendSpecificLoadCode(loadCode);

			// Writes the LoadRowVars user section markers with nothing between them, followed by
			// the Do of SubLoadRowVars.
			UserMethodGeneratorHelper loadRowVarsSubMethod = new UserMethodGeneratorHelper("LoadRowVars");
			loadCode.AppendLine(loadRowVarsSubMethod.GetUserSectionStart());
			loadCode.AppendLine(loadRowVarsSubMethod.GetUserSectionEnd());
			loadCode.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			
			//Add paging condition if the dataprovider does not have the paging parameters
			if (!ParametersHelper.ContainsPagingParameters(dataprovider))
			{
				// Loads the item only while LoadCount is inside the window start+1 to start+count;
				// a count of 0 loads everything. Example: start 10 and count 5 load items 11 to
				// 15. A skipped item is decremented from LoadCount so it takes no slot.
				loadCode.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
				loadCode.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("start"), sdForm.GetVariableNameFromId("count")));
				loadCode.AppendLine("Load");
				loadCode.AppendLine("EndIf");
				loadCode.AppendLine("Else");
				loadCode.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
				loadCode.AppendLine("EndIf");
			}
			else
				loadCode.AppendLine("Load");
			
			loadCode.AppendLine("EndFor");

			// The bottom summary appears only when the loop ended before filling the page.
			// Example: start 10, count 5 and 12 items give LoadCount 12 < 15, so the summary is
			// added. With paging parameters LoadCount counts only the returned items and is
			// compared with count alone.
			if (rowLayoutNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				// Insert grid summary layout - it should only be used when the end of page is reached
				if (!ParametersHelper.ContainsPagingParameters(dataprovider))
					loadCode.AppendLine(string.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("count"), sdForm.GetVariableNameFromId("start")));
				else
					loadCode.AppendLine(string.Format("If &{0} < &{1}", GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("count")));
				loadCode.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				loadCode.AppendLine("Load");
				loadCode.AppendLine("EndIf");
			}

			return loadCode.ToString();
		}

		// GridType is read once and passed to each grid variable node. Their initialization texts
		// are appended in GridVariables order.
		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			GridType_Enum gridType = GridType;
			foreach (IGridVariableNode varNode in GridVariables)
			{
				sb.Append(varNode.InitializeGridVariable(gridType, this));
			}
		}

		// Builds the comma-separated argument list for the first signature of the data provider.
		// The OrderBy, Count and Skip names, matched without regard to case, map to the form's
		// OrderBy, count and start variables. Other parameters map to the filter whose
		// InternalName equals the candidate name.
		private string GenerateParameterOrdering(DataProvider dataprovider)
		{
			SDForm sdForm = (SDForm)FormDesignerPart.RootElement;
			Signature signature = dataprovider.GetSignatures().FirstOrDefault();
			if (signature != null)
			{
				// The array has one slot fewer than ParametersCount because the ReturnValue
				// parameter is filtered out of the loop below.
				string[] parameters = new string[signature.ParametersCount - 1];
				int i = 0;
				foreach (Parameter parameter in signature.Parameters.Where(p => p.Name != "ReturnValue"))
				{
					// Parameters whose Object is null are skipped without advancing i, so later
					// arguments keep their order.
					if (parameter.Object != null)
					{
						string paramName = parameter.Name.ToLowerInvariant();
						if (paramName == "orderby")
						{
							parameters[i] = "&" + sdForm.GetVariableNameFromId("OrderBy");
						}
						else if (paramName == "count")
						{
							parameters[i] = "&" + sdForm.GetVariableNameFromId("count");
						}
						else if (paramName == "skip")
						{
							parameters[i] = "&" + sdForm.GetVariableNameFromId("start");
						}
						else
						{
							FiltersNode filtersNode = GetChildByType<FiltersNode>();
							if (filtersNode != null)
							{
								bool found = false;
								string candidateName = ParametersHelper.CandidateParameterName(parameter);
								foreach (FilterNode filterNode in filtersNode.GetChildrenByType<FilterNode>())
								{
									if (filterNode.InternalName == candidateName)
									{
										parameters[i] = "&" + filterNode.GetVariableNameForLoadEvent();
										found = true;
										break;
									}
								}
								// When a FiltersNode exists but no filter matches the parameter,
								// generation stops with an error that names the parameter.
								if (!found)
									throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, parameter.Name));
							}
						}
						i++;
					}
				}
				// Example: a signature (OrderBy, Count, Skip, Country, ReturnValue) gives
				// "&OrderBy-var,&count-var,&start-var,&filter-var", using the generated variable
				// names. A data provider with no signature gives an empty argument list.
				return string.Join(",", parameters);
			}
			return string.Empty;
		}

		// SDT grids get no loop, counting or paging here, only the specific load code, the user
		// section and the Do of SubLoadRowVars.
		private string GenerateLoadMethodSDTGrid()
		{
			StringBuilder loadCode = new StringBuilder();

			AppendSpecificLoadCode(loadCode);

			UserMethodGeneratorHelper loadRowVarsSubMethod = new UserMethodGeneratorHelper("LoadRowVars");
			loadCode.AppendLine(loadRowVarsSubMethod.GetUserSectionStart());
			loadCode.AppendLine(loadRowVarsSubMethod.GetUserSectionEnd());
			loadCode.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

			return loadCode.ToString();
		}

		// Grids without a base table get a block comment describing the search, paging and order
		// variables, plus an empty user section, and no data-loading code.
		private string GenerateLoadMethodNoBaseTable()
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendLine("/* Usage tips:");
			builder.AppendLine("&SearchText: Contains the text placed in the search field");
			builder.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
			builder.AppendLine("&start: Contains the index of the first record that should be loaded");
			builder.AppendLine("&count: Contains the amount of records that should be loaded");
			builder.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
			builder.AppendLine("*/");

			UserMethodGeneratorHelper loadRowVarsSubMethod = new UserMethodGeneratorHelper("LoadRowVars");
			builder.AppendLine(loadRowVarsSubMethod.GetUserSectionStart());
			builder.AppendLine(loadRowVarsSubMethod.GetUserSectionEnd());
			builder.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

			return builder.ToString();
		}

		// Yields conditions in a fixed order: non-empty filter conditions first, then the
		// Conditions pieces, then the AdvancedConditions pieces. Split keeps empty entries, so a
		// trailing ';' yields an empty string as a condition.
		private IEnumerable<string> GetGridConditions()
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			if (filtersNode != null && filtersNode.Children.Any())
			{
				foreach (string condition in filtersNode.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data).Where(c => !string.IsNullOrEmpty(c)))
				{
					yield return condition;
				}
			}

			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
			{
				foreach (string condition in Conditions.Data.Split(';'))
				{
					yield return condition;
				}
			}

			if (AdvancedConditions != null && !string.IsNullOrEmpty(AdvancedConditions.StrCode))
			{
				foreach (string condition in AdvancedConditions.StrCode.Split(';'))
				{
					yield return condition;
				}
			}
		}

		// Emits a For each over the base transaction or an inferred table, with where and defined
		// by clauses. The generated loop pages with LoadCount and exits as soon as the window has
		// been passed.
		private string GenerateLoadMethodInferredForeach()
		{
			SDForm sdForm;
			StringBuilder loadCode = new StringBuilder();

			AttributesNode rowLayoutNode = GetChildByType<AttributesNode>();
			sdForm = FormDesignerPart.RootElement as SDForm;

			loadCode.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));
			if (rowLayoutNode != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
				// Insert grid summary layout - it should only be used when the beginning of page is reached
				loadCode.AppendLine(string.Format("If &{0} = 0", sdForm.GetVariableNameFromId("start")));
				loadCode.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				loadCode.AppendLine("Load");
				loadCode.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
				loadCode.AppendLine("EndIf");
			}

			// The leading "\r\n" puts a blank line between the LoadCount setup and the For each.
			if (BaseTrn != null)
				loadCode.AppendLine(string.Format("\r\nFor each {0}", BaseTrn.GetFullQualifiedName((KBModel)FormDesignerPart.Model)));
			else
				loadCode.AppendLine("\r\nFor each");
			// Each condition becomes its own where line, in the order produced by
			// GetGridConditions.
			foreach (string condition in GetGridConditions())
			{
				loadCode.AppendLine($"where {condition}");
			}
			if (DefinedBy != null && !string.IsNullOrEmpty(DefinedBy.Data))
				loadCode.AppendLine(string.Format("\r\n\t\tdefined by {0}", DefinedBy.Data));

			loadCode.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			loadCode.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));
			AppendInitializeInGridItemsCode(loadCode);
			AppendSpecificLoadCode(loadCode);

			UserMethodGeneratorHelper loadRowVarsSubMethod = new UserMethodGeneratorHelper("LoadRowVars");
			loadCode.AppendLine(loadRowVarsSubMethod.GetUserSectionStart());
			loadCode.AppendLine(loadRowVarsSubMethod.GetUserSectionEnd());
			loadCode.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

			// Example: start 10 and count 5 skip rows 1 to 10, load rows 11 to 15, and Exit the
			// For each at row 16 instead of reading further. A count of 0 satisfies the first
			// condition for every row. A row rejected through LoadRow is not counted.
			loadCode.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
			loadCode.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("start"), sdForm.GetVariableNameFromId("count")));
			loadCode.AppendLine("Load");
			loadCode.AppendLine("Else");
			loadCode.AppendLine(string.Format("If  &{0} > &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("start"), sdForm.GetVariableNameFromId("count")));
			loadCode.AppendLine("Exit");
			loadCode.AppendLine("EndIf");
			loadCode.AppendLine("EndIf");
			loadCode.AppendLine("Else");
			loadCode.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
			loadCode.AppendLine("EndIf");

			loadCode.AppendLine("EndFor");

			// Same end-of-page test as the data provider grid without paging parameters: the
			// summary is added only when fewer than start + count rows were counted.
			if (rowLayoutNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				// Insert grid summary layout - it should only be used when the end of page is reached
				loadCode.AppendLine(string.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("count"), sdForm.GetVariableNameFromId("start")));
				loadCode.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				loadCode.AppendLine("Load");
				loadCode.AppendLine("EndIf");
			}
			return loadCode.ToString();
		}

		// Base table grids get no loop here. Their conditions and orders are emitted in the grid
		// data by AppendGridData.
		private string GenerateLoadMethodWithBaseTable()
		{
			StringBuilder loadCode;
			loadCode = new StringBuilder();

			AppendSpecificLoadCode(loadCode);

			UserMethodGeneratorHelper loadRowVarsSubMethod = new UserMethodGeneratorHelper("LoadRowVars");
			loadCode.AppendLine(loadRowVarsSubMethod.GetUserSectionStart());
			loadCode.AppendLine(loadRowVarsSubMethod.GetUserSectionEnd());
			loadCode.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

			return loadCode.ToString();
		}
		#endregion IMethodsGenerator implementation

		#region IDefaultsActionUserImplementer implementation

		// Returns true for every grid, so the DefaultAction event body is always generated.
		public bool ShouldGenerateDefaultAction()
		{
			return true;
		}

		// The UserDefaultAction procedure gets an empty generated body. It is reached through the
		// Do at the end of the DefaultAction event.
		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{
			return string.Empty;
		}

		// Emits the DefaultAction user section markers followed by a Do of the UserDefaultAction
		// procedure.
		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		public string GenerateDefaultActionMethod()
		{
			if (ShouldGenerateDefaultAction())
			{
				StringBuilder defaultActionCode = new StringBuilder();
				UserMethodGeneratorHelper defaultClickCodeHelper = new UserMethodGeneratorHelper("DefaultAction");
				defaultActionCode.AppendLine(defaultClickCodeHelper.GetUserSectionStart());
				defaultActionCode.AppendLine(defaultClickCodeHelper.GetUserSectionEnd());
				defaultActionCode.AppendLine("Do " + GetEventNameFromId("UserDefaultAction"));
				return defaultActionCode.ToString();
			}
			return null;
		}
		#endregion

		#region IMethodUserImplementer implementation
		// No grid method declares parameters, so null is returned for every method definition.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Parameters are not kept from the user's version of any method.
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
		#endregion IMethodUserImplementer implementation

		#region Common logic

		// Checks sources in priority order. Example: a grid with both GridSDT and DataProvider set
		// is an SDTGrid. A grid with no SDT, no data provider, no attributes and no variables
		// falls through to WithoutBaseTable.
		public GridType_Enum GridType
		{
			get
			{
				if (GridSDT != null)
					return GridType_Enum.SDTGrid;
				else if (DataProvider != null)
					return GridType_Enum.DataProviderGrid;
				else if (GridAttributes.Any())
					return GridType_Enum.WithBaseTable;
				else if (GridVariables.Any())
				{
                    // A single grid variable based on an SDT and loaded from an attribute is
                    // enough to make the grid an inferred For each grid.
                    if (GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.SDT && varNode.LoadFromAttribute))
                        return GridType_Enum.WithoutBaseTableForEachInfered;
                    else
                        return GridType_Enum.WithoutBaseTable;
				}
				return GridType_Enum.WithoutBaseTable;
			}
		}

		// Returns null for every type other than WithBaseTable. Each non-empty filter condition is
		// written on its own line ending in ';', then Conditions.Data is added as is. Example:
		// filter "A>1" and Conditions "B=2;C=3" give "A>1;" and "B=2;C=3" on separate lines.
		// AdvancedConditions are not included.
		public string GenerateGridConditionsPropertyValue()
		{
			if (GridType != GridType_Enum.WithBaseTable)
				return null;

			StringBuilder builder = new StringBuilder();
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			if (filtersNode != null && filtersNode.GetChildrenByType<FilterNode>().Count() > 0)
			{
                foreach (FilterNode filter in filtersNode.GetChildrenByType<FilterNode>())
                {
                    if (string.IsNullOrEmpty(filter.Condition.Data))
                        continue;

                    builder.AppendLine($"{filter.Condition.Data};");
                }
			}

            if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
            {
                builder.AppendLine(Conditions.Data);
            }

			return builder.ToString();
		}

		/// <summary>
		/// Returns the list of variables for this node.
		/// Data provider grids get the item variable for the data provider output.
		/// Data provider grids and inferred for each grids get the LOADCOUNT and LOADROW variables.
		/// Grids that define their SDT get the SDT variable, and grids with a selection variable in the layout get ITEMSELECTED.
		/// </summary>
		/// <param name="varsPart"></param>
		/// <returns></returns>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			// GridType is computed once and reused by every branch below.
			GridType_Enum gridType = GridType;
			if (gridType == GridType_Enum.DataProviderGrid)
			{
				FormDesignerPart part = FormDesignerPart;
				KBModel model = (KBModel)part.Model;
				// The item SDT is read from the data provider's OutputSDT property, resolved
				// through the same model.
				SDT sdt = DataProvider.GetKBObject(model).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
				
				bool isCollection = DataProvider.GetKBObject(model).GetPropertyValue<bool>("OutputCollection");
				Variable itemVar = new Variable(varsPart);
				// A collection output defines the variable on the SDT itself. Otherwise it is
				// defined on the root level named by the SDT's CollectionItemName.
				if (isCollection)
				{
					VariableDefinitionHelper.DefineVariableOnSDT(itemVar, sdt);
				}
				else
				{
					VariableDefinitionHelper.DefineVariableOnSDTLevel(itemVar, sdt, sdt.SDTStructure.Root.CollectionItemName);
				}
				// This id matches the DataProviderSdtItem VariableDef and the For loop variable in
				// the data provider Load body.
				yield return new FormVariable(itemVar, "DataProviderSdtItem");
			}

			if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
			{
				// Only the inferred For each and data provider Load bodies reference these
				// counters, so no other grid type declares them.
				yield return new FormVariable(new Variable(varsPart) { Type = eDBType.INTEGER }, "LoadCount");
				yield return new FormVariable(new Variable(varsPart) { Type = eDBType.BOOLEAN }, "LoadRow");
			}

			// Only SDT grids with an empty LevelGridSDT declare their own SDT variable. Grids with
			// a level reuse an SDT found through GetMainSDT.
			if (GridDefinesSDT())
			{
				KBModel model = (KBModel)FormDesignerPart.Model;
				SDT gridSDT = GridSDT.GetKBObject(model) as SDT;
				Variable gridSdtVariable = new Variable(varsPart);
				VariableDefinitionHelper.DefineVariableOnSDT(gridSdtVariable, gridSDT);
				yield return new FormVariable(gridSdtVariable, "SDTVariable");
			}

			if (ContainsSelectionVariableInLayout())
				yield return new FormVariable(new Variable(varsPart) { Type = eDBType.BOOLEAN }, "ItemSelected");
		}

		// Returns true for the types whose generated Load code or usage tips refer to start and
		// count; SDT and base table grids return false.
		public bool RequiresPagingVariables()
		{
			GridType_Enum type = GridType;
			return type == GridType_Enum.WithoutBaseTable || type == GridType_Enum.WithoutBaseTableForEachInfered || type == GridType_Enum.DataProviderGrid;
		}

		// Search variables are needed only in Default mode, and only when at least one FilterNode
		// exists.
		public bool RequiresSearchVariables()
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			return filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.Default && filtersNode.GetChildrenByType<FilterNode>().Any();
		}

		// The search action depends only on OnDemand mode, even when the FiltersNode has no
		// children.
		public bool RequiresSearchAction()
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			return filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand;
		}

		// Emits the grid data block: conditions from GenerateGridConditionsPropertyValue, one
		// order entry per OrdersNode option with its attribute and direction pairs, and one search
		// attribute per filter variable. The begin and end tags of orders and search are always
		// written, even when empty.
		internal void AppendGridData(StringBuilder sb)
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			OrdersNode ordersNode = GetChildByType<OrdersNode>();
			sb.Append(SDLayoutHelper.BeginGridData(GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue()));
			sb.Append(SDLayoutHelper.BeginGridDataOrders());
			if (ordersNode != null)
			{
				foreach (OrderOption order in ordersNode.GecyviLorptions())
				{
					sb.Append(SDLayoutHelper.BeginGridDataOrder(order.Description));
					foreach (var (attribute, ascending) in order.Attributes)
					{
						sb.Append(SDLayoutHelper.GridDataOrderAttribute(attribute, ascending));
					}
					sb.Append(SDLayoutHelper.EndGridDataOrder());
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataOrders());
			sb.Append(SDLayoutHelper.BeginGridDataSearch());
			// Search attributes are added only in Default mode, matching RequiresSearchVariables.
			if (filtersNode != null && filtersNode.Children.Any() && filtersNode.VisualizationMode == VisualizationModeEnum.Default)
			{
				foreach (FilterNode filterNode in filtersNode.GetChildrenByType<FilterNode>())
				{
					sb.Append(SDLayoutHelper.GridDataAttribute($"&{filterNode.GetVariableNameFromId("FilterVariable")}", filterNode.Name));					
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataSearch());
			sb.Append(SDLayoutHelper.EndGridData());
		}
		#endregion Common logic

		#region Exposed variables definer and related logic

		// Example: a main SDT variable named X with LevelGridSDT "Items" gives "&X.Items"; an
		// empty level gives "&X".
		internal string GetSDTCollection()
		{
			string result = "&" + GetMainSDT();
			if (!string.IsNullOrEmpty(LevelGridSDT))
				return result + "." + LevelGridSDT;
			return result;
		}

		// Returns this grid's own SDT variable when it defines one. Otherwise it asks the SDT
		// definer node, recursing through grid nodes or taking an AttributesNode's level SDT. Any
		// other definer, including none, raises an error naming this grid and its SDT element.
		internal string GetMainSDT()
		{
			if (GridDefinesSDT())
			{
				return GridSDTVariableName();
			}

			BaseDesignerNode sdtDefinerNode = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (sdtDefinerNode is BaseGridNode)
			{
				return ((BaseGridNode)sdtDefinerNode).GetMainSDT();
			}
			else if (sdtDefinerNode is AttributesNode)
			{
				return ((AttributesNode)sdtDefinerNode).GetLevelSDT();
			}

			throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, LevelGridSDT)));
		}

		// True only for SDT grids without a level, which are the same grids that GetVariables
		// gives an SDTVariable.
		internal bool GridDefinesSDT()
		{
			if (GridType != GridType_Enum.SDTGrid)
				return false;

			if (string.IsNullOrEmpty(LevelGridSDT))
				return true;

			return false;
		}

		// The variable is named from the SDTVariable template declared on the class.
		internal string GridSDTVariableName()
		{
			return this.GetVariableNameFromId("SDTVariable");
		}

		#endregion Exposed variables definer and related logic

		#region BaseDesignerNode overrides

		// Data provider grids are checked against the data provider's output structure. Base table
		// grids always pass. Every other type fails when it contains an OrdersNode, because only
		// base table grids may have orders.
		protected override bool InternalValidateData(OutputMessages output)
		{
			switch(GridType)
			{
				case GridType_Enum.DataProviderGrid:
					return ValidateDataProviderGrid(output);

				case GridType_Enum.WithBaseTable:
					return true;

				default:
					if (HasChildNodeType(typeof(OrdersNode)))
					{
						output.Add(new OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					return true;
			}
		}

		// Checks every variable instead of stopping at the first mismatch, so all errors are
		// reported in one pass.
		private bool ValidateDataProviderGrid(OutputMessages output)
		{
			bool isValid = true;

			// Verify that all variables loaded from the data provider map a member in its structure
			List<string> names = GetValidNamesFromDataProvider();
			foreach (IGridVariableNode varNode in GridVariables)
			{
				// Only variables loaded from the data provider are checked. The name match uses
				// List.Contains, which is case-sensitive for strings.
				if (varNode.LoadFromDataProvider && !names.Contains(varNode.InternalName))
				{
					output.Add(new OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember, varNode.InternalName, DataProvider.GetFullQualifiedName((KBModel)FormDesignerPart.Model))));
					isValid = false;
				}
			}
			return isValid;
		}

		// Collects the names of the leaf items directly under the root of the data provider's
		// output SDT; nested levels are not searched.
		private List<string> GetValidNamesFromDataProvider()
		{
			List<string> names = new List<string>();
			KBModel model = (KBModel)FormDesignerPart.Model;
			SDT outputSdt = ((Jalnora.Common.Properties.PropertiesObject)DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
			foreach (SDTItem item in outputSdt.SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem))
			{
				names.Add(item.Name);
			}

			return names;
		}

        // Every grid node returns the same fixed help page id, whatever its GridType.
        public override int GetHelpPageId()
        {
            return 20912;
        }


        #endregion BaseDesignerNode overrides
    }
}
