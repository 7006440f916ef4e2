#region Usings

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Collections;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

#endregion

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Node which generates the code of a grid (layout, loading logic and variables)
	/// according to the definitions specified in the properties of the node.
	/// </summary>
	[MethodDef("DefaultAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_GridDefaultAction{InternalName}'")]
	[ControlDef("Grid", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "{InternalName}")]
	[ControlDef("GridFilter", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "GridFilter_{InternalName}")]
	[MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.Load")]
	[MethodDef("UserDefaultAction", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Protected, "'U_GridDefaultAction{InternalName}'")]
	[MethodDef("SubLoadRowVars", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Protected, "'U_LoadRowVars{InternalName}'")]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.Private, "LoadRow_{InternalName}", true)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Private, "DP_SDT_ITEM_{InternalName}", true)]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.Private, "LoadCount_{InternalName}", true)]
	[ControlDef("GridSummary", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "GridSummary_{InternalName}")]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.Private, "ItemSelected_{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
	public abstract partial class BaseGridNode :
		BaseDesignerNode,
		IMethodsGenerator,
		IVariablesGenerator,
		ISDLayoutGenerator,
		INodeIsVisibleProperty,
		IGetCommands
    {

		#region Override properties
		/// <summary>
		/// Grabs the internal name of the node to use it in the IDE's objects tree.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (String.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				return InternalName;
			}
		}
		#endregion Override properties

		/// <summary>
		/// Gets the commands.
		/// </summary>
		/// <returns></returns>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandChangeGridLayout();
		}

		#region Grid properties
		/// <summary>
		/// Gets or sets the name of the page that this node represents according to the property editor.
		/// </summary>
		[NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
		[System.ComponentModel.DefaultValue("<default>")]
		public string Page { get { return GetPropertyValue<string>("Page"); } set { SetPropertyValue("Page", value); } }

		/// <summary>
		/// Gets or sets the Grid Conditions property.
		/// </summary>
		/// <value>The condition.</value>
		[System.ComponentModel.DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		public ConditionType Conditions { get { return GetPropertyValue<ConditionType>("Conditions"); } set { SetPropertyValue("Conditions", value); } }

		/// <summary>
		/// Gets or sets the ADvanced Conditions.
		/// </summary>
		/// <value>The advanced conditions.</value>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[System.ComponentModel.DefaultValue("")]
		public Jalnora.SELDAZO.Common.Code AdvancedConditions { get { return GetPropertyValue<Jalnora.SELDAZO.Common.Code>("AdvancedConditions"); } set { SetPropertyValue("AdvancedConditions", value); } }


		/// <summary>
		/// Gets or sets the defined by.
		/// </summary>
		/// <value>The defined by.</value>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public ParseAttributesList DefinedBy { get { return GetPropertyValue<ParseAttributesList>("DefinedBy"); } set { SetPropertyValue("DefinedBy", value); } }

		/// <summary>
		/// Gets or sets the scroll height.
		/// </summary>
		/// <value>The height of the scroll.</value>
		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue("100%")]
		public string ScrollHeight { get { return GetPropertyValue<string>("ScrollHeight"); } set { SetPropertyValue("ScrollHeight", value); } }

		/// <summary>
		/// Gets or sets the data provider.
		/// </summary>
		/// <value>The data provider.</value>
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Data Source")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
		public KBObjectReference DataProvider { get { return GetPropertyValue<KBObjectReference>("DataProvider"); } set { SetPropertyValue("DataProvider", value); } }

		/// <summary>
		/// Gets or sets the base TRN property. The BaseTrn property is based on the To <see cref="Artech.Genexus.Common.Objects.Transaction"/>.
		/// </summary>
		/// <value>The base TRN.</value>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Transaction))]
		[System.ComponentModel.Category("Data Source")]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		public KBObjectReference BaseTrn { get { return GetPropertyValue<KBObjectReference>("BaseTrn"); } set { SetPropertyValue("BaseTrn", value); } }

		/// <summary>
		/// Gets or sets the SDT to use.
		/// </summary>
		/// <value>The grid SDT.</value>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDT))]
		[System.ComponentModel.Category("SDT")]
		public KBObjectReference GridSDT { get { return GetPropertyValue<KBObjectReference>("GridSDT"); } set { SetPropertyValue("GridSDT", value); } }


		/// <summary>
		/// Gets the <see cref="Artech.Genexus.Common.Objects.SDT"/> object that is the value of the <see cref="GridSDT"/> Property.
		/// </summary>
		/// <value>The based on SDT object.</value>
		public SDT BasedOnSdtObject
		{
			get
			{
				return this.GridSDT?.GetKBObject(((Jalnora.Architecture.Common.Objects.KBObjectPart)FormDesignerPart).Model) as SDT;
			}
		}

		/// <summary>
		/// Gets or sets the level grid SDT.
		/// </summary>
		/// <value>The level grid SDT.</value>
		[System.ComponentModel.Category("SDT")]
		[NodePropertyDefinition]
		public string LevelGridSDT { get { return GetPropertyValue<string>("LevelGridSDT"); } set { SetPropertyValue("LevelGridSDT", value); } }

		/// <summary>
		/// Gets or sets the summary location.
		/// </summary>
		/// <value>The summary location.</value>
		[System.ComponentModel.Category("Grid Summary")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public SummaryLocation_Enum SummaryLocation { get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); } set { SetPropertyValue("SummaryLocation", value); } }

		/// <summary>
		/// Gets or sets the lapse.
		/// </summary>
		/// <value>The lapse.</value>
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Refresh timeout")]
		public int Lapse { get { return GetPropertyValue<int>("Lapse"); } set { SetPropertyValue("Lapse", value); } }
		#endregion Grid properties

		#region Visibility resolvers
		/// <summary>
		/// Determine if a property should be visible or not.
		/// </summary>
		/// <param name="propertyName">Property to check for visibility</param>
		/// <param name="propertyBag">Bag containing all the properties</param>
		/// <returns>True for visible, false for invisible.</returns>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
                // BaseTrn is offered only when no data provider is set and the grid has
                // attributes, because only then does it affect the inferred table.
                case "BaseTrn": return DataProvider == null && !GridAttributes.IsEmpty();
                case "SummaryLocation": return GetChildByType<AttributesNode>() != null;
            }

			return true;
		}
		#endregion Visibility resolvers

		/// <summary>
		/// Gets the layout.
		/// </summary>
		/// <param name="s">The size.</param>
		/// <param name="layoutRoot">The layout root.</param>
		/// <returns></returns>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			// A fixed-position filter panel wraps the grid in a two-row table, with filters above
			// the grid. Otherwise the grid layout is returned unwrapped.
			if (filtersNode != null && !filtersNode.Children.IsEmpty() && filtersNode.VisualizationMode == VisualizationModeEnum.FixedPosition)
			{
				StringBuilder gridFiltersLayout = new StringBuilder();
				gridFiltersLayout.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter"), null, null));
				gridFiltersLayout.Append(SDLayoutHelper.BeginTableRow());
				gridFiltersLayout.Append(SDLayoutHelper.BeginTableCell());
				gridFiltersLayout.Append(filtersNode.GetLayout(s, layoutRoot));
				gridFiltersLayout.Append(SDLayoutHelper.EndTableCell());
				gridFiltersLayout.Append(SDLayoutHelper.EndTableRow());
				gridFiltersLayout.Append(SDLayoutHelper.BeginTableRow());
				gridFiltersLayout.Append(SDLayoutHelper.BeginTableCell());
				gridFiltersLayout.Append(GetGridLayout(s, layoutRoot));
				gridFiltersLayout.Append(SDLayoutHelper.EndTableCell());
				gridFiltersLayout.Append(SDLayoutHelper.EndTableRow());
				gridFiltersLayout.Append(SDLayoutHelper.EndTable());
				return gridFiltersLayout.ToString();
			}

			return GetGridLayout(s, layoutRoot);
		}

		/// <summary>
		/// Gets the search command for this grid that has to be located in a SD Panel Top/Bottom Bar.
		/// </summary>
		/// <param name="layoutRoot">The root node of the search command</param>
		/// <param name="s">Layout Size</param>
		/// <returns>String with the search command layout</returns>
		internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
		{
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			// The filters node is dereferenced without a check, so this method must be called only
			// for grids that have a FiltersNode.
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
            return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
				SDLayoutHelper.Action(filtersNode.GetControlNameFromId("ShowFilters"),
					filtersNode.GetEventNameFromId("ShowFilters"), 0, 0, string.Empty, true, InvisibleModeEnum.CollapseSpace,
					true, settings.ShowFiltersActionImage, null, ImagePositionEnum.AboveText, null) +
				SDLayoutHelper.EndActionBarItem();
		}

		private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			string contentLayout = GetGridContentLayout(s, layoutRoot);

			AttributesNode attributesNode = GetChildByType<AttributesNode>();
			if (attributesNode == null)
				return contentLayout;

			// The content layout is parsed as XML so the attribute columns can be appended inside
			// the first grid element. This requires the content to be well-formed XML with a grid
			// element.
			XmlDocument gridLayout = new XmlDocument();
			gridLayout.InnerXml = contentLayout;
			XmlNode gridNode = gridLayout.SelectSingleNode("//grid");
			string attributeLayout = attributesNode.GetLayout(s, layoutRoot);
            gridNode.InnerXml = gridNode.InnerXml + attributeLayout;
			return gridLayout.InnerXml;
		}

		#region IMethodsGenerator Members

		/// <summary>
		/// Generates the content of a User Sub to the grid, in order to propagate the grid variables of the
		/// row of the SDT that is being loaded.
		/// </summary>
		/// <returns>A <see cref="System.String"/> with the Sub's content.</returns>
		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string GenerateLoadRowVarsSubroutine()
		{
			return string.Empty;
		}
		#endregion

		#region IMethodsGenerator Members
		/// <summary>
		/// Generates the content of the grid's Load Event.
		/// </summary>
		/// <returns>A <see cref="System.String"/> with the method's code.</returns>
		[BaseDesignerNodeMethodImplementer("Load")]
		public string GenerateLoadMethod()
		{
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
			AttributesNode attributesNode = this.GetChildByType<AttributesNode>();

			SDForm sdForm = this.FormDesignerPart.RootElement
				as SDForm;

			Jalnora.Genexus.Common.Objects.DataProvider dataprovider = this.DataProvider.GetKBObject(
				this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;

			if (dataprovider == null)
			{
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDDataProviderMustBeSpecified);
			}

			StringBuilder sb = new StringBuilder();
			// LoadCount restarts at 0 on each Load event, and the paging window is computed from
			// that value.
			sb.AppendLine(String.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));

			// When start is 0 and the summary sits at the bottom, one summary row is loaded first.
			// Counting it in LoadCount shifts the paging window by one on the first page.
			if (attributesNode != null && this.SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				sb.AppendLine(String.Format("If &{0} = 0",
					sdForm.GetVariableNameFromId("start")));

				sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"",
					GetControlNameFromId("Grid"),
					GetControlNameFromId("GridSummary")));

				sb.AppendLine("Load");
				sb.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}

			sb.AppendLine(String.Format("For &{0} in {1}.Udp({2})",
				GetVariableNameFromId("DataProviderSdtItem"),
				dataprovider.Name,
				GenerateParameterOrdering(dataprovider)));

			sb.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));

			// LoadRow is set to True before the user section runs, so the user sub can veto the
			// row by setting it to False.
			sb.AppendLine(String.Format("&{0} = True", GetVariableNameFromId("LoadRow")));
			AppendInitializeInGridItemsCode(sb);
			AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userMethodHelper.GetUserSectionStart());

			sb.AppendLine(userMethodHelper.GetUserSectionEnd());
			sb.AppendLine(String.Format("Do {0}", GetEventNameFromId("SubLoadRowVars")));

			// When the data provider takes paging parameters itself, it already returns just the
			// page, so every item is loaded without the window check.
			if (!ParametersHelper.ContainsPagingParameters(dataprovider))
			{
				// If Count = 0 it is a selection list
				sb.AppendLine(String.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
				// The row is loaded only when its 1-based position falls inside the requested
				// page, or when count is 0 and every row is loaded. For example, start=10 and
				// count=5 load rows 11 to 15.
				sb.AppendLine(String.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0",
					GetVariableNameFromId("LoadCount"),
					sdForm.GetVariableNameFromId("start"),
					sdForm.GetVariableNameFromId("count")));

				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
				sb.AppendLine("Else");
				// A row rejected by the user sub is uncounted again, so the paging window counts
				// only accepted rows.
				sb.AppendLine(String.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			else
			{
				sb.AppendLine("Load");
			}

			sb.AppendLine("EndFor");

			// Initial configuration must remained visible if there are no items to report.
			if (attributesNode != null && this.SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				// After the loop, another summary row is loaded whenever fewer than count rows
				// were produced. This keeps the layout visible even when there are no items.
				sb.AppendLine(String.Format("If &{0} < &{1}",
					GetVariableNameFromId("LoadCount"),
					sdForm.GetVariableNameFromId("count")));
				sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"",
					GetControlNameFromId("Grid"),
					GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}

			return sb.ToString();
		}

		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			GridType_Enum controlType = GridType;
			foreach (IGridVariableNode varNode in GridVariables)
			{
				sb.Append(varNode.InitializeGridVariable(controlType, this));
			}
		}

		private string GenerateParameterOrdering(Jalnora.Genexus.Common.Objects.DataProvider dataprovider)
		{
			SDForm sdForm = FormDesignerPart.RootElement as SDForm;
			Jalnora.Genexus.Common.Objects.Signature signature = dataprovider.GetSignatures().
												FirstOrDefault();
			if (signature != null)
			{
				// The array is sized as ParametersCount - 1, which assumes exactly one ReturnValue
				// entry among the parameters. Parameters whose Object is null do not advance
				// count, so their slots stay null and String.Join writes them as empty entries.
				string[] paramsStrArr = new string[signature.ParametersCount - 1];
				int count = 0;
				// Parameters are placed positionally in signature order. Orderby, count and skip
				// map to the form's paging variables, and every other parameter must match a
				// filter node by name.
				foreach (Parameter p in signature.Parameters.Where(p => p.Name != "ReturnValue"))
				{
					if (p.Object != null)
					{
						string param = p.Name.ToLowerInvariant();
						if (param == "orderby")
						{
							paramsStrArr[count] = ("&" + (((FormDesignerPart.RootElement as SDForm)).GetVariableNameFromId("OrderBy")));
						}
						else if(param == "count")
						{
							paramsStrArr[count] = ("&" + sdForm.GetVariableNameFromId("count"));
						}
						else if(param == "skip")
						{
							paramsStrArr[count] = ("&" + sdForm.GetVariableNameFromId("start"));
						}
						else
						{
							FiltersNode filters = GetChildByType<FiltersNode>();
							if (filters != null)
							{
								bool found = false;
								// A filter is matched first by the candidate name derived from the
								// parameter and then by the raw parameter name, both compared
								// case-insensitively. The first filter that matches wins.
								string parameterValue = ParametersHelper.CandidateParameterName(p);
								foreach (FilterNode node in filters.GetChildrenByType<FilterNode>())
								{
									if (node.InternalName.Equals(parameterValue, StringComparison.InvariantCultureIgnoreCase))
									{
										paramsStrArr[count] = ("&" + node.GetVariableNameForLoadEvent());
										found = true;
										break;
									}
									else if (node.InternalName.Equals(p.Name, StringComparison.InvariantCultureIgnoreCase))
									{
										paramsStrArr[count] = ("&" + node.GetVariableNameForLoadEvent());
										found = true;
										break;
									}
								}

								// The exception is raised only when a FiltersNode exists. With no
								// filters at all, an unmatched parameter leaves its slot null
								// instead of failing.
								if (!found)
								{
									throw new SDPanelDesignerException(
										String.Format(LanviRa.Resources.Messages.ParameterValueNotFoundForParameter, p.Name));
								}
							}
						}

						count++;
					}
				}

				return String.Join(",", paramsStrArr);
			}

			return string.Empty;
		}

		private string GenerateLoadMethodSDTGrid()
		{
			StringBuilder sb = new StringBuilder();
			{
				AppendSpecificLoadCode(sb);

				UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
				sb.AppendLine(userMethodHelper.GetUserSectionStart());
				sb.AppendLine(userMethodHelper.GetUserSectionEnd());

				sb.AppendLine(String.Format("Do {0}", GetEventNameFromId("SubLoadRowVars")));
				return sb.ToString();
			}
		}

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
			UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userMethodHelper.GetUserSectionStart());

			sb.AppendLine(userMethodHelper.GetUserSectionEnd());
			sb.AppendLine(String.Format("Do {0}", GetEventNameFromId("SubLoadRowVars")));
			return sb.ToString();
		}

		private IEnumerable<string> GetGridConditions()
		{
			FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
			if (filtersNode != null && !filtersNode.Children.IsEmpty())
			{
				// Filter conditions come first, then the Conditions property, then the advanced
				// conditions, and the generated where clauses keep that order.
				foreach (string baseCond in filtersNode.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data))
				{
					yield return baseCond;
				}
			}

			if (Conditions != null && !String.IsNullOrEmpty(Conditions.Data))
			{
				string[] gridConditions = Conditions.Data.Split(';');
				foreach (string cond in gridConditions)
				{
					yield return cond;
				}
			}

			if (this.AdvancedConditions != null && !String.IsNullOrEmpty(this.AdvancedConditions.StrCode))
			{
				string[] cGridC = this.AdvancedConditions.StrCode.Split(';');
				foreach (string cond in cGridC)
				{
					yield return cond;
				}
			}
		}

		private string GenerateLoadMethodInferredForeach()
		{
			SDForm sdForm = this.FormDesignerPart.RootElement
				as SDForm;

			AttributesNode attributesNode = this.GetChildByType<AttributesNode>();

			StringBuilder subContent = new System.Text.StringBuilder();
			subContent.AppendLine(String.Format("&{0} = 0",
				GetVariableNameFromId("LoadCount")));

			if (attributesNode != null &&
				SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				subContent.AppendLine(String.Format("If &{0} = 0",
					sdForm.GetVariableNameFromId("start")));

				subContent.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"",
					GetControlNameFromId("Grid"),
					GetControlNameFromId("GridSummary")));

				subContent.AppendLine("Load");
				subContent.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));

				subContent.AppendLine("EndIf");
			}

			if (this.BaseTrn != null)
			{
				// The leading CRLF separates the For each from the summary block above it. Naming
				// the base transaction fixes the base table; otherwise it is inferred from the
				// attributes used.
				subContent.AppendLine(String.Format("\r\nFor each {0}", this.BaseTrn.GetFullQualifiedName(
					this.FormDesignerPart.Model)));
			}
			else
			{
				subContent.AppendLine("\r\nFor each");
			}

			// Each condition becomes its own where clause. Conditions are split on ';' with no
			// trimming, so a trailing ';' yields an empty clause.
			foreach (string cond in GetGridConditions())
			{
				subContent.AppendLine(String.Format("where {0}", cond));
			}

			if (this.DefinedBy != null && !String.IsNullOrEmpty(this.DefinedBy.Data))
			{
				subContent.AppendLine(String.Format("\r\n\t\tdefined by {0}", this.DefinedBy.Data));
			}

			subContent.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			subContent.AppendLine(String.Format("&{0} = True", GetVariableNameFromId("LoadRow")));

			AppendInitializeInGridItemsCode(subContent);
			AppendSpecificLoadCode(subContent);

			UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			subContent.AppendLine(userMethodHelper.GetUserSectionStart());
			subContent.AppendLine(userMethodHelper.GetUserSectionEnd());
			subContent.AppendLine(String.Format("Do {0}", GetEventNameFromId("SubLoadRowVars")));

			subContent.AppendLine(String.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
			// This is the same paging window as the data provider grid. Once LoadCount passes
			// start + count, the remaining iterations cannot load, so the loop exits early.
			subContent.AppendLine(String.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0",
				GetVariableNameFromId("LoadCount"),
				sdForm.GetVariableNameFromId("start"),
				sdForm.GetVariableNameFromId("count")));
			subContent.AppendLine("Load");
			subContent.AppendLine("Else");
			subContent.AppendLine(String.Format("If  &{0} > &{1} + &{2}",
				GetVariableNameFromId("LoadCount"),
				sdForm.GetVariableNameFromId("start"),
				sdForm.GetVariableNameFromId("count")));
			subContent.AppendLine("Exit");
			subContent.AppendLine("EndIf");
			subContent.AppendLine("EndIf");
			subContent.AppendLine("Else");
			subContent.AppendLine(String.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
			subContent.AppendLine("EndIf");

			subContent.AppendLine("EndFor");

			// Initial configuration must remained visible if there are no items to report.
			if (attributesNode != null && this.SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				// Here the end check compares against start + count, while the data provider
				// variant compares against count only.
				subContent.AppendLine(String.Format("If &{0} < &{1} + &{2}",
					GetVariableNameFromId("LoadCount"),
					sdForm.GetVariableNameFromId("count"),
					sdForm.GetVariableNameFromId("start")));
				subContent.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"",
					GetControlNameFromId("Grid"),
					GetControlNameFromId("GridSummary")));
				subContent.AppendLine("Load");
				subContent.AppendLine("EndIf");
			}

			return subContent.ToString();
		}

		private string GenerateLoadMethodWithBaseTable()
		{
			StringBuilder sb = new StringBuilder();
			{
				AppendSpecificLoadCode(sb);

				{
					UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
					sb.AppendLine(userMethodHelper.GetUserSectionStart());
					sb.AppendLine(userMethodHelper.GetUserSectionEnd());

					sb.AppendLine(String.Format("Do {0}", GetEventNameFromId("SubLoadRowVars")));
				}

				return sb.ToString();
			}
		}

		#endregion

		#region IMethodsGenerator Members

		/// <summary>
		/// Determine if a specific method needs to be generated.
		/// </summary>
		/// <returns>True if the method needs to be generated.</returns>
		public bool ShouldGenerateDefaultAction()
		{
			return true;
		}

		/// <summary>
		/// Generates the content of a user method which gets invoked in the default action event.
		/// </summary>
		/// <returns>A <see cref="System.String"/> with the user methods code.</returns>
		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{
			return string.Empty;
		}

		/// <summary>
		/// Generates the content of the grid's default action method.
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		public string GenerateDefaultActionMethod()
		{
			if (ShouldGenerateDefaultAction())
			{
				System.Text.StringBuilder method = new System.Text.StringBuilder();
				UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("DefaultAction");
				method.AppendLine(userMethodHelper.GetUserSectionStart());
				method.AppendLine(userMethodHelper.GetUserSectionEnd());
				method.AppendLine(String.Format("Do {0}", GetEventNameFromId("UserDefaultAction")));
				return method.ToString();
			}
			return null;
		}

		/// <summary>
		/// Gets the parameters of a method. This specially applies to user methods. Returning null does not affect the parameters.
		/// </summary>
		/// <param name="method">Attribute definition for the method. The url of the method can contain parametric information to be used by the nodes themselves.</param>
		/// <returns>A <see cref="System.String"/> value with the parameters of the method.</returns>
		public string GetMethodParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Determine if a specific method keeps its parameters if they are changed manually by a developer.
		/// </summary>
		/// <param name="methodDef">This represents the method to check.</param>
		/// <returns>True if the method keeps its parameters which were changed manually.</returns>
		public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute methodDef)
		{
			return false;
		}

		/// <summary>
		/// Determines the <see cref="GridType_Enum"/> value, considering the information given in properties.
		/// </summary>
		public GridType_Enum GridType
		{
			get
			{
				// Precedence is SDT, then data provider, then attributes, then variables. A grid
				// that has both GridSDT and DataProvider set is treated as an SDT grid.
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
				else if (GridVariables.IsEmpty())
				{
					return GridType_Enum.WithoutBaseTable;
				}
				else if (GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.Attribute && varNode.LoadFromAttribute))
				{
					return GridType_Enum.WithoutBaseTableForEachInfered;
				}

				return GridType_Enum.WithoutBaseTable;
			}
		}

		public string GenerateGridConditionsPropertyValue()
		{
			// Only base-table grids carry the conditions in the grid data. Every other grid type
			// gets null.
			if (this.GridType != GridType_Enum.WithBaseTable)
			{
				return null;
			}

			StringBuilder sb = new StringBuilder();
			FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
			if (filtersNode != null && filtersNode.GetChildrenByType<FilterNode>().Count() > 0)
			{
				foreach (FilterNode filter in filtersNode.GetChildrenByType<FilterNode>())
				{
					if (String.IsNullOrEmpty(filter.Condition.Data))
						continue;
					// Each non-empty filter condition is terminated with ';'. The Conditions
					// property is appended as is and is expected to carry its own separators.
					sb.AppendLine(filter.Condition.Data + ";");
				}
			}

			if (this.Conditions != null && !String.IsNullOrEmpty(this.Conditions.Data))
			{
				sb.AppendLine(this.Conditions.Data);
			}
			return sb.ToString();
		}
		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Returns a set of variables defined to configure a grid.
		/// </summary>
		/// <param name="varsPart">Variables part of the owner form </param>
		/// <returns>Return an IEnumerable object with the list of the variables you need</returns>
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varsPart)
		{
			GridType_Enum controlType = GridType;

			if (controlType == GridType_Enum.DataProviderGrid)
			{
				Jalnora.Architecture.Common.Objects.KBModel model = FormDesignerPart.Model;
				Jalnora.Genexus.Common.Objects.DataProvider dp = DataProvider.
					GetKBObject(model) as Jalnora.Genexus.Common.Objects.DataProvider;
				// This assumes the data provider resolves and declares an OutputSDT. If either is
				// missing, the cast yields null and the next dereference throws.
				Jalnora.Genexus.Common.Objects.SDT dbSdt = dp.GetPropertyValue<KBObjectReference>("OutputSDT")
					.GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;

				bool isSDTCollection = dp.GetPropertyValue<bool>("OutputCollection");
				Variable dataProviderSdtItemVar = new Variable(varsPart);

				// When the output is a collection, the item variable is defined on the SDT itself.
				// Otherwise it is defined on the SDT's collection item level.
				if (isSDTCollection)
				{
					Jalnora.SELDAZO.Common.Helpers.VariableDefinitionHelper.DefineVariableOnSDT(dataProviderSdtItemVar, dbSdt);
				}
				else
				{
					string varSDTColName = dbSdt.SDTStructure.Root.CollectionItemName;
					Jalnora.SELDAZO.Common.Helpers.VariableDefinitionHelper.DefineVariableOnSDTLevel(dataProviderSdtItemVar, dbSdt, varSDTColName);
				}

				yield return new FormVariable(dataProviderSdtItemVar, "DataProviderSdtItem");
			}

			// LoadCount is declared for these grid types; the data provider and inferred For each
			// code write to it.
			if (controlType == GridType_Enum.DataProviderGrid || controlType == GridType_Enum.WithoutBaseTableForEachInfered)
			{
				Variable varLoadCnt = new Variable(varsPart);
				varLoadCnt.Type = eDBType.NUMERIC;
				yield return new FormVariable(varLoadCnt, "LoadCount");
			}

			Variable varLoadRow = new Variable(varsPart);
			varLoadRow.Type = eDBType.BOOLEAN;
			yield return new FormVariable(varLoadRow, "LoadRow");

			// Only the SDT grid at the top level declares the SDT variable. A grid that has
			// LevelGridSDT set reuses an ancestor's variable through GetMainSDT.
			if (GridDefinesSDT())
			{
				Jalnora.Genexus.Common.Objects.SDT sdt = GridSDT.GetKBObject(
					FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;

				Variable sdtVar = new Variable(varsPart);
				Jalnora.SELDAZO.Common.Helpers.VariableDefinitionHelper.DefineVariableOnSDT(sdtVar, sdt);
				yield return new FormVariable(sdtVar, "SDTVariable");
			}

			// Defines the local variable that is located in a user method and handles the 
			// selected item.
			if (ContainsSelectionVariableInLayout())
			{
				Variable varItemSelected = new Variable(varsPart);
				varItemSelected.Type = eDBType.BOOLEAN;
				yield return new FormVariable(varItemSelected, "ItemSelected");
			}
		}

		#endregion

		#region IGridControlNode Members
		/// <summary>
		/// Determines if the grid needs paging code, such as variables declaration, external objects, etc.
		/// </summary>
		/// <returns>A <see cref="System.Boolean"/> value which indicates whether the paging variables needs to be
		/// generated.</returns>
		public bool RequiresPagingVariables()
		{
			switch (GridType)
			{
				case GridType_Enum.WithoutBaseTable:
				case GridType_Enum.WithBaseTable:
				case GridType_Enum.DataProviderGrid:
					return true;
			}

			return false;
		}

		/// <summary>
		/// Determines if the grid requires specific code to handle search functionality.
		/// </summary>
		/// <returns><see langword="true"/> if the panel requires search code, otherwise <see langword="false"/>.</returns>
		public bool RequiresSearchVariables()
		{
			FiltersNode filters = GetChildByType<FiltersNode>();
			if (filters != null && filters.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				return (!filters.GetChildrenByType<FilterNode>().IsEmpty());
			}

			return false;
		}

		/// <summary>
		/// Determines if the grid requires a 'Search' event in order to work properly.
		/// </summary>
		/// <returns><see langword="true"/> if the event is required, otherwise <see langword="false"/>.</returns>
		public bool RequiresSearchAction()
		{
			FiltersNode filters = GetChildByType<FiltersNode>();
			return filters != null &&
				filters.VisualizationMode == VisualizationModeEnum.OnDemand;
		}

		#endregion

		#region Generated Code

		internal void AppendGridData(StringBuilder sb)
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();

			OrdersNode ordersNode = GetChildByType<OrdersNode>();

			sb.Append(SDLayoutHelper.BeginGridData(GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue(), Lapse));

			sb.Append(SDLayoutHelper.BeginGridDataOrders());
			if (ordersNode != null)
			{
				foreach (OrderOption orderOption in ordersNode.GecyviLorptions())
				{
					sb.Append(SDLayoutHelper.BeginGridDataOrder(orderOption.Description));
					foreach ((Jalnora.Genexus.Common.Objects.Attribute attr, bool ascending) in orderOption.Attributes)
					{
						sb.Append(SDLayoutHelper.GridDataOrderAttribute(attr, ascending));
					}

					sb.Append(SDLayoutHelper.EndGridDataOrder());
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataOrders());

			sb.Append(SDLayoutHelper.BeginGridDataSearch());
			if (filtersNode != null &&
				!filtersNode.Children.IsEmpty() &&
				filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				foreach (FilterNode filterNode in filtersNode.GetChildrenByType<FilterNode>())
				{
					sb.Append(SDLayoutHelper.GridDataAttribute(
						String.Format("&{0}", filterNode.GetVariableNameFromId("FilterVariable")), filterNode.Name));
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataSearch());

			sb.Append(SDLayoutHelper.EndGridData());
		}

		internal string GetSDTCollection()
		{
			string baseSDT = "&" + GetMainSDT();

			// LevelGridSDT is appended as a member path. For example, a base variable named X with
			// level Items gives &X.Items.
			if (!String.IsNullOrEmpty(this.LevelGridSDT))
			{
				return baseSDT + "." + this.LevelGridSDT;
			}

			return baseSDT;
		}

		/// <summary>
		/// Returns the SDT node of the node, by connecting the current node to its ancestors in the tree structure.
		/// This method will return first the SDT directly specified in the node or navigates
		/// up in the tree until it finds a BaseGridNode defining the SDT.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> with the name of the variable holding the
		/// instance of the grid's SDT to be loaded.
		/// </returns>
		internal string GetMainSDT()
		{
			// If this is the SDT definer node, then define it here
			if (this.GridDefinesSDT())
			{
				return GridSDTVariableName();
			}

			// The search walks up to the nearest node that defines the SDT, either a grid that
			// defines it or an attributes node's level SDT. If no definer is found, an error is
			// thrown that names the expected SDT element.
			BaseDesignerNode definerNode = SDTHandlingHelper.GetSDTDefinerNode(this);

			BaseGridNode gridNode = definerNode as BaseGridNode;
			if (gridNode != null)
			{
				return gridNode.GetMainSDT();
			}
			else if (definerNode is AttributesNode)
			{
				return ( definerNode as AttributesNode).GetLevelSDT();
			}

			throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(this.BasedOnSdtObject, LevelGridSDT)));
		}

		internal bool GridDefinesSDT()
		{
			if (this.GridType != GridType_Enum.SDTGrid)
			{
				return false;
			}

			return String.IsNullOrEmpty(this.LevelGridSDT);
		}

		internal string GridSDTVariableName()
		{
			return this.GetVariableNameFromId("SDTVariable");
		}
		#endregion

		#region Validation
		protected override bool InternalValidateData(OutputMessages output)
		{
			switch (this.GridType)
			{
				case GridType_Enum.DataProviderGrid:
					return ValidateDataProviderGrid(output);
				// Base-table grids skip the orders check because they are the only type allowed to
				// contain an OrdersNode.
				case GridType_Enum.WithBaseTable:
					return true;
			}

			// Data provider grids return before this check, so they are never rejected for having
			// orders.
			if (this.HasChildNodeType(typeof(OrdersNode)))
			{
				output.Add(new OutputError(
					LanviRa.Resources.Messages.OnlyGridsWithBaseTableCanContainOrdersInSD,
					MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}

		private bool ValidateDataProviderGrid(OutputMessages output)
		{
			bool retVal = true;
			List<string> validNames = GetValidNamesFromDataProvider();
			foreach (IGridVariableNode varNode in GridVariables)
			{
				if (!varNode.LoadFromDataProvider)
				{
					continue;
				}

				// The comparison is an exact, case-sensitive match against the leaf item names of
				// the data provider's output SDT. Variables not loaded from the data provider are
				// ignored.
				if (!(validNames.Contains(varNode.InternalName)))
				{
					retVal = false;
					output.Add(new OutputError(
						String.Format(LanviRa.Resources.Messages.VariableDoesNotMatchSDTMember, varNode.InternalName,
						DataProvider.GetFullQualifiedName(FormDesignerPart.Model))));
				}
			}

			return retVal;
		}

		private List<string> GetValidNamesFromDataProvider()
		{
			List<string> validNames = new List<string>();
			Jalnora.Architecture.Common.Objects.KBModel model =
							this.FormDesignerPart.Model;
			Jalnora.Genexus.Common.Objects.DataProvider dataprovider =
							this.DataProvider.GetKBObject(model) as Jalnora.Genexus.Common.Objects.DataProvider;
			Jalnora.Genexus.Common.Objects.SDT sdt =
						dataprovider.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(model) as
						Jalnora.Genexus.Common.Objects.SDT;

			// Only leaf items are collected, so names of compound levels never count as a match.
			foreach (Jalnora.Genexus.Common.Parts.SDT.SDTItem item in
				sdt.SDTStructure.Root.GetItems<Jalnora.Genexus.Common.Parts.SDT.SDTItem>().Where(
					i => i.IsLeafItem))
			{
				validNames.Add(item.Name);
			}

			return validNames;
		}
		#endregion Validation

		public override int GetHelpPageId()
		{
			return 20912;
		}
	}
}
