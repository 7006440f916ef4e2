/*
 * Turns a panel grid node's settings into generated code. The attributes on the class declare the
 * variables, controls, events and subroutines the node owns, each named from a template around
 * InternalName. The GridType property sorts the grid by its SDT, data provider, attributes and
 * variables. That type decides which Load body GenerateLoadMethod emits, which variables
 * GetVariables yields and whether validation checks the data provider. Layout generation wraps the
 * grid in a filter table when filters are in fixed position, and it adds the attributes child's
 * layout inside the grid element. The data provider and inferred For each bodies share LoadCount
 * and LoadRow to page rows through the form's start and count variables and to place an optional
 * summary row at the top or bottom.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Xml;

using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.UserControl;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Messages = LanviRa.Resources.Messages;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Utils;
using Jalnora.Common.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.Common.Properties;
using System.ComponentModel.Design;
using Jalnora.SELDAZO.ObjectDesigner.Design;
using Jalnora.Udm.Framework;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// Each definition binds an id used in code, such as LoadCount or Grid, to a name template. The
	// {InternalName} placeholder ties every generated name to this node, so two grids on one form
	// get separate variables, controls and events.
	[VariableDef("LoadCount", VariableVisibilityType_Enum.Protected, "LoadCount_{InternalName}", true)]
	[ControlDef("GridSummary", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Grid, ControlVisibilityType_Enum.Invisible, "GridSummary_{InternalName}", false)]
	[ControlDef("GridFilter", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Grid, ControlVisibilityType_Enum.Invisible, "GridFilter_{InternalName}", false)]
	[ControlDef("Grid", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Grid, ControlVisibilityType_Enum.Invisible, "{InternalName}", false)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Protected, "DP_SDT_ITEM_{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Protected, "{InternalName}_SDT", true)]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.Protected, "ItemSelected_{InternalName}", true)]
	[MethodDef("DefaultAction", ObjectDesigner.Generator.MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_GridDefaultAction{InternalName}'", false)]
	[MethodDef("Load", ObjectDesigner.Generator.MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.Load", false)]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.Protected, "LoadRow_{InternalName}", true)]
	[MethodDef("SubLoadRowVars", ObjectDesigner.Generator.MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Private, "'U_LoadRowVars{InternalName}'", false)]
	[MethodDef("UserDefaultAction", ObjectDesigner.Generator.MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Private, "'U_GridDefaultAction{InternalName}'", false)]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
	{
		// Falls back to the base caption only when InternalName is null or empty.
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;

				return InternalName;
			}
		}

		#region Commands

		// Yields a single command, so the node offers exactly one extra designer action.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandChangeGridLayout();
		}

		#endregion

		#region Properties

		// Each property reads and writes the node's property bag under a key equal to its name.
		// These key strings must stay in step with the names tested in IsVisibleProperty and named
		// in the visibility resolver attributes.
		[NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
		[DefaultValue("<default>")]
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

		[NodePropertyDefinition]
		[DefaultValue("")]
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

		// A non-null DataProvider makes GridType return DataProviderGrid, unless GridSDT is also
		// set, which takes priority.
		[NodePropertyDefinition]
		[Category("Data Source")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		// Read only when generating the inferred For each, where it names the loop's base. When it
		// is null, the loop is emitted with no base named.
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[Category("Data Source")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Transaction))]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { SetPropertyValue("BaseTrn", value); }
		}


		// A non-null GridSDT makes the grid an SDTGrid, whatever the other data source properties
		// hold.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[Category("SDT")]
		public KBObjectReference GridSDT
		{
			get { return GetPropertyValue<KBObjectReference>("GridSDT"); }
			set { SetPropertyValue("GridSDT", value); }
		}

		// When empty, the grid owns its SDT variable (see GridDefinesSDT). When set, it is
		// appended as a member path in GetSDTCollection.
		[NodePropertyDefinition]
		[Category("SDT")]
		public string LevelGridSDT
		{
			get { return GetPropertyValue<string>("LevelGridSDT"); }
			set { SetPropertyValue("LevelGridSDT", value); }
		}


		// Read by the data provider and inferred For each Load bodies, and it has effect there
		// only when an AttributesNode child exists, which is also the only case in which it is
		// shown.
		[NodePropertyDefinition]
		[Category("Grid Summary")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public SummaryLocation_Enum SummaryLocation
		{
			get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
			set { SetPropertyValue("SummaryLocation", value); }
		}

		#endregion

		#region INodeIsVisibleProperty Members
		// Any property other than the two named ones is always visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// BaseTrn is offered only when there is no data provider and the grid has attributes or
			// is the inferred For each grid, whose For each it names.
			if (propertyName == "BaseTrn")
				return DataProvider == null && (!Jalnora.Common.Collections.Enumerable.IsEmpty(GridAttributes) || GridType == GridType_Enum.WithoutBaseTableForEachInfered);

			// The summary placement matters only when an AttributesNode child supplies the summary
			// layout.
			if (propertyName == "SummaryLocation")
				return GetChildByType<AttributesNode>() != null;

			return true;
		}
		#endregion

		#region ISDLayoutGenerator Members

		// With a non-empty filters child in fixed position, returns a one-column table named after
		// the GridFilter control: the first row holds the filters layout and the second holds the
		// grid. In every other case it returns the grid layout alone.
		public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();

			if (filtersNode != null && !Jalnora.Common.Collections.Enumerable.IsEmpty(filtersNode.Children) && filtersNode.VisualizationMode == VisualizationModeEnum.FixedPosition)
			{
				StringBuilder sb = new StringBuilder();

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

		// Builds a high-priority action bar item. Its control and event names come from the
		// filters child's ShowFilters ids, and its image comes from the form's designer settings.
		// A filters child must exist before this is called, since filtersNode is dereferenced
		// without a check.
		internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
		{
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			FiltersNode filtersNode = GetChildByType<FiltersNode>();

			return
			 SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
			 SDLayoutHelper.Action(filtersNode.GetControlNameFromId("ShowFilters"), filtersNode.GetEventNameFromId("ShowFilters"), 0, 0, string.Empty,
														true, InvisibleModeEnum.CollapseSpace, true,
														settings.ShowFiltersActionImage, null, ImagePositionEnum.AboveText, null) +
			  SDLayoutHelper.EndActionBarItem();
		}

		// When an attributes child exists, parses the content layout as XML and finds the first
		// grid element anywhere in it. It appends the attributes layout after that element's
		// existing children and then serializes the whole document. The content layout must
		// therefore be well-formed XML holding a grid element in that case.
		private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			var layout = GetGridContentLayout(s, layoutRoot);
			AttributesNode attNode = GetChildByType<AttributesNode>();

			if (attNode != null)
			{
				XmlDocument doc = new XmlDocument();
				doc.InnerXml = layout;

				XmlNode gridNodeContent = doc.SelectSingleNode("//grid");
				string node = attNode.GetLayout(s, layoutRoot);
				gridNodeContent.InnerXml = gridNodeContent.InnerXml + node;

				return doc.InnerXml;
			}

			return layout;
		}

		#endregion

		#region Methods Generation

		// Returns an empty body, so the LoadRowVars subroutine gets no code from this node.
		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string GenerateLoadRowVarsSubroutine()
		{
			return string.Empty;
		}

		// Dispatches on GridType, and both base-table kinds share one body. A GridType value not
		// listed gives null.
		[BaseDesignerNodeMethodImplementer("Load")]
		public string GenerateLoadMethod()
		{
			switch (GridType)
			{
				case GridType_Enum.WithoutBaseTableForEachInfered:
					return GenerateLoadMethodInferredForeach();
				case GridType_Enum.WithoutBaseTable:
					return GenerateLoadMethodNoBaseTable();
                case GridType_Enum.WithBaseTableWithVariables:
                case GridType_Enum.WithBaseTableOnlyAttributes:
					return GenerateLoadMethodWithBaseTable();
				case GridType_Enum.SDTGrid:
					return GenerateLoadMethodSDTGrid();
				case GridType_Enum.DataProviderGrid:
					return GenerateLoadMethodDataProviderGrid();
			}

			return null;
		}

		// Emits a loop over the data provider's output. For each item, held in
		// DataProviderSdtItem, the loop bumps LoadCount, sets LoadRow to True and initializes the
		// grid variables. It then runs the node-specific load code, the empty user LoadRowVars
		// section and the subroutine call, and loads the row. Throws when the reference does not
		// resolve to a data provider in the model.
		private string GenerateLoadMethodDataProviderGrid()
		{
			AttributesNode attNode = GetChildByType<AttributesNode>();
			SDForm baseForm = FormDesignerPart.RootElement as SDForm;
			Jalnora.Genexus.Common.Objects.DataProvider dataProvider = DataProvider.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;

			if (dataProvider == null)
				throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);

			StringBuilder sb = new StringBuilder();
			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));

			// The top summary is loaded only on the first page (start = 0), by switching the
			// grid's item layout to the summary control. Counting it in LoadCount makes it take
			// one slot of that page: with start 0 and count 10 the summary is LoadCount 1 and data
			// rows load at 2 to 10.
			if (attNode != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
				sb.AppendLine(string.Format("If &{0} = 0", baseForm.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}

			// The argument list comes from GenerateParameterOrdering, which maps each signature
			// parameter to a form or filter variable.
			sb.AppendLine(string.Format("For &{0} in {1}.Udp({2})", GetVariableNameFromId("DataProviderSdtItem"), dataProvider.Name, GenerateParameterOrdering(dataProvider)));

			sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));

			AppendInitializeInGridItemsCode(sb);

			this.AppendSpecificLoadCode(sb);
			var loadRowVarsMethod = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(loadRowVarsMethod.GetUserSectionStart());
			sb.AppendLine(loadRowVarsMethod.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

			// Without paging parameters, the generated code pages on its own. A row loads only
			// when LoadCount falls in start+1 to start+count, or always when count is 0. A row
			// whose LoadRow was set to False in between is uncounted again. Example: start 20,
			// count 10 loads rows counted 21 through 30.
			if (!Jalnora.SELDAZO.ObjectDesigner.ParametersHelper.ContainsPagingParameters(dataProvider))
			{
				sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
				sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), baseForm.GetVariableNameFromId("start"), baseForm.GetVariableNameFromId("count")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
				sb.AppendLine("Else");
				sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			else
			{
				// With paging parameters, the window is left to the provider call, so each
				// returned item is loaded with no range test.
				sb.AppendLine("Load");
			}

			sb.AppendLine("EndFor");

			if (attNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				// Without paging parameters LoadCount counts every row, so the bottom summary test
				// compares it with start + count; otherwise it compares with count alone.
				if (Jalnora.SELDAZO.ObjectDesigner.ParametersHelper.ContainsPagingParameters(dataProvider))
					sb.AppendLine(string.Format("If &{0} < &{1}", GetVariableNameFromId("LoadCount"), baseForm.GetVariableNameFromId("count")));
				else
					sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), baseForm.GetVariableNameFromId("count"), baseForm.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}

			return sb.ToString();
		}

		// Appends each grid variable's own initialization code. GridType is read once, so every
		// variable sees the same classification.
		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			GridType_Enum gridType = GridType;
			foreach (IGridVariableNode varNode in GridVariables)
			{
				sb.Append(varNode.InitializeGridVariable(gridType, this));
			}
		}

		// Builds the comma-separated arguments for the provider's first signature, skipping
		// ReturnValue. The parameters orderby, count and skip map to the form's OrderBy, count and
		// start variables. Any other parameter must match a filter child by candidate name, or an
		// exception names the parameter. With no signature, the result is an empty string.
		private string GenerateParameterOrdering(Jalnora.Genexus.Common.Objects.DataProvider dataprovider)
		{
			SDForm baseForm = (SDForm)FormDesignerPart.RootElement;
			Signature signature = dataprovider.GetSignatures().FirstOrDefault();

			if (signature != null)
			{
				// The array is sized one less than the parameter count to leave out ReturnValue.
				// Example: a signature of orderby, skip, count and ReturnValue gives three slots,
				// filled in signature order.
				int parametersCount = signature.ParametersCount - 1;

				string[] parameters = new string[parametersCount];

				int i = 0;
				foreach (var parameter in signature.Parameters.Where(p => p.Name != "ReturnValue"))
				{
					// A parameter whose Object is null neither fills a slot nor advances i.
					if (parameter.Object != null)
					{
						string defaultName = parameter.Name;

						if (defaultName == "orderby")
						{
							parameters[i] = "&" + ((SDForm)FormDesignerPart.RootElement).GetVariableNameFromId("OrderBy");
						}
						else if (defaultName == "count")
						{
							parameters[i] = "&" + baseForm.GetVariableNameFromId("count");
						}
						else if (defaultName == "skip")
						{
							parameters[i] = "&" + baseForm.GetVariableNameFromId("start");
						}
						else
						{
							// When there is no filters child, this slot stays null, which
							// string.Join writes as an empty argument.
							FiltersNode filtersNode = GetChildByType<FiltersNode>();

							if (filtersNode != null)
							{
								bool found = false;
								string parameterName = Jalnora.SELDAZO.ObjectDesigner.ParametersHelper.CandidateParameterName(parameter);

								// The first filter whose InternalName equals the candidate name
								// wins, and its load-event variable supplies the argument.
								foreach (var childNode in filtersNode.GetChildrenByType<FilterNode>())
								{
									if (childNode.InternalName == parameterName)
									{
										parameters[i] = "&" + childNode.GetVariableNameForLoadEvent();
										found = true;
										break;
									}
								}

								if (!found)
									throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, parameter.Name));

							}
						}

						i++;
					}
				}

				return string.Join(",", parameters);
			}

			return string.Empty;

		}

		// SDT grids get no loop from this node, only the node-specific load code, an empty user
		// LoadRowVars section and the call to the LoadRowVars subroutine.
		private string GenerateLoadMethodSDTGrid()
		{
			StringBuilder sb = new StringBuilder();
			this.AppendSpecificLoadCode(sb);
			var loadRowVarsMethod = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(loadRowVarsMethod.GetUserSectionStart());
			sb.AppendLine(loadRowVarsMethod.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			return sb.ToString();
		}

		// Grids without a base table get a comment block of usage tips on the search and paging
		// variables, then the empty user section and the subroutine call.
		private string GenerateLoadMethodNoBaseTable()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("/* Usage tips:");
			sb.AppendLine("&SearchText: Contains the text placed in the search field");
			sb.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
			sb.AppendLine("&start: Contains the index of the first record that should be loaded");
			sb.AppendLine("&count: Contains the amount of records that should be loaded");
			sb.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
			sb.AppendLine("*/");

			var loadRowVarsMethod = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(loadRowVarsMethod.GetUserSectionStart());
			sb.AppendLine(loadRowVarsMethod.GetUserSectionEnd());

			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			return sb.ToString();
		}

		// Lazily yields where conditions in order: every filter child's condition, then each
		// semicolon-separated part of Conditions, then each part of AdvancedConditions. Splitting
		// keeps empty pieces, so 'A>1;B<2;' yields A>1, B<2 and an empty string.
		private IEnumerable<string> GetGridConditions()
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();

			if (filtersNode != null && !Jalnora.Common.Collections.Enumerable.IsEmpty(filtersNode.Children))
			{
				foreach (var childNode in filtersNode.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data))
				{
					yield return childNode;
				}
			}

			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
			{
				var conditions = Conditions.Data.Split(';');
				foreach (var condition in conditions)
				{
					yield return condition;
				}
			}

			if (AdvancedConditions != null && !string.IsNullOrEmpty(AdvancedConditions.StrCode))
			{
				var advancedConditions = AdvancedConditions.StrCode.Split(';');
				foreach (var advancedCondition in advancedConditions)
				{
					yield return advancedCondition;
				}
			}
		}

		// Emits an explicit For each loop with one where line per condition from GetGridConditions
		// and an optional defined by clause. After that come the same counting, initialization and
		// user sections as the data provider body.
		private string GenerateLoadMethodInferredForeach()
		{
			SDForm baseForm = FormDesignerPart.RootElement as SDForm;
			AttributesNode attNode = GetChildByType<AttributesNode>();

			StringBuilder sb = new StringBuilder();
			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));

			if (attNode != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
				sb.AppendLine(string.Format("If &{0} = 0", baseForm.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}

			if (BaseTrn != null)
			{
				string baseTableFullName = BaseTrn.GetFullQualifiedName(FormDesignerPart.Model);
				sb.AppendLine(string.Format("\r\nFor each {0}", baseTableFullName));
			}
			else
			{
				sb.AppendLine("\r\nFor each");
			}


			foreach (var condition in GetGridConditions())
			{
				sb.AppendLine(string.Format("where {0}", condition));
			}

			if (DefinedBy != null && !string.IsNullOrEmpty(DefinedBy.Data))
				sb.AppendFormat("\r\n\t\tdefined by {0}", DefinedBy.Data).AppendLine();

			sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));

			AppendInitializeInGridItemsCode(sb);

			this.AppendSpecificLoadCode(sb);
			var loadRowVarsMethod = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(loadRowVarsMethod.GetUserSectionStart());
			sb.AppendLine(loadRowVarsMethod.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

			// Rows inside the start+1 to start+count window, or every row when count is 0, are
			// loaded. A counted row past the window exits the loop, so later records are not read.
			// Example: start 0, count 10 loads LoadCount 1 to 10 and exits at 11. Rows with
			// LoadRow False are uncounted.
			sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
			sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), baseForm.GetVariableNameFromId("start"), baseForm.GetVariableNameFromId("count")));
			sb.AppendLine("Load");
			sb.AppendLine("Else");
			sb.AppendLine(string.Format("If  &{0} > &{1} + &{2}", GetVariableNameFromId("LoadCount"), baseForm.GetVariableNameFromId("start"), baseForm.GetVariableNameFromId("count")));
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("Else");
			sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
			sb.AppendLine("EndIf");


			sb.AppendLine("EndFor");


			// The bottom summary loads only when the loop ended before filling the window.
			// Example: start 10, count 10 and 15 rows counted gives 15 < 20, so the summary row
			// follows the last data row.
			if (attNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), baseForm.GetVariableNameFromId("count"), baseForm.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}

			return sb.ToString();
		}

		// Base-table grids get the same body as SDT grids: node-specific load code, the empty user
		// section and the subroutine call.
		private string GenerateLoadMethodWithBaseTable()
		{
			StringBuilder sb = new StringBuilder();
			this.AppendSpecificLoadCode(sb);
			var loadRowVarsMethod = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(loadRowVarsMethod.GetUserSectionStart());
			sb.AppendLine(loadRowVarsMethod.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			return sb.ToString();
		}
		#endregion

		#region IMethodsGenerator Members

		// Returns true unconditionally, so GenerateDefaultActionMethod never takes its null branch
		// in this class.
		public bool ShouldGenerateDefaultAction()
		{
			return true;
		}

		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{
			return string.Empty;
		}

		// Emits an empty user DefaultAction section followed by a call to the UserDefaultAction
		// subroutine, whose generated body from this node is empty.
		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		public string GenerateDefaultActionMethod()
		{
			if (ShouldGenerateDefaultAction())
			{
				var sb = new StringBuilder();
				var userMethodHelper = new UserMethodGeneratorHelper("DefaultAction");
				sb.AppendLine(userMethodHelper.GetUserSectionStart());
				sb.AppendLine(userMethodHelper.GetUserSectionEnd());
				sb.AppendLine("Do " + GetEventNameFromId("UserDefaultAction"));
				return sb.ToString();
			}
			return null;
		}




		// Returns null for every method definition, whichever method is asked.
		public string GetMethodParameters(Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute methodDef)
		{
			return false;
		}

		#endregion

		#region UtilityMethods

		// Sorts the grid in priority order: GridSDT, then DataProvider, then attributes, split by
		// whether any variables exist, then variables. With neither attributes nor variables the
		// grid is WithoutBaseTable. With only variables, it is the inferred For each kind when any
		// variable is based on an attribute and loads from it. Each access recomputes the result.
		public GridType_Enum GridType
		{
			get
			{
				if (GridSDT != null)
					return GridType_Enum.SDTGrid;

				if (DataProvider != null)
					return GridType_Enum.DataProviderGrid;

				if (!Jalnora.Common.Collections.Enumerable.IsEmpty(GridAttributes))
				{
					if (Jalnora.Common.Collections.Enumerable.IsEmpty(GridVariables))
						return GridType_Enum.WithBaseTableOnlyAttributes;

					return GridType_Enum.WithBaseTableWithVariables;
				}

				if (Jalnora.Common.Collections.Enumerable.IsEmpty(GridVariables))
					return GridType_Enum.WithoutBaseTable;

				if (GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.Attribute && varNode.LoadFromAttribute))
					return GridType_Enum.WithoutBaseTableForEachInfered;

				return GridType_Enum.WithoutBaseTable;

			}
		}

		// Only base-table grids get a conditions value; every other type gets null. That value
		// holds each non-empty filter condition with a semicolon on its own line, then Conditions
		// as written. Example: filters A>1 and an empty one, plus Conditions B<2, give 'A>1;' and
		// 'B<2' on two lines.
		public string GenerateGridConditionsPropertyValue()
		{

			if (GridType == GridType_Enum.WithBaseTableOnlyAttributes || GridType == GridType_Enum.WithBaseTableWithVariables)
			{
				var sb = new StringBuilder();
				var filtersNode = GetChildByType<FiltersNode>();
				if (filtersNode != null && filtersNode.GetChildrenByType<FilterNode>().Count() > 0)
				{
					foreach (var childNode in filtersNode.GetChildrenByType<FilterNode>())
					{
						if (string.IsNullOrEmpty(childNode.Condition.Data))
							continue;

						sb.AppendLine(childNode.Condition.Data + ";");
					}
				}

				if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
				{
					sb.AppendLine(Conditions.Data);
				}

				return sb.ToString();
			}

			return null;
		}

		#endregion

		#region IVariablesGenerator Members

		// Lazily yields the extra variables the current grid type needs. These are the provider
		// item typed on the output SDT, the numeric LoadCount and boolean LoadRow used by the
		// paging loops, the SDT variable when the grid owns its SDT, and a boolean ItemSelected
		// when the layout holds a selection variable.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			GridType_Enum gridType = GridType;

			if (gridType == GridType_Enum.DataProviderGrid)
			{
				KBModel model = FormDesignerPart.Model;
				SDT sdt = ((Jalnora.Genexus.Common.Objects.DataProvider)DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
				bool outputCollection = DataProvider.GetKBObject(model).GetPropertyValue<bool>("OutputCollection");

				Variable dataProviderItem = new Variable(varsPart);
				// When the provider outputs a collection, the item variable is defined on the SDT
				// itself. Otherwise it is defined on the level named by the root's collection item
				// name.
				if (outputCollection)
				{
					Jalnora.SELDAZO.Common.Helpers.VariableDefinitionHelper.DefineVariableOnSDT(dataProviderItem, sdt);
				}
				else
				{
					string collectionItemName = sdt.SDTStructure.Root.CollectionItemName;
					Jalnora.SELDAZO.Common.Helpers.VariableDefinitionHelper.DefineVariableOnSDTLevel(dataProviderItem, sdt, collectionItemName);
				}
				yield return new FormVariable(dataProviderItem, "DataProviderSdtItem");
			}

			// Only these two types emit Load bodies that use LoadCount and LoadRow.
			if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
			{
				Variable loadCount = new Variable(varsPart);
				loadCount.Type = eDBType.NUMERIC;
				yield return new FormVariable(loadCount, "LoadCount");

				Variable loadRow = new Variable(varsPart);
				loadRow.Type = eDBType.BOOLEAN;
				yield return new FormVariable(loadRow, "LoadRow");
			}

			if (GridDefinesSDT())
			{
				var sdtVariable = new Variable(varsPart);
				SDT gridSdt = GridSDT.GetKBObject(FormDesignerPart.Model) as SDT;
				Jalnora.SELDAZO.Common.Helpers.VariableDefinitionHelper.DefineVariableOnSDT(sdtVariable, gridSdt);
				yield return new FormVariable(sdtVariable, "SDTVariable");
			}

			if (ContainsSelectionVariableInLayout())
			{
				var selectedItem = new Variable(varsPart);
				selectedItem.Type = eDBType.BOOLEAN;
				yield return new FormVariable(selectedItem, "ItemSelected");
			}
		}

		#endregion

		#region BaseGrid test
		// True for the three kinds whose Load bodies refer to start and count: the two without a
		// base table and the data provider grid.
		public bool RequiresPagingVariables()
		{
			GridType_Enum gridType = GridType;
			return gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.WithoutBaseTableForEachInfered ||
				gridType == GridType_Enum.DataProviderGrid;
		}

		// True only with a filters child in Search mode that has at least one filter.
		public bool RequiresSearchVariables()
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			return filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.Search && !Jalnora.Common.Collections.Enumerable.IsEmpty(filtersNode.GetChildrenByType<FilterNode>());
		}

		// OnDemand filters need the search action even when they have no filter children.
		public bool RequiresSearchAction()
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			return filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand;
		}

		// Writes the grid data element for the Grid control with the base-table conditions, which
		// are null for other types. Inside its search section goes one attribute per filter, but
		// only in Search mode with a non-empty filters child.
		internal void AppendGridData(StringBuilder sb)
		{
			FiltersNode f = GetChildByType<FiltersNode>();

			sb.Append(SDLayoutHelper.BeginGridData(GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue()));
			sb.Append(SDLayoutHelper.BeginGridDataSearch());

			if (f != null && !Jalnora.Common.Collections.Enumerable.IsEmpty(f.Children) && f.VisualizationMode == VisualizationModeEnum.Search)
			{
				foreach (FilterNode filter in f.GetChildrenByType<FilterNode>())
				{
					sb.Append(SDLayoutHelper.GridDataAttribute("&" + filter.GetVariableNameFromId("FilterVariable"), filter.Name));
				}
			}

			sb.Append(SDLayoutHelper.EndGridDataSearch());
			sb.Append(SDLayoutHelper.EndGridData());
		}

		// Builds the reference to the collection the grid iterates: '&' plus the main SDT name,
		// then '.' and LevelGridSDT when that is set. Example: main SDT variable X and level Items
		// give &X.Items.
		internal string GetSDTCollection()
		{
			string collection = "&" + GetMainSDT();

			if (!string.IsNullOrEmpty(LevelGridSDT))
				return collection + "." + LevelGridSDT;

			return collection;
		}

		// Resolves the SDT variable name by walking up the tree. A grid that defines its own SDT
		// uses its own variable. Otherwise the definer node from SDTHandlingHelper is used,
		// recursing for a parent grid or taking an attributes node's level SDT. A missing or other
		// kind of definer throws an error naming this node.
		internal string GetMainSDT()
		{
			if (GridDefinesSDT())
				return GridSDTVariableName();

			BaseDesignerNode parent = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);

			if (parent == null)
				throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, Name));

			if (parent is BaseGridNode)
				return ((BaseGridNode)parent).GetMainSDT();

			if (parent is AttributesNode)
			{
				AttributesNode attNode = (AttributesNode)parent;
				return attNode.GetLevelSDT();
			}

			throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, Name));
		}

		// True only for an SDT grid with no level, the case in which this node owns the SDT
		// variable.
		internal bool GridDefinesSDT()
		{
			if (GridType != GridType_Enum.SDTGrid)
				return false;

			if (string.IsNullOrEmpty(LevelGridSDT))
				return true;

			return false;
		}

		internal string GridSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}

		#endregion

		#region "Validate"
		// Only data provider grids have checks here; every other type passes.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (GridType != GridType_Enum.DataProviderGrid)
				return true;

			return ValidateDataProviderGrid(output);
		}

		// Reports one error per grid variable that loads from the provider but whose InternalName
		// matches no leaf item of the output SDT, and returns false if any such variable exists.
		// List.Contains uses default string equality, so the match is case-sensitive.
		private bool ValidateDataProviderGrid(OutputMessages output)
		{
			bool isValid = true;

			List<string> sdtMembers = GetValidNamesFromDataProvider();

			foreach (IGridVariableNode var in GridVariables)
			{
				if (!var.LoadFromDataProvider)
					continue;

				if (!sdtMembers.Contains(var.InternalName))
				{
					output.Add(new OutputError(
					   string.Format(Messages.VariableDoesNotMatchSDTMember, var.InternalName, DataProvider.GetFullQualifiedName(FormDesignerPart.Model))));

					isValid = false;
				}
			}

			return isValid;
		}

		// Collects the names of the leaf items that GetItems returns from the provider's output
		// SDT root.
		private List<string> GetValidNamesFromDataProvider()
		{
			List<string> names = new List<string>();
			Jalnora.Architecture.Common.Objects.KBModel model = FormDesignerPart.Model;
			SDT sdt = DataProvider.GetKBObject(model).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;

			var leafItems = sdt.SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem);

			foreach (var item in leafItems)
			{
				names.Add(item.Name);
			}

			return names;
		}
		#endregion

		// Returns a fixed help page id for this node type.
		public override int GetHelpPageId()
		{
			return 20912;
		}
	}
}
