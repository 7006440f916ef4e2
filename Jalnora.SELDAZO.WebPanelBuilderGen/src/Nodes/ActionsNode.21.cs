/*
 * Designer node that holds a panel's action buttons and emits form markup and event code for them
 * in one of two modes chosen by the Render property. In Default mode GetWebForm writes a two-cell
 * table, with left-region actions in the first cell and all others right-aligned, and
 * GetAbstractWebForm builds a responsive table with separate left and right sub-tables. In gxui
 * mode the form is a single toolbar control fed by a generated variable. GetVariables declares the
 * toolbar variables, Initialize calls the LoadOptions subroutine before load,
 * GenerateLoadOptionsCode fills the toolbar data, and GenerateExecuteActionCode dispatches button
 * presses. The layout transformation methods find the layout slot named by LayoutSlotName and
 * replace its content with the rendered actions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using LanviRa.Resources;

using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.CustomTypes;
using System.Xml;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM.DesignUI;
using Jalnora.Genexus.Common.Entities;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region DesignerMethods
	// The first argument of each definition is the id that the code below passes to
	// GetControlNameFromId, GetVariableNameFromId or GetEventNameFromId, so renaming one means
	// renaming every lookup of it.
	[MethodDefAttribute("ExecuteAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "{InternalName}_Toolbar.ButtonPressed")]
	[ControlDefAttribute("ActionsContainerTableRight", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "ActionsContainerTableRight_{InternalName}")]
	[ControlDefAttribute("ActionsContainerTableLeft", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "ActionsContainerTableLeft_{InternalName}")]
	[ControlDefAttribute("ActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "ResponsiveTable_ContainerNode_{InternalName}")]
	[MethodDefAttribute("LoadOptions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_LoadOptions({InternalName})'")]
	[VariableDefAttribute("ToolbarOptions", VariableVisibilityType_Enum.GeneratorControl, "{InternalName}_ToolbarOptions")]
	[VariableDefAttribute("MenuOption", VariableVisibilityType_Enum.GeneratorControl, "{InternalName}_ToolbarMenu")]
	[VariableDefAttribute("ToolbarOption", VariableVisibilityType_Enum.GeneratorControl, "{InternalName}_ToolbarOption")]
	[ControlDefAttribute("ActionsToolbar", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "{InternalName}_Toolbar", visibleInDesigner: false)]
	#endregion
	[NodeDefinition(Type = typeof(LanviRa.Resources.Icons), ImageResource = "Actions", InternalNameVisible = false)]
	public class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
	{
		// Cached parent grid; null until ParentGridNode is first read or explicitly set.
		private GridNode _parentGridNode;

		internal GridNode ParentGridNode
		{
			get
			{
				// Resolves the parent as a GridNode on first read; when the parent is not a grid
				// the as-cast gives null, so the lookup repeats on each read and
				// GetEnabledStandardActions returns null.
				return _parentGridNode ?? (_parentGridNode = Parent as GridNode);
			}
			set { _parentGridNode = value; }
		}

		public IEnumerable<ActionNode> Actions
		{
			get
			{
				return base.GetChildrenByType<ActionNode>();
			}
		}

		// Only Render has a rule: it is shown only when the root web form node's WebFormGenerator
		// is not the enum's default value. Asking about any other property name throws
		// WebPanelDesignerException.
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Render")
			{
				return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum));
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		// Stored values are Default = 0 and gxui = 1; the DisplayName keys name resource strings
		// shown in the designer.
		public enum RenderEnum { [DisplayName(nameof(LanviRa.Resources.Messages.RenderType_Default))] Default = 0, [DisplayName(nameof(LanviRa.Resources.Messages.RenderType_gxUI))] gxui = 1 };

		#region Properties

		/// <summary>
		/// Render-Way
		/// </summary>
		[DefaultValue("Default")]
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinitionAttribute]
		[Category("Appearance")]
		public RenderEnum Render
		{
			get { return GetPropertyValue<RenderEnum>("Render"); }
			set { SetPropertyValue("Render", value); }
		}

		#endregion

		#region IInitialize Members
		// Emits code only for BeforeLoad in gxui mode: a Do of the LoadOptions subroutine, so the
		// toolbar data variable is filled before the form loads. Every other event, and Default
		// mode, returns an empty string; tabs, partId and index are not read.
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			StringBuilder sb = new StringBuilder();

			switch (event_type)
			{
				case Event_Type.BeforeLoad:
					if (Render == RenderEnum.gxui)
						sb.AppendLine("Do " + GetEventNameFromId("LoadOptions"));
					break;
				default:
					break;
			}

			return sb.ToString();
		}

		#endregion

		#region IVariablesGenerator Members

		// Yields variables only in gxui mode, and as an iterator nothing is created until the
		// caller enumerates. Each step creates a variable in the web panel's collection, types it
		// by parsing a type name, and pairs it with its VariableDef id. ToolbarOption and
		// MenuOption share the item type because a menu is itself an item added to Buttons and
		// holding its own Items.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			if (Render == RenderEnum.gxui)
			{
				Variable varToolbarOptions = null;

				// The variables part must belong to a WebPanel; the new variables attach to its
				// Variables collection.
				WebPanel wp = varParts.KBObject as WebPanel;

				varToolbarOptions = new Variable(wp.Variables);

				Jalnora.Genexus.Common.Types.DataType.ParseInto(wp.Model, "gxuiToolbar", varToolbarOptions);

				yield return new FormVariable(varToolbarOptions, "ToolbarOptions");

				varToolbarOptions = new Variable(wp.Variables);

				Jalnora.Genexus.Common.Types.DataType.ParseInto(wp.Model, "gxuiToolbarItem", varToolbarOptions);

				yield return new FormVariable(varToolbarOptions, "ToolbarOption");

				varToolbarOptions = new Variable(wp.Variables);

				Jalnora.Genexus.Common.Types.DataType.ParseInto(wp.Model, "gxuiToolbarItem", varToolbarOptions);

				yield return new FormVariable(varToolbarOptions, "MenuOption");
			}
		}

		#endregion

		#region IAbstractWebFormGenerator Members
		// Produces one responsive table with a single row whose cells are the left-region
		// sub-table and then the right-region one. With no children the result is an empty string;
		// ApplyTransformation only calls this when an ActionNode child exists.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder srcSb = new StringBuilder();

			if (Children.Count() > 0)
			{
				srcSb.Append(WebLayoutHelper.BeginResponsiveTable(ResponsiveSizes.MediaMin720, GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
				srcSb.Append(WebLayoutHelper.BeginTableRow());
				//Render the actions used as left, then the right ones
				AddActionsByRegion("ActionsContainerTableLeft", ref srcSb, webFormPart, Region_Enum.Left);
				AddActionsByRegion("ActionsContainerTableRight", ref srcSb, webFormPart, Region_Enum.Right);
				srcSb.Append(WebLayoutHelper.EndTableRow());
				srcSb.Append(WebLayoutHelper.EndTable());
			}
			return srcSb.ToString();
		}
		#endregion

		#region Protected

		// Appends one outer cell holding a table for the region, with one inner cell per matching
		// child in child order. A region with no actions appends nothing, so a node with only left
		// actions yields a row with one cell. Every child must implement IWebFormAction, since
		// Region is read through an as-cast.
		private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
		{
			var actions = Children.Where(action => (action as IWebFormAction).Region == region);

			string region_tablename;

			// Left gets its own CSS class; Right and any other region value share the second
			// class.
			if (region == Region_Enum.Left)
			{
				region_tablename = "LanviRaTableActionsLeftContainer";
			}
			else
			{
				region_tablename = "SELDAZOTableActionsRightContainer";
			}

			// actions is a deferred query, so Count and the foreach each re-run the filter over
			// Children.
			if (actions.Count() > 0)
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(this.GetControlNameFromId(tableConstant), region_tablename));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				foreach (IWebFormAction action in actions)
				{
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
					sb.Append(action.GetAbstractWebForm(webFormPart));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				}
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			}
		}

		// Compares region with each ActionNode's Position by exact, case-sensitive string
		// equality; true as soon as one matches, false when there are no actions.
		public bool HasActionWithPosition(string region)
		{
			if (Actions == null)
				return false;
			var action = Actions.FirstOrDefault(ac => ((ActionNode)ac).Position == region);

			return action != null;
		}

		// Joins every IWebFormAction child with the enabled standard actions of the parent grid;
		// outside a grid only the children remain. Union drops duplicates by the items' default
		// equality, and the result is deferred, so it reflects the children and the grid's export
		// generator list at enumeration time.
		public IEnumerable<IWebFormAction> GetAllIWebFormActions()
		{
			IEnumerable<IWebFormAction> result = this.Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();
			if (this.GetEnabledStandardActions() != null)
				result = result.Union(this.GetEnabledStandardActions());
			return result;
		}

		// Exact string match on Position over both children and the grid's standard actions.
		public IEnumerable<IWebFormAction> GetActionsWithPosition(string position) => GetAllIWebFormActions().Where(c => c.Position == position);

		// Returns null rather than an empty sequence when the parent is not a grid, so callers
		// must check before enumerating; otherwise the export generators whose ShouldBeGenerated
		// is true.
		public IEnumerable<IWebFormAction> GetEnabledStandardActions()
		{
			var gridNode = this.ParentGridNode;
			if (gridNode == null)
				return null;
			return gridNode.ExportGenerators.List.Where(x => x.ShouldBeGenerated);
		}

		// Actions whose Position is not among the regions the layout object offers, so that layout
		// has no slot of their own for them.
		public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject) => 
			this.GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));

		// Renders a table with one row and one cell per action at position whose ShouldBeGenerated
		// is true, or returns null when there is none. For example, with layout regions
		// {"Grid-Associated (Left)"}, an action positioned "Top" has no slot and is appended after
		// the left actions.
		public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
		{
			IEnumerable<IWebFormAction> ofType = GetActionsWithPosition(position).Where(x => x.ShouldBeGenerated);

			// The literal must match exactly; every other position gets only its own actions.
			if (position == "Grid-Associated (Left)")
			{
				ofType = ofType.Concat(GetOrphanActions(layoutObject));
			}

			if (ofType.Any())
			{
				StringBuilder sb;

				sb = new StringBuilder();
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(controlName, actionTableClass));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				foreach (IWebFormAction action in ofType)
				{
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell(null, cellClass));
					sb.Append(action.GetAbstractWebForm(webFormPart));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				}
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
				return sb.ToString();
			}
			else
				return null;
		}

		#endregion

		#region IWebFormGenerator Members
		// Default mode writes a full-width table with one row of two cells: left-region children
		// in the first, every other region in the right-aligned second, each in child order. gxui
		// mode writes only a toolbar element; its items reach it at run time through the
		// ToolbarOptions variable filled by LoadOptions.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			RenderEnum render = Render;

			if (render == RenderEnum.Default)
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(String.Empty, "Table_Basic_Widht100Percent"));
				sb.Append("<TR>");
				sb.Append("<TD>");

				// The foreach casts every child to IWebFormAction, so a child of another type
				// throws InvalidCastException here.
				foreach (IWebFormAction action in this.Children)
				{
					if (action.Region == Region_Enum.Left)
					{
						sb.Append(action.GetWebForm(webFormPart));
					}
				}

				sb.Append("</TD>");
				sb.Append("<TD align=\"right\">");

				foreach (IWebFormAction action in this.Children)
				{
					// Tests != Left rather than == Right, so children with any other region value
					// land in the right cell.
					if (action.Region != Region_Enum.Left)
					{
						sb.Append(action.GetWebForm(webFormPart));
					}
				}

				sb.Append("</TD>");
				sb.Append("</TR>");
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			}
			else if (render == RenderEnum.gxui)
				sb.AppendFormat(@"<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());

			return sb.ToString();
		}
		#endregion

		// Attribute text for the toolbar element: the generated control name, a data binding to
		// the ToolbarOptions variable, where &amp; becomes a literal & once the markup is parsed
		// as XML, and full width; every attribute ends with a space.
		private string getGxUIToolbarPropertiesString()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendFormat(@"ControlName=""{0}"" ", GetControlNameFromId("ActionsToolbar"));
			sb.AppendFormat(@"Data=""&amp;{0}"" ", GetVariableNameFromId("ToolbarOptions"));
			sb.Append(@"Width=""100%"" ");

			return sb.ToString();
		}

		#region ApplyTransformation

		// Runs only when an ActionNode child exists: parses the abstract markup, keeps the inner
		// XML of its root element, then for every node matched by the slot's XPath sets its id to
		// the responsive table's control name and replaces its content. A slot named
		// LayoutSlotName must exist among the layout's children and be a
		// LayoutDefinitionActionsNode.
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			String xmlOutput = "";

			if (GetChildrenByType<ActionNode>().Any())
			{
				XmlDocument xmlDoc = new XmlDocument();
				// LoadXml requires the markup to be one well-formed root element and throws
				// XmlException otherwise.
				xmlDoc.LoadXml(GetAbstractWebForm(FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				xmlOutput = xmlDoc.DocumentElement.InnerXml;

				LayoutDefinitionActionsNode layoutActionsNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;

				foreach (XmlNode itemTableNode in xml.SelectNodes(layoutActionsNode.AttributesTableXpathSearchExpression))
				{
					WebLayoutHelper.SetProperty(itemTableNode, "id", GetControlNameFromId("ActionsContainerResponsiveTable"));
					itemTableNode.InnerXml = xmlOutput;
				}
			}
		}

		// Same replacement as ApplyTransformation but for the classic form: it parses GetWebForm's
		// output, so in Default mode the kept content is the table's single row, and matched nodes
		// get a controlName attribute instead of an id.
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			String xmlOut = "";
			if (GetChildrenByType<ActionNode>().Any())
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml(GetWebForm(FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				xmlOut = xmlDoc.DocumentElement.InnerXml;

				LayoutDefinitionActionsNode layoutActionsNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
				foreach (XmlNode xmlNode in htmlForm.SelectNodes(layoutActionsNode.AttributesTableHTMLXpathSearchExpression))
				{
					WebLayoutHelper.SetProperty(xmlNode, "controlName", GetControlNameFromId("ActionsContainerResponsiveTable"));
					xmlNode.InnerXml = xmlOut;
				}
			}
		}

		#endregion

		#region AddControlsToTransformationMap

		// Maps the slot's AttributesTable control name to this node's responsive table name, so
		// references to the layout's placeholder table resolve to the generated one; the variable
		// maps stay untouched.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<String, String> controlNameMap, Dictionary<String, String> variableNameMap, Dictionary<String, String> varAsControlNameMap)
		{
			LayoutDefinitionActionsNode layoutActionsNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
			controlNameMap[layoutActionsNode.GetControlNameFromId("AttributesTable")] = GetControlNameFromId("ActionsContainerResponsiveTable");
		}

		#endregion

		#region Methods

		// Appends one toolbar item's statements to sbLoadUserControlSDT and, when the action has
		// security code, that code to securityChecksb. A secured item is wrapped in an If on the
		// ActivityList entry at nextSecurityActivityIndexBefore and the index advances by one: two
		// secured actions with an unsecured one between them use entries 1 and 2 and end at 3.
		// addToMainMenu adds the item to the toolbar's Buttons, otherwise to the current
		// MenuOption's Items.
		private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
		{
			String securityCheckCode = ac.GenerateSecuritySDTLoadCode();
			bool hasCheckSecurity = securityCheckCode != null;

			nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;

			if (hasCheckSecurity)
			{
				securityChecksb.AppendLine("//Check action security before loading");
				securityChecksb.Append(securityCheckCode);

				sbLoadUserControlSDT.AppendLine(String.Format("If &{0}.Item({1}).IsAuthorized", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore));
				nextSecurityActivityIndexAfter = nextSecurityActivityIndexAfter + 1;

				tabs += "\t";
			}

			sbLoadUserControlSDT.AppendLine(String.Concat("&", GetVariableNameFromId("ToolbarOption"), " = new()"));
			// The Id is the action's InternalName, which GenerateExecuteActionCode compares with
			// ButtonPressedId to choose the branch.
			sbLoadUserControlSDT.AppendLine(String.Concat("&", GetVariableNameFromId("ToolbarOption"), ".Id = !\"", ac.InternalName, "\""));
			sbLoadUserControlSDT.AppendLine(String.Concat("&", GetVariableNameFromId("ToolbarOption"), ".Text = \"", ac.Caption, "\""));
			sbLoadUserControlSDT.AppendLine(@"&" + GetVariableNameFromId("ToolbarOption") + @".Type = gxuiToolbarItemTypes.Button");

			// Only image-type actions get an icon, built from the image's name in the model
			// followed by .Link().
			if (ac.Type == ActionTypeEnum.Image)
			{
				sbLoadUserControlSDT.AppendLine(String.Concat("&", GetVariableNameFromId("ToolbarOption"), ".Icon = ", ac.Image.GetName(FormDesignerPart.Model), ".Link()"));
			}

			if (addToMainMenu)
				sbLoadUserControlSDT.AppendLine(String.Concat("&", GetVariableNameFromId("ToolbarOptions"), ".Buttons.Add(&", GetVariableNameFromId("ToolbarOption"), ")"));
			else
				sbLoadUserControlSDT.AppendLine(String.Concat("&", GetVariableNameFromId("MenuOption"), ".Items.Add(&", GetVariableNameFromId("ToolbarOption"), ")"));

			if (hasCheckSecurity)
				sbLoadUserControlSDT.AppendLine("EndIf");
		}

		// ExecuteAction event body for gxui mode: a Do Case with one branch per Action element
		// found by the descendant search .//Action, comparing the toolbar's ButtonPressedId with
		// the action's InternalName and running its main method content. Default mode returns
		// null.
		[BaseDesignerNodeMethodImplementer("ExecuteAction")]
		public string GenerateExecuteActionCode()
		{
			if (Render == RenderEnum.gxui)
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendLine("Do Case");

				foreach (ActionNode ac in this.SelectElements(@".//Action"))
				{
					sb.AppendLine("Case " + GetControlNameFromId("ActionsToolbar") + @".ButtonPressedId = """ + ac.InternalName + @"""");
					sb.Append(ac.GenerateMainMethodContentForAction());
					sb.AppendLine();
				}

				sb.AppendLine("Endcase");

				return sb.ToString();
			}

			return null;
		}

		// LoadOptions body for gxui mode, built in two buffers: srcSb gets each secured action's
		// check code and the authorization call, sbLoadUserControlSDT gets the toolbar. The
		// toolbar part is appended last, so every IsAuthorized test runs after the list is filled.
		// Ungrouped actions become buttons first, then each group becomes a menu of its actions,
		// added only when at least one item passed its checks.
		[BaseDesignerNodeMethodImplementerAttribute("LoadOptions")]
		public string GenerateLoadOptionsCode()
		{
			if (Render == RenderEnum.gxui)
			{
				StringBuilder srcSb = new StringBuilder();

				StringBuilder sbLoadUserControlSDT = new StringBuilder();

				sbLoadUserControlSDT.AppendLine(@"&" + GetVariableNameFromId("ToolbarOptions") + @" = new()");

				// 1-based index of the next ActivityList entry, threaded through every
				// addActionToLoadEvent call, grouped or not, so entries follow emission order.
				int nextActivityCheckIndex = 1; //AutomaticCallToSDTNextIndex

				foreach (ActionNode ac in this.GetChildrenByType<ActionNode>())
				{
					addActionToLoadEvent(ac, srcSb, sbLoadUserControlSDT, "", nextActivityCheckIndex, true, out nextActivityCheckIndex);
				}

				foreach (ActionGroupNode agn in this.GetChildrenByType<ActionGroupNode>())
				{
					sbLoadUserControlSDT.AppendLine(String.Concat("&", GetVariableNameFromId("MenuOption"), " = new()"));
					sbLoadUserControlSDT.AppendLine(String.Concat("&", GetVariableNameFromId("MenuOption"), ".Id = !\"", agn.InternalName, "\""));
					sbLoadUserControlSDT.AppendLine(String.Concat("&", GetVariableNameFromId("MenuOption"), ".Text = \"", agn.Caption, "\""));
					sbLoadUserControlSDT.AppendLine(String.Concat("&", GetVariableNameFromId("MenuOption"), ".Type = gxuiToolbarItemTypes.Menu"));
					foreach (ActionNode ac in agn.GetChildrenByType<ActionNode>())
					{
						addActionToLoadEvent(ac, srcSb, sbLoadUserControlSDT, "", nextActivityCheckIndex, false, out nextActivityCheckIndex);
					}

					sbLoadUserControlSDT.AppendLine(String.Concat("If &", GetVariableNameFromId("MenuOption"), ".Items.Count>0"));
					sbLoadUserControlSDT.AppendLine(String.Concat("&", GetVariableNameFromId("ToolbarOptions"), ".Buttons.Add(&", GetVariableNameFromId("MenuOption"), ")"));
					sbLoadUserControlSDT.AppendLine(@"EndIf" + "\n");
				}

				// The index passes 1 only if some action produced security code, so the
				// authorization call appears only when the list has entries.
				if (nextActivityCheckIndex > 1)
				{
					//At least one access method invokation must be done.
					srcSb.AppendLine(@"SELDAZOIsAuthorizedActivityList.Call(&" + FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + ")");
				}

				srcSb.AppendLine(sbLoadUserControlSDT.ToString());

				return srcSb.ToString();
			}
			return null;
		}
		#endregion

		#region Properties

		// Name of the layout slot this node fills, read-only in the designer; the transformation
		// methods and the layout-defined getters look up the LayoutDefinitionActionsNode whose
		// InternalName equals it.
		[NodePropertyDefinitionAttribute]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string LayoutSlotName { get { return GetPropertyValue<string>("LayoutSlotName"); } set { SetPropertyValue("LayoutSlotName", value); } }

		#endregion
		
		#region IMethodsGenerator Members
		public string GetMethodParameters(MethodDefAttribute method)
		{
			//receives the method name and returns the parameters used to invoke this method from the callers that are out of scope.
			//implement this method only if the default behavior is not what you want.
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			//this method will be called only for the methods and properties that the user was updated and only if they existed before.
			//return true if you want to keep the user parameters updated and return false to let the method call be reset. To remove calls,
			//return false and don't return a value in GetMethodParameters.
			return false;
		}
		#endregion

		// True in gxui mode, where LoadOptions builds the items, and also whenever the parent is a
		// BaseGridNode, whatever Render is.
		public bool HandlesActionInitialization
		{
			get
			{
				return (this.Render == RenderEnum.gxui || this.Parent is BaseGridNode);
			}
		}

		// True only in gxui mode, where ExecuteAction dispatches button presses.
		public bool HandlesActionInvocation
		{
			get { return (this.Render == RenderEnum.gxui); }
		}

		// In gxui mode contributes no security code and keeps the index, since
		// GenerateLoadOptionsCode writes that mode's checks: beforeIndex 4 gives afterIndex 4 and
		// false. Default mode defers to the base class.
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (this.Render == RenderEnum.gxui)
			{
				loadSDT = String.Empty;
				checkPermission = String.Empty;
				afterIndex = beforeIndex;
				return false;
			}
			return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}

		// Both flags are true only in gxui mode.
		public bool AlwaysRendersImages { get { return (this.Render == RenderEnum.gxui); } }
		public bool AlwaysRendersTooltips { get { return (this.Render == RenderEnum.gxui); } }

		#region Layout Defined Property Methods
		// Finds the LayoutDefinitionActionsNode whose InternalName equals LayoutSlotName among the
		// parent layout's UI elements and returns its default button class; null when the slot
		// name is empty, the parent is not a LayoutContentNode, or no slot matches. The next three
		// getters repeat this lookup for the image class, text class and action type.
		internal ClassType GetLayoutDefinedButtonClassValue()
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
			{
				var attrTableLDN = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(
						c => c is LayoutDefinitionActionsNode &&
								(c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName)
						as LayoutDefinitionActionsNode;
				if (attrTableLDN != null)
					return attrTableLDN.DefaultButtonClass;
			}
			return null;
		}

		internal ClassType GetLayoutDefinedImageClassValue()
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
			{
				var attrTableLDN = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(
						c => c is LayoutDefinitionActionsNode &&
								(c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName)
						as LayoutDefinitionActionsNode;
				if (attrTableLDN != null)
					return attrTableLDN.DefaultImageClass;
			}
			return null;
		}

		internal ClassType GetLayoutDefinedTextClassValue()
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
			{
				var attrTableLDN = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(
						c => c is LayoutDefinitionActionsNode &&
								(c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName)
						as LayoutDefinitionActionsNode;
				if (attrTableLDN != null)
					return attrTableLDN.DefaultTextClass;
			}
			return null;
		}

		// Same lookup and null cases as GetLayoutDefinedButtonClassValue, returning the slot's
		// DefaultType as object.
		internal object GetDefaultActionType()
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
			{
				var attrTableLDN = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(
						c => c is LayoutDefinitionActionsNode &&
								(c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName)
						as LayoutDefinitionActionsNode;
				if (attrTableLDN != null)
					return attrTableLDN.DefaultType;
			}
			return null;
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 19921;
		}

	}

}
