/*
 * Generates, for a grid node in the panel designer, both the grid's layout XML and the code of its
 * Load and default-action events. GridType classifies the grid from its GridSDT, DataProvider,
 * attribute and variable children. GenerateLoadMethod dispatches on that type to one of five
 * generators, which share the variable-initialization code, an empty user section and a call to
 * the SubLoadRowVars subroutine. GetVariables declares the variables those generators refer to,
 * keyed by the same grid type, so the two must change together. GetLayout nests the attributes
 * layout inside the grid element and, for fixed-position filters, places the filters above the
 * grid in a table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

using Artech.Architecture.Common.Objects;

using Artech.Common.Diagnostics;
using Artech.Common.Properties;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[VariableDef("LoadCount", VariableVisibilityType_Enum.Private, "LoadCount_{InternalName}", true)]
	[ControlDef("GridFilter", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "GridFilter_{InternalName}", false)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Private, "DP_SDT_ITEM_{InternalName}", true)]
	[ControlDef("Grid", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "{InternalName}", false)]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.Private, "LoadRow_{InternalName}", true)]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.Private, "ItemSelected_{InternalName}", true)]
	[ControlDef("GridSummary", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "GridSummary_{InternalName}", false)]
	[MethodDef("DefaultAction", MethodType_Enum.System, MethodVisibilityType_Enum.Public, "'E_GridDefaultAction{InternalName}'", false)]
	[MethodDef("Load", MethodType_Enum.System, MethodVisibilityType_Enum.Public, "{InternalName}.Load", false)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
	[MethodDef("UserDefaultAction", MethodType_Enum.User, MethodVisibilityType_Enum.None, "'U_GridDefaultAction{InternalName}'", false)]
	[MethodDef("SubLoadRowVars", MethodType_Enum.User, MethodVisibilityType_Enum.None, "'U_LoadRowVars{InternalName}'", false)]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
	{
		// Falls back to the base caption when InternalName is null or empty, so an unnamed grid
		// still shows a caption.
		public override string InternalCaption
		{
			get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
		}
		// Yields exactly one command, so the node offers only the grid-layout change.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandChangeGridLayout();
		}

		#region Generators implementations
		// Stored in the property bag under the key "Page"; its default is the literal text
		// "<default>", not an empty string.
		[DefaultValue("<default>")]
		[NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
		public string Page
		{
			get { return GetPropertyValue<string>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		// Its Data is split on ';' into separate conditions by GetGridConditions, and is also
		// written unsplit by GenerateGridConditionsPropertyValue.
		[DefaultValue(""), BaseDesignerNodeVisibleResolver(""), NodePropertyDefinition]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}
		// Its StrCode is split on ';' and used only by the inferred For each generator;
		// GenerateGridConditionsPropertyValue does not include it.
		[DefaultValue(""), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("")]
		public Code AdvancedConditions
		{
			get { return GetPropertyValue<Code>("AdvancedConditions"); }
			set { SetPropertyValue("AdvancedConditions", value); }
		}

		// When its Data is non-empty, the inferred For each generator appends it as a "defined by"
		// clause after the where clauses.
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("")]
		public ParseAttributesList DefinedBy
		{
			get { return GetPropertyValue<ParseAttributesList>("DefinedBy"); }
			set { SetPropertyValue("DefinedBy", value); }
		}
		#endregion

		#region Properties
		// When set and GridSDT is empty, GridType becomes DataProviderGrid; it also hides BaseTrn
		// in IsVisibleProperty.
		[Category("Data Source")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[NodePropertyDefinition]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		// Named after "For each" in the inferred generator; without it the For each is emitted
		// with no table name.
		[Category("Data Source"), BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode"), NodePropertyDefinition, KBObjectReferenceSettings(typeof(Transaction))]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { SetPropertyValue("BaseTrn", value); }
		}

		// Checked first in GridType, so a set GridSDT makes the grid an SDTGrid even if
		// DataProvider is also set.
		[KBObjectReferenceSettings(typeof(SDT)), Category("SDT"), NodePropertyDefinition]
		public KBObjectReference GridSDT
		{
			get { return GetPropertyValue<KBObjectReference>("GridSDT"); }
			set { SetPropertyValue("GridSDT", value); }
		}
		// A non-empty level means the grid works on a level of another node's SDT: GridDefinesSDT
		// turns false and GetSDTCollection appends the level after a dot.
		[NodePropertyDefinition, Category("SDT")]
		public String LevelGridSDT
		{
			get { return GetPropertyValue<String>("LevelGridSDT"); }
			set { SetPropertyValue("LevelGridSDT", value); }
		}
		// Only the Top and Bottom values are tested by the generators: Top loads the summary item
		// before the loop and Bottom loads it after the loop.
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), Category("Grid Summary")]
		public BaseGridNode.SummaryLocation_Enum SummaryLocation
		{
			get { return GetPropertyValue<BaseGridNode.SummaryLocation_Enum>("SummaryLocation"); }
			set { SetPropertyValue("SummaryLocation", value); }
		}
		#endregion

		#region Event handler overrides
		// BaseTrn is hidden whenever DataProvider is set, and otherwise shown only while the grid
		// has attributes. SummaryLocation is shown only when an AttributesNode child exists,
		// matching the generators, which ignore it without one.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "BaseTrn")
			{
				if (this.DataProvider != null)
				{
					return false;
				}
				return !Jalnora.Common.Collections.Enumerable.IsEmpty<IGridAttributeNode>(this.GridAttributes);
			}
			if (propertyName == "SummaryLocation")
			{
				return base.GetChildByType<AttributesNode>() != null;
			}
			return true;
		}

		// With a fixed-position filters node that has children, the result is a two-row table
		// named after the GridFilter control, with the filters in the first row and the grid in
		// the second. In every other case only the grid layout is returned.
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			FiltersNode filtersNode = base.GetChildByType<FiltersNode>();
			if (filtersNode != null && !Jalnora.Common.Collections.Enumerable.IsEmpty<BaseDesignerNode>(filtersNode.Children) && filtersNode.VisualizationMode == VisualizationModeEnum.FixedPosition)
			{
				StringBuilder text = new StringBuilder();
				text.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter"), null, null));
				text.Append(SDLayoutHelper.BeginTableRow());
				text.Append(SDLayoutHelper.BeginTableCell());
				text.Append(filtersNode.GetLayout(s, layoutRoot));
				text.Append(SDLayoutHelper.EndTableCell());
				text.Append(SDLayoutHelper.EndTableRow());
				text.Append(SDLayoutHelper.BeginTableRow());
				text.Append(SDLayoutHelper.BeginTableCell());
				text.Append(this.GetGridLayout(s, layoutRoot));
				text.Append(SDLayoutHelper.EndTableCell());
				text.Append(SDLayoutHelper.EndTableRow());
				text.Append(SDLayoutHelper.EndTable());
				return text.ToString();
			}
			return this.GetGridLayout(s, layoutRoot);
		}

		// Builds a single high-priority action-bar item bound to the filters node's ShowFilters
		// control and event, using the image from the panel's settings. A FiltersNode child must
		// exist, because its result is used without a null check.
		internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
		{
			SDPanelDesignerSettings settingsProperties = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
			FiltersNode childByType = base.GetChildByType<FiltersNode>();
			return string.Concat(
				SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High),
				SDLayoutHelper.Action(childByType.GetControlNameFromId("ShowFilters"), childByType.GetEventNameFromId("ShowFilters"), 0, 0, string.Empty, true, InvisibleModeEnum.CollapseSpace, true, settingsProperties.ShowFiltersActionImage, null, ImagePositionEnum.AboveText, null),
				SDLayoutHelper.EndActionBarItem());
		}

		// The content layout is parsed as an XML document and the attributes layout is appended as
		// raw XML inside the first grid element found anywhere in it. When an AttributesNode
		// exists, the content must therefore be well-formed XML containing a grid element, or
		// parsing or the null node fails.
		private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			string text = this.GetGridContentLayout(s, layoutRoot);
			AttributesNode childByType = base.GetChildByType<AttributesNode>();
			if (childByType != null)
			{
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.InnerXml = text;
				XmlNode xmlNode = xmlDocument.SelectSingleNode("//grid");
				string text2 = childByType.GetLayout(s, layoutRoot);
				xmlNode.InnerXml = xmlNode.InnerXml + text2;
				return xmlDocument.InnerXml;
			}
			return text;
		}
		#endregion

		#region Methods
		// The generated subroutine body starts empty; the Load generators call it after their user
		// section.
		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string GenerateLoadRowVarsSubroutine()
		{
			return string.Empty;
		}

		// Both base-table grid types share one generator. Any other GridType value yields null.
		[BaseDesignerNodeMethodImplementer("Load")]
		public string GenerateLoadMethod()
		{
			switch (this.GridType)
			{
				case GridType_Enum.WithoutBaseTableForEachInfered:
				{
					return this.GenerateLoadMethodInferredForeach();
				}
				case GridType_Enum.WithoutBaseTable:
				{
					return this.GenerateLoadMethodNoBaseTable();
				}
				case GridType_Enum.WithBaseTableWithVariables:
				case GridType_Enum.WithBaseTableOnlyAttributes:
				{
					return this.GenerateLoadMethodWithBaseTable();
				}
				case GridType_Enum.SDTGrid:
				{
					return this.GenerateLoadMethodSDTGrid();
				}
				case GridType_Enum.DataProviderGrid:
				{
					return this.GenerateLoadMethodDataProviderGrid();
				}
				default:
				{
					return null;
				}
			}
		}

		// Throws when the DataProvider reference does not resolve to a DataProvider object. The
		// generated code resets LoadCount to zero. With a top summary and start = 0, it first
		// loads the GridSummary item layout and counts it. It then loops over the provider's
		// output, and for each item it counts the row, sets LoadRow to True, initializes the grid
		// variables, runs the subclass code and the user section, and calls SubLoadRowVars.
		private string GenerateLoadMethodDataProviderGrid()
		{
			AttributesNode childByType = base.GetChildByType<AttributesNode>();
			SDForm formSDPanel = ((FormDesignerPart)FormDesignerPart).RootElement as SDForm;
			DataProvider dataProvider = this.DataProvider.GetKBObject(((KBObjectPart)FormDesignerPart).Model) as DataProvider;
			if (dataProvider == null)
			{
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDDataProviderMustBeSpecified);
			}
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));
			if (childByType != null && this.SummaryLocation == BaseGridNode.SummaryLocation_Enum.Top)
			{
				stringBuilder.AppendLine(string.Format("If &{0} = 0", formSDPanel.GetVariableNameFromId("start")));
				stringBuilder.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				stringBuilder.AppendLine("Load");
				stringBuilder.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
				stringBuilder.AppendLine("EndIf");
			}
			// The argument list comes from GenerateParameterOrdering, so provider parameters must
			// map to panel or filter variables or generation throws.
			stringBuilder.AppendLine(string.Format("For &{0} in {1}.Udp({2})", GetVariableNameFromId("DataProviderSdtItem"), dataProvider.Name, this.GenerateParameterOrdering(dataProvider)));
			stringBuilder.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			stringBuilder.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));
			this.AppendInitializeInGridItemsCode(stringBuilder);
			this.AppendSpecificLoadCode(stringBuilder);
			UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("LoadRowVars");
			stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
			stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());
			stringBuilder.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			// A provider without paging parameters returns every row, so the page is cut by
			// LoadCount. A row is loaded only when LoadCount is in (start, start + count], or when
			// count = 0. For example, start 10 and count 5 load rows 11 to 15. A row the user code
			// rejects by setting LoadRow False is uncounted, so it takes no place in the window.
			if (!ParametersHelper.ContainsPagingParameters(dataProvider))
			{
				stringBuilder.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
				stringBuilder.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), formSDPanel.GetVariableNameFromId("start"), formSDPanel.GetVariableNameFromId("count")));
				stringBuilder.AppendLine("Load");
				stringBuilder.AppendLine("EndIf");
				stringBuilder.AppendLine("Else");
				stringBuilder.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
				stringBuilder.AppendLine("EndIf");
			}
			else
			{
				// A provider with paging parameters already receives start and count, so every
				// returned row is loaded.
				stringBuilder.AppendLine("Load");
			}
			stringBuilder.AppendLine("EndFor");
			// The bottom summary is loaded only when the page was not filled. With paging,
			// LoadCount counts only this page and is compared with count; without paging, it
			// counts from the first row and is compared with count + start. For example, start 10,
			// count 5 and 13 counted rows gives 13 < 15, so the summary is loaded.
			if (childByType != null && this.SummaryLocation == BaseGridNode.SummaryLocation_Enum.Bottom)
			{
				if (ParametersHelper.ContainsPagingParameters(dataProvider))
				{
					stringBuilder.AppendLine(string.Format("If &{0} < &{1}", GetVariableNameFromId("LoadCount"), formSDPanel.GetVariableNameFromId("count")));
				}
				else
				{
					stringBuilder.AppendLine(string.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), formSDPanel.GetVariableNameFromId("count"), formSDPanel.GetVariableNameFromId("start")));
				}
				stringBuilder.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				stringBuilder.AppendLine("Load");
				stringBuilder.AppendLine("EndIf");
			}
			return stringBuilder.ToString();
		}

		// Each grid variable supplies its own initialization code for the current grid type,
		// appended in GridVariables order.
		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			GridType_Enum gridType_Enum = this.GridType;
			foreach (IGridVariableNode current in this.GridVariables)
			{
				sb.Append(current.InitializeGridVariable(gridType_Enum, this));
			}
		}

		// Builds the comma-separated argument list for the provider's first signature, skipping
		// ReturnValue, which is why the array has ParametersCount - 1 slots. Parameters named
		// orderby, count and skip map to the panel's OrderBy, count and start variables. Every
		// other parameter is matched to the filter whose InternalName equals ParametersHelper's
		// candidate name, and generation throws when no filter matches. A provider with no
		// signature yields an empty list.
		private string GenerateParameterOrdering(DataProvider dataprovider)
		{
			SDForm formSDPanel = (SDForm)((FormDesignerPart)FormDesignerPart).RootElement;
			Signature signature = dataprovider.GetSignatures().FirstOrDefault();
			if (signature == null)
			{
				return string.Empty;
			}
			string[] array = new string[signature.ParametersCount - 1];
			int num = 0;
			foreach (Parameter current in signature.Parameters.Where(p => p.Name != "ReturnValue"))
			{
				// A parameter whose Object is null gets no slot and does not advance the index.
				if (current.Object != null)
				{
					string text = current.Name;
					if (text == "orderby")
					{
						array[num] = "&" + formSDPanel.GetVariableNameFromId("OrderBy");
					}
					else if (text == "count")
					{
						array[num] = "&" + formSDPanel.GetVariableNameFromId("count");
					}
					else if (text == "skip")
					{
						array[num] = "&" + formSDPanel.GetVariableNameFromId("start");
					}
					else
					{
						// Without a FiltersNode, the slot is never assigned but the index still
						// advances; string.Join writes that null slot as an empty argument.
						FiltersNode childByType = base.GetChildByType<FiltersNode>();
						if (childByType != null)
						{
							bool flag = false;
							string text2 = ParametersHelper.CandidateParameterName(current);
							foreach (FilterNode current2 in childByType.GetChildrenByType<FilterNode>())
							{
								if (current2.InternalName == text2)
								{
									array[num] = "&" + current2.GetVariableNameForLoadEvent();
									flag = true;
									break;
								}
							}
							if (!flag)
							{
								throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.ParameterValueNotFoundForParameter, current.Name));
							}
						}
					}
					num++;
				}
			}
			return string.Join(",", array);
		}

		// An SDT grid gets no loop or counting here: only the subclass code, the user section and
		// the SubLoadRowVars call.
		private string GenerateLoadMethodSDTGrid()
		{
			StringBuilder stringBuilder = new StringBuilder();
			this.AppendSpecificLoadCode(stringBuilder);
			UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("LoadRowVars");
			stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
			stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());
			stringBuilder.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			return stringBuilder.ToString();
		}

		// No loading code is emitted. The comment block lists the variables that hand-written
		// loading code can use, followed by the user section and the SubLoadRowVars call.
		private string GenerateLoadMethodNoBaseTable()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("/* Usage tips:");
			stringBuilder.AppendLine("&SearchText: Contains the text placed in the search field");
			stringBuilder.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
			stringBuilder.AppendLine("&start: Contains the index of the first record that should be loaded");
			stringBuilder.AppendLine("&count: Contains the amount of records that should be loaded");
			stringBuilder.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
			stringBuilder.AppendLine("*/");
			UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("LoadRowVars");
			stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
			stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());
			stringBuilder.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			return stringBuilder.ToString();
		}

		private IEnumerable<string> GetGridConditions()
		{
			FiltersNode filtersNode = base.GetChildByType<FiltersNode>();
			if (filtersNode != null && !Jalnora.Common.Collections.Enumerable.IsEmpty<BaseDesignerNode>(filtersNode.Children))
			{
				// Filter conditions come first, then the Conditions property, then the advanced
				// conditions. Empty filter conditions are skipped here.
				foreach (string current in filtersNode.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data).Where(c => !string.IsNullOrEmpty(c)))
				{
					yield return current;
				}
			}
			// The split keeps every piece, without trimming or dropping empties, so "A;B;" yields
			// "A", "B" and an empty condition; the same holds for AdvancedConditions below.
			if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
			{
				string[] array = this.Conditions.Data.Split(new char[]
				{
					';'
				});
				for (int i = 0; i < array.Length; i++)
				{
					yield return array[i];
				}
			}
			if (this.AdvancedConditions != null && !string.IsNullOrEmpty(this.AdvancedConditions.StrCode))
			{
				string[] array = this.AdvancedConditions.StrCode.Split(new char[]
				{
					';'
				});
				for (int i = 0; i < array.Length; i++)
				{
					yield return array[i];
				}
			}
		}

		// Like the data provider generator, but it loops with For each over BaseTrn, or over a
		// navigation-inferred table when BaseTrn is null. Each condition from GetGridConditions
		// becomes one where clause, followed by an optional defined by clause. Paging is always
		// done by LoadCount here, since a For each has no start or count arguments.
		private string GenerateLoadMethodInferredForeach()
		{
			SDForm formSDPanel = ((FormDesignerPart)FormDesignerPart).RootElement as SDForm;
			AttributesNode childByType = base.GetChildByType<AttributesNode>();
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));
			if (childByType != null && this.SummaryLocation == BaseGridNode.SummaryLocation_Enum.Top)
			{
				stringBuilder.AppendLine(string.Format("If &{0} = 0", formSDPanel.GetVariableNameFromId("start")));
				stringBuilder.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				stringBuilder.AppendLine("Load");
				stringBuilder.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
				stringBuilder.AppendLine("EndIf");
			}
			if (this.BaseTrn != null)
			{
				stringBuilder.AppendLine(string.Format("\r\nFor each {0}", this.BaseTrn.GetFullQualifiedName(((KBObjectPart)FormDesignerPart).Model)));
			}
			else
			{
				stringBuilder.AppendLine("\r\nFor each");
			}
			foreach (string current in this.GetGridConditions())
			{
				stringBuilder.AppendLine(string.Format("where {0}", current));
			}
			if (this.DefinedBy != null && !string.IsNullOrEmpty(this.DefinedBy.Data))
			{
				stringBuilder.AppendLine(string.Format("\r\n\t\tdefined by {0}", this.DefinedBy.Data));
			}
			stringBuilder.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			stringBuilder.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));
			this.AppendInitializeInGridItemsCode(stringBuilder);
			this.AppendSpecificLoadCode(stringBuilder);
			UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("LoadRowVars");
			stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
			stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());
			stringBuilder.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			// A kept row inside (start, start + count], or any kept row when count = 0, is loaded.
			// A kept row past start + count runs Exit, which ends the For each because no later
			// row can fall in the window. Rows before start are only counted. For example, with
			// start 0 and count 10, the 11th kept row stops the loop.
			stringBuilder.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
			stringBuilder.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), formSDPanel.GetVariableNameFromId("start"), formSDPanel.GetVariableNameFromId("count")));
			stringBuilder.AppendLine("Load");
			stringBuilder.AppendLine("Else");
			stringBuilder.AppendLine(string.Format("If  &{0} > &{1} + &{2}", GetVariableNameFromId("LoadCount"), formSDPanel.GetVariableNameFromId("start"), formSDPanel.GetVariableNameFromId("count")));
			stringBuilder.AppendLine("Exit");
			stringBuilder.AppendLine("EndIf");
			stringBuilder.AppendLine("EndIf");
			stringBuilder.AppendLine("Else");
			stringBuilder.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
			stringBuilder.AppendLine("EndIf");
			stringBuilder.AppendLine("EndFor");
			// Exit leaves LoadCount at start + count + 1, so a full page fails this test and gets
			// no bottom summary, while a short page gets one. A top summary also adds one to
			// LoadCount, so it counts toward the window.
			if (childByType != null && this.SummaryLocation == BaseGridNode.SummaryLocation_Enum.Bottom)
			{
				stringBuilder.AppendLine(string.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), formSDPanel.GetVariableNameFromId("count"), formSDPanel.GetVariableNameFromId("start")));
				stringBuilder.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				stringBuilder.AppendLine("Load");
				stringBuilder.AppendLine("EndIf");
			}
			return stringBuilder.ToString();
		}

		// A base-table grid is loaded by its own base table, so, as with SDT grids, no loop is
		// emitted.
		private string GenerateLoadMethodWithBaseTable()
		{
			StringBuilder stringBuilder = new StringBuilder();
			this.AppendSpecificLoadCode(stringBuilder);
			UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("LoadRowVars");
			stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
			stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());
			stringBuilder.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			return stringBuilder.ToString();
		}
		#endregion

		#region DefaultAction implementation
		/// <summary>
		/// Returns true if the grid should generate the default action. False otherwise.
		/// </summary>
		/// <returns>Boolean value.</returns>
		public bool ShouldGenerateDefaultAction()
		{
			return true;
		}

		/// <summary>
		/// Generates the user's implementation of default action.
		/// </summary>
		/// <returns>The user's default action.</returns>
		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{
			return string.Empty;
		}

		/// <summary>
		/// Generates the logic for the default action event.
		/// </summary>
		/// <returns>Returns a string with the event code.</returns>
		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		public string GenerateDefaultActionMethod()
		{
			// The emitted event body is the user section followed by a call to the
			// UserDefaultAction subroutine, whose generated body starts empty.
			if (this.ShouldGenerateDefaultAction())
			{
				StringBuilder stringBuilder = new StringBuilder();
				UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("DefaultAction");
				stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
				stringBuilder.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());
				stringBuilder.AppendLine("Do " + GetEventNameFromId("UserDefaultAction"));
				return stringBuilder.ToString();
			}
			return null;
		}
		#endregion

		#region IMethodsGenerator implementation
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
		#endregion

		#region Auxiliary methods
		// Precedence is GridSDT, then DataProvider, then attributes, and with attributes present
		// the variables decide between the two base-table types. With neither attributes nor
		// variables the grid is WithoutBaseTable. It is WithoutBaseTableForEachInfered only when
		// some variable is based on an attribute and loads from it. For example, no SDT, no
		// provider, no attributes and one such variable gives WithoutBaseTableForEachInfered.
		public GridType_Enum GridType
		{
			get
			{
				if (this.GridSDT != null)
				{
					return GridType_Enum.SDTGrid;
				}
				if (this.DataProvider != null)
				{
					return GridType_Enum.DataProviderGrid;
				}
				if (!Jalnora.Common.Collections.Enumerable.IsEmpty<IGridAttributeNode>(this.GridAttributes))
				{
					if (!Jalnora.Common.Collections.Enumerable.IsEmpty<IGridVariableNode>(this.GridVariables))
					{
						return GridType_Enum.WithBaseTableWithVariables;
					}
					return GridType_Enum.WithBaseTableOnlyAttributes;
				}
				if (Jalnora.Common.Collections.Enumerable.IsEmpty<IGridVariableNode>(this.GridVariables))
				{
					return GridType_Enum.WithoutBaseTable;
				}
				if (this.GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.Attribute && varNode.LoadFromAttribute))
				{
					return GridType_Enum.WithoutBaseTableForEachInfered;
				}
				return GridType_Enum.WithoutBaseTable;
			}
		}

		// Returns null except for the two base-table types, because only those load through the
		// grid's own base table. Each non-empty filter condition is written on its own line ending
		// in ';', followed by the Conditions text unchanged. Advanced conditions are not included,
		// and with nothing to write the result is an empty string.
		public string GenerateGridConditionsPropertyValue()
		{
			if (this.GridType != GridType_Enum.WithBaseTableOnlyAttributes && this.GridType != GridType_Enum.WithBaseTableWithVariables)
			{
				return null;
			}
			StringBuilder stringBuilder = new StringBuilder();
			FiltersNode filtersNode = base.GetChildByType<FiltersNode>();
			if (filtersNode != null && filtersNode.GetChildrenByType<FilterNode>().Count() > 0)
			{
				foreach (FilterNode current in filtersNode.GetChildrenByType<FilterNode>())
				{
					if (!string.IsNullOrEmpty(current.Condition.Data))
					{
						stringBuilder.AppendLine(current.Condition.Data + ";");
					}
				}
			}
			if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
			{
				stringBuilder.AppendLine(this.Conditions.Data);
			}
			return stringBuilder.ToString();
		}

		// Yields variables lazily, each tagged with an id from the class's VariableDef attributes.
		// For a provider grid, the item variable is typed on the output SDT itself when
		// OutputCollection is true, and otherwise on the level named by the root's
		// CollectionItemName. LoadCount (INT) and LoadRow (BOOLEAN) are declared only for the two
		// grid types whose generators count rows.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			GridType_Enum gridType_Enum = this.GridType;
			if (gridType_Enum == GridType_Enum.DataProviderGrid)
			{
				KBModel model = ((KBObjectPart)FormDesignerPart).Model;
				SDT dataProviderSdt = ((DataProvider)this.DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
				bool outputCollection = this.DataProvider.GetKBObject(model).GetPropertyValue<bool>("OutputCollection");
				Variable sdtItem = new Variable(varsPart);
				if (outputCollection)
				{
					VariableGenerationHelper.DefineVariableOnSDT(sdtItem, dataProviderSdt);
				}
				else
				{
					string strSdtName = dataProviderSdt.SDTStructure.Root.CollectionItemName;
					VariableGenerationHelper.DefineVariableOnSDTLevel(sdtItem, dataProviderSdt, strSdtName);
				}
				yield return new FormVariable(sdtItem, "DataProviderSdtItem");
			}
			if (gridType_Enum == GridType_Enum.WithoutBaseTableForEachInfered || gridType_Enum == GridType_Enum.DataProviderGrid)
			{
				Variable loadCount = new Variable(varsPart);
				loadCount.Type = eDBType.INT;
				yield return new FormVariable(loadCount, "LoadCount");
				Variable loadRow = new Variable(varsPart);
				loadRow.Type = eDBType.BOOLEAN;
				yield return new FormVariable(loadRow, "LoadRow");
			}
			// Only a grid that defines its own SDT gets the SDTVariable; level grids reach theirs
			// through GetMainSDT.
			if (this.GridDefinesSDT())
			{
				Variable sdtVariable = new Variable(varsPart);
				SDT gridSdt = this.GridSDT.GetKBObject(((KBObjectPart)FormDesignerPart).Model) as SDT;
				VariableGenerationHelper.DefineVariableOnSDT(sdtVariable, gridSdt);
				yield return new FormVariable(sdtVariable, "SDTVariable");
			}
			if (this.ContainsSelectionVariableInLayout())
			{
				Variable itemSelectedVar = new Variable(varsPart);
				itemSelectedVar.Type = eDBType.BOOLEAN;
				yield return new FormVariable(itemSelectedVar, "ItemSelected");
			}
		}

		// True for the three types whose Load code reads, or per its usage tips is expected to
		// read, the panel's start and count variables.
		public bool RequiresPagingVariables()
		{
			GridType_Enum gridType_Enum = this.GridType;
			if (gridType_Enum == GridType_Enum.WithoutBaseTable)
			{
				return true;
			}
			if (gridType_Enum == GridType_Enum.WithoutBaseTableForEachInfered)
			{
				return true;
			}
			return gridType_Enum == GridType_Enum.DataProviderGrid;
		}

		// Search variables are needed only when filters exist and the visualization mode is None;
		// these are the same filters that AppendGridData lists as search attributes.
		public bool RequiresSearchVariables()
		{
			FiltersNode filtersNode = base.GetChildByType<FiltersNode>();
			if (filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.None)
			{
				return !Jalnora.Common.Collections.Enumerable.IsEmpty<FilterNode>(filtersNode.GetChildrenByType<FilterNode>());
			}
			return false;
		}

		// A search action is required only for the OnDemand filter mode; other modes and a missing
		// filters node give false.
		public bool RequiresSearchAction()
		{
			FiltersNode childByType = base.GetChildByType<FiltersNode>();
			return childByType != null && childByType.VisualizationMode == VisualizationModeEnum.OnDemand;
		}

		// Writes the grid data element named after the Grid control, with the conditions from
		// GenerateGridConditionsPropertyValue. The search section lists each filter's
		// FilterVariable and name only in the None mode, and is empty otherwise.
		internal void AppendGridData(StringBuilder sb)
		{
			FiltersNode filtersNode = base.GetChildByType<FiltersNode>();
			sb.Append(SDLayoutHelper.BeginGridData(GetControlNameFromId("Grid"), this.GenerateGridConditionsPropertyValue()));
			sb.Append(SDLayoutHelper.BeginGridDataSearch());
			if (filtersNode != null && !Jalnora.Common.Collections.Enumerable.IsEmpty<BaseDesignerNode>(filtersNode.Children) && filtersNode.VisualizationMode == VisualizationModeEnum.None)
			{
				foreach (FilterNode current in filtersNode.GetChildrenByType<FilterNode>())
				{
					sb.Append(SDLayoutHelper.GridDataAttribute(string.Format("&{0}", current.GetVariableNameFromId("FilterVariable")), current.Name));
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataSearch());
			sb.Append(SDLayoutHelper.EndGridData());
		}

		// For example, a main SDT variable named Products with LevelGridSDT "Items" gives
		// "&Products.Items"; with no level the result is "&Products".
		internal string GetSDTCollection()
		{
			string text = "&" + this.GetMainSDT();
			if (!string.IsNullOrEmpty(this.LevelGridSDT))
			{
				return string.Concat(text, ".", this.LevelGridSDT);
			}
			return text;
		}

		// A grid that defines its own SDT returns its variable. Otherwise it asks the definer
		// node, recursing through grids or taking an attributes node's level SDT, and throws when
		// no definer is found or the definer is of any other type.
		internal string GetMainSDT()
		{
			if (this.GridDefinesSDT())
			{
				return this.GridSDTVariableName();
			}
			BaseDesignerNode definerNode = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);
			if (definerNode != null)
			{
				if (definerNode is BaseGridNode)
				{
					return ((BaseGridNode)definerNode).GetMainSDT();
				}
				if (definerNode is AttributesNode)
				{
					return ((AttributesNode)definerNode).GetLevelSDT();
				}
			}
			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.Name));
		}

		// True only for an SDT grid with no level; a level means the SDT belongs to an enclosing
		// definer.
		internal bool GridDefinesSDT()
		{
			if (this.GridType != GridType_Enum.SDTGrid)
			{
				return false;
			}
			if (string.IsNullOrEmpty(this.LevelGridSDT))
			{
				return true;
			}
			return false;
		}

		internal string GridSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}
		#endregion

		// Only provider grids are checked; every other grid type passes.
		protected override bool InternalValidateData(OutputMessages output)
		{
			return this.GridType != GridType_Enum.DataProviderGrid || this.ValidateDataProviderGrid(output);
		}

		// Every variable that loads from the data provider must match a leaf member name of the
		// output SDT. Each mismatch adds its own error and the loop continues, so all mismatches
		// are reported in one pass.
		private bool ValidateDataProviderGrid(OutputMessages output)
		{
			bool result = true;
			List<string> validNames = this.GetValidNamesFromDataProvider();
			foreach (IGridVariableNode current in this.GridVariables)
			{
				if (current.LoadFromDataProvider && !validNames.Contains(current.InternalName))
				{
					result = false;
					output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableDoesNotMatchSDTMember, current.InternalName, this.DataProvider.GetFullQualifiedName(((KBObjectPart)FormDesignerPart).Model))));
				}
			}
			return result;
		}

		// Names are the leaf items that GetItems returns for the output SDT's root level. The
		// caller compares with List.Contains, which is case-sensitive.
		private List<string> GetValidNamesFromDataProvider()
		{
			List<string> list = new List<string>();
			KBModel model = ((KBObjectPart)FormDesignerPart).Model;
			SDT outputSdt = this.DataProvider.GetKBObject(model).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
			foreach (SDTItem current in outputSdt.SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem))
			{
				list.Add(current.Name);
			}
			return list;
		}

		public override int GetHelpPageId()
		{
			return 20912;
		}
	}
}
