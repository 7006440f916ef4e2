/*
 * Emits generated source lines for a variable node bound to a field of an SDT, and answers
 * questions about the control type of that field. AppendInitializationCode writes visibility,
 * contextual-help and control-info initialization into one shared StringBuilder, in that order.
 * Contextual help is emitted as a title or tooltip on a plain page, or on master page 3 as a
 * ControlsListItem added to a list whose variable names are stored on the root WebFormNode.
 * Control type is taken from a child ControlInfoNode when one exists, otherwise from the Attribute
 * or Domain that the SDT item at FieldSpecifier references. GetFieldSpecifier walks the SDT
 * structure to build an access path for that field.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Data;
	using System.Linq;
	using System.Text;
	using Artech.Architecture.Common.Diagnostics;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Services;
	using Artech.Common.Helpers;
	using Artech.Common.Helpers.Structure;
	using Artech.Genexus.Common.Helpers;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Parts.SDT;
	using Artech.Genexus.Common.Properties;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
	using Jalnora.SELDAZO.Common.GridOptions;
	using Jalnora.SELDAZO.Common.Interfaces;
	using Jalnora.SELDAZO.Common.Resources;
	using Jalnora.SELDAZO.Common.Types;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Generator.Utils;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using WebPanelBuilderGen.Exception;
	using Icons = LanviRa.Resources.Icons;

	//-------------------------------------------------
	// Variable
	//-------------------------------------------------
	[ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.Always, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Always, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.Always, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.Always, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Always, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Always, "{InternalName}_GridSettingsContainer", true)]
	[NodeDefinition("SDTVariable", false, @"LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Always, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.Always, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.Always, "TextBlock_var_{InternalName}", true)]
	[IconDef("SDTItemSameRowRequired", @"LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Always, "IsVisibleSDTVar_{InternalName}", true)]
	[IconDef("InvisibleSDTItem", @"LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
	[IconDef("SDT", @"LanviRa.Resources.Icons, SDT", typeof(Icons))]
	[IconDef("SDTItemSameRow", @"LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Always, "GridKey_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Always, "&{InternalName}.CreateItem", true)]
	[IconDef("SDTItemRequired", @"LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Always, "{InternalName}_DynamicComboCategoryValue", true)]
	[ControlDef("Variable", ControlType_Enum.Label, ControlVisibilityType_Enum.Always, "SDTVar_{InternalName}", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Always, "{InternalName}_SourceDPItem", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Always, "{InternalName}_MatchCount", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.Always, "{InternalName}_Iterator", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Always, "S_{InternalName}", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Always, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Always, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Always, "SelectionSummary_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		#region Methods

		/// <summary>
		/// Esta llamada inicializa la clase que escribe el UserControl de la texto de contextual help.
		/// </summary>
		/// <param name="sb"></param>
		private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
		{
			//Inicialización especial para la ayuda contextual
			if (string.IsNullOrWhiteSpace(this.ContextualHelpValue))
			{
				// Without help text nothing is written, so nodes with no help add no lines to the
				// Load event.
				return;
			}
			// En el formulario maestro 3 el init event es el evento Load
			if (this.WebFormType == WebFormGenerators_Enum.WebFormTransactionMasterPage3)
			{
				// Only master page 3 gets load-time help code here; for every other web form type
				// this method writes nothing.
				AppendContextHelpUserControlLoadCode(sb);
			}
		}

		// The order matters to the output: visibility lines come first, and the help step itself
		// writes nothing for invisible nodes, so hidden controls never get help code.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);  //Inicialización especial para la ayuda contextual
			AppendControlInfoInitialization(sb);
		}

		// Lines are written only for invisible nodes whose direct parent is not a GridColumnsNode.
		// On a WebFormPage outside a section, the whole table container is hidden instead of only
		// the variable control.
		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			if (!Visible)
			{
				if (!(this.ParentNode is GridColumnsNode))
				{
					if (this.WebFormType == WebFormGenerators_Enum.WebFormPage)
					{
						if (this.InsideSectionNode)
						{
							Helper.AppendLine(sb, GetControlName("Variable") + ".Visible = False");
						}
						else
						{
							Helper.AppendLine(sb, GetTableContainerControlName() + ".Visible = False");
						}
					}
					else
					{
						Helper.AppendLine(sb, GetControlName("Variable") + ".Visible = False");
					}
				}
			}
		}

		// True when any ancestor is a grid-columns node or a free-style section; the init path
		// then skips the master page 3 control-list code for such nodes.
		private bool ContextHelpIsInitializedInLoadEvent()
		{
			return (this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>());
		}

		/// <summary>
		/// Inicializa el ContextHelp (si hay texto) y si está disponible
		/// </summary>
		/// <param name="sb">StringBuilder donde inserta el código</param>
		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			// Empty or whitespace help text, or an invisible node, means no code is written.
			if (String.IsNullOrWhiteSpace(ContextualHelpValue) || !Visible)
			{
				return;
			}
			WebFormGenerators_Enum type = this.WebFormType;
			if (type == WebFormGenerators_Enum.WebFormPage)
			{
				// Only a direct GridColumnsNode parent takes this branch. The title is built as
				// HTML holding the description and a help div, and the help text is passed through
				// LanviRaEncodeForHtmlAttribute.Udp at run time before it goes into the title
				// attribute.
				if (this.ParentNode is GridColumnsNode)
				{
					//Establece el tipo del contextual help
					Helper.AppendLine(sb, GetControlName("Variable") + ".TitleFormat = 3");
					//Establece el formato del contextual help
					Helper.AppendLine(sb, GetControlName("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() + "</div><div class=\"K2BContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
				}
				else
				{
					// ContextualHelpValue is pasted in as an expression, not quoted, so it must
					// already be a valid expression in the generated code, such as a quoted
					// string.
					Helper.AppendLine(sb, GetControlName("ContextHelpImage") + ".TooltipText = " + ContextualHelpValue);
				}
			}
			else if (!ContextHelpIsInitializedInLoadEvent() && (type == WebFormGenerators_Enum.WebFormTransactionMasterPage3))
			{
				// En el formulario maestro 3 el init event es el evento Load
				AppendContextHelpUserControlLoadCode(sb);
			}
		}

		/// <summary>
		/// Escribe el código para cargar el UserControl para el texto de ayuda contextual
		/// </summary>
		/// <param name="sb">StringBuilder</param>
		private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
		{
			//Agregar los textos de ayuda contextual 
			WebFormNode layout = this.Document.RootNode as WebFormNode;
			// The item variable name is a property of the root layout, so every node writes into
			// the same variable; the caller relies on the root being a WebFormNode.
			string contextualHelpControlsListItem = (string)layout.GetProperty("ContextualHelpControlsListItem");
			// A new item is created before the fields are set, so each node fills its own entry
			// rather than reusing one left by a previous node.
			Helper.AppendLine(sb, "&" + contextualHelpControlsListItem + " = new K2BControlsList.ControlsListItem()");
			//Inicializa el control que se le asignará al ContextualHelp
			Helper.AppendLine(sb, "&" + contextualHelpControlsListItem + ".AttachedControl = " + GetControlName("Variable") + ".InternalName");
			//Establece la posición del ContextualHelp
			if (IsDynamicControlInfo || this.IsControlInfo(LanviRaControlType_Enum.Generic))
			{
				// Position is set to "up" only for dynamic control info or the Generic control
				// type; all other items keep the default position.
				Helper.AppendLine(sb, "&" + contextualHelpControlsListItem + ".Position = \"up\"");
			}
			//Se inicializa el texto de ContextualHelp
			Helper.AppendLine(sb, "&" + contextualHelpControlsListItem + ".Html = " + ContextualHelpValue);
			//Agrega el texto de ContextualHelp a la lista de las ayudas contextuales
			Helper.AppendLine(sb, "&" + layout.GetProperty("ContextualHelpControlsList") + ".Add(&" + contextualHelpControlsListItem + ")");
		}

		// True for DynamicForm and Table control types. For Login it is true only when the input
		// type is Password, and every other type gives false. For example, Login with a child
		// ControlInfoNode whose InputType is Password gives true.
		internal bool IsDynamicControlInfo
		{
			get
			{
				if (IsControlInfo(LanviRaControlType_Enum.DynamicForm))
				{
					return true;
				}
				else if (IsControlInfo(LanviRaControlType_Enum.Table))
				{
					return true;
				}
				else if (!IsControlInfo(LanviRaControlType_Enum.Login))
				{
					return false;
				}

				// The source priority matches IsControlInfo: the child node first, then the KB
				// object referenced by the SDT item.
				var controlInfo = this.GetChildByType<ControlInfoNode>();
				if (controlInfo != null)
				{
					return controlInfo.InputType == InputType_Enum.Password;
				}
				else
				{
					// The SDT item is found by following FieldSpecifier in the referenced SDT, and
					// its external reference names the object that holds InputType.
					SDTItem item = (SDTItem)this.GetSDTFromReference(SDT).GetFromPath(this.FieldSpecifier);
					KBObject kbObject = this.KB.DesignModel.Objects.Get(item.ExternalReference.Reference);
					return (kbObject.GetPropertyValue<int>("InputType") == (int)InputType_Enum.Password);
				}
			}
		}

		/// <summary>
		/// Determina si una columna es de un determinado CU
		/// </summary>
		/// <param name="controlType">CU</param>
		/// <returns></returns>
		internal bool IsControlInfo(LanviRaControlType_Enum controlType)
		{
			// A child ControlInfoNode overrides whatever the referenced attribute or domain says.
			var controlInfo = this.GetChildByType<ControlInfoNode>();
			if (controlInfo != null)
			{
				return controlInfo.ControlType == controlType;
			}
			else
			{
				// Without an external reference kbObject stays null. In that case, or when the
				// object is neither an Attribute nor a Domain, the method returns false.
				SDTItem item = (SDTItem)this.GetSDTFromReference(SDT).GetFromPath(this.FieldSpecifier);
				KBObject kbObject = null;
				if (item.ExternalReference != null)
				{
					kbObject = this.KB.DesignModel.Objects.Get(item.ExternalReference.Reference);
				}
				if (kbObject is Jalnora.Genexus.Common.Objects.Attribute)
				{
					Jalnora.Genexus.Common.Objects.Attribute att = kbObject as Jalnora.Genexus.Common.Objects.Attribute;
					// The stored ControlType property is an int, so the enum is cast before
					// comparing.
					return att.GetPropertyValue<int>("ControlType") == (int)controlType;
				}
				else if (kbObject is Domain)
				{
					Domain domain = kbObject as Domain;
					return domain.GetPropertyValue<int>("ControlType") == (int)controlType;
				}

				return false;
			}
		}

		// Example: for FieldSpecifier "Customer.Name", where the root level is a collection and
		// Customer is a non-collection level, segment 0 gives "Item(0).Customer", segment 1
		// appends ".Name", and the result is "Item(0).Customer.Name".
		private string GetFieldSpecifier()
		{
			var sdtNode = GetSDTFromReference(SDT);
			SDTStructurePart structurePart = sdtNode.Parts.Get<SDTStructurePart>();

			string[] levels = this.FieldSpecifier.Split('.');
			StringBuilder fieldAux = new StringBuilder();
			int lastIndex = 0;
			ISDTStructureItem sdtStructureItem = (ISDTStructureItem)structurePart.Root;

			//Recorre los diferentes niveles de la estructura del SDT y realiza la búsqueda del objeto
			for (int i = 0; i < levels.Length; i++)
			{
				// Reaching a leaf item before all segments are used stops the walk; lastIndex then
				// stays below the final index, and the method returns null.
				if (!(sdtStructureItem is SDTLevel))
				{
					break;
				}

				SDTLevel sdtLevel = sdtStructureItem as SDTLevel;
				string field = levels[i];

				// A dot separates segments; a collection level prefixes its segment with Item(0)
				// so that the path addresses the first element.
				if (i > 0)
				{
					fieldAux.Append(".");
				}

				if (sdtLevel.SupportsCollection)
				{
					fieldAux.Append("Item(0)" + "." + field);
				}
				else
				{
					fieldAux.Append(field);
				}

				// Names are compared trimmed and case-insensitively, and only the first match is
				// used.
				var items = sdtLevel.Items.Where(item => ((SDTItem)item).Name.Trim().ToUpper().Equals(field.Trim().ToUpper()) && ((item is SDTItem) || (item is SDTLevel)));

				if (items.Count() > 0)
				{
					sdtStructureItem = (ISDTStructureItem)items.ElementAt(0);
				}
				else
				{
					// A segment with no matching item is a design error naming the segment and the
					// SDT, not a null result.
					throw new WebPanelDesignerException(MessageProvider.GetErrorDescription(ErrorCodes.SDTPathError, field, sdtNode.Name));
				}

				lastIndex = i;
			}

			// Null means the path ends on a level rather than on a field, or it stopped at a leaf
			// early. Only a complete path to a leaf item is returned.
			if ((sdtStructureItem is SDTLevel) || (lastIndex != levels.Length - 1))
			{
				return null;
			}

			return fieldAux.ToString();
		}

		// Exposes the SelectedKey property through a method for callers that need one.
		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}

		/// <summary>
		/// Obtiene el valor de la propiedad ContextualHelp
		/// </summary>
		/// <returns>string</returns>
		public string GetContextualHelpValue()
		{
			// Returns the raw expression text, which is the same value the help lines above insert
			// into generated code.
			return this.ContextualHelpValue;
		}

		// This is the same "Variable" control name used in the generated Visible, Title and
		// AttachedControl lines.
		public string ControlName
		{
			get
			{
				return GetControlName("Variable");
			}
		}

		#endregion
	}
}
