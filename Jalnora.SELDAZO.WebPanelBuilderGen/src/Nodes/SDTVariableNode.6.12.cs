/*
 * Builds generated source text for a designer node that binds a variable to a structured data
 * type, mostly by appending lines to a caller-supplied StringBuilder or returning a string. A
 * dotted field path is resolved against the structure, starting from its key item, into an indexed
 * access expression. Grid column class assignments are emitted either as one line or as a Do Case
 * block driven by conditional classes. Dynamic combo and modal code comes from the child
 * ControlInfoNode and from tokens and node references on the parent WebFormNode. Several methods
 * cast Parent to WebFormNode or WebPanelNode without a check, so the node must sit under such a
 * parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.References;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.DesignerHelpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.Common.PackageHandling;
using Jalnora.SELDAZO.Common.PackageHandling.PackageInfo;
using Jalnora.Architecture.Common.PackageDependency;
using Jalnora.SELDAZO.Common.ImageReferences;
using Jalnora.SELDAZO.Common.KBSearchers;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region GxSdtVariableNode

	// The string keys used by the methods below, such as "Variable", "MatchCount", "Iterator" and
	// "LanviRaDynamicComboSetValues", match names declared in these attributes. Each attribute's
	// last text argument is a naming template in which {InternalName} is filled in per node.
	[ControlDef("ContextHelpImage", ControlType_Enum.Literal, ControlVisibilityType_Enum.CE, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Literal, ControlVisibilityType_Enum.CE, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Literal, ControlVisibilityType_Enum.CE, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Literal, ControlVisibilityType_Enum.CE, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.Literal, ControlVisibilityType_Enum.CE, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Literal, ControlVisibilityType_Enum.CE, "{InternalName}_GridSettingsContainer", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Literal, ControlVisibilityType_Enum.CE, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Literal, ControlVisibilityType_Enum.CE, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("Label", ControlType_Enum.Literal, ControlVisibilityType_Enum.CE, "TextBlock_var_{InternalName}", true)]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.CE, "IsVisibleSDTVar_{InternalName}", true)]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.CE, "GridKey_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.DynamicComboValues, MethodVisibilityType_Enum.CE, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.CreateItem, MethodVisibilityType_Enum.CE, "&{InternalName}.CreateItem", true)]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.CE, "{InternalName}_DynamicComboCategoryValue", true)]
	[ControlDef("Variable", ControlType_Enum.Literal, ControlVisibilityType_Enum.CE, "SDTVar_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.CE, "{InternalName}_SourceDPItem", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.CE, "{InternalName}_MatchCount", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.CE, "{InternalName}_Iterator", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.CE, "S_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.CE, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.CE, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.CE, "SelectionSummary_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator,
		INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses,
		ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		/// <summary>
		/// Walks the dot-separated segments of FieldSpecifier from the structure's key item down
		/// through nested levels and builds the access path, prefixing "Item(0)." at each
		/// collection level. Example: for "Customer.Name", where the key item is a collection and
		/// Customer is a plain level, the result is "Item(0).Customer.Name". Returns null when the
		/// path ends on a level rather than a field, or when a field is reached before all segments
		/// are used. Throws WebPanelDesignerException when a segment names no item.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetFieldSpecifier()
		{
			Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(SDT);
			SDTStructurePart structure = sdt.Parts.Get<SDTStructurePart>();
			string[] segments = FieldSpecifier.Split(new char[] { '.' });
			ISDTStructureItem currentItem = structure.KeyItem;
			StringBuilder builder = new StringBuilder();
			int lastIdx = 0;
			int idx;
			// The loop also stops as soon as the current item is no longer a level, which means a
			// field was reached and nothing further can be descended.
			for (idx = 0; idx < segments.Length && currentItem is SDTLevel; idx++)
			{
				SDTLevel currentLevel = currentItem as SDTLevel;
				string currentField = segments[idx];

				if (idx > 0)
				{
					builder.Append(".");
				}
				// A collection level has no fields of its own, so the first element is indexed
				// before the field is named.
				if (currentLevel.IsCollection)
				{
					builder.Append("Item(0)." + currentField);
				}
				else
				{
					builder.Append(currentField);
				}
				// Matching uses ordinal ==, so segment case must match the structure exactly, and
				// only the first matching item is used.
				IEnumerable<IStructureItem> results = currentLevel.Items.Where(x => x.Name == currentField);
				if (results.Count() > 0)
					currentItem = (ISDTStructureItem)results.ElementAt(0);
				else
					throw new WebPanelDesignerException(MessageCollection.Get(MessageCollectionItem.MSG_SPECIFIER_NODE_NOT_FOUND, currentField, sdt.Name));

				// Records the last consumed segment; if the loop exits early on a field, this
				// stays below segments.Length - 1 and the check below rejects the path.
				lastIdx = idx;
			}
			if (currentItem is SDTLevel || lastIdx != segments.Length - 1)
				return null;
			return builder.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpValue()
		{
			return ContextualHelpValue;
		}

		/// <summary>
		/// Same name that GetControlName("Variable") gives elsewhere in this class; passed as the
		/// control name when building the set-values code.
		/// </summary>
		public string ControlName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetControlName("Variable"); }
		}

		/// <summary>
		/// Produces the set-values subroutine body for the method declared as
		/// "LanviRaDynamicComboSetValues", only when the control type is a dynamic combobox or a
		/// toggle; otherwise returns null. The variable names read from the tokens are handed to
		/// AppendSetValuesCodeLanviRaDynamicCombo, which writes the code.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("LanviRaDynamicComboSetValues")]
		public string GenerateLanviRaDynamicComboSetValuesSubroutine()
		{
			
			if (this.HasDynamicComboboxLanviRaControlType() || this.HasToggleLanviRaControlType())
			{
				ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
				// Direct casts let a null token pass through as null, but any non-string token
				// value throws InvalidCastException.
				string dynamicComboValues = (string)GetTokenValue("SELDAZODynamicComboValues");
				string dynamicComboValue = (string)GetTokenValue("SELDAZODynamicComboValue");
				string dynamicComboCategoryValue = (string)GetTokenValue("SELDAZODynamicComboCategoryValue");
				string matchCount = (string)GetTokenValue("MatchCount");
				string iterator = (string)GetTokenValue("Iterator");
				string sourceDPItem = (string)GetTokenValue("SELDAZODynamicComboSourceDPItem");
				string domainElement = (string)GetTokenValue("DomainElement");

				StringBuilder sb = new StringBuilder();
				sb.AppendSetValuesCodeLanviRaDynamicCombo(this.Definition(), controlInfoNode.ControlInfo, controlInfoNode, dynamicComboValues, dynamicComboCategoryValue, dynamicComboValue, null, sourceDPItem, ControlName, false,
					TypeInfo, domainElement, null, matchCount, iterator
				);

				return sb.ToString();
			}

			return null;
		}

		/// <summary>
		/// Writes one ColumnHeaderClass assignment for the variable's column. Responsive forms
		/// derive the classes from the grid parent and the per-size ShowIn flags; every other
		/// generator uses the plain HTML column classes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string varName = this.GetControlName("Variable");
			List<string> columnClasses;
			string allClasses;
			switch ((this.Parent as WebFormNode).WebFormGenerator)
			{
				case WebFormGenerators_Enum.Responsive:
					columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().IsGrid(), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					break;
				default:			
					columnClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
					break;
			}
			// PutWrapper turns the class list into the expression text placed on the right-hand
			// side of the generated assignment.
			allClasses =PutWrapper(columnClasses);
			sb.AppendLine(varName + ".ColumnHeaderClass = " + allClasses);
		}

		/// <summary>
		/// Writes the ColumnClass assignment for the variable's cell. With no conditional classes
		/// it is a single line that includes rowClass when one is given. Otherwise it emits a Do
		/// Case block: two conditions give eight lines (Do Case, two Case/assignment pairs,
		/// Otherwise with its assignment, EndCase).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string varName = this.GetControlName("Variable");
			List<string> columnClasses;
			string columnClass;
			switch ((this.Parent as WebFormNode).WebFormGenerator)
			{
				case WebFormGenerators_Enum.Responsive:
					columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().IsGrid(), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					break;
				default:			
					columnClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
					break;
			}
			if (ConditionalCellClasses == null || ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				if (!String.IsNullOrEmpty(rowClass))
				{
					columnClasses.Add(rowClass);
				}
				columnClass = PutWrapper(columnClasses);
				sb.AppendLine(varName + ".ColumnClass = " + columnClass);
			}
			else
			{
				// Wrapped before rowClass is added, so the conditional branches carry the base
				// classes plus their own class but not rowClass.
				columnClass = PutWrapper(columnClasses);
				sb.AppendLine("Do Case");
				foreach (ConditionalThemeClass r in ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + r.Condition);
					// Adds a literal space in the generated expression so that the conditional
					// style class is separated from the base classes.
					sb.AppendLine(varName + ".ColumnClass = " + columnClass + " + !\" \" + StyleClass:" + r.ClassName);
				}
				sb.AppendLine("Otherwise");
				// rowClass is applied only in the Otherwise branch, when no condition holds.
				if (!String.IsNullOrEmpty(rowClass))
				{
					columnClasses.Add(rowClass);
				}
				columnClass = PutWrapper(columnClasses);
				sb.AppendLine(varName + ".ColumnClass = " + columnClass);
				sb.AppendLine("EndCase");
			}
		}

		/// <summary>
		/// Produces the create-item event for the method declared as
		/// "LanviRaDynamicComboCreateItem". It returns code only for a dynamic combobox whose
		/// ControlInfoNode exists and has EnableAddItem set, and null in every other case. The
		/// parent is read both as WebFormNode and as WebPanelNode, so it must be both, or the calls
		/// below throw NullReferenceException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("LanviRaDynamicComboCreateItem")]
		public string GenerateLanviRaDynamicComboCreateItemEvent()
		{   
			if(this.HasDynamicComboboxLanviRaControlType())
			{
				ControlInfoNode cin = this.GetChildByType<ControlInfoNode>();
				
				if(cin != null && cin.EnableAddItem)
				{
					WebFormNode webFormNode = this.Parent as WebFormNode;


					var sb = new StringBuilder();
					sb.AppendCreateModalItemCode((ITargetEditorReferencer)webFormNode.GetTokenValue("ModalWindowOrigin"), (this.Parent as WebPanelNode).FallbackParentReference, webFormNode.GetNodeReference("ModalWindow"), webFormNode.GetNodeReference("ModalWebComponent"), this.GetSourceConnectedTo(), 
						cin.AddItemObject.Name);

					return sb.ToString();
				}
			}          
			
			return null;
		}

		/// <summary>
		/// Writes the code that runs after the modal is confirmed, using the modal tokens and
		/// references from the parent form. The method name of the set-values subroutine is passed
		/// in so the generated code can call it. Needs a ControlInfoNode child, since its
		/// LanviRaType is read without a null check.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendModalConfirmedCode(StringBuilder sb)
		{
			WebFormNode webFormNode = this.Parent as WebFormNode;
			ControlInfoNode cin = this.GetChildByType<ControlInfoNode>();

			sb.AppendSelectorAfterConfirmedCode(cin.LanviRaType, false, webFormNode.GetTokenValue("ModalEventProgramName"), 
				webFormNode.GetTokenValue("ModalEventReturnValues"), 
				webFormNode.GetTokenValue("ModalWindowOrigin"), this.GetSourceConnectedTo(), 
				this.GetMethodName("LanviRaDynamicComboSetValues"), webFormNode.GetNodeReference("ModalWindow"), 
				webFormNode.GetNodeReference("ModalWebComponent"), ValueExpression, null, this.GetControlName("Variable"), (this.Parent as WebPanelNode).FallbackParentReference);
		}

		/// <summary>
		/// Writes the code for a cancelled modal, using the same modal program name, origin, source
		/// connection and window and component references as the confirmed path.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendModalCancelledCode(StringBuilder sb)
		{
			WebFormNode webFormNode = this.Parent as WebFormNode;
			ControlInfoNode cin = this.GetChildByType<ControlInfoNode>();

			sb.AppendSelectorAfterConfirmedCodeCancelled(webFormNode.GetTokenValue("ModalEventProgramName"), 
				webFormNode.GetTokenValue("ModalWindowOrigin"), this.GetSourceConnectedTo(), 
				webFormNode.GetNodeReference("ModalWindow"), 
				webFormNode.GetNodeReference("ModalWebComponent"), (this.Parent as WebPanelNode).FallbackParentReference);
		}
	}
	#endregion

}
