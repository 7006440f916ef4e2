/*
 * Defines an abstract grid node for a panel designer. The node picks a GridType from whichever
 * source is set: an SDT, a data provider, attributes, or variables. From that type it generates
 * the Load event text, the form variables, the layout XML and the grid data section. GridType is
 * read by load generation, variable declaration, paging and condition output and validation, so
 * changing its priority changes all of them together. The generated Load code for data provider
 * and inferred for-each grids uses the LoadCount and LoadRow variables that GetVariables declares
 * only for those two types. Control, variable and event names come from the ids in the class
 * attributes, resolved through GetControlNameFromId, GetVariableNameFromId and GetEventNameFromId.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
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
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Grid", ControlType_Enum.Grid, ControlVisibilityType_Enum.Visible, "{InternalName}")]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Visible, "DP_SDT_ITEM_{InternalName}", true)]
	[ControlDef("GridFilter", ControlType_Enum.Grid, ControlVisibilityType_Enum.Visible, "GridFilter_{InternalName}")]
	[ControlDef("GridSummary", ControlType_Enum.Grid, ControlVisibilityType_Enum.Visible, "GridSummary_{InternalName}")]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.Visible, "ItemSelected_{InternalName}", true)]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.Visible, "LoadRow_{InternalName}", true)]
	[MethodDef("SubLoadRowVars", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_LoadRowVars{InternalName}'")]
	[MethodDef("DefaultAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_GridDefaultAction{InternalName}'")]
	[MethodDef("UserDefaultAction", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_GridDefaultAction{InternalName}'")]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Visible, "{InternalName}_SDT", true)]
	[MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "{InternalName}.Load")]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.Visible, "LoadCount_{InternalName}", true)]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator,
		IVariablesGenerator,
		ISDLayoutGenerator,
		INodeIsVisibleProperty,
		IGetCommands
	{
		/// <summary>
		/// Uses the internal name as the caption, and falls back to the base caption while that
		/// name is null or empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}

				return InternalName;
			}
		}

		/// <summary>
		/// Lazily yields a single command that changes the grid layout.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandChangeGridLayout();
		}

		/// <summary>
		/// Like every property below, the value is stored in the node's property bag under a
		/// literal key, so the getter and setter strings must stay identical.
		/// </summary>
		[DefaultValue("<default>")]
		[NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
		public string Page
		{
			get { return GetPropertyValue<string>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("")]
		[NodePropertyDefinition]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		[DefaultValue("")]
		public Jalnora.SELDAZO.Common.Code AdvancedConditions
		{
			get { return GetPropertyValue<Jalnora.SELDAZO.Common.Code>("AdvancedConditions"); }
			set { SetPropertyValue("AdvancedConditions", value); }
		}

		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		public ParseAttributesList DefinedBy
		{
			get { return GetPropertyValue<ParseAttributesList>("DefinedBy"); }
			set { SetPropertyValue("DefinedBy", value); }
		}

		[Category("Data Source")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(DataProvider))]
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

		[Category("SDT")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference GridSDT
		{
			get { return GetPropertyValue<KBObjectReference>("GridSDT"); }
			set { SetPropertyValue("GridSDT", value); }
		}

		public SDT BasedOnSdtObject
		{
			get
			{
				// Null when GridSDT is unset or resolves to an object that is not an SDT.
				KBObjectReference sdtReference = GridSDT;
				return sdtReference?.GetKBObject(FormDesignerPart.Model) as SDT;
			}
		}

		[Category("SDT")]
		[NodePropertyDefinition]
		public string LevelGridSDT
		{
			get { return GetPropertyValue<string>("LevelGridSDT"); }
			set { SetPropertyValue("LevelGridSDT", value); }
		}

		/// <summary>
		/// Shown only while the grid has an AttributesNode child, as decided in IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Grid Summary")]
		public SummaryLocation_Enum SummaryLocation
		{
			get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
			set { SetPropertyValue("SummaryLocation", value); }
		}

		/// <summary>
		/// BaseTrn is shown only with no data provider and at least one grid attribute; for
		/// example, a grid with attributes and a data provider hides it. SummaryLocation needs an
		/// AttributesNode child, and every other property is visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "BaseTrn": return DataProvider == null && !GridAttributes.IsEmpty();
				case "SummaryLocation": return GetChildByType<AttributesNode>() != null;
				default: return true;
			}
		}

		/// <summary>
		/// Fixed-position filters with at least one child get a table named after the GridFilter
		/// id, with the filters in the first row and the grid in the second. In every other case
		/// only the grid layout is returned.
		/// </summary>
		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			FiltersNode filters = GetChildByType<FiltersNode>();
			if (filters != null && filters.VisualizationMode == VisualizationModeEnum.FixedPosition && !filters.Children.IsEmpty())
			{
				StringBuilder layout = new StringBuilder();
				layout.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter")));
				layout.Append(SDLayoutHelper.BeginTableRow());
				layout.Append(SDLayoutHelper.BeginTableCell());
				layout.Append(filters.GetLayout(s, layoutRoot));
				layout.Append(SDLayoutHelper.EndTableCell());
				layout.Append(SDLayoutHelper.EndTableRow());

				layout.Append(SDLayoutHelper.BeginTableRow());
				layout.Append(SDLayoutHelper.BeginTableCell());
				layout.Append(GetGridLayout(s, layoutRoot));
				layout.Append(SDLayoutHelper.EndTableCell());
				layout.Append(SDLayoutHelper.EndTableRow());

				layout.Append(SDLayoutHelper.EndTable());
				return layout.ToString();
			}
			else
			{
				return GetGridLayout(s, layoutRoot);
			}
		}

		/// <summary>
		/// Builds a high-priority action bar item bound to the filters node's ShowFilters control
		/// and event, using the image from the designer settings. It requires a FiltersNode child,
		/// because filterNode is dereferenced without a check.
		/// </summary>
		internal string GetSearchButtonLayout(System.Xml.XmlNode layoutRoot, LayoutSize s)
		{
			SDPanelDesignerSettings sdPanelDesignerSettings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
			FiltersNode filterNode = GetChildByType<FiltersNode>();
			return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) + SDLayoutHelper.Action(filterNode.GetControlNameFromId("ShowFilters"), filterNode.GetEventNameFromId("ShowFilters"), 0, 0, string.Empty, true,
				InvisibleModeEnum.CollapseSpace, true, sdPanelDesignerSettings.ShowFiltersActionImage, null, ImagePositionEnum.AboveText, null) + SDLayoutHelper.EndActionBarItem();
		}

		/// <summary>
		/// Parses the content layout as XML and appends the attributes node's layout as the last
		/// children of the first grid element found at any depth. The content layout must therefore
		/// be a single-root document that contains a grid element.
		/// </summary>
		private string GetGridLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			string layout = GetGridContentLayout(s, layoutRoot);
			AttributesNode attributesNode = GetChildByType<AttributesNode>();
			if (attributesNode != null)
			{
				System.Xml.XmlDocument xmlLayout = new System.Xml.XmlDocument();
				xmlLayout.InnerXml = layout;
				XmlNode gridLayout = xmlLayout.SelectSingleNode("//grid");
				string metadataLayout = attributesNode.GetLayout(s, layoutRoot);
				gridLayout.InnerXml += metadataLayout;
				layout = xmlLayout.InnerXml;
			}
			return layout;
		}

		/// <summary>
		/// Supplies the empty body for the SubLoadRowVars subroutine, which every Load variant
		/// below calls with Do.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string GenerateLoadRowVarsSubroutine()
		{
			return string.Empty;
		}

		[BaseDesignerNodeMethodImplementer("Load")]
		public string GenerateLoadMethod()
		{
			// The Load body depends entirely on GridType; an enum value without a case yields
			// null.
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

		/// <summary>
		/// Reached only for DataProviderGrid, which requires DataProvider to be non-null. The cast
		/// yields null when the reference resolves to a non-data-provider object, and that case
		/// throws below.
		/// </summary>
		private string GenerateLoadMethodDataProviderGrid()
		{
			SDForm form = FormDesignerPart.RootElement as SDForm;

			DataProvider dataprovider = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;
			if (dataprovider == null)
			{
				throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);
			}

			StringBuilder sb = new StringBuilder();

			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));
			AttributesNode attributesNode = GetChildByType<AttributesNode>();
			// The top summary row is emitted only on the first page, when start is 0, and it
			// counts toward LoadCount so the later paging comparisons include it.
			if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
				sb.AppendLine(string.Format("If &{0} = 0", form.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			// Iterates over the data provider's output, passing the argument list built by
			// GenerateParameterOrdering.
			sb.AppendLine(string.Format("For &{0} in {1}.Udp({2})",
				GetVariableNameFromId("DataProviderSdtItem"), dataprovider.Name, GenerateParameterOrdering(dataprovider)));
			sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			// LoadRow starts True for each row; the generated code between here and the check
			// below can set it to False to skip the row.
			sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));
			AppendInitializeInGridItemsCode(sb);
			AppendSpecificLoadCode(sb);
			UserMethodGeneratorHelper userhelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userhelper.GetUserSectionStart());
			sb.AppendLine(userhelper.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			// Without paging parameters, the data provider returns every row and the generated
			// code pages itself. A row loads when LoadCount is in (start, start + count], or
			// whenever count is 0. For example, start 20 and count 10 load rows 21 to 30. A
			// skipped row undoes its increment so it takes no position. With paging parameters,
			// start and count are passed to the provider, so each returned row is loaded.
			if (!ParametersHelper.ContainsPagingParameters(dataprovider))
			{
				sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
				sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0",
					GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
				sb.AppendLine("Else");
				sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			else
			{
				sb.AppendLine("Load");
			}
			sb.AppendLine("EndFor");

			if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				// The bottom summary is added only when fewer than count rows were loaded. Without
				// paging parameters LoadCount also counts rows before the page, so start is added.
				sb.AppendLine(ParametersHelper.ContainsPagingParameters(dataprovider)
					? string.Format("If &{0} < &{1}", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count"))
					: string.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count"), form.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}

			return sb.ToString();
		}

		/// <summary>
		/// GridType is read once, and each grid variable appends its own per-row initialization for
		/// that type, with this node as context.
		/// </summary>
		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			GridType_Enum gridType = GridType;
			foreach (IGridVariableNode varNode in GridVariables)
			{
				sb.Append(varNode.InitializeGridVariable(gridType, this));
			}
		}

		/// <summary>
		/// Builds the comma-separated argument list from the first signature, leaving out
		/// ReturnValue. OrderBy, Count and Skip, in any letter case, map to the form's OrderBy,
		/// count and start variables. Any other parameter must match a FilterNode whose
		/// InternalName equals its candidate name, or an exception is thrown. For example, (Skip,
		/// Count, Name) gives "&amp;&lt;start&gt;,&amp;&lt;count&gt;,&amp;&lt;filter var&gt;". With
		/// no signature, the result is an empty string.
		/// </summary>
		private string GenerateParameterOrdering(DataProvider dataprovider)
		{
			SDForm form = (SDForm)FormDesignerPart.RootElement;
			Signature signature = dataprovider.GetSignatures().FirstOrDefault();
			if (signature != null)
			{
				// Sized one smaller than the parameter count, on the expectation that one
				// parameter is ReturnValue.
				string[] parameters = new string[signature.ParametersCount - 1];
				int paramCount = 0;
				foreach (Parameter param in signature.Parameters.Where(p => p.Name != "ReturnValue"))
				{
					// A parameter with no Object is skipped without advancing paramCount, so later
					// arguments shift left.
					if (param.Object == null)
					{
						continue;
					}

					switch (param.Name.ToLowerInvariant())
					{
						case "orderby":
							parameters[paramCount] = "&" + form.GetVariableNameFromId("OrderBy");
							break;

						case "count":
							parameters[paramCount] = "&" + form.GetVariableNameFromId("count");
							break;

						case "skip":
							parameters[paramCount] = "&" + form.GetVariableNameFromId("start");
							break;

						default:
							FiltersNode filters = GetChildByType<FiltersNode>();
							if (filters != null)
							{
								bool foundFilters = false;
								string paramName = ParametersHelper.CandidateParameterName(param);
								foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
								{
									if (filter.InternalName == paramName)
									{
										foundFilters = true;
										parameters[paramCount] = "&" + filter.GetVariableNameForLoadEvent();
										break;
									}
								}
								if (!foundFilters)
								{
									throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, param.Name));
								}
							}
							break;
					}

					paramCount++;
				}

				return string.Join(",", parameters);
			}

			return string.Empty;
		}

		/// <summary>
		/// An SDT grid's Load contains no loop or paging, only the specific load code, the user
		/// section and the subroutine call.
		/// </summary>
		private string GenerateLoadMethodSDTGrid()
		{
			StringBuilder sb = new StringBuilder();
			AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper userhelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userhelper.GetUserSectionStart());
			sb.AppendLine(userhelper.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			return sb.ToString();
		}

		private string GenerateLoadMethodNoBaseTable()
		{
			StringBuilder sb = new StringBuilder();
			// Writes a usage comment block into the generated Load event, listing the variables
			// that user code can read there.
			sb.AppendLine("/* Usage tips:");
			sb.AppendLine("&SearchText: Contains the text placed in the search field");
			sb.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
			sb.AppendLine("&start: Contains the index of the first record that should be loaded");
			sb.AppendLine("&count: Contains the amount of records that should be loaded");
			sb.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
			sb.AppendLine("*/");
			UserMethodGeneratorHelper userhelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userhelper.GetUserSectionStart());
			sb.AppendLine(userhelper.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			return sb.ToString();
		}

		/// <summary>
		/// Lazily yields conditions in order: each filter's condition, then Conditions split on
		/// ';', then AdvancedConditions split on ';'. Splitting keeps empty pieces, so
		/// "A&gt;1;B&lt;2;" yields "A&gt;1", "B&lt;2" and "", and callers drop the blank ones.
		/// </summary>
		private IEnumerable<string> GetGridConditions()
		{
			FiltersNode filters = GetChildByType<FiltersNode>();
			if (filters != null && !filters.Children.IsEmpty())
			{
				foreach (string filterCondition in filters.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data))
				{
					yield return filterCondition;
				}
			}

			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
			{
				foreach (string cond in Conditions.Data.Split(';'))
				{
					yield return cond;
				}
			}

			if (AdvancedConditions != null && !string.IsNullOrEmpty(AdvancedConditions.StrCode))
			{
				foreach (string s in AdvancedConditions.StrCode.Split(';'))
				{
					yield return s;
				}
			}
		}

		/// <summary>
		/// Generates a For each loop that does its own paging, like the data provider variant
		/// without paging parameters. It also leaves the loop early with Exit once LoadCount passes
		/// start + count. For example, with start 0 and count 10, rows 1 to 10 load and the 11th
		/// row exits the loop.
		/// </summary>
		private string GenerateLoadMethodInferredForeach()
		{
			SDForm form = FormDesignerPart.RootElement as SDForm;
			AttributesNode attributesNode = GetChildByType<AttributesNode>();
			StringBuilder sb = new StringBuilder();

			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));
			if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
				sb.AppendLine(string.Format("If &{0} = 0", form.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}

			// Without a base transaction, the For each has no explicit table and relies on the
			// conditions and the defined by clause.
			if (BaseTrn != null)
			{
				sb.AppendLine(string.Format("\r\nFor each {0}", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model)));
			}
			else
			{
				sb.AppendLine("\r\nFor each");
			}
			// Each non-blank condition from GetGridConditions becomes its own where clause.
			foreach (string cond in GetGridConditions().Where(c => !string.IsNullOrWhiteSpace(c)))
			{
				sb.AppendLine(string.Format("where {0}", cond));
			}
			if (DefinedBy != null && !string.IsNullOrEmpty(DefinedBy.Data))
			{
				sb.AppendLine(string.Format("\r\n\t\tdefined by {0}", DefinedBy.Data));
			}

			sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));
			AppendInitializeInGridItemsCode(sb);
			AppendSpecificLoadCode(sb);

			Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper userhelper = new Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userhelper.GetUserSectionStart());
			sb.AppendLine(userhelper.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
			sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
			sb.AppendLine("Load");
			sb.AppendLine("Else");
			sb.AppendLine(string.Format("If  &{0} > &{1} + &{2}", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("Else");
			sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");

			// The bottom summary is added when the loop ended before filling the page. For
			// example, start 0, count 10 and 7 loaded rows give 7 < 10, so the summary row is
			// loaded.
			if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count"), form.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}

			return sb.ToString();
		}

		/// <summary>
		/// A grid with a base table gets no loop here; only the specific load code, the user
		/// section and the subroutine call are emitted.
		/// </summary>
		private string GenerateLoadMethodWithBaseTable()
		{
			StringBuilder sb = new StringBuilder();
			AppendSpecificLoadCode(sb);
			Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper userhelper =
				new Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userhelper.GetUserSectionStart());
			sb.AppendLine(userhelper.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			return sb.ToString();
		}

		public bool ShouldGenerateDefaultAction()
		{
			return true;
		}

		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{
			return string.Empty;
		}

		/// <summary>
		/// Because ShouldGenerateDefaultAction returns true, the event body is always built. It
		/// holds a DefaultAction user section followed by a call to the UserDefaultAction
		/// subroutine, whose body GenerateDefaultActionUserMethod leaves empty.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		public string GenerateDefaultActionMethod()
		{
			if (ShouldGenerateDefaultAction())
			{
				StringBuilder method = new StringBuilder();
				Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper userhelper = new UserMethodGeneratorHelper("DefaultAction");
				method.AppendLine(userhelper.GetUserSectionStart());
				method.AppendLine(userhelper.GetUserSectionEnd());
				method.AppendLine("Do " + GetEventNameFromId("UserDefaultAction"));
				return method.ToString();
			}

			return null;
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		/// <summary>
		/// Checks run in priority order: SDT, then data provider, then attributes, then variables.
		/// For example, a grid with both GridSDT and DataProvider set is an SDTGrid. A grid with
		/// only variables becomes WithoutBaseTableForEachInfered when any variable is based on an
		/// attribute and loads from it; otherwise it is WithoutBaseTable.
		/// </summary>
		public GridType_Enum GridType
		{
			get
			{
				if (GridSDT != null)
				{
					return GridType_Enum.SDTGrid;
				}
				else if (DataProvider != null)
				{
					return GridType_Enum.DataProviderGrid;
				}
				else if (!GridAttributes.IsEmpty())
				{
					return GridType_Enum.WithBaseTable;
				}
				else if (!GridVariables.IsEmpty())
				{
					if (GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.Attribute && varNode.LoadFromAttribute))
					{
						return GridType_Enum.WithoutBaseTableForEachInfered;
					}
					return GridType_Enum.WithoutBaseTable;
				}
				else
				{
					return GridType_Enum.WithoutBaseTable;
				}
			}
		}

		/// <summary>
		/// Only grids with a base table get this value; other types get null. Each non-empty filter
		/// condition is written on its own line ending in ';', then Conditions.Data is written as
		/// is. AdvancedConditions are not included here, unlike in GetGridConditions.
		/// </summary>
		public string GenerateGridConditionsPropertyValue()
		{
			if (GridType != GridType_Enum.WithBaseTable)
			{
				return null;
			}

			StringBuilder sb = new StringBuilder();

			FiltersNode filters = GetChildByType<FiltersNode>();
			if (filters != null && filters.GetChildrenByType<FilterNode>().Count() > 0)
			{
				foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
				{
					if (!string.IsNullOrEmpty(filter.Condition.Data))
					{
						sb.AppendLine(filter.Condition.Data + ";");
					}
				}
			}

			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
			{
				sb.AppendLine(Conditions.Data);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Lazily yields variables keyed by the ids declared on the class.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			GridType_Enum gridType = GridType;
			if (gridType == GridType_Enum.DataProviderGrid)
			{
				KBModel model = FormDesignerPart.Model;
				// The item variable is typed on the provider's output SDT: the whole SDT when
				// OutputCollection is true, otherwise the root's collection item level.
				SDT sdt = ((DataProvider)DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
				bool outputCollection = ((DataProvider)DataProvider.GetKBObject(model)).GetPropertyValue<bool>("OutputCollection");
				Variable variable = new Variable(varsPart);
				if (outputCollection)
				{
					VariableDefinitionHelper.DefineVariableOnSDT(variable, sdt);
				}
				else
				{
					VariableDefinitionHelper.DefineVariableOnSDTLevel(variable, sdt, sdt.SDTStructure.Root.CollectionItemName);
				}
				yield return new FormVariable(variable, "DataProviderSdtItem");
			}

			// LoadCount and LoadRow are declared for exactly the two grid types whose generated
			// Load code reads and writes them.
			if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
			{
				Variable variable = new Variable(varsPart);
				variable.Type = eDBType.INT;
				yield return new FormVariable(variable, "LoadCount");

				variable = new Variable(varsPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "LoadRow");
			}

			// The SDT variable exists only when this grid itself defines the SDT, meaning an SDT
			// grid with no level.
			if (GridDefinesSDT())
			{
				Variable variable = new Variable(varsPart);
				SDT sdt = GridSDT.GetKBObject(FormDesignerPart.Model) as SDT;
				VariableDefinitionHelper.DefineVariableOnSDT(variable, sdt);
				yield return new FormVariable(variable, "SDTVariable");
			}

			if (ContainsSelectionVariableInLayout())
			{
				Variable variable = new Variable(varsPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "ItemSelected");
			}
		}

		/// <summary>
		/// True for every grid type except WithBaseTable and SDTGrid.
		/// </summary>
		public bool RequiresPagingVariables()
		{
			var gridType = GridType;
			return gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid;
		}

		/// <summary>
		/// Search variables are needed only in Search mode with at least one FilterNode child; an
		/// empty filters node does not count.
		/// </summary>
		public bool RequiresSearchVariables()
		{
			FiltersNode filters = GetChildByType<FiltersNode>();
			return filters != null && filters.VisualizationMode == VisualizationModeEnum.Search && !filters.GetChildrenByType<FilterNode>().IsEmpty();
		}

		public bool RequiresSearchAction()
		{
			FiltersNode filters = GetChildByType<FiltersNode>();
			return filters != null && filters.VisualizationMode == VisualizationModeEnum.OnDemand;
		}

		/// <summary>
		/// Writes the grid data element named after the Grid control, carrying the conditions
		/// value, which is null unless the grid has a base table. The orders and search sections
		/// are always opened and closed, so they may be empty. Each order option lists its
		/// attribute pairs, and the search section lists filter variables only in Search mode.
		/// </summary>
		internal void AppendGridData(StringBuilder sb)
		{
			FiltersNode filters = GetChildByType<FiltersNode>();
			OrdersNode orders = GetChildByType<OrdersNode>();

			sb.Append(SDLayoutHelper.BeginGridData(GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue()));

			sb.Append(SDLayoutHelper.BeginGridDataOrders());
			if (orders != null)
			{
				foreach (OrderOption option in orders.GecyviLorptions())
				{
					sb.Append(SDLayoutHelper.BeginGridDataOrder(option.Description));
					foreach (var gridDataOrder in option.Attributes)
					{
						sb.Append(SDLayoutHelper.GridDataOrderAttribute(gridDataOrder.Item1, gridDataOrder.Item2));
					}
					sb.Append(SDLayoutHelper.EndGridDataOrder());
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataOrders());

			sb.Append(SDLayoutHelper.BeginGridDataSearch());
			if (filters != null && !filters.Children.IsEmpty() && filters.VisualizationMode == VisualizationModeEnum.Search)
			{
				foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
				{
					sb.Append(SDLayoutHelper.GridDataAttribute(string.Format("&{0}", filter.GetVariableNameFromId("FilterVariable")), filter.Name));
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataSearch());
			sb.Append(SDLayoutHelper.EndGridData());
		}

		/// <summary>
		/// Prefixes the main SDT variable with '&amp;' and appends the level when it is set; for
		/// example, main "X" and level "Items" give "&amp;X.Items".
		/// </summary>
		internal string GetSDTCollection()
		{
			return "&" + GetMainSDT() + (string.IsNullOrEmpty(LevelGridSDT) ? string.Empty : "." + LevelGridSDT);
		}

		#region IValidateableObject Members
		/// <summary>
		/// Data provider grids are checked only against their output SDT, so the orders rule is not
		/// applied to them. Any other grid that has an OrdersNode child fails unless it has a base
		/// table.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (GridType == GridType_Enum.DataProviderGrid)
			{
				return ValidateDataProviderGrid(output);
			}
			else if (this.HasChildNodeType(typeof(OrdersNode)) && GridType != GridType_Enum.WithBaseTable)
			{
				output.Add(new OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Adds one error for each variable that loads from the data provider and whose
		/// InternalName is not a leaf item name of the output SDT. It keeps going after a failure
		/// so that all mismatches are reported together. The name match is case-sensitive.
		/// </summary>
		private bool ValidateDataProviderGrid(OutputMessages output)
		{
			bool success = true;
			var validNames = GetValidNamesFromDataProvider();

			foreach (IGridVariableNode varNode in GridVariables)
			{
				if (varNode.LoadFromDataProvider && !validNames.Contains(varNode.InternalName))
				{
					output.Add(new OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember, varNode.InternalName, DataProvider.GetFullQualifiedName(FormDesignerPart.Model))));
					success = false;
				}
			}

			return success;
		}

		private List<string> GetValidNamesFromDataProvider()
		{
			List<string> validNames = new List<string>();
			Jalnora.Architecture.Common.Objects.KBModel model = FormDesignerPart.Model;

			// The output SDT is read from the data provider's OutputSDT property, the same
			// property GetVariables uses.
			SDT sdtOutput = ((Jalnora.Genexus.Common.Objects.DataProvider)DataProvider.GetKBObject(model))
				.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT")
				.GetKBObject(model) as SDT;
			foreach (var item in sdtOutput.SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem)) // only items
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

		/// <summary>
		/// Resolves the SDT variable that a grid reads from. A grid that defines its own SDT
		/// returns its variable. Otherwise the defining node decides: a grid recurses into its own
		/// GetMainSDT, and an attributes node returns its level SDT. A null or other definer ends
		/// in the exception.
		/// </summary>
		internal string GetMainSDT()
		{
			if (GridDefinesSDT())
			{
				return GridSDTVariableName();
			}

			BaseDesignerNode definerNode = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);
			BaseGridNode gridNode = definerNode as BaseGridNode;
			if (gridNode != null)
			{
				return gridNode.GetMainSDT();
			}

			AttributesNode attributesNode = definerNode as AttributesNode;
			if (attributesNode != null)
			{
				return attributesNode.GetLevelSDT();
			}

			throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, LevelGridSDT)));
		}

		/// <summary>
		/// True only for an SDT grid whose LevelGridSDT is empty; a grid bound to a level relies on
		/// the defining node found in GetMainSDT.
		/// </summary>
		internal bool GridDefinesSDT()
		{
			if (GridType != GridType_Enum.SDTGrid)
			{
				return false;
			}

			return string.IsNullOrEmpty(LevelGridSDT);
		}

		internal string GridSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}
	}
}
