/*
 * Builds the designer grid node's layout XML, the text of its Load and default-action events, and
 * the variables those events need. It works from the node's data-source properties and its filter,
 * order and attribute children. GridType decides the kind of grid from those properties. That one
 * choice then selects the Load body, the variables declared, whether paging variables are needed
 * and how the node is validated. The generated Load code pages rows by comparing the LoadCount
 * variable with the form's start and count variables, and the LoadRow variable lets per-row user
 * code drop a row. Names for controls, events and variables come from the class attributes'
 * InternalName templates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

using LanviRa.Resources;

using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Udm.Framework;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;


using Artech.Genexus.Common.Parts.SDT;

using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;

using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[MethodDef("DefaultAction", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Private, "'E_GridDefaultAction{InternalName}'")]
	[MethodDef("UserDefaultAction", MethodType_Enum.Callback, MethodVisibilityType_Enum.Protected, "'U_GridDefaultAction{InternalName}'")]
	[ControlDef("Grid", ControlType_Enum.User, ControlVisibilityType_Enum.Public, "{InternalName}")]
	[ControlDef("GridFilter", ControlType_Enum.User, ControlVisibilityType_Enum.Public, "GridFilter_{InternalName}")]
	[ControlDef("GridSummary", ControlType_Enum.User, ControlVisibilityType_Enum.Public, "GridSummary_{InternalName}")]
	[MethodDef("Load", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Private, "{InternalName}.Load")]
	[MethodDef("SubLoadRowVars", MethodType_Enum.Callback, MethodVisibilityType_Enum.Protected, "'U_LoadRowVars{InternalName}'")]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.Private, "LoadRow_{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.Private, "ItemSelected_{InternalName}", true)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Private, "DP_SDT_ITEM_{InternalName}", true)]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.Private, "LoadCount_{InternalName}", true)]

	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
	{
		public override string InternalCaption
		{
			// An empty or null InternalName falls back to the base caption, so a grid that has no
			// name yet still shows a label.
			get { return string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName; }
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Only one command is offered, the one that changes the grid layout.
			yield return new CommandChangeGridLayout();
		}

		[NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
		[DefaultValue("<default>")]
		public string Page
		{
			get
			{ return this.GetPropertyValue<string>("Page"); }
			set
			{ this.SetPropertyValue("Page", value); }
		}

		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		public Jalnora.Genexus.Common.CustomTypes.ConditionType Conditions
		{
			get
			{ return this.GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ConditionType>("Conditions"); }
			set
			{ this.SetPropertyValue("Conditions", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("")]
		public Common.Code AdvancedConditions
		{
			get
			{ return this.GetPropertyValue<Common.Code>("AdvancedConditions"); }
			set
			{ this.SetPropertyValue("AdvancedConditions", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public Jalnora.Genexus.Common.CustomTypes.ParseAttributesList DefinedBy
		{
			get
			{ return this.GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ParseAttributesList>("DefinedBy"); }
			set
			{ this.SetPropertyValue("DefinedBy", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("100%")]
		public string ScrollHeight
		{
			get
			{ return this.GetPropertyValue<string>("ScrollHeight"); }
			set
			{ this.SetPropertyValue("ScrollHeight", value); }
		}

		[NodePropertyDefinition]
		[Category("Data Source")]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
		public Jalnora.Architecture.Common.Objects.KBObjectReference DataProvider
		{
			get
			{ return this.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider"); }
			set
			{ this.SetPropertyValue("DataProvider", value); }
		}

		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Transaction))]
		[Category("Data Source")]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public Jalnora.Architecture.Common.Objects.KBObjectReference BaseTrn
		{
			get
			{ return this.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("BaseTrn"); }
			set
			{ this.SetPropertyValue("BaseTrn", value); }
		}

		[NodePropertyDefinition]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[Category("SDT")]
		public Jalnora.Architecture.Common.Objects.KBObjectReference GridSDT
		{
			get
			{ return this.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("GridSDT"); }
			set
			{ this.SetPropertyValue("GridSDT", value); }
		}

		public SDT BasedOnSdtObject
		{
			get
			{
				// The result is null when no GridSDT is set or the referenced object does not
				// resolve to an SDT.
				return this.GridSDT?.GetKBObject(((FormDesignerPart)FormDesignerPart).Model) as SDT;
			}
		}

		[Category("SDT")]
		[NodePropertyDefinition]
		public string LevelGridSDT
		{
			get
			{ return this.GetPropertyValue<string>("LevelGridSDT"); }
			set
			{ this.SetPropertyValue("LevelGridSDT", value); }
		}

		[Category("Grid Summary")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public SummaryLocation_Enum SummaryLocation
		{
			get
			{ return this.GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
			set
			{ this.SetPropertyValue("SummaryLocation", value); }
		}

		[NodePropertyDefinition]
		[Category("Refresh timeout")]
		public int Lapse
		{
			get
			{ return this.GetPropertyValue<int>("Lapse"); }
			set
			{ this.SetPropertyValue("Lapse", value); }
		}

		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// These rules decide which properties the designer shows; any property not listed here
			// is always visible.
			switch (propertyName)
			{
				case "BaseTrn":
					// BaseTrn is offered only for grids with no data provider that have grid
					// attributes.
					return DataProvider == null && !this.GridAttributes.IsEmpty();

				case "SummaryLocation":
					// The summary location matters only when an AttributesNode child exists,
					// because that child supplies the summary row.
					return this.GetChildByType<AttributesNode>() != null;

				default:
					return true;
			}
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			FiltersNode filtersNode = this.GetChildByType<FiltersNode>();

			// Filters placed at a fixed position are wrapped together with the grid in a two-row
			// table named after the GridFilter control: filters in the first row, the grid in the
			// second. On-demand or empty filters leave the plain grid layout.
			if (filtersNode != null && !filtersNode.Children.IsEmpty() && filtersNode.VisualizationMode == VisualizationModeEnum.FixedPosition)
			{
				var sb = new StringBuilder();

				//<table>
				sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter")));

				//<tr>
				sb.Append(SDLayoutHelper.BeginTableRow());

				//<td>
				sb.Append(SDLayoutHelper.BeginTableCell());

				//filters layout
				sb.Append(filtersNode.GetLayout(s, layoutRoot));

				//</td>
				sb.Append(SDLayoutHelper.EndTableCell());

				//</tr>
				sb.Append(SDLayoutHelper.EndTableRow());

				//<tr>
				sb.Append(SDLayoutHelper.BeginTableRow());

				//<td>
				sb.Append(SDLayoutHelper.BeginTableCell());

				//grid layout
				sb.Append(GetGridLayout(s, layoutRoot));

				//</td>
				sb.Append(SDLayoutHelper.EndTableCell());

				//</tr>
				sb.Append(SDLayoutHelper.EndTableRow());

				//</table>
				sb.Append(SDLayoutHelper.EndTable());

				return sb.ToString();
			}
			else
			{
				return GetGridLayout(s, layoutRoot);
			}
		}

		internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
		{
			// Precondition: the caller must make sure a FiltersNode child exists, because its
			// control and event names are read below without a null check.
			var settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
			FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
			// Produces one high-priority action bar item that raises the filters node's
			// ShowFilters event, using the image from the designer settings.
			return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
			SDLayoutHelper.Action(filtersNode.GetControlNameFromId("ShowFilters"), filtersNode.GetEventNameFromId("ShowFilters"), 0,0, string.Empty, true, InvisibleModeEnum.CollapseSpace, true, settings.ShowFiltersActionImage, null, ImagePositionEnum.AboveText, null) +
			SDLayoutHelper.EndActionBarItem();
		}

		private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The content layout must be well-formed XML containing a grid element, because it is
			// parsed below when attributes are present.
			string gridLayout = this.GetGridContentLayout(s, layoutRoot);
			AttributesNode attributesNode = this.GetChildByType<AttributesNode>();

			if (attributesNode == null)
			{
				return gridLayout;
			}
			else
			{
				// The layout is parsed so that the attributes' layout can be placed inside the
				// first grid element in document order, after that element's existing children.
				XmlDocument doc = new XmlDocument();
				doc.InnerXml = gridLayout;
				XmlNode gridElement = doc.SelectSingleNode("//grid");
				string attributesLayout = attributesNode.GetLayout(s, layoutRoot);
				gridElement.InnerXml = gridElement.InnerXml + attributesLayout;
				return doc.InnerXml;
			}
		}

		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string GenerateLoadRowVarsSubroutine()
		{
			// The callback declared by SubLoadRowVars gets an empty body; the Load generators only
			// emit the call to it.
			return string.Empty;
		}

		[BaseDesignerNodeMethodImplementer("Load")]
		public string GenerateLoadMethod()
		{
			// Dispatches on the grid kind derived by GridType; a value with no matching case
			// yields null.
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
			}
			return null;
		}

		private string GenerateLoadMethodDataProviderGrid()
		{
			var attributesNode = GetChildByType<AttributesNode>();
			SDForm form = this.FormDesignerPart.RootElement as SDForm;
			// The data provider must resolve in the current model, otherwise generation stops with
			// an exception rather than emitting a loop with no source.
			DataProvider dataProviderTrn = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;

			if (dataProviderTrn == null)
				throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);
			var sb = new StringBuilder();

			// LoadCount restarts at zero on every Load. It counts the summary row and every
			// iterated item, so it can be compared against start and count.
			sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("LoadCount")));

			// With a top summary, the summary row is loaded only on the first page (start = 0). It
			// also takes a LoadCount slot. Example: start 0, count 5 gives the summary plus items
			// 2..5, which is five rows in total.
			if (attributesNode != null && this.SummaryLocation == SummaryLocation_Enum.Top)
			{
				sb.AppendLine(string.Format("If &{0} = 0", form.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}

			// Each item returned by the data provider is assigned to the DataProviderSdtItem
			// variable, and the call arguments come from GenerateParameterOrdering.
			sb.AppendLine(string.Format("For &{0} in {1}.Udp({2})", this.GetVariableNameFromId("DataProviderSdtItem"),
				dataProviderTrn.Name, this.GenerateParameterOrdering(dataProviderTrn)));

			sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
			// LoadRow is reset to True before the user code runs, so a row is kept unless the user
			// section or the callback sets it to False.
			sb.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("LoadRow")));

			// Initialization comes before the specific load code and the user section, so both see
			// grid variables already set from the current item.
			this.AppendInitializeInGridItemsCode(sb);

			this.AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userMethodHelper.GetUserSectionStart());
			sb.AppendLine(userMethodHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
			// A provider without paging parameters returns every item, so paging happens here.
			// Example: start 10, count 5 loads only items with LoadCount 11..15, and count 0 loads
			// all. A row rejected via LoadRow gives its slot back through the decrement.
			if (!dataProviderTrn.ContainsPagingParameters())
			{
				sb.AppendLine(string.Format("If &{0} = True", this.GetVariableNameFromId("LoadRow")));
				sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0",
					this.GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
				sb.AppendLine("Else");
				sb.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			else
			{
				// With paging parameters, the provider already receives skip and count, so every
				// returned item is loaded and LoadRow is not checked.
				sb.AppendLine("Load");
			}
			sb.AppendLine("EndFor");

			if (attributesNode != null && this.SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				// Without paging parameters LoadCount also counts the items skipped before the page,
				// so start is added to count.
				if (dataProviderTrn.ContainsPagingParameters())
					sb.AppendLine(string.Format("If &{0} < &{1}", this.GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count")));
				else
					sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count"), form.GetVariableNameFromId("start")));
				// Switching ItemLayout to the summary layout before this Load is what makes the
				// extra row render as the summary rather than as an item.
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}

			return sb.ToString();
		}

		/// <summary>
		/// Adds the initialization code of the grid variables.
		/// </summary>
		/// <param name="sb"></param>
		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			var gridType = GridType;
			foreach(var gridVar in this.GridVariables)
			{
				// Each grid variable node writes its own initialization text, which may depend on
				// the grid kind passed in.
				sb.Append(gridVar.InitializeGridVariable(gridType, this));
			}
		}

		private string GenerateParameterOrdering(DataProvider dataprovider)
		{
			// Only the provider's first signature is used. A provider with no signature produces
			// an empty argument list.
			if (dataprovider.GetSignatures().FirstOrDefault() is Signature dpSignature)
			{
				// The array leaves out one slot for the ReturnValue parameter, which the loop
				// below skips.
				string[] parameters = new string[dpSignature.ParametersCount - 1];
				int i = 0;
				SDForm form = this.FormDesignerPart.RootElement as SDForm;
				// Parameters are matched in signature order. Those named orderby, count and skip
				// (in any letter case) bind to the form's OrderBy, count and start variables, and
				// all others bind to filters.
				foreach (Parameter p in dpSignature.Parameters.Where(p => p.Name != "ReturnValue"))
				{
					// Parameters without an Object are skipped and do not advance the slot index.
					if (p.Object != null)
					{
						string paramType = p.Name.ToLowerInvariant();
						if (paramType == "orderby")
						{
							parameters[i] = "&" + form.GetVariableNameFromId("OrderBy");
						}
						else if (paramType == "count")
						{
							parameters[i] = "&" + form.GetVariableNameFromId("count");
						}
						else if (paramType == "skip")
						{
							parameters[i] = "&" + form.GetVariableNameFromId("start");
						}
						else
						{
							FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
							if (filtersNode != null)
							{
								bool loadValueFound = false;
								// A filter matches either the parameter's own name or its
								// candidate name, ignoring case. The first matching filter wins.
								string candidateParameterName = p.CandidateParameterName();
								foreach (FilterNode filterNode in filtersNode.GetChildrenByType<FilterNode>())
								{
									if (filterNode.InternalName.Equals(p.Name, StringComparison.InvariantCultureIgnoreCase))
									{
										parameters[i] = "&" + filterNode.GetVariableNameForLoadEvent();
									}
									else if (filterNode.InternalName.Equals(candidateParameterName, StringComparison.InvariantCultureIgnoreCase))
									{
										parameters[i] = "&" + filterNode.GetVariableNameForLoadEvent();
									}
									else
									{
										continue;
									}
									loadValueFound = true;
									break;
								}
								//No such filter exists
								if (!loadValueFound)
								{
									// When a filters node exists but no filter matches the
									// parameter, generation fails and names the unresolved
									// parameter.
									throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, p.Name));
								}
							}
						}
						// The index advances for every parameter that has an Object, even when no
						// filters node exists to supply its value.
						i++;
					}
				}
				return string.Join(",", parameters);
			}
			return string.Empty;
		}

		private string GenerateLoadMethodSDTGrid()
		{
			var methodBody = new StringBuilder();

			// SDT grids do no counting or paging here; only the specific load code and the user
			// hook are emitted.
			this.AppendSpecificLoadCode(methodBody);
			
			UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			methodBody.AppendLine(userMethodHelper.GetUserSectionStart());
			methodBody.AppendLine(userMethodHelper.GetUserSectionEnd());
			methodBody.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			return methodBody.ToString();
		}

		private string GenerateLoadMethodNoBaseTable()
		{
			var methodBody = new StringBuilder();
			// No-base-table grids get only a usage comment describing the search and paging
			// variables, plus the user hook, so the user writes the loading logic.
			methodBody.AppendLine("/* Usage tips:");
			methodBody.AppendLine("&SearchText: Contains the text placed in the search field");
			methodBody.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
			methodBody.AppendLine("&start: Contains the index of the first record that should be loaded");
			methodBody.AppendLine("&count: Contains the amount of records that should be loaded");
			methodBody.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
			methodBody.AppendLine("*/");
			UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			methodBody.AppendLine(userMethodHelper.GetUserSectionStart());
			methodBody.AppendLine(userMethodHelper.GetUserSectionEnd());
			methodBody.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
			return methodBody.ToString();
		}

		private IEnumerable<string> GetGridConditions()
		{
			// Conditions are yielded in this order: non-blank filter conditions, then the pieces
			// of Conditions, then the pieces of AdvancedConditions. The last two are split on ';'.
			// Example: "A > 1;;B = 2" yields "A > 1" and "B = 2", because blank pieces are
			// dropped.
			var filternode = GetChildByType<FiltersNode>();
			if (filternode != null && !filternode.Children.IsEmpty())
			{
				foreach (var condition in filternode.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data).Where(c => !string.IsNullOrWhiteSpace(c)))
					yield return condition;
			}
			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
				foreach (var condition in Conditions.Data.Split(';').Where(c => !string.IsNullOrWhiteSpace(c)))
					yield return condition;
			if (AdvancedConditions != null && !string.IsNullOrEmpty(AdvancedConditions.StrCode))
				foreach (var condition in AdvancedConditions.StrCode.Split(';').Where(c => !string.IsNullOrWhiteSpace(c)))
					yield return condition;
		}

		private string GenerateLoadMethodInferredForeach()
		{
			SDForm form = this.FormDesignerPart.RootElement as SDForm;
			AttributesNode attributesNode = this.GetChildByType<AttributesNode>();
			var sb = new StringBuilder();

			sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("LoadCount")));
			// Same top-summary rule as in the data provider load: only when start is 0, and the
			// summary consumes one LoadCount slot.
			if (attributesNode != null && this.SummaryLocation == SummaryLocation_Enum.Top)
			{
				sb.AppendLine(string.Format("If &{0} = 0", form.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}

			// A base transaction, when set, is written fully qualified after For each; otherwise
			// the base table is left for inference.
			if (this.BaseTrn != null)
				sb.AppendLine(string.Format("\r\nFor each {0}", this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model)));
			else
				sb.AppendLine("\r\nFor each");

			// Each grid condition becomes its own where clause inside the For each.
			foreach (string condition in this.GetGridConditions())
			{
				sb.AppendLine(string.Format("where {0}", condition));
			}

			if (this.DefinedBy != null && !string.IsNullOrEmpty(this.DefinedBy.Data))
				sb.AppendLine(string.Format("\r\n\t\tdefined by {0}", this.DefinedBy.Data));

			sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
			sb.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("LoadRow")));

			this.AppendInitializeInGridItemsCode(sb);

			this.AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userMethodHelper.GetUserSectionStart());
			sb.AppendLine(userMethodHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
			// Rows kept by LoadRow are loaded only inside the page window. Example: start 10,
			// count 5 loads LoadCount 11..15. At LoadCount 16 the loop exits early, because later
			// rows can only fall past the window.
			sb.AppendLine(string.Format("If &{0} = True", this.GetVariableNameFromId("LoadRow")));
			sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0",
				this.GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
			sb.AppendLine("Load");
			sb.AppendLine("Else");
			sb.AppendLine(string.Format("If  &{0} > &{1} + &{2}",
				this.GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("Else");
			// A row rejected by user code gives back its LoadCount slot, so it does not shift the
			// page window.
			sb.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("LoadCount")));
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");

			if (attributesNode != null && this.SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				// The bottom summary is added only when the loop ended before filling the window.
				// Example: start 10, count 5 with 13 matching rows gives 13 < 15, so the summary
				// loads. After an early Exit LoadCount is 16 and no summary is added.
				sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count"), form.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}

			return sb.ToString();
		}

		private string GenerateLoadMethodWithBaseTable()
		{
			var sb = new StringBuilder();

			// Grids with a base table get no counting or paging code here; only the specific load
			// code and the user hook are emitted.
			this.AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userMethodHelper.GetUserSectionStart());
			sb.AppendLine(userMethodHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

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

		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		public string GenerateDefaultActionMethod()
		{
			// The user section named DefaultAction is emitted, followed by a call to the
			// UserDefaultAction callback, whose generated body is empty.
			if (ShouldGenerateDefaultAction())
			{
				var sb = new StringBuilder();
				UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("DefaultAction");
				sb.AppendLine(userMethodHelper.GetUserSectionStart());
				sb.AppendLine(userMethodHelper.GetUserSectionEnd());
				sb.AppendLine("Do " + this.GetEventNameFromId("UserDefaultAction"));
				return sb.ToString();
			}
			else
			{
				return null;
			}
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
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
				// The order sets precedence. GridSDT wins over DataProvider, and either one wins
				// over attributes. Variables lead to an inferred For each only if at least one is
				// based on a grid attribute and loads from it. Anything else is a grid with no
				// base table.
				if (this.GridSDT != null)
				{
					return GridType_Enum.SDTGrid;
				}
				else if (this.DataProvider != null)
				{
					return GridType_Enum.DataProviderGrid;
				}
				else if (!this.GridAttributes.IsEmpty())
				{
					return GridType_Enum.WithBaseTable;
				}
				else if (!this.GridVariables.IsEmpty() && this.GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.GridAttribute && varNode.LoadFromAttribute))
				{
					return GridType_Enum.WithoutBaseTableForEachInfered;
				}

				return GridType_Enum.WithoutBaseTable;
			}
		}

		public string GenerateGridConditionsPropertyValue()
		{
			// Only grids with a base table publish conditions to the grid data. Each non-empty
			// filter condition gets a trailing ';' on its own line, and Conditions is appended
			// unchanged. AdvancedConditions is not included.
			if (GridType == GridType_Enum.WithBaseTable)
			{
				var sb = new StringBuilder();
				var filternode = GetChildByType<FiltersNode>();
				if (filternode != null && filternode.GetChildrenByType<FilterNode>().Count() > 0)
				{
					foreach (FilterNode filterNode in filternode.GetChildrenByType<FilterNode>())
					{
						if (string.IsNullOrEmpty(filterNode.Condition.Data))
							continue;
						sb.AppendLine(filterNode.Condition.Data + ";");
					}
				}
				if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
					sb.AppendLine(Conditions.Data);
				return sb.ToString();
			}
			return null;
		}

		#region Variables

		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varsPart)
		{
			Jalnora.Genexus.Common.Variable varDef;
			// The variables yielded here carry the ids declared by the class's VariableDef
			// attributes, so each must match one of those ids.
			var gridType = this.GridType;

			if (gridType == GridType_Enum.DataProviderGrid)
			{
				Jalnora.Architecture.Common.Objects.KBModel model = this.FormDesignerPart.Model;
				var sdtObject = (DataProvider)this.DataProvider.GetKBObject(model);
				var sdt = sdtObject.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
				// A collection output declares the item variable over the whole SDT. A single
				// output declares it on the level named by the root's collection item name.
				bool isCollection = sdtObject.GetPropertyValue<bool>("OutputCollection");
				varDef = new Jalnora.Genexus.Common.Variable(varsPart);
				if (isCollection)
					Jalnora.SELDAZO.Common.Helpers.VariableDefinitionHelper.DefineVariableOnSDT(varDef, sdt);
				else
					Jalnora.SELDAZO.Common.Helpers.VariableDefinitionHelper.DefineVariableOnSDTLevel(varDef, sdt, sdt.SDTStructure.Root.CollectionItemName);
				yield return new FormVariable(varDef, "DataProviderSdtItem");
			}

			// LoadCount and LoadRow are declared for base-table, inferred For each and data provider grids.
			if (gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
			{
				varDef = new Jalnora.Genexus.Common.Variable(varsPart);
				varDef.Type = (Jalnora.Genexus.Common.eDBType)4;
				yield return new FormVariable(varDef, "LoadCount");

				varDef = new Jalnora.Genexus.Common.Variable(varsPart);
				varDef.Type = (Jalnora.Genexus.Common.eDBType)15;
				yield return new FormVariable(varDef, "LoadRow");
			}

			// The SDT variable is declared only when this grid defines its own SDT, meaning an SDT
			// grid with no level set.
			if (this.GridDefinesSDT())
			{
				varDef = new Jalnora.Genexus.Common.Variable(varsPart);
				var sdtObject = this.GridSDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
				Jalnora.SELDAZO.Common.Helpers.VariableDefinitionHelper.DefineVariableOnSDT(varDef, sdtObject);
				yield return new FormVariable(varDef, "SDTVariable");
			}

			// ItemSelected is declared only when a selection variable appears in the layout.
			if (this.ContainsSelectionVariableInLayout())
			{
				varDef = new Jalnora.Genexus.Common.Variable(varsPart);
				varDef.Type = (Jalnora.Genexus.Common.eDBType)15;
				yield return new FormVariable(varDef, "ItemSelected");
			}
		}

		public bool RequiresPagingVariables()
		{
			var gridType = GridType;

			// Paging variables are needed for grids with a base table, grids without one and data
			// provider grids. SDT grids and inferred For each grids return false.
			if ((gridType != GridType_Enum.WithBaseTable) && (gridType != GridType_Enum.WithoutBaseTable))
			{
				return (gridType == GridType_Enum.DataProviderGrid);
			}

			return true;
		}

		public bool RequiresSearchVariables()
		{
			FiltersNode filtersNode = this.GetChildByType<FiltersNode>();

			if (filtersNode != null)
			{
				// Search variables are needed only for on-demand filters with at least one
				// FilterNode child. Fixed-position filters never need them.
				if (filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand)
				{
					return !filtersNode.GetChildrenByType<FilterNode>().IsEmpty();
				}
			}

			return false;
		}

		public bool RequiresSearchAction()
		{
			var filtersNode = this.GetChildByType<FiltersNode>();
			return filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand;
		}
		#endregion

		#region INode overrides

		internal void AppendGridData(StringBuilder sb)
		{
			FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
			OrdersNode ordersNode = this.GetChildByType<OrdersNode>();

			// The grid data block carries the conditions value (null unless the grid has a base
			// table) and Lapse as the refresh timeout.
			sb.Append(SDLayoutHelper.BeginGridData(GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue(), Lapse));

			// The orders section is always written, even when empty. Each order option lists its
			// attributes with their sort direction.
			sb.Append(SDLayoutHelper.BeginGridDataOrders());
			if (ordersNode != null)
			{
				foreach (OrderOption orderOption in ordersNode.GecyviLorptions())
				{
					sb.Append(SDLayoutHelper.BeginGridDataOrder(orderOption.Description));
					foreach ((var attrib, var sortOrder) in orderOption.Attributes)
					{
						sb.Append(SDLayoutHelper.GridDataOrderAttribute(attrib, sortOrder));
					}
					sb.Append(SDLayoutHelper.EndGridDataOrder());
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataOrders());

			sb.Append(SDLayoutHelper.BeginGridDataSearch());
			// Search entries are written only for non-empty on-demand filters: each filter's
			// FilterVariable paired with the filter's name.
			if (filtersNode != null && !filtersNode.Children.IsEmpty() && filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				foreach (FilterNode filterNode in filtersNode.GetChildrenByType<FilterNode>())
					sb.Append(SDLayoutHelper.GridDataAttribute(
						string.Format("&{0}", filterNode.GetVariableNameFromId("FilterVariable")), filterNode.Name));
			}
			sb.Append(SDLayoutHelper.EndGridDataSearch());

			sb.Append(SDLayoutHelper.EndGridData());
		}

		internal string GetSDTCollection()
		{
			string sdt = "&" + GetMainSDT();
			// Example: a main SDT variable X with level "Items" gives "&X.Items"; with no level it
			// gives "&X".
			return string.IsNullOrEmpty(LevelGridSDT) ? sdt : sdt + "." + LevelGridSDT;
		}

		internal string GetMainSDT()
		{
			if (this.GridDefinesSDT())
				return GridSDTVariableName();

			// When this grid does not define an SDT itself, the definer node found by the helper
			// is resolved recursively: through a parent grid's main SDT or an attributes node's
			// level SDT.
			BaseDesignerNode node = SDTHandlingHelper.GetSDTDefinerNode(this);

			if (node is BaseGridNode)
				return (node as BaseGridNode).GetMainSDT();

			if (node is AttributesNode)
				return (node as AttributesNode).GetLevelSDT();

			// Neither kind of definer was found, so the error reports the grid name and the SDT
			// element it is based on.
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, LevelGridSDT)));
		}

		internal bool GridDefinesSDT()
		{
			// True only for an SDT grid without LevelGridSDT. A grid that has a level borrows its
			// collection from an enclosing definer instead.
			if (GridType != GridType_Enum.SDTGrid)
				return false;

			if (string.IsNullOrEmpty(LevelGridSDT))
				return true;

			return false;
		}

		internal string GridSDTVariableName()
		{
			return this.GetVariableNameFromId("SDTVariable");
		}

		#endregion INode overrides

		#region Validation and generation
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			// Data provider grids are checked only for member names, so the orders rule below does
			// not apply to them.
			if (GridType == GridType_Enum.DataProviderGrid)
				return this.ValidateDataProviderGrid(output);

			if (GridType != GridType_Enum.WithBaseTable)
			{
				//Order nodes are not supported for this grid yet
				if (this.HasChildNodeType(typeof(OrdersNode)))
				{
					// Any grid other than a base-table grid that has an OrdersNode child gets this
					// message, reported at the Warning level, and validation returns false.
					output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD,
						Jalnora.Common.Diagnostics.MessageLevel.Warning, new FormDesignerPosition(this)));
					return false;
				}
			}

			return true;
		}

		private bool ValidateDataProviderGrid(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			bool valid = true;

			if (this.GridType == GridType_Enum.DataProviderGrid)
			{
				List<string> validGridVars = this.GetValidNamesFromDataProvider();
				foreach (IGridVariableNode varNode in this.GridVariables)
				{
					// Only variables that load from the data provider are checked. Each must
					// equal, case-sensitively, the name of a leaf member of the provider's output
					// SDT.
					if (varNode.LoadFromDataProvider)
					{
						if (!validGridVars.Contains(varNode.InternalName))
						{
							valid = false;
							output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember,
								varNode.InternalName, DataProvider.GetFullQualifiedName(FormDesignerPart.Model))));
						}
					}
				}
			}
			return valid;
		}

		private List<string> GetValidNamesFromDataProvider()
		{
			var names = new List<string>();
			Jalnora.Architecture.Common.Objects.KBModel model = this.FormDesignerPart.Model;
			var dpSdtItem = this.DataProvider.GetKBObject(model).GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
			// Only leaf items under the output SDT's root are collected; group items never count
			// as valid names.
			var leafItems = dpSdtItem.SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem);
			foreach (SDTItem item in leafItems)
			{
				names.Add(item.Name);
			}
			return names;
		}
		#endregion Validation and generation

		public override int GetHelpPageId()
		{
			return 20912;
		}
	}
}
