/*
 * Produces, for a grid node in a panel designer, the grid's layout XML, the source text of its
 * Load and default-action events, the variables those events need, and validation messages.
 * GridType is derived on every read from GridSDT, DataProvider, GridAttributes and GridVariables,
 * and GenerateLoadMethod, GetVariables, RequiresPagingVariables and InternalValidateData all
 * branch on it. The Load generators for data provider and inferred for-each grids emit code that
 * counts rows in LoadCount and gates each row with LoadRow, and GetVariables declares both
 * variables for those grid types. On the layout side, GetLayout optionally wraps the grid in a
 * table under its filters, and GetGridLayout injects the summary layout inside the grid element.
 * Names written into generated code come from GetVariableNameFromId, GetControlNameFromId and
 * GetEventNameFromId, called with the ids declared in the class attributes.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.ComponentModel;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Designer;
using System.Xml;
using System.Collections.Generic;
using System.Text;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Resources;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Diagnostics;
using Jalnora.Common;
using Jalnora.Common.Localization;
using Jalnora.Common.Messages;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Linq;
using Jalnora.Common.Framework.IO;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Collections;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef id declared here ("Grid", "LoadCount",
	// "SubLoadRowVars" and so on) is the id passed to the GetXxxNameFromId calls below, and each
	// name pattern embeds {InternalName}, so two grids in one form get different generated names.
	[ControlDef("Grid", ControlType_Enum.Default, ControlVisibilityType_Enum.Internal, "{InternalName}", false)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Internal, "DP_SDT_ITEM_{InternalName}", true)]
	[ControlDef("GridFilter", ControlType_Enum.Default, ControlVisibilityType_Enum.Internal, "GridFilter_{InternalName}", false)]
	[ControlDef("GridSummary", ControlType_Enum.Default, ControlVisibilityType_Enum.Internal, "GridSummary_{InternalName}", false)]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.Internal, "ItemSelected_{InternalName}", true)]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.Internal, "LoadRow_{InternalName}", true)]
	[CodeParseHelper.MethodDef("SubLoadRowVars", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_LoadRowVars{InternalName}'", false)]
	[CodeParseHelper.MethodDef("DefaultAction", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Internal, "'E_GridDefaultAction{InternalName}'", false)]
	[CodeParseHelper.MethodDef("UserDefaultAction", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_GridDefaultAction{InternalName}'", false)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Internal, "{InternalName}_SDT", true)]
	[CodeParseHelper.MethodDef("Load", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Internal, "{InternalName}.Load", false)]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.Internal, "LoadCount_{InternalName}", true)]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
	{
		// Falls back to the base caption only when InternalName is null or empty; otherwise the
		// internal name itself is shown.
		public override string InternalCaption { get { return String.IsNullOrEmpty((String)InternalName) ? base.InternalCaption : (string)InternalName; } }



		#region IGetCommands implementation

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The iterator is lazy, so the command is created only when a caller enumerates;
			// exactly one command is offered.
			yield return new CommandChangeGridLayout();
		}

		#endregion

		[DefaultValue("<default>")]
		[NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
		public string Page { get { return GetPropertyValue<string>("Page"); } set { this.SetPropertyValue("Page", value); } }

		// Stored as free text; GetGridConditions splits it on ';' into separate where clauses,
		// while GenerateGridConditionsPropertyValue copies it unsplit.
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		public ConditionType Conditions { get { return GetPropertyValue<ConditionType>("Conditions"); } set { this.SetPropertyValue("Conditions", value); } }
		// Read through StrCode and split on ';' by GetGridConditions;
		// GenerateGridConditionsPropertyValue does not include it.
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		[DefaultValue("")]
		public Jalnora.SELDAZO.Common.Code AdvancedConditions { get { return GetPropertyValue<Jalnora.SELDAZO.Common.Code>("AdvancedConditions"); } set { this.SetPropertyValue("AdvancedConditions", value); } }
		// When its Data is non-empty, GenerateLoadMethodInferredForeach emits it as a "defined by"
		// clause of the generated For each.
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		public ParseAttributesList DefinedBy { get { return GetPropertyValue<ParseAttributesList>("DefinedBy"); } set { this.SetPropertyValue("DefinedBy", value); } }

		// When set and GridSDT is null, GridType becomes DataProviderGrid, which switches Load
		// generation, variable declaration and validation to the data provider path.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[Category("Data Source")]
		public KBObjectReference DataProvider { get { return GetPropertyValue<KBObjectReference>("DataProvider"); } set { this.SetPropertyValue("DataProvider", value); } }

		// Shown only when DataProvider is null and GridAttributes is non-empty;
		// GenerateLoadMethodInferredForeach uses it to name the For each base, or emits a bare For
		// each when it is null.
		[NodePropertyDefinition]
		[Category("Data Source")]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[KBObjectReferenceSettings(typeof(Transaction))]
		public KBObjectReference BaseTrn { get { return GetPropertyValue<KBObjectReference>("BaseTrn"); } set { this.SetPropertyValue("BaseTrn", value); } }

		// Checked first in GridType, so setting it makes the grid an SDTGrid even when
		// DataProvider or grid attributes are also present.
		[NodePropertyDefinition]
		[Category("SDT")]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference GridSDT { get { return GetPropertyValue<KBObjectReference>("GridSDT"); } set { this.SetPropertyValue("GridSDT", value); } }
		// Null when GridSDT is null or when the reference does not resolve to an SDT.
		public SDT BasedOnSdtObject => GridSDT?.GetKBObject(FormDesignerPart.Model) as SDT;

		// Empty means the grid declares its own SDT variable (see GridDefinesSDT); a value is
		// appended after a dot by GetSDTCollection, e.g. "Items" gives "&Main.Items".
		[Category("SDT")]
		[NodePropertyDefinition]
		public string LevelGridSDT { get => GetPropertyValue<string>("LevelGridSDT"); set => SetPropertyValue("LevelGridSDT", value); }

		// Takes effect only with an AttributesNode child: Top loads the summary item before the
		// rows on the first page, Bottom loads it after the rows.
		[Category("Grid Summary")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public SummaryLocation_Enum SummaryLocation
		{
			get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
			set { SetPropertyValue("SummaryLocation", value); }
		}

		// Answers whether a property is shown in the designer; every name other than the two
		// listed is always visible.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(String propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "BaseTrn":
					// BaseTrn is offered only for grids with no data provider that already have
					// grid attributes.
					return DataProvider == null && !Jalnora.Common.Collections.Enumerable.IsEmpty(GridAttributes);

				case "SummaryLocation":
					return base.GetChildByType<AttributesNode>() != null;

				default:
					return true;
			}
		}

		// Returns the plain grid layout unless a FiltersNode exists, has children and is in
		// FixedPosition mode; then the filters and the grid are stacked as two rows of one table
		// named after the GridFilter control, filters first.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			FiltersNode filters = base.GetChildByType<FiltersNode>();
			if (filters == null || Jalnora.Common.Collections.Enumerable.IsEmpty((IEnumerable<Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode>)filters.Children) || filters.VisualizationMode != VisualizationModeEnum.FixedPosition)
				return GetGridLayout(s, layoutRoot);
			else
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
		}

		
		/// <summary>
		///     Gets the Layout for the SearchAction button
		/// </summary>
		/// <param name="layoutRoot">
		///     Root element of the extended XLayout
		/// </param>
		/// <param name="s">
		///     Current layout size
		/// </param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
		{
			// Requires a FiltersNode child: the ShowFilters control and event names are taken from
			// it, so with none the member access on a null reference throws.
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			FiltersNode filters = base.GetChildByType<FiltersNode>();
			return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) + SDLayoutHelper.Action(filters.GetControlNameFromId("ShowFilters"), filters.GetEventNameFromId("ShowFilters"), 0, 0, string.Empty, true, InvisibleModeEnum.CollapseSpace, true, settings.ShowFiltersActionImage, null, ImagePositionEnum.AboveText, null) + SDLayoutHelper.EndActionBarItem();
		}

		// Builds the grid content, then, when an AttributesNode child exists, parses that content
		// as XML and appends the summary layout as the last children of the grid element; without
		// the child the content is returned unparsed.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			string layout = GetGridContentLayout(s, layoutRoot);
			AttributesNode attributesNode = base.GetChildByType<AttributesNode>();
			if (attributesNode == null)
				return layout;

			XmlDocument xml = new XmlDocument();
			// Clearing the resolver keeps parsing from loading any external DTD or entity
			// referenced by the generated text.
			xml.XmlResolver = null;
			xml.InnerXml = layout;
			// "//grid" matches the first grid element at any depth; the content must contain one,
			// or node is null and the next access throws.
			XmlNode node = xml.SelectSingleNode("//grid");
			string summaryContent = attributesNode.GetLayout(s, layoutRoot);
			// Appending after the existing inner XML places the summary after the grid's own
			// items.
			node.InnerXml = node.InnerXml + summaryContent;
			return xml.InnerXml;
		}

		// The user subroutine starts with an empty body; the Load generators call it after the
		// user section so hand-written code can adjust each row.
		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateLoadRowVarsSubroutine()
		{
			return string.Empty;
		}

		[BaseDesignerNodeMethodImplementer("Load")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateLoadMethod()
		{
			// Returns null for any GridType value not listed in the switch.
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
			}
			return null;
		}

		// Emits a Load event that walks the data provider output: reset LoadCount, optionally load
		// the top summary, then per item count it, set LoadRow True, initialise grid variables,
		// add the subclass's load code and the user section, call the user subroutine, and load
		// the row unless the window check or LoadRow rejects it. Throws SDPanelDesignerException
		// when DataProvider does not resolve to a DataProvider.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateLoadMethodDataProviderGrid()
		{
			AttributesNode attributesNode = base.GetChildByType<AttributesNode>();
			SDForm frm = FormDesignerPart.RootElement as SDForm;
			DataProvider dataProvider = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;
			if (dataProvider == null)
				throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);
			StringBuilder loadMethodCode = new StringBuilder();
			// LoadCount counts rows seen so far, including the summary row when it is loaded at
			// the top, and drives the paging window check below.
			loadMethodCode.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));

			if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
				// The summary is loaded at the top only on the first page, when start is 0, and it
				// is counted so it takes one slot of the page.
				loadMethodCode.AppendLine(string.Format("If &{0} = 0", frm.GetVariableNameFromId("start")));
				loadMethodCode.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				loadMethodCode.AppendLine("Load");
				loadMethodCode.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
				loadMethodCode.AppendLine("EndIf");
			}

			
			// Iterates the data provider's Udp result with parameters ordered by
			// GenerateParameterOrdering, binding each item to the DataProviderSdtItem variable.
			loadMethodCode.AppendLine(string.Format("For &{0} in {1}.Udp({2})", GetVariableNameFromId("DataProviderSdtItem"), dataProvider.Name, GenerateParameterOrdering(dataProvider)));

			loadMethodCode.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));

			loadMethodCode.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));

			AppendInitializeInGridItemsCode(loadMethodCode);

			AppendSpecificLoadCode(loadMethodCode);

			UserMethodGeneratorHelper subLoadRowVars = new UserMethodGeneratorHelper("LoadRowVars");
			loadMethodCode.AppendLine(subLoadRowVars.GetUserSectionStart());
			loadMethodCode.AppendLine(subLoadRowVars.GetUserSectionEnd());

			// The user subroutine runs after LoadRow is set to True, so it can set LoadRow to
			// False to drop the current item.
			loadMethodCode.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			// When ContainsPagingParameters reports true, the data provider receives start and
			// count itself, so every returned item is loaded with no window check.
			if (!ParametersHelper.ContainsPagingParameters(dataProvider))
			{
				loadMethodCode.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
				// Loads the row only inside the page window, or always when count is 0; with start
				// 10 and count 5, rows whose LoadCount is 11 through 15 are loaded.
				loadMethodCode.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), frm.GetVariableNameFromId("start"), frm.GetVariableNameFromId("count")));
				loadMethodCode.AppendLine("Load");
				loadMethodCode.AppendLine("EndIf");
				loadMethodCode.AppendLine("Else");
				// A rejected row is uncounted so it does not take a position in the paging window.
				loadMethodCode.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
				loadMethodCode.AppendLine("EndIf");
			}
			else
				loadMethodCode.AppendLine("Load");
			loadMethodCode.AppendLine("EndFor");

			if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				// The bottom summary is added only when fewer than count items were counted; with
				// count 20 and 7 items, 7 < 20 and the summary is loaded.
				loadMethodCode.AppendLine(string.Format("If &{0} < &{1}", GetVariableNameFromId("LoadCount"), frm.GetVariableNameFromId("count")));
				loadMethodCode.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				loadMethodCode.AppendLine("Load");
				loadMethodCode.AppendLine("EndIf");
			}

			return loadMethodCode.ToString();
		}

		// Appends each grid variable's initialisation text for the current grid type; Append adds
		// no line break, so each returned text must end its own lines.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			GridType_Enum gridType = GridType;
			foreach (IGridVariableNode varNode in GridVariables)
			{
				sb.Append(varNode.InitializeGridVariable(gridType, this));
			}
		}

		// Builds the argument list for the data provider's first signature, one slot per parameter
		// other than ReturnValue: orderby, count and skip map to the form's OrderBy, count and
		// start variables, and any other parameter takes the variable of the filter whose
		// InternalName matches its candidate name. Returns an empty string when there is no
		// signature.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateParameterOrdering(DataProvider dataprovider)
		{
			SDForm frm = (SDForm)FormDesignerPart.RootElement;
			Signature signature = dataprovider.GetSignatures().FirstOrDefault();
			if (signature != null)
			{
				// The slot count excludes ReturnValue, which the Where below skips; for parameters
				// (OrderBy, Name, ReturnValue) the array has 2 slots.
				string[] parameterValues = new string[signature.ParametersCount - 1 /*ReturnValue doesn't account..!*/];
				int i = 0;
				foreach(Parameter p in signature.Parameters.Where(parameter => parameter.Name != "ReturnValue"))
				{
					// Parameters whose Object is null keep their slot index but get no value.
					if (p.Object != null)
					{
						// Lowercasing makes the match case-insensitive, so "OrderBy" and "ORDERBY"
						// both map to the OrderBy variable.
						string param = p.Name.ToLowerInvariant();
						if (param == "orderby")
						{
							parameterValues[i] = String.Format("&{0}", frm.GetVariableNameFromId("OrderBy"));
						}
						else if (param == "count")
						{
							parameterValues[i] = String.Format("&{0}", frm.GetVariableNameFromId("count"));
						}
						else if (param == "skip")
						{
							parameterValues[i] = String.Format("&{0}", frm.GetVariableNameFromId("start"));
						}
						else
						{
							/*Search the filter that provides the parameter value*/
							FiltersNode filters = base.GetChildByType<FiltersNode>();
							// With no FiltersNode the slot stays null, and String.Join renders it
							// as an empty string, e.g. "&OrderBy,,&count".
							if (filters != null)
							{
								bool paramWasSet = false;
								// The filter is found by comparing its InternalName to the
								// candidate name, taking the first match; if none matches,
								// generation stops with an exception naming the parameter.
								string sParamName = ParametersHelper.CandidateParameterName(p);

								foreach (FilterNode f in filters.GetChildrenByType<FilterNode>())
								{
									if (f.InternalName == sParamName)
									{
										parameterValues[i] = String.Format("&{0}", f.GetVariableNameForLoadEvent());
										paramWasSet = true;
										break;
									}
								}
								/*Check that the parameter got a value*/
								if (!paramWasSet)
									throw new SDPanelDesignerException(String.Format(Messages.ParameterValueNotFoundForParameter, p.Name));
							}

						}
					}
					/*Next Parameter*/
					i++;
				}
				// Slots keep signature order, so the generated call passes values positionally.
				return String.Join(",", parameterValues);
			}
			return String.Empty;
		}

		// The SDT grid's Load body has no loop here; only the subclass's load code, the user
		// section and the user subroutine call are emitted.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateLoadMethodSDTGrid()
		{
			StringBuilder loadMethodCode = new StringBuilder();

			AppendSpecificLoadCode(loadMethodCode);

			UserMethodGeneratorHelper subLoadRowVars = new UserMethodGeneratorHelper("LoadRowVars");
			loadMethodCode.AppendLine(subLoadRowVars.GetUserSectionStart());
			loadMethodCode.AppendLine(subLoadRowVars.GetUserSectionEnd());
			loadMethodCode.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

			return loadMethodCode.ToString();
		}

		// Emits a comment listing the variables available to hand-written loading code, then the
		// user section and the subroutine call; no Load statement is generated, so rows appear
		// only through code the user writes.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateLoadMethodNoBaseTable()
		{
			StringBuilder loadMethodCode = new StringBuilder();
			loadMethodCode.AppendLine("/* Usage tips:");
			loadMethodCode.AppendLine("&SearchText: Contains the text placed in the search field");
			loadMethodCode.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
			loadMethodCode.AppendLine("&start: Contains the index of the first record that should be loaded");
			loadMethodCode.AppendLine("&count: Contains the amount of records that should be loaded");
			loadMethodCode.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
			loadMethodCode.AppendLine("*/");
			
			UserMethodGeneratorHelper subLoadRowVars = new UserMethodGeneratorHelper("LoadRowVars");
			loadMethodCode.AppendLine(subLoadRowVars.GetUserSectionStart());
			loadMethodCode.AppendLine(subLoadRowVars.GetUserSectionEnd());

			loadMethodCode.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			
			
			return loadMethodCode.ToString();
		}

		/// <summary>
		/// Enumerates the conditions of the filters and those defined by the properties <c>Conditions</c> and <c>AdvancedConditions</c>.
		/// </summary>
		/// <returns>The conditions, one per item</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerable<string> GetGridConditions()
		{
			// Yields filter conditions first, then Conditions split on ';', then
			// AdvancedConditions split on ';'. Items may be empty, e.g. "A > 1;" yields "A > 1"
			// and "", so callers must skip blanks.
			FiltersNode filters = base.GetChildByType<FiltersNode>();
			// Presence is checked on all children, but only FilterNode children supply conditions,
			// and each filter's Condition.Data is yielded even when empty.
			if (filters != null && !Jalnora.Common.Collections.Enumerable.IsEmpty((IEnumerable<Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode>)filters.Children))
			{
				foreach (string condition in filters.GetChildrenByType<FilterNode>().Select(f => (string)f.Condition.Data))
				{
					yield return condition;
				}
			}
			if (Conditions != null && !String.IsNullOrEmpty((string)Conditions.Data))
			{
				string[] conditions = ((string)Conditions.Data).Split(';');
				foreach (string item in conditions)
				{
					yield return item;
				}
			}
			if (AdvancedConditions != null && !String.IsNullOrEmpty((String)AdvancedConditions.StrCode))
			{
				string[] conditions = ((string)AdvancedConditions.StrCode).Split(';');
				foreach (string item in conditions)
				{
					yield return item;
				}
			}
		}


		// Emits a Load event with a For each loop: optional top summary, a For each on BaseTrn or
		// with no base, one where line per condition, an optional defined by, then the same
		// counting and LoadRow gating as the data provider path, plus an Exit once the count
		// passes the page window.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateLoadMethodInferredForeach()
		{
			SDForm frm = FormDesignerPart.RootElement as SDForm;
			AttributesNode attributesNode = base.GetChildByType<AttributesNode>();
			StringBuilder loadMethodCode = new StringBuilder();
			loadMethodCode.AppendLine(String.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));

			if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
				loadMethodCode.AppendLine(String.Format("If &{0} = 0", frm.GetVariableNameFromId("start")));
				loadMethodCode.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				loadMethodCode.AppendLine("Load");
				loadMethodCode.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
				loadMethodCode.AppendLine("EndIf");
			}

			if (BaseTrn != null)
			{
				// The leading line break leaves a blank line before the For each; the transaction
				// is written with its fully qualified name.
				loadMethodCode.AppendLine(String.Format("\r\nFor each {0}", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model)));
			}
			else
			{
				loadMethodCode.AppendLine("\r\nFor each");
			}

			// Each condition becomes its own where clause; an empty text produces no where line.
			foreach (string condition in GetGridConditions())
			{
				if (String.IsNullOrWhiteSpace(condition))
					continue;
				loadMethodCode.AppendLine(String.Format("where {0}", condition));
			}

			if (DefinedBy != null && !String.IsNullOrEmpty((string)DefinedBy.Data))
			{
				// The defined by clause goes on a new line indented with two tabs.
				loadMethodCode.AppendFormat("\r\n\t\tdefined by {0}", DefinedBy.Data).AppendLine();
			}

			loadMethodCode.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			loadMethodCode.AppendLine(String.Format("&{0} = True", GetVariableNameFromId("LoadRow")));
			
			AppendInitializeInGridItemsCode(loadMethodCode);
			
			AppendSpecificLoadCode(loadMethodCode);
			
			UserMethodGeneratorHelper subLoadRowVars = new UserMethodGeneratorHelper("LoadRowVars");
			loadMethodCode.AppendLine(subLoadRowVars.GetUserSectionStart());
			loadMethodCode.AppendLine(subLoadRowVars.GetUserSectionEnd());

			loadMethodCode.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

			loadMethodCode.AppendLine(String.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
			loadMethodCode.AppendLine(String.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), frm.GetVariableNameFromId("start"), frm.GetVariableNameFromId("count")));
			loadMethodCode.AppendLine("Load");
			loadMethodCode.AppendLine("Else");
			// Once LoadCount passes start + count, no later row can be in the page, so the loop
			// exits; with start 0 and count 10 it stops at the eleventh row.
			loadMethodCode.AppendLine(String.Format("If  &{0} > &{1} + &{2}", GetVariableNameFromId("LoadCount"), frm.GetVariableNameFromId("start"), frm.GetVariableNameFromId("count")));
			loadMethodCode.AppendLine("Exit");
			loadMethodCode.AppendLine("EndIf");
			loadMethodCode.AppendLine("EndIf");
			loadMethodCode.AppendLine("Else");
			loadMethodCode.AppendLine(String.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
			loadMethodCode.AppendLine("EndIf");
			loadMethodCode.AppendLine("EndFor");

			if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				// Here the limit is count + start, so with start 20, count 10 and 25 counted rows,
				// 25 < 30 and the summary is loaded.
				loadMethodCode.AppendLine(String.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), frm.GetVariableNameFromId("count"), frm.GetVariableNameFromId("start")));
				loadMethodCode.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				loadMethodCode.AppendLine("Load");
				loadMethodCode.AppendLine("EndIf");
			}

			return loadMethodCode.ToString();
		}

		// Only the subclass's load code, the user section and the user subroutine call are
		// emitted; no loop is generated here.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateLoadMethodWithBaseTable()
		{
			StringBuilder loadMethodCode = new StringBuilder();

			AppendSpecificLoadCode(loadMethodCode);

			UserMethodGeneratorHelper subLoadRowVars = new UserMethodGeneratorHelper("LoadRowVars");
			loadMethodCode.AppendLine(subLoadRowVars.GetUserSectionStart());
			loadMethodCode.AppendLine(subLoadRowVars.GetUserSectionEnd());
			loadMethodCode.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

			return loadMethodCode.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldGenerateDefaultAction()
		{
			return true;
		}

		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateDefaultActionUserMethod()
		{
			return string.Empty;
		}

		// The generated DefaultAction event holds a user section and then calls the
		// UserDefaultAction subroutine, whose generated body is empty.
		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateDefaultActionMethod()
		{
			if (ShouldGenerateDefaultAction())
			{
				StringBuilder methodCode = new StringBuilder();
				UserMethodGeneratorHelper defaultAction = new UserMethodGeneratorHelper("DefaultAction");
				methodCode.AppendLine(defaultAction.GetUserSectionStart());
				methodCode.AppendLine(defaultAction.GetUserSectionEnd());
				methodCode.AppendLine("Do " + GetEventNameFromId("UserDefaultAction"));
				return methodCode.ToString();
			}
			return null;
		}

		// Null means the generated methods declare no parameters.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(CodeParseHelper.MethodDefAttribute method)
		{
			return null;
		}

		// False means parameters the user edits on these methods are not preserved.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(CodeParseHelper.MethodDefAttribute methodDef)
		{
			return false;
		}

		// Precedence: GridSDT, then DataProvider, then non-empty GridAttributes (WithBaseTable);
		// otherwise no variables gives WithoutBaseTable, any variable based on an attribute with
		// LoadFromAttribute gives the inferred for-each, and anything else gives WithoutBaseTable.
		// It is recomputed on every read, and many members read it more than once.
		public GridType_Enum GridType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (GridSDT != null) return GridType_Enum.SDTGrid;
				if (DataProvider != null) return GridType_Enum.DataProviderGrid;
				if (!Jalnora.Common.Collections.Enumerable.IsEmpty(GridAttributes))
					return GridType_Enum.WithBaseTable;
				if (Jalnora.Common.Collections.Enumerable.IsEmpty(GridVariables))
					return GridType_Enum.WithoutBaseTable;
				if (GridVariables.Any(varNode => varNode.BasedOn.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute && varNode.LoadFromAttribute))
					return GridType_Enum.WithoutBaseTableForEachInfered;
				
				return GridType_Enum.WithoutBaseTable;
			}
		}

		// Returns null unless the grid is WithBaseTable. Each non-empty filter condition is
		// written on its own line with ';' appended, then Conditions as entered; filters "A>1" and
		// Conditions "B=2;C=3" give "A>1;" and "B=2;C=3" on two lines. Returns an empty string
		// when there is nothing to write.
		[MethodImpl(MethodImplOptions.NoInlining)]

		public string GenerateGridConditionsPropertyValue()
		{
			if (GridType != GridType_Enum.WithBaseTable)
				return null;

			StringBuilder sb = new StringBuilder();

			FiltersNode filters = base.GetChildByType<FiltersNode>();
			if (filters != null && filters.GetChildrenByType<FilterNode>().Count() > 0)
			{
				foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
				{
					if (String.IsNullOrEmpty((String)filter.Condition.Data))
						continue;
					sb.AppendLine((string)filter.Condition.Data + ";");
				}
			}

			if (Conditions != null && !String.IsNullOrEmpty((string)Conditions.Data))
			{
				sb.AppendLine((string)Conditions.Data);
			}

			return sb.ToString();
		}

		#region IVariablesGenerator Members

		/// <summary>
		/// Obtiene la definicion de las variables que utiliza el control
		/// </summary>
		/// <param name="varsPart">The vars part.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(Genexus.Common.Parts.VariablesPart varsPart)
		{
			// Lazily yields each variable the generated code needs, tagged with its VariableDef
			// id, and builds each one only when the caller enumerates.
			BaseGridNode node = this;

			Jalnora.Genexus.Common.Variable var;

			GridType_Enum gridType = node.GridType;

			if (gridType == GridType_Enum.DataProviderGrid)
			{
				KBModel model = FormDesignerPart.Model;
				// The item variable's type comes from the data provider's OutputSDT: the whole SDT
				// when OutputCollection is true, otherwise the level named by the SDT root's
				// CollectionItemName.
				Jalnora.Genexus.Common.Objects.SDT sdt = ((Jalnora.Genexus.Common.Objects.DataProvider)node.DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
				bool outputCollection = node.DataProvider.GetKBObject(model).GetPropertyValue<bool>("OutputCollection");
				var = new Jalnora.Genexus.Common.Variable(varsPart);
				if (outputCollection)
					VariableDefinitionHelper.DefineVariableOnSDT(var, sdt);
				else
					VariableDefinitionHelper.DefineVariableOnSDTLevel(var, sdt, (String)sdt.SDTStructure.Root.CollectionItemName);
				yield return new FormVariable(var, "DataProviderSdtItem");
			}

			// LoadCount and LoadRow are declared only for the grid types whose code uses them.
			if (gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.DataProviderGrid || gridType == GridType_Enum.WithoutBaseTableForEachInfered)
			{
				var = new Jalnora.Genexus.Common.Variable(varsPart);
				var.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
				yield return new FormVariable(var, "LoadCount");

				var = new Jalnora.Genexus.Common.Variable(varsPart);
				var.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
				yield return new FormVariable(var, "LoadRow");
			}

			// The SDT variable is declared only when the grid is an SDT grid with an empty
			// LevelGridSDT; grids bound to a level reuse another node's SDT (see GetMainSDT).
			if (node.GridDefinesSDT())
			{
				var = new Jalnora.Genexus.Common.Variable(varsPart);
				Jalnora.Genexus.Common.Objects.SDT gridSdt = node.GridSDT.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
				VariableDefinitionHelper.DefineVariableOnSDT(var, gridSdt);
				yield return new FormVariable(var, "SDTVariable");
			}

			// A boolean ItemSelected variable is added only when the layout contains a selection
			// variable.
			if (node.ContainsSelectionVariableInLayout())
			{
				var = new Jalnora.Genexus.Common.Variable(varsPart);
				var.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
				yield return new FormVariable(var, "ItemSelected");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool RequiresPagingVariables()
		{
			// The four types are listed one by one, so a new GridType_Enum value returns false
			// until it is added here.
			GridType_Enum gridType = GridType;
			// Grids bound to an SDT do not use the form's paging variables.
			return (gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.DataProviderGrid || gridType == GridType_Enum.WithoutBaseTableForEachInfered);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool RequiresSearchVariables()
		{
			// True only in OnDemand mode with at least one FilterNode child.
			FiltersNode filters = base.GetChildByType<FiltersNode>();
			return
			(
				(filters != null) &&
				(filters.VisualizationMode == VisualizationModeEnum.OnDemand) &&
				(!Jalnora.Common.Collections.Enumerable.IsEmpty(filters.GetChildrenByType<FilterNode>()))
			);
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool RequiresSearchAction()
		{
			// Unlike RequiresSearchVariables, this needs only OnDemand mode, so the search action
			// is requested even when there are no filters.
			FiltersNode filters = base.GetChildByType<FiltersNode>();
			return (filters != null && filters.VisualizationMode == VisualizationModeEnum.OnDemand);
		}

		#endregion

		// Writes the grid data block: conditions from GenerateGridConditionsPropertyValue (null
		// unless WithBaseTable), an orders section, and a search section. Each section's begin and
		// end are always written, so the sections appear even when empty.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendGridData(StringBuilder sb)
		{
			FiltersNode filters = base.GetChildByType<FiltersNode>();
			OrdersNode orders = base.GetChildByType<OrdersNode>();
			sb.Append(SDLayoutHelper.BeginGridData(GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue()));
			sb.Append(SDLayoutHelper.BeginGridDataOrders());
			if (orders != null)
			{
				// Each OrderOption from GecyviLorptions becomes one order element holding its
				// (attribute, ascending) pairs in order.
				foreach (OrderOption order in orders.GecyviLorptions())
				{
					sb.Append(SDLayoutHelper.BeginGridDataOrder(order.Description));
					foreach ((Jalnora.Genexus.Common.Objects.Attribute attribute, bool ascending) in order.Attributes)
					{
						sb.Append(SDLayoutHelper.GridDataOrderAttribute(attribute, ascending));
					}
					sb.Append(SDLayoutHelper.EndGridDataOrder());
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataOrders());

			sb.Append(SDLayoutHelper.BeginGridDataSearch());
			// Search attributes are listed only in OnDemand mode with children; each pairs a
			// filter's variable with the filter name.
			if (filters != null && Jalnora.Common.Collections.Enumerable.IsEmpty((IEnumerable<Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode>)filters.Children)==false && filters.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
				{
					sb.Append(SDLayoutHelper.GridDataAttribute(String.Format("&{0}", filter.GetVariableNameFromId("FilterVariable")), filter.Name));
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataSearch());
			sb.Append(SDLayoutHelper.EndGridData());
		}

		// Builds the expression for the grid's SDT collection: "&" plus the main SDT name, plus
		// "." and LevelGridSDT when set; main "G_SDT" with level "Items" gives "&G_SDT.Items".
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetSDTCollection()
		{
			string sdtName = "&" + GetMainSDT();
			if (!String.IsNullOrEmpty(LevelGridSDT))
				return sdtName + "." + LevelGridSDT;
			return sdtName;
		}

		// Uses the grid's own SDT variable when it defines one; otherwise asks SDTHandlingHelper
		// for the defining node and recurses through another grid or takes an AttributesNode's
		// level SDT. Any other definer, null included, throws with the grid name and SDT element
		// in the message.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetMainSDT()
		{
			if (GridDefinesSDT())
				return GridSDTVariableName();

			BaseDesignerNode definerNode = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);
			if (definerNode is BaseGridNode)
				return ((BaseGridNode)definerNode).GetMainSDT();

			if (definerNode is AttributesNode)
				return ((AttributesNode)definerNode).GetLevelSDT();

			throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, LevelGridSDT)));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool GridDefinesSDT()
		{
			// True only for an SDT grid with an empty LevelGridSDT; a level grid is fed by an
			// outer node's SDT.
			if (GridType != GridType_Enum.SDTGrid)
				return false;
			if (String.IsNullOrEmpty(LevelGridSDT))
				return true;
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GridSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}

		// Data provider grids check their variables against the output SDT, and base table grids
		// always pass; any other type with an OrdersNode child gets an error and fails.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (GridType == GridType_Enum.DataProviderGrid)
			{
				return ValidateDataProviderGrid(output);
			}
			if (GridType == GridType_Enum.WithBaseTable)
			{
				return true;
			}
			if (HasChildNodeType(typeof(OrdersNode)))
			{
				output.Add(new OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}
		

		// Checks every variable marked LoadFromDataProvider and reports every mismatch rather than
		// stopping at the first.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ValidateDataProviderGrid(OutputMessages output)
		{
			bool valid = true;

			List<string> validPropertyNames = GetValidNamesFromDataProvider();

			foreach (var variable in GridVariables)
			{
				if (!variable.LoadFromDataProvider)
				{
					continue;
				}
				// List.Contains uses default string equality, so the match is case-sensitive.
				if (!validPropertyNames.Contains(variable.InternalName))
				{
					valid = false;
					output.Add(new OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember, variable.InternalName, DataProvider.GetFullQualifiedName(FormDesignerPart.Model))));
				}
			}
			return valid;
		}

		// Collects the names of the leaf items of the data provider's output SDT root; group items
		// are excluded.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private List<string> GetValidNamesFromDataProvider()
		{
			var validPropertyNames = new List<string>();
			Jalnora.Architecture.Common.Objects.KBModel kbModel = FormDesignerPart.Model;

			var dataProviderOutputData = DataProvider.GetKBObject(kbModel).GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT");
			Jalnora.Architecture.Common.Objects.KBObject kbObjectType = dataProviderOutputData.GetKBObject(kbModel);
			Jalnora.Genexus.Common.Objects.SDT sdt = kbObjectType as Jalnora.Genexus.Common.Objects.SDT;

			foreach (SDTItem item in sdt.SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem))
			{
				validPropertyNames.Add(item.Name); 
			}

			return validPropertyNames;
		}

		#region KB documentation

		// Returns a fixed help page id for this node type.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 20912;
		}

		#endregion

	}
}
