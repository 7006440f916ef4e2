/*
 * Defines a designer node that groups child actions behind one selector and generates its form
 * markup, event code, initialization code and security checks. Most outputs depend on two things:
 * the root web form's generator kind (responsive or HTML) and whether the parent is a grid columns
 * node. In a grid the group renders a combo column plus an optional image column. Outside a grid,
 * an HTML form gets a combo variable and image, while a responsive form gets a user control with
 * one button row per child action. Initialization fills the combo with one item per child, keyed
 * by the child's internal name, and the generated event dispatches on that key to each child's
 * main method content.
 */
using Artech.Architecture.Common;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.BusinessComponent;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each pattern carries an {InternalName} placeholder, and the methods below reach these
	/// members by id, such as "Combo", "Action", "ActionGroupUC" and "Event".
	/// </summary>
	[VariableDef("Action", VariableVisibilityType_Enum.PublicNonControl, "{InternalName}_Action", true)]
	[VariableDef("Combo", VariableVisibilityType_Enum.PublicNonControl, "{InternalName}_Combo", false)]
	[ControlDef("ActionGroupUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ActionGroupUC_{InternalName}", true)]
	[ControlDef("ActionGroupContents", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ActionGroupContents_{InternalName}", true)]
	[ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Combo.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[MethodDef("UpdateVisibility", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'UpdateVisibility_{InternalName}'", true)]
	[NodeDefinition("ActionGroup", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false)]
	public class ActionGroupNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IMethodsGenerator, IInitialize, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues, IStandardGridActionGroupColumn
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="parent">Padre del nodo</param>
		/// <param name="formDesignerPart">La parte de diseño asociada al nodo</param>
		public ActionGroupNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

		/// <summary>
		/// Caption del boton
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string Caption
		{
			// When non-empty, the caption becomes the empty-keyed first combo item in HTML forms
			// and the header caption of the responsive user control; GetDefaultValue supplies the
			// settings' ComboSelectorCaption as default.
			get { return GetPropertyValue<string>("Caption"); }
			set { this.SetPropertyValue("Caption", value); }
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]		
		public string PleaseSelectItemMessage
		{
			// Emitted by GetMethod as the message for the empty caption item, so it only appears
			// in generated code when Caption is non-empty; its default comes from the settings
			// through GetDefaultValue.
			get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
			set { this.SetPropertyValue("PleaseSelectItemMessage", value); }
		}

		/// <summary>
		/// Posición relativa en grids
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
		public override ElementRelativePositionEnum ElementRelativePosition
		{
			get
			{
				// Stored in the node attributes through the shared property instance rather than
				// by name in the property bag.
				return ElementRelativePositionProperty.Instance.GetValue(Attributes);
			}
			set
			{
				ElementRelativePositionProperty.Instance.SetValue(Attributes, value);
			}
		}

		/// <summary>
		/// Posición en el WebForm.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Layout")]
		[Description("Position")]
		[DefaultValue(Region_Enum.Left)]
		public Jalnora.SELDAZO.Common.Region_Enum Region
		{
			// Shown in the property grid only when the parent is an ActionsNode that is not inside
			// a grid, per IsVisibleProperty.
			get { return GetPropertyValue<Jalnora.SELDAZO.Common.Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Layout")]
		[BaseDesignerNodeValuesResolver()]
		[DefaultValue("Grid-Associated (Left)")]
		public string Position
		{
			// Choices come from GetValues, and the property is visible only when the parent is an
			// ActionsNode directly under a grid, the opposite case to Region.
			get { return GetPropertyValue<string>("Position"); }
			set { this.SetPropertyValue("Position", value); }
		}

		/// <summary>
		/// Obtiene la lista de opciones para la propiedad Position.
		/// </summary>
		/// <param name="propertyName"></param>
		/// <returns></returns>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			// Only Position has a value list; the layout object is taken from the responsive or
			// the classic layout of the root form, matching its generator kind.
			if (propertyName == "Position")
			{
				LayoutObject layoutObject = null;

				WebFormNode rootNode = FormDesignerPart.RootElement as WebFormNode;
				if (rootNode.WebFormGenerator == WebFormGenerators_Enum.ResponsiveWebForm)
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(rootNode.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
				}
				else
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(rootNode.LayoutObject.EntityKey, FormDesignerPart.Model);
				}

				// Each region string is used both as stored value and as display text.
				return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
			}

			return Enumerable.Empty<ValuesItem>();
		}

		/// <summary>
		/// Obtiene el valor por defecto de una propiedad.
		/// </summary>
		/// <param name="propertyName">Nombre de la propiedad</param>
		/// <param name="properties">Bag de propiedades del objeto</param>
		/// <param name="value">Valor de la propiedad</param>
		/// <returns>True si existe el valor y False en caso contrario.</returns>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Only Caption and PleaseSelectItemMessage are resolved, both from the designer
			// settings; any other property name throws, with the name and node path in the
			// message.
			if (propertyName == "Caption")
			{
				value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
				return true;
			}
			else if (propertyName == "PleaseSelectItemMessage")
			{
				value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
				return true;
			}

			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName , Path));
		}

		#region IWebFormAction

		string IWebFormAction.Id
		{
			// The node Name serves as the action id.
			get { return Name; }
		}

		bool IWebFormAction.ShouldBeGenerated
		{
			get { return true; }
		}

		#endregion

		#region IVariablesGenerator

		/// <summary>
		/// The combo variable is always yielded as VARCHAR with ControlType set to 0; the BITMAP
		/// Action variable is added only when the parent is a grid columns node, because only the
		/// grid layout uses it as an image column. As an iterator, the parent check runs when the
		/// sequence is enumerated.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable var = new Variable(varPart);
			var.Type = eDBType.VARCHAR;
			var.SetPropertyValue("ControlType", 0);
			yield return new FormVariable(var, "Combo");

			if (this.Parent is GridColumnsNode)
			{
				var = new Variable(varPart);
				var.Type = eDBType.BITMAP;
				yield return new FormVariable(var, "Action");
			}
		}

		#endregion

		#region Code generation

		/// <summary>
		/// In a grid, this emits a combo column sized by ComboSelectorWidth with an empty title.
		/// Outside a grid, it emits a plain combo variable. In both cases a clickable image bound
		/// to the Event method is added only when the action is not run on combo click.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			if (this.Parent is GridColumnsNode)
			{
				Dictionary<string, object> comboProperties = new Dictionary<string, object>();
				comboProperties["ColTitleExpression"] = String.Empty;
				comboProperties["ColAutoResize"] = false;
				comboProperties["ColWidth"] = settings.ComboSelectorWidth;

				string comboSel = Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(
					GetVariableNameFromId("Combo"),
					"",
					"",
					true,
					null,
					comboProperties);

				sb.Append(comboSel);

				// When ExecuteComboActionOnClick is set, no trigger column is produced, and
				// GetMethod emits code for ClickEvent instead of Event.
				if (!settings.ExecuteComboActionOnClick)
				{
					Dictionary<string, object> actionProperties = new Dictionary<string, object>();
					actionProperties["ColTitleExpression"] = String.Empty;
					actionProperties["ColAutoResize"] = false;
					actionProperties["eventGX"] = GetEventNameFromId("Event");
					actionProperties["ColWidth"] = settings.ComboSelectorImageWidth;
					actionProperties["title"] = settings.ComboSelectorImageTooltip;

					string combo = Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(
						GetVariableNameFromId("Action"),
						null,
						string.Empty,
						true,
						null,
						actionProperties);

					sb.Append(combo);
				}
			}
			else
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("Combo"), "", null));

				if (!settings.ExecuteComboActionOnClick)
				{
					Dictionary<string, object> imageProperties = new Dictionary<string, object>();

					// An empty or null tooltip adds no alt attribute, though it is still passed as
					// the image title argument.
					if (!String.IsNullOrEmpty(settings.ComboSelectorImageTooltip))
					{
						imageProperties.Add("alt", settings.ComboSelectorImageTooltip);
					}

					string image = Jalnora.Genexus.Common.Helpers.WebForm.Image(
						GetControlNameFromId("ActionControl"),
						"Image_Action",
						settings.ComboSelectorImage.ToString(),
						GetEventNameFromId("Event"),
						settings.ComboSelectorImageTooltip, imageProperties
					);

					sb.Append(image);
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Inside a grid the group adds no wrapper of its own; outside it wraps its children in a
		/// user control.
		/// </summary>
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (Parent is GridColumnsNode)
			{
				return GetAbstractWebFormInGrid();
			}
			else
			{
				return GetAbstractWebFormOutsideGrid();
			}
		}

		/// <summary>
		/// Produces the user control with HeaderCaption set to Caption, a contents slot table, and
		/// one row and cell per child ActionNode holding a button bound to that child's Event
		/// method. The slot table is closed before the user control so the nesting stays balanced.
		/// </summary>
		private string GetAbstractWebFormOutsideGrid()
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> containerProperties = new Dictionary<string, object>();
			containerProperties.Add("HeaderCaption", Caption);

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginUserControl(
					this.Model,
					GetControlNameFromId("ActionGroupUC"),
					"K2BT_ActionGroup",
					containerProperties
				));

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTableForUserControlSlot(GetControlNameFromId("ActionGroupContents"), "Contents"));

			// Only ActionNode children render; with none, the contents table is emitted empty.
			foreach (ActionNode action in GetChildrenByType<ActionNode>())
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableRow());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableCell());

				sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.Button(
					action.GetControlNameFromId("ActionControl"),
					"LanviRaButton_ActionInGroup",
					action.Caption,
					action.GetEventNameFromId("Event")));

				sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTableCell());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTableRow());
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndUserControl());

			return sb.ToString();
		}

		private string GetAbstractWebFormInGrid()
		{
			StringBuilder sb = new StringBuilder();

			// Result is just the concatenation of each child's own grid markup, in child order.
			foreach (ActionNode action in GetChildrenByType<ActionNode>())
			{
				sb.Append(action.GenerateActionInGrid());
			}

			return sb.ToString();
		}

		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			// Header initialization applies only to responsive forms; every other generator gets
			// nothing appended.
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveWebForm)
			{				
				return;
			}

			foreach (ActionNode action in GetChildrenByType<ActionNode>())
			{
				action.AppendColumnHeaderInitialization(sb);
			}
		}

		internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			// For non-HTML generators each child sets its own cell class. In HTML forms only the
			// combo column is styled; for example, rowClass "Odd" yields a ColumnClass assignment
			// of "Odd" on the combo variable.
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.HTMLWebForm)
			{
				foreach (ActionNode action in GetChildrenByType<ActionNode>())
				{
					action.AppendConditionalCellClassCode(sb, rowClass);
				}
				return;
			}

			// A null or empty rowClass resets the combo column class to an empty string instead of
			// leaving the previous class.
			if (String.IsNullOrEmpty(rowClass))
			{
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
				return;
			}

			sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
		}
		#endregion

		#region Node

		/// <summary>
		/// Emitted only for responsive forms when the group is not inside grid columns, otherwise
		/// null. For children A and B the condition reads "If A.Visible = True or B.Visible =
		/// True", showing the user control when any child is visible and hiding it otherwise.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UpdateVisibility")]
		public string GenerateUpdateVisibilitySubroutineCode()
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveWebForm)
			{
				if (!IsInsideParentType<GridColumnsNode>())
				{
					StringBuilder sb = new StringBuilder();
					sb.AppendLine("If " + String.Join(" or ", GetChildrenByType<ActionNode>().Select(ga => ga.GetControlNameFromId("ActionControl") + ".Visible = True")));
					{
						sb.AppendLine(GetControlNameFromId("ActionGroupUC") + ".Visible = True");
					}
					sb.AppendLine("Else");
					{
						sb.AppendLine(GetControlNameFromId("ActionGroupUC") + ".Visible = False");
					}
					sb.AppendLine("EndIf");

					return sb.ToString();
				}
			}
			return null;
		}

		/// <summary>
		/// Only the Event and ClickEvent methods are known, and any other id throws. Responsive
		/// forms and parents that handle action invocation get null. Of the two event methods, only
		/// one produces code: ClickEvent when ExecuteComboActionOnClick is set, Event when it is
		/// not.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			string internalId = method.InternalId;
			if (internalId != "Event" && internalId != "ClickEvent")
			{
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECMethodDefinitionNotImplemented, Name, Path));
			}

			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveWebForm)
			{
				return null;
			}

			WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(FormDesignerPart.Model);

			if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInvocation)
			{
				return null;
			}

			if (method.InternalId == "ClickEvent")
			{
				if (!settings.ExecuteComboActionOnClick)
				{
					return null;
				}
			}
			else if (settings.ExecuteComboActionOnClick)
			{
				return null;
			}

			StringBuilder sb = new StringBuilder();
			// With no child actions an empty string is returned rather than null.
			if (!GetChildrenByType<ActionNode>().Any())
			{
				return sb.ToString();
			}

			// The Do Case first traps the empty caption item with the please-select message, then
			// adds one case per child keyed by its internal name. For a child named Delete this is
			// "Case &..._Combo = !'Delete'" followed by that child's main method content. After
			// EndCase the combo is set empty whichever branch ran.
			sb.AppendLine("Do Case");
			{
				if (!String.IsNullOrEmpty(this.Caption))
				{
					sb.AppendLine("Case &" + GetVariableNameFromId("Combo") + " = !''");
					sb.AppendLine("msg(!'" + this.PleaseSelectItemMessage + "')");
				}

				foreach (ActionNode action in GetChildrenByType<ActionNode>())
				{
					sb.AppendLine("Case &" + GetVariableNameFromId("Combo") + " = !'" + action.InternalName + "'");
					sb.AppendLine(action.GenerateMainMethodContentForAction());
				}
			}
			sb.AppendLine("EndCase");
			sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".SetEmpty()");

			return sb.ToString();
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		#endregion

		/// <summary>
		/// Names the container table control declared for this node.
		/// </summary>
		public override string GetTableContainerControlName()
		{
			return GetControlNameFromId("Table_ComboActionNoSkipContainer");
		}

		/// <summary>
		/// Finds the owning grid for three placements: directly in grid columns, as a group nested
		/// in another group inside grid columns, or anywhere below a FreeStyleSection ancestor.
		/// Otherwise it returns null.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				if (this.Parent is GridColumnsNode)
				{
					return this.GetParent<BaseGridNode>();
				}
				else if (this.Parent is ActionGroupNode && this.Parent.Parent is GridColumnsNode)
				{
					// Accion dentro de un grupo de acciones, para ser miembro de este grupo de acciones.
					return this.GetParent<BaseGridNode>();
				}

				FreeStyleSectionNode sectionNode = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
				if (sectionNode != null)
				{
					return sectionNode.GetParent<BaseGridNode>();
				}

				return null;
			}
		}

		#region Security 

		/// <summary>
		/// For each child that yields security load code, this appends the load code plus a check
		/// that hides that child when its activity list item is not authorized. Items are numbered
		/// consecutively from beforeIndex; for example, beforeIndex 3 with two such children checks
		/// items 3 and 4, returns afterIndex 5 and true. Children returning null consume no index.
		/// </summary>
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder sb = new StringBuilder();
			StringBuilder sdtCheck = new StringBuilder();
			afterIndex = beforeIndex;

			foreach (ActionNode action in GetChildrenByType<ActionNode>())
			{
				string securityCode = action.GenerateSecuritySDTLoadCode();

				if (securityCode != null)
				{
					sdtCheck.AppendLine("If not &" + ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList") + ".Item(" + afterIndex + ").IsAuthorized");
					action.HideAction(sdtCheck);
					sdtCheck.AppendLine("EndIf");
					sb.Append(securityCode);
					afterIndex++;
				}
			}

			loadSDT = sb.ToString();
			checkPermission = sdtCheck.ToString();

			return afterIndex != beforeIndex;
		}
		#endregion

		#region IInitialize
		public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			// Groups inside grid columns or a free style section must be initialized in Load, and
			// all others in Refresh; a call for the wrong event throws before any code is built.
			if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
			{
				if (event_type == Event_Type.Refresh && this.IsInitializedInLoadEvent())
				{
					throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInLoad, Caption));
				}
				else if (event_type == Event_Type.Load && !this.IsInitializedInLoadEvent())
				{
					throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInRefresh, Caption));
				}

				// Parents that initialize their actions themselves, and action containers under a
				// grid, get no code here.
				if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
				{
					return String.Empty;
				}
				else if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
				{
					return String.Empty;
				}
				else if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTMLWebForm)
				{
					StringBuilder sb = new StringBuilder();

					if (event_type == Event_Type.Load && this.Parent is GridColumnsNode)
					{
						// La imagen se carga en el load y no en el refresh, cuando el action group esta en un grid
						sb.AppendLine("&" + GetVariableNameFromId("Action") + ".FromImage(" + this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(this.Model) + ")");
					}

					// The list is cleared and the caption item added first, so the empty-keyed
					// item precedes one item per child action, each keyed by internal name and
					// shown with its caption.
					AppendClearComboContentsCode(tabs, sb);

					foreach (ActionNode action in this.Children.OfType<ActionNode>())
					{
						sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'" + action.InternalName + "', !'" + action.Caption + "')");
					}

					// Each child implementing IInitialize is asked for "LoadSDT" code with a
					// running index from 1, and only non-empty results count. The activity list is
					// created once, before the first such result. The matching "CheckSecurity"
					// code uses the same index before it increments; for example, if the second of
					// three children returns empty, the first gets 1 and the third gets 2.
					bool shouldAddActivityList = true;
					int activityIndex = 1;
					StringBuilder checkActivityList = new StringBuilder();
					foreach (IInitialize init in this.Children.OfType<IInitialize>())
					{
						string result = init.Initialize(tabs, Event_Type.Refresh, "LoadSDT", activityIndex);
						if (!String.IsNullOrEmpty(result))
						{
							if (shouldAddActivityList)
							{
								shouldAddActivityList = false;

								sb.AppendLine("&" + ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList") + " = new K2BActivityList()");
							}
							sb.AppendLine(result);
							checkActivityList.AppendLine(init.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", activityIndex++));
						}
					}

					// The authorization call is placed after all load code and before the checks,
					// so every check reads an already authorized list.
					if (!shouldAddActivityList)
					{
						sb.AppendLine("K2BIsAuthorizedActivityList.Call(&" + ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList") + ")");
						sb.Append(checkActivityList);
					}

					// Each child with a condition has its item removed when the condition is
					// false; for example, condition C produces "If not (C)", the RemoveItem line
					// and "EndIf".
					foreach (ActionNode action in this.Children.OfType<ActionNode>())
					{
						if ( !String.IsNullOrEmpty(action.GetConditionText()) )
						{
							string check = "If not (" + action.GetConditionText() + ")";
							string remove = "&" + GetVariableNameFromId("Combo") + ".RemoveItem(!'" + action.InternalName + "')";
							sb.AppendLine(check);
							sb.AppendLine(remove);
							sb.AppendLine("EndIf");
						}
					}
					return sb.ToString();
				}

				return string.Empty;
			}

			// In responsive forms outside grid columns, this sets the user control header to
			// Caption and marks every child control visible; all other cases return an empty
			// string.
			if (event_type == Event_Type.Visibility)
			{
				if ( (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveWebForm)
				{
					if (!this.IsInsideParentType<GridColumnsNode>())
					{
						StringBuilder sb = new StringBuilder();

						sb.AppendLine(GetControlNameFromId("ActionGroupUC") + ".HeaderCaption = \"" + this.Caption + "\"");
						foreach (ActionNode action in GetChildrenByType<ActionNode>())
						{
							sb.AppendLine(action.GetControlNameFromId("ActionControl") + ".Visible = True");
						}

						return sb.ToString();
					}
				}
				return string.Empty;
			}

			// Any event type other than Refresh, Load or Visibility is rejected.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, this.Description));
		}

		internal string GetGridActionColumnClass()
		{
			// The column class depends on this group's 1-based position among the ActionGroupNode
			// siblings under the same parent, as computed below.
			return Jalnora.SELDAZO.Common.CommonGenerationHelpers.Actions.GetColumnClassForGridActionsInActionGroup(GetActionGroupPositionInGrid());
		}

		private int GetActionGroupPositionInGrid()
		{
			// For example, the third ActionGroupNode under its parent yields 3.
			List<ActionGroupNode> actionGroups = ((BaseDesignerNode)Parent).GetChildrenByType<ActionGroupNode>().ToList();

			return actionGroups.IndexOf(this) + 1;
		}

		/// <summary>
		/// Only HTML forms get code. The combo is cleared, then, if Caption is non-empty, an item
		/// with an empty key is added showing the caption, wrapped in start and end symbols when
		/// AddStartEndCaptionInComboActions is set. This empty key is what GetMethod's first case
		/// matches.
		/// </summary>
		public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
		{
			if ( (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.HTMLWebForm)
			{
				return;
			}

			sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".Clear()");

			if (!String.IsNullOrEmpty(this.Caption))
			{
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				if (settings.AddStartEndCaptionInComboActions)
				{
					sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', K2BSymbols.ComboActionStartCaption + '" + Caption + "' + K2BSymbols.ComboActionEndCaption)");
				}
				else
				{
					sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', '" + Caption + "')");
				}
			}
			return;
		}
		#endregion IInitialize

		/// <summary>
		/// Indica si el nodo debe ser visualizado en la grilla de propiedades de acuerdo al estado del nodo.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Region and Position are mutually exclusive and appear only under an ActionsNode:
			// Region when that container is not in a grid, Position when it is. Every other
			// property is always visible.
			switch (propertyName)
			{
				case "Region":
					if (this.Parent is ActionsNode)
					{
						return !(this.Parent.Parent is BaseGridNode);
					}
					return false;
				case "Position":
					if (this.Parent is ActionsNode)
					{
						return this.Parent.Parent is BaseGridNode;
					}
					return false;
				default:
					return true;
			}

		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			// Validation only adds a possible warning through the shared position property helper
			// and always returns true, so it never blocks.
			ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);

			return true;
		}

		internal bool IsInitializedInLoadEvent()
		{
			// Decides which initialization event Initialize accepts: Load when inside grid columns
			// or a free style section, Refresh otherwise.
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}

		public string GetVisibilityCheckCondition()
		{
			// Responsive forms test the user control's visibility. In HTML forms, a caption
			// "Options" yields "&..._Combo.Count > 1", while no caption yields "> 0".
			if ( (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveWebForm)
			{
				return GetControlNameFromId("ActionGroupUC") + ".Visible = True";
			}
			// In HTML forms the group counts as visible while the combo still has action items
			// besides the caption item, meaning not every action was removed.
			return "&" + GetVariableNameFromId("Combo") + ".Count > " + (String.IsNullOrEmpty(this.Caption) ? "0" : "1");
		}

		public bool HasConditionalVisibility()
		{
			// True when any child action has conditional visibility; false when there are no child
			// actions.
			return GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
		}

		public override int GetHelpPageId()
		{
			return 19954;
		}

		public string GetCaption()
		{
			// Returns Caption, so the value follows the same default resolution as the property.
			return this.Caption;
		}

		public IEnumerable<IStandardGridActionGroupMember> GetMemberActions()
		{
			// Every child is cast, so enumeration fails if a child does not implement the member
			// interface.
			return this.Children.Cast<IStandardGridActionGroupMember>();
		}
	}
}
