/*
 * Turns a grid node in the panel designer into generated code, layout XML and variable
 * definitions. GridType picks one of five kinds from the node's properties, checked in a fixed
 * order, and most other members branch on that kind. GenerateLoadMethod dispatches on the kind to
 * build the Load event text. The data-provider and inferred For each variants keep LoadCount and
 * LoadRow, which GetVariables declares for those same kinds, and compare them with the form's
 * start and count to load only the requested page. GetLayout nests the filters and attribute
 * layouts into the grid XML. Validation rejects orders on grids without a base table and checks
 * data-provider variables against the leaf items of the provider's output SDT.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common;
using Jalnora.Common.Collections;
using Jalnora.Common.Controls;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{


	[ControlDef("Grid", ControlType_Enum.PROPERTY, ControlVisibilityType_Enum.Never, "{InternalName}", false)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Generator, "DP_SDT_ITEM_{InternalName}", true)]
	[ControlDef("GridFilter", ControlType_Enum.PROPERTY, ControlVisibilityType_Enum.Never, "GridFilter_{InternalName}", false)]
    [ControlDef("GridSummary", ControlType_Enum.PROPERTY, ControlVisibilityType_Enum.Never, "GridSummary_{InternalName}", false)]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.Generator, "ItemSelected_{InternalName}", true)]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.Generator, "LoadRow_{InternalName}", true)]
	[MethodDef("SubLoadRowVars", MethodType_Enum.Generator, MethodVisibilityType_Enum.Never, "'U_LoadRowVars{InternalName}'", false)]
	[MethodDef("DefaultAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_GridDefaultAction{InternalName}'", false)]
	[MethodDef("UserDefaultAction", MethodType_Enum.Generator, MethodVisibilityType_Enum.Never, "'U_GridDefaultAction{InternalName}'", false)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Generator, "{InternalName}_SDT", true)]
	[MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.Load", false)]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.Generator, "LoadCount_{InternalName}", true)]
	public abstract partial class BaseGridNode : BaseDesignerNode,
		IMethodsGenerator,
		IVariablesGenerator,
		ISDLayoutGenerator,
		INodeIsVisibleProperty,
		IGetCommands
	{		
		public override string InternalCaption
		{
			get
			{
				// InternalName is null or empty until one is assigned, so the caption falls back
				// to the base caption.
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				return InternalName;
			}
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The grid contributes exactly one designer command, yielded lazily each time
			// GetCommands is enumerated.
			yield return new CommandChangeGridLayout();
		}

		[DefaultValue("<default>")]
		[NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
		public string Page
		{
			get { return GetPropertyValue<string>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		[DefaultValue("")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		[DefaultValue("")]
		[NodePropertyDefinition]		
		[BaseDesignerNodeVisibleResolver("")]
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

		[KBObjectReferenceSettings(typeof (DataProvider))]
		[Category("Data Source")]
		[NodePropertyDefinition]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		[Category("Data Source")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[KBObjectReferenceSettings(typeof(Transaction))]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { SetPropertyValue("BaseTrn", value); }
		}

		[NodePropertyDefinition]
		[Category("SDT")]
		[KBObjectReferenceSettings(typeof (Jalnora.Genexus.Common.Objects.SDT))]
		public KBObjectReference GridSDT
		{
			get { return GetPropertyValue<KBObjectReference>("GridSDT"); }
			set { SetPropertyValue("GridSDT", value); }
		}

		public Jalnora.Genexus.Common.Objects.SDT BasedOnSdtObject
		{
			// This is null when GridSDT is unset or when the reference resolves to something that
			// is not an SDT, because the as cast fails quietly instead of throwing.
			get { return (GridSDT != null) ? GridSDT.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT : null; }
		}

		[Category("SDT")]
		[NodePropertyDefinition]
		public string LevelGridSDT
		{
			get { return GetPropertyValue<string>("LevelGridSDT"); }
			set { SetPropertyValue("LevelGridSDT", value); }
		}


		[Category("Grid Summary")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public SummaryLocation_Enum SummaryLocation
		{
			get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
			set { SetPropertyValue("SummaryLocation", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{		
			// Any property not named here stays visible.
			switch (propertyName)
			{
				case "BaseTrn":
					// BaseTrn is hidden as soon as a DataProvider is set. Without one, it is shown
					// only while GridAttributes has entries.
					if (DataProvider == null)
					{
						return !GridAttributes.IsEmpty(); 
					}
					return false;
				case "SummaryLocation":
					// The summary position only matters when an AttributesNode child exists,
					// because the Load generators emit summary rows only in that case.
					return GetChildByType<AttributesNode>() != null;
			}
			return true;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			// Only fixed-position filters with at least one child get their own row. Other filter
			// modes contribute no layout here and return the bare grid.
			if (filtersNode != null && !filtersNode.Children.IsEmpty() && filtersNode.VisualizationMode == VisualizationModeEnum.FixedPosition)
			{
				StringBuilder sb = new StringBuilder();

				// This builds a one-column table named after the GridFilter control, with the
				// filters in the first row and the grid in the second, so the filters render above
				// the grid.
				sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter"), null, null));
				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(filtersNode.GetLayout(s, layoutRoot));
				sb.Append(SDLayoutHelper.EndTableCell());
				sb.Append(SDLayoutHelper.EndTableRow());

				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(GetGridLayout(s, layoutRoot));
				sb.Append(SDLayoutHelper.EndTableCell());
				sb.Append(SDLayoutHelper.EndTableRow());

				sb.Append(SDLayoutHelper.EndTable());
				return sb.ToString();
			}
			return GetGridLayout(s, layoutRoot);
		}

		internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
		{
			// Filters is dereferenced without a check, so callers must only ask for the search
			// button when a FiltersNode child exists.
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			FiltersNode filters = GetChildByType<FiltersNode>();

			// This emits a single high-priority action bar item that fires the filters node's
			// ShowFilters event and uses the image from the panel settings.
			return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
				SDLayoutHelper.Action(filters.GetControlNameFromId("ShowFilters"), filters.GetEventNameFromId("ShowFilters"), 0, 0, string.Empty, true,
                                InvisibleModeEnum.CollapseSpace, true, settings.ShowFiltersActionImage, null, ImagePositionEnum.AboveText, null) +
				SDLayoutHelper.EndActionBarItem();
		}

		private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			string grid = GetGridContentLayout(s, layoutRoot);
            AttributesNode attributesNode = GetChildByType<AttributesNode>();
			if (attributesNode != null)
			{
                XmlDocument xmlDoc = new XmlDocument();
                // The grid content must be well-formed XML containing a grid element, or the parse
                // or the gridNode access fails.
                xmlDoc.InnerXml = grid;
				// The //grid path takes the first grid element at any depth, so the attribute
				// layout is appended after that element's existing children.
				XmlNode gridNode = xmlDoc.SelectSingleNode("//grid");
                string sub = attributesNode.GetLayout(s, layoutRoot);
                gridNode.InnerXml = gridNode.InnerXml + sub;
                grid = xmlDoc.InnerXml;
			}
			return grid;
		}

		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string GenerateLoadRowVarsSubroutine()
		{
			// The subroutine body is generated empty, and only the Do call in each Load variant
			// refers to it.
			return string.Empty;
		}

		[BaseDesignerNodeMethodImplementer("Load")]
		public string GenerateLoadMethod()
		{	
			// This returns null when GridType is not one of the five listed kinds.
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

		private string GenerateLoadMethodDataProviderGrid()
		{
			SDForm form;
			StringBuilder sb;

			AttributesNode attributesNode = GetChildByType<AttributesNode>();
			form = FormDesignerPart.RootElement as SDForm;

			// The reference is resolved against the current model, and a missing or
			// non-DataProvider object stops generation with an exception.
			DataProvider dataprovider = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;
			if (dataprovider == null)
			{
				throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);
			}

			sb = new StringBuilder();
			// LoadCount starts at zero on every Load and counts the rows kept so far, including a
			// top summary row when there is one.
			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));
			// On the first page only (start = 0), a summary item is loaded before the data and
			// counted as one row, so it takes a slot in that page.
			if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
				sb.AppendLine(string.Format("If &{0} = 0", form.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			// This iterates the provider's result, calling it with arguments ordered by
			// GenerateParameterOrdering to match its signature.
			sb.AppendLine(string.Format("For &{0} in {1}.Udp({2})", GetVariableNameFromId("DataProviderSdtItem"),	dataprovider.Name, GenerateParameterOrdering(dataprovider)));

			sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			// LoadRow is reset to True for each item, so code in the user section or
			// SubLoadRowVars can set it to False to skip that item.
			sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));

			AppendInitializeInGridItemsCode(sb);

			AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userMethodHelper.GetUserSectionStart());
			sb.AppendLine(userMethodHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

			// A provider with paging parameters receives start and count directly and pages its
			// own output, so every item is loaded. Otherwise the generated code keeps only the
			// requested window.
			if (!ParametersHelper.ContainsPagingParameters(dataprovider))
			{
				sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
				// This keeps rows whose running number falls in (start, start + count], or all
				// rows when count is 0. With start = 10 and count = 5, items 11 through 15 are
				// loaded.
				sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0",
					GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"),
					form.GetVariableNameFromId("count")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
				sb.AppendLine("Else");
				// A skipped item is taken back off LoadCount, so it does not use up a place in the
				// page.
				sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");

			}
			else
			{
				sb.AppendLine("Load");
			}
			sb.AppendLine("EndFor");
			if (attributesNode != null)
			{
				if (SummaryLocation == SummaryLocation_Enum.Bottom)
				{
					// A bottom summary is added only when fewer rows than count were loaded,
					// meaning the data ran out before the page was full.
					sb.AppendLine(string.Format("If &{0} < &{1}", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count")));
					sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
					sb.AppendLine("Load");
					sb.AppendLine("EndIf");
				}
			}
			return sb.ToString();
		}

		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			GridType_Enum gridType = GridType;
			// Each grid variable adds its own initialization text for the current grid kind, in
			// GridVariables order.
			foreach (IGridVariableNode varNode in GridVariables)
			{
				sb.Append(varNode.InitializeGridVariable(gridType, this));
			}
		}

		private string GenerateParameterOrdering(DataProvider dataprovider)
		{
			SDForm form;
			Signature signature;

			string[] names;
			int index = 0;
			form = (SDForm)FormDesignerPart.RootElement;
			// Only the first signature is used. A provider with no signature gets an empty
			// argument list, which produces "Udp()".
			signature = dataprovider.GetSignatures().FirstOrDefault();
			if (signature == null)
			{
				return string.Empty;
			}
			// The array has one slot fewer than the parameter count. Slots are filled in order,
			// one for each parameter that is not ReturnValue and has a non-null Object.
			names = new string[signature.ParametersCount - 1];
			foreach (Parameter parameter in signature.Parameters.Where(p => p.Name != "ReturnValue"))
			{
				if (parameter.Object != null)
				{
					// Matching is case-insensitive, so "OrderBy", "orderby" and "ORDERBY" all map
					// to the form's OrderBy variable.
					string kind = parameter.Name.ToLowerInvariant();
					if (kind == "orderby")
					{
						names[index] = "&" + form.GetVariableNameFromId("OrderBy");
					}
					else if (kind == "count")
					{
						names[index] = "&" + form.GetVariableNameFromId("count");
					}
					else if (kind == "skip")
					{
						// The provider's skip parameter receives the form's start variable, which
						// is the number of records already shown.
						names[index] = "&" + form.GetVariableNameFromId("start");
					}
					else
					{
						FiltersNode filtersNode = GetChildByType<FiltersNode>();
						if (filtersNode != null)
						{
							bool found = false;
							// Any other parameter must match a filter whose InternalName equals
							// the candidate name from ParametersHelper, and the filter's
							// load-event variable is passed.
							string candidateParameterName = ParametersHelper.CandidateParameterName(parameter);
							foreach (FilterNode filter in filtersNode.GetChildrenByType<FilterNode>())
							{
								if (filter.InternalName == candidateParameterName)
								{
									names[index] = "&" + filter.GetVariableNameForLoadEvent();
									found = true;
									break;
								}
							}

							if (!found)
							{
								// When filters exist but none matches, generation stops with an
								// error naming the unmatched parameter.
								throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, parameter.Name));
							}
						}
					}
					index++;
				}
			}
			// The arguments are joined with commas in signature order, for example
			// "&OrderBy,&count,&start".
			return string.Join(",", names);
		}

		private string GenerateLoadMethodSDTGrid()
		{
			StringBuilder sb;
			UserMethodGeneratorHelper userMethodHelper;
			sb = new StringBuilder();
			// SDT grids add only the specific load code and the LoadRowVars hook. They have no
			// loop or paging because the rows come from the SDT collection.
			AppendSpecificLoadCode(sb);

			userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userMethodHelper.GetUserSectionStart());
			sb.AppendLine(userMethodHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			return sb.ToString();
		}

		private string GenerateLoadMethodNoBaseTable()
		{
			StringBuilder sb;
			sb = new StringBuilder();
			// A grid without a base table gets only a comment block listing the variables
			// available for a hand-written load, followed by the user section and the subroutine
			// call.
			sb.AppendLine("/* Usage tips:");
			sb.AppendLine("&SearchText: Contains the text placed in the search field");
			sb.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
			sb.AppendLine("&start: Contains the index of the first record that should be loaded");
			sb.AppendLine("&count: Contains the amount of records that should be loaded");
			sb.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
			sb.AppendLine("*/");
			UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userMethodHelper.GetUserSectionStart());
			sb.AppendLine(userMethodHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			return sb.ToString();
		}

		private IEnumerable<string> GetGridConditions()
		{
			FiltersNode filters = GetChildByType<FiltersNode>();
			// Filter conditions come first, then Conditions, then AdvancedConditions, and each is
			// emitted as a separate where clause.
			if (filters != null && !filters.Children.IsEmpty())
			{
				foreach (string condition in filters.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data))
				{
					if (!string.IsNullOrEmpty(condition))
					{
						yield return condition;
					}
				}
			}
			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
			{
				// Splitting on ';' and dropping empty parts means "A > 1;;B < 2;" yields two
				// conditions.
				foreach (string str3 in Conditions.Data.Split(';'))
				{
					if (!string.IsNullOrEmpty(str3))
					{
						yield return str3;
					}
				}
			}
			if (AdvancedConditions != null && !string.IsNullOrEmpty(AdvancedConditions.StrCode))
			{
				foreach (string str3 in AdvancedConditions.StrCode.Split(';'))
				{
					if (!string.IsNullOrEmpty(str3))
					{
						yield return str3;
					}
				}
			}
		}

		private string GenerateLoadMethodInferredForeach()
		{
			SDForm form;
			AttributesNode attributesNode;
			StringBuilder sb;
			UserMethodGeneratorHelper userMethodHelper;

			form = FormDesignerPart.RootElement as SDForm;
			attributesNode = GetChildByType<AttributesNode>();

			sb = new StringBuilder();
			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));

			if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
				sb.AppendLine(string.Format("If &{0} = 0", form.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}

			// With no BaseTrn, the For each names no table, so the base table has to come from the
			// attributes it uses.
			if (BaseTrn != null)
			{
				sb.AppendLine(string.Format("\r\nFor each {0}", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model)));
			}
			else
			{
				sb.AppendLine("\r\nFor each");
			}

			foreach (string condition in GetGridConditions())
			{
				sb.AppendLine(string.Format("where {0}", condition));					
			}

			// The defined by clause is written after the where clauses and inside the For each
			// header, before the loop body.
			if (DefinedBy != null && !string.IsNullOrEmpty(DefinedBy.Data))
			{
				sb.AppendFormat("\r\n\t\tdefined by {0}", DefinedBy.Data);
				sb.AppendLine();
			}

			sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));

			AppendInitializeInGridItemsCode(sb);

			AppendSpecificLoadCode(sb);

			userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userMethodHelper.GetUserSectionStart());
			sb.AppendLine(userMethodHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

			sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
			// The same window test as the data-provider grid decides which rows inside the loop
			// are loaded.
			sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"),
			                            form.GetVariableNameFromId("start"),
			                            form.GetVariableNameFromId("count")));

			sb.AppendLine("Load");
			sb.AppendLine("Else");
			// Once LoadCount passes start + count, the page is full and Exit leaves the For each,
			// so later records are not read.
			sb.AppendLine(string.Format("If  &{0} > &{1} + &{2}", GetVariableNameFromId("LoadCount"),
			                            form.GetVariableNameFromId("start"),
			                            form.GetVariableNameFromId("count")));
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("Else");

			sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");

			if (attributesNode != null)
			{
				if (SummaryLocation == SummaryLocation_Enum.Bottom)
				{
					// Here the bottom summary is added when LoadCount is below start + count,
					// meaning the loop ended before the page filled.
					sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count"), form.GetVariableNameFromId("start")));
					sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
					sb.AppendLine("Load");
					sb.AppendLine("EndIf");
				}
			}
			return sb.ToString();
		}

		private string GenerateLoadMethodWithBaseTable()
		{
			StringBuilder sb;
			UserMethodGeneratorHelper userMethodHelper;

			sb = new StringBuilder();

			// Grids with a base table have no loop or paging code here, only the specific load
			// code and the user hook.
			AppendSpecificLoadCode(sb);

			userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userMethodHelper.GetUserSectionStart());
			sb.AppendLine(userMethodHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			return sb.ToString();
		}

		public bool ShouldGenerateDefaultAction()
		{
			// This always returns true, so GenerateDefaultActionMethod never returns null.
			return true;
		}

		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{
			return string.Empty;
		}

		[BaseDesignerNodeMethodImplementer("DefaultAction")]	
		public string GenerateDefaultActionMethod()
		{
			if (ShouldGenerateDefaultAction())
			{
				StringBuilder sb = new StringBuilder();
				UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("DefaultAction");
				sb.AppendLine(userMethodHelper.GetUserSectionStart());
				sb.AppendLine(userMethodHelper.GetUserSectionEnd());
				// The generated default action contains an empty user section and then calls the
				// UserDefaultAction subroutine, whose body is generated empty.
				sb.AppendLine("Do " + GetEventNameFromId("UserDefaultAction"));
				return sb.ToString();
			}
			return null;
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			// No method gets extra parameters from this node, and user-edited parameters are never
			// kept.
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		public GridType_Enum GridType
		{
			get
			{
				// The checks run in priority order. A grid with both GridSDT and DataProvider set
				// is an SDT grid, and attributes are considered only when neither reference is
				// set.
				if (GridSDT != null)
				{
					return GridType_Enum.SDTGrid;
				}
				if (DataProvider != null)
				{
					return GridType_Enum.DataProviderGrid;
				}
				if (!GridAttributes.IsEmpty())
				{
					return GridType_Enum.WithBaseTable;
				}
				// With no attributes and no variables, the grid falls back to a hand-written load.
				if (GridVariables.IsEmpty())
				{
					return GridType_Enum.WithoutBaseTable;
				}
				// This returns the inferred-For-each kind when at least one variable is based on
				// an attribute and loads from it. Otherwise the grid stays without a base table.
				if (GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.Attribute && varNode.LoadFromAttribute))
				{
					return GridType_Enum.WithoutBaseTableForEachInfered;
				}
				return GridType_Enum.WithoutBaseTable;					
			}
		}

		public string GenerateGridConditionsPropertyValue()
		{
			StringBuilder sb;
			// Grid conditions are only emitted as a property for grids with a base table. Other
			// kinds return null and put their conditions into generated Load code.
			if (GridType != GridType_Enum.WithBaseTable)
			{
				return null;
			}
			sb = new StringBuilder();

			FiltersNode filters = GetChildByType<FiltersNode>();						
			if (filters != null && filters.GetChildrenByType<FilterNode>().Count() > 0)
			{
				foreach (FilterNode node in filters.GetChildrenByType<FilterNode>())
				{
					if (!string.IsNullOrEmpty(node.Condition.Data))
					{
						// Each non-empty filter condition goes on its own line ending with ';',
						// and the Conditions text is appended unchanged. With no conditions at
						// all, the result is an empty string, not null.
						sb.AppendLine(node.Condition.Data + ";");
					}
				}
			}
			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
			{
				sb.AppendLine(Conditions.Data);
			}
			return sb.ToString();
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			GridType_Enum gridType = GridType;
			Variable variable;

			if (gridType == GridType_Enum.DataProviderGrid)
			{
				KBModel model = FormDesignerPart.Model;
				// The provider's OutputSDT property is resolved to an SDT, and the item variable
				// is typed from it.
				Jalnora.Genexus.Common.Objects.SDT outputSDT = ((DataProvider)DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
				bool outputCollection = ((PropertiesObject)DataProvider.GetKBObject(model)).GetPropertyValue<bool>("OutputCollection");
				variable = new Variable(varsPart);
				// When OutputCollection is true, the variable is typed on the SDT itself.
				// Otherwise it is typed on the root's collection item level.
				if (outputCollection)
				{
					VariableDefinitionHelper.DefineVariableOnSDT(variable, outputSDT);
				}
				else
				{
					VariableDefinitionHelper.DefineVariableOnSDTLevel(variable, outputSDT,
						outputSDT.SDTStructure.Root.CollectionItemName);
				}
				yield return new FormVariable(variable, "DataProviderSdtItem");
			}

			// LoadCount and LoadRow are declared only for the two kinds whose Load code uses them.
			if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.INT;
				yield return new FormVariable(variable, "LoadCount");

				variable = new Variable(varsPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "LoadRow");
			}

			// The SDT variable is declared only by the grid that owns the SDT, meaning an SDT grid
			// with no level set.
			if (GridDefinesSDT())
			{
				variable = new Variable(varsPart);
				Jalnora.Genexus.Common.Objects.SDT mainSDT = GridSDT.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
				VariableDefinitionHelper.DefineVariableOnSDT(variable, mainSDT);
					
				yield return new FormVariable(variable, "SDTVariable");
			}

			if (ContainsSelectionVariableInLayout())
			{	
				variable = new Variable(varsPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "ItemSelected");
			}
		}

		public bool RequiresPagingVariables()
		{
			GridType_Enum gridType;
			gridType = GridType;
			// These are the kinds whose Load code refers to the start and count variables, either
			// in generated paging logic or in the usage tips.
			return gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid;
		}

		public bool RequiresSearchVariables()
		{
			FiltersNode filtersNode;
			filtersNode = GetChildByType<FiltersNode>();
			// Search variables are needed only in Search mode with at least one FilterNode child.
			return (filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.Search) && !(filtersNode.GetChildrenByType<FilterNode>().IsEmpty());
		}

		public bool RequiresSearchAction()
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			return (filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand);
		}

		internal void AppendGridData(StringBuilder sb)
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			OrdersNode orderNode = GetChildByType<OrdersNode>();

			// The grid data element carries the condition text from
			// GenerateGridConditionsPropertyValue, which is null for any kind other than
			// WithBaseTable.
			sb.Append(SDLayoutHelper.BeginGridData(GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue()));

			// The orders section is always written, and it is empty when there is no OrdersNode
			// child.
			sb.Append(SDLayoutHelper.BeginGridDataOrders());
			if (orderNode != null)
			{
				foreach (OrderOption order in orderNode.GecyviLorptions())
				{
					sb.Append(SDLayoutHelper.BeginGridDataOrder(order.Description));

					// Each order lists its attributes in order, each with its own ascending flag.
					foreach ((Jalnora.Genexus.Common.Objects.Attribute Key, bool Value) tuple in order.Attributes)
					{
						Jalnora.Genexus.Common.Objects.Attribute att = tuple.Key;
						bool ascending = tuple.Value;
						sb.Append(SDLayoutHelper.GridDataOrderAttribute(att, ascending));
					}
					sb.Append( SDLayoutHelper.EndGridDataOrder() );
				}
			}
			sb.Append( SDLayoutHelper.EndGridDataOrders() );

			sb.Append(SDLayoutHelper.BeginGridDataSearch());
			// Only Search mode lists the filter variables as searchable fields, each paired with
			// the filter's Name.
			if (filtersNode != null && !filtersNode.Children.IsEmpty() && filtersNode.VisualizationMode == VisualizationModeEnum.Search)
			{
				// Filters
				foreach (FilterNode filter in filtersNode.GetChildrenByType<FilterNode>())
				{
					sb.Append(SDLayoutHelper.GridDataAttribute(string.Format("&{0}", filter.GetVariableNameFromId("FilterVariable")), filter.Name));
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataSearch());

			sb.Append(SDLayoutHelper.EndGridData());
		}

		internal string GetSDTCollection()
		{
			// The main SDT variable is suffixed with the level when one is set, so "X_SDT" with
			// level "Items" gives "&X_SDT.Items".
			string sdt = "&" + GetMainSDT();
			if (!string.IsNullOrEmpty(LevelGridSDT))
			{
				return sdt + "." + LevelGridSDT;
			}
			return sdt;
		}

		internal string GetMainSDT()
		{
			Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node;
			// An owning grid answers with its own variable. Otherwise the SDT definer node is
			// asked, recursively through nested grids, until a grid or attributes node supplies
			// the name.
			if (GridDefinesSDT())
			{
				return GridSDTVariableName();
			}
			node = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (node is BaseGridNode)
			{
				return (node as BaseGridNode).GetMainSDT();
			}
			if (node is AttributesNode)
			{
				return (node as AttributesNode).GetLevelSDT();
			}
			// When no definer node is a grid or attributes node, generation stops with an error
			// naming this grid and the SDT element it is based on.
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, LevelGridSDT)));
		}

		internal bool GridDefinesSDT()
		{
			// Only an SDT grid with an empty level owns the SDT. A grid with a level reads a
			// sub-collection of an SDT owned by another node.
			if (GridType == GridType_Enum.SDTGrid)
			{
				if (string.IsNullOrEmpty(LevelGridSDT))
				{
					return true;
				}
			}
			return false;
		}

		internal string GridSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}

		#region IValidateData Members
		protected override bool InternalValidateData(OutputMessages output)
		{
			// Data-provider grids are checked only by ValidateDataProviderGrid and return early,
			// so the orders rule below is not applied to them.
			if (GridType == GridType_Enum.DataProviderGrid)
			{
				return ValidateDataProviderGrid(output);
			}
			// Orders are allowed only on grids with a base table, matching the orders section that
			// AppendGridData writes.
			if (GridType != GridType_Enum.WithBaseTable && this.HasChildNodeType(typeof(OrdersNode)))
			{
				output.Add(new OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, MessageLevel.Error,
										   new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		private bool ValidateDataProviderGrid(OutputMessages output)
		{
			bool valid = true;
			List<string> validNameList = GetValidNamesFromDataProvider();
			// Every variable that loads from the provider is checked, and all mismatches are
			// reported before returning false, not just the first.
			foreach (IGridVariableNode varNode in GridVariables)
			{
				if (varNode.LoadFromDataProvider)
				{
					// List.Contains uses default string equality, so the comparison is
					// case-sensitive.
					if (!validNameList.Contains(varNode.InternalName))
					{
						output.Add(new OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember, varNode.InternalName, DataProvider.GetFullQualifiedName(FormDesignerPart.Model))));
						valid = false;
					}
				}
			}
			return valid;
		}

		private List<string> GetValidNamesFromDataProvider()
		{
			List<string> validNames = new List<string>();
			KBModel model = FormDesignerPart.Model;
			// Valid names are the leaf items that GetItems returns from the root of the provider's
			// OutputSDT.
			foreach (SDTItem item in from i in (((PropertiesObject)DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT).SDTStructure.Root.GetItems<SDTItem>() where i.IsLeafItem select i)
			{
				validNames.Add(item.Name);
			}
			return validNames;
		}
		#endregion

		public override int GetHelpPageId()
		{
			return 20912;
		}
	}
}
