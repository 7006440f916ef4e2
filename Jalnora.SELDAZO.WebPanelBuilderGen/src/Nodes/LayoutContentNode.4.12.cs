using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms.Design;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Language.Specification;
using Jalnora.Architecture.UI.Framework.Designer;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridTemplateNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Designers.LayoutDesigners;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Models;

using LayoutContentProperty = Jalnora.SELDAZO.WebPanelBuilderGen.Properties.LayoutContentProperty;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Layout content definition
	/// </summary>
	[NodeDefinition("LayoutContent", CaptionProperties = "DynamicLayout", ManagesChildrenSet = true,
		InternalNameVisible = false, Image = typeof (LanviRa.Resources.Icons), ImageMember = "LayoutContent")]
	[ControlDef("InvisibleControlsSection", ControlType.TABLE_CONTROL, Visibility = ControlVisibilityType.PROTECTED,
		InternalName = "{InternalName}_InvisibleControlsSection")]
	[VariableDef("SDTVariable", Visibility = VariableVisibilityType.PROTECTED, InternalName = "{InternalName}_SDT")]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, INodeIsVisibleProperty,
		IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		#region IGetCommands members

		/// <summary>
		/// The command depends on the parent: under a BaseGridNode only CommandOpenLayout is
		/// offered, anywhere else only CommandChangeLayout.
		/// </summary>
		IEnumerable<IBaseDesignerNodeCommand> IGetCommands.GetCommands()
		{
			if (Parent is BaseGridNode)
			{
				yield return new CommandOpenLayout();
			}
			else
			{
				yield return new CommandChangeLayout();
			}
		}

		#endregion

		#region IDynamicMethodsGenerator Members

		/// <summary>
		/// LayoutVariableNode is the only type reported here.
		/// </summary>
		IEnumerable<Type> IDynamicMethodsGenerator.GetNewGeneratorTypes()
		{
			yield return typeof (LayoutVariableNode);
		}

		#endregion

		#region IVariablesGenerator Members

		Collection<FormVariable> IVariablesGenerator.GetVariables()
		{
			Collection<FormVariable> variables = new Collection<FormVariable>();
			LayoutDefinition layoutDefinition = GetLayoutDefinition();

			if (layoutDefinition != null)
			{
				// A child variable node matches a definition entry when the child's LayoutSlotName
				// equals the entry's InternalName, not its slot name.
				foreach (LayoutDefinitionVariableNode varDefinition in layoutDefinition.GetNodes<LayoutDefinitionVariableNode>()
					.Where(v => v.LayoutSlotName == LayoutSlotName))
				{
					LayoutVariableNode var =
						Nodes.OfType<LayoutVariableNode>().FirstOrDefault(v => v.LayoutSlotName == varDefinition.InternalName);
					FormVariable fVar;
					// Both branches add the same settings except the default value, which comes
					// from the child node's default expression property here and from the
					// definition's DefaultValue in the else branch.
					if (var != null)
					{
						// Variable from layout.
						fVar =
							GeneratedVariableBuilder.Instance.BuildGeneratedVariable("RichVariable", variables, var)
								.AddSetting(RichVariableBuilder.SHOW_CAPTION_PROPERTY, varDefinition.ShowCaption.ToString())
								.AddSetting(RichVariableBuilder.CAPTION_PROPERTY, varDefinition.Caption)
								.AddSetting(RichVariableBuilder.CSS_CLASS_PROPERTY, varDefinition.CSSClass)
								.AddSetting(RichVariableBuilder.DEFAULT_VALUE_PROPERTY, var.GetPropertyValueStr(Engine.DEFAULT_EXPR_PROPERTY))
								.AddSetting(RichVariableBuilder.SHOW_VALIDATION_PROPERTY, varDefinition.ShowValidation.ToString());
					}
					else
					{
						// Variable from dbtable node.
						AbstractAttribute att = this.Form.Nodes.OfType<AbstractAttribute>()
							.FirstOrDefault(at => at.BasedOn != null && at.BasedOn.ObjKey.Equals(new EntityKey(varDefinition.InternalName)));
						// att is null when no form attribute is BasedOn an entity whose key equals
						// the definition's InternalName, and it is passed on as null in that case.
						fVar = GeneratedVariableBuilder.Instance.BuildGeneratedVariable("RichVariable", variables,
								new LayoutVariableConfig(this, att, varDefinition))
							.AddSetting(RichVariableBuilder.SHOW_CAPTION_PROPERTY, varDefinition.ShowCaption.ToString())
							.AddSetting(RichVariableBuilder.CAPTION_PROPERTY, varDefinition.Caption)
							.AddSetting(RichVariableBuilder.CSS_CLASS_PROPERTY, varDefinition.CSSClass)
							.AddSetting(RichVariableBuilder.DEFAULT_VALUE_PROPERTY, varDefinition.DefaultValue)
							.AddSetting(RichVariableBuilder.SHOW_VALIDATION_PROPERTY, varDefinition.ShowValidation.ToString());
					}
					// The definition entry's GUID string is given as the global id, so each
					// generated variable is linked to the layout entry it came from.
					AddVariableWithGlobalIdAssigned(variables, fVar, varDefinition.GUID.ToString());
				}
			}
			else
			{
				// With no layout definition there is nothing to pair against, so existing child
				// variables are added without any rich-variable settings.
				foreach (LayoutVariableNode layoutVariable in Nodes.OfType<LayoutVariableNode>())
				{
					variables.Add(layoutVariable);
				}
			}
			return variables;
		}

		void IVariablesGenerator.SetBuilders(BuilderDictionary builders)
		{
			// Registers a VariableBRulesBuilder for this node with the main business component
			// builders.
			builders.MainBusinessComponent.Add(new VariableBRulesBuilder(this));
		}

		#endregion

		/// <summary>
		/// Lists every action defined for this slot, whether or not a child node uses it; the used
		/// subset comes from GetUsedActions.
		/// </summary>
		public IEnumerable<ActionDefinition> GetActionDefinitions()
		{
			LayoutDefinition layoutDefinition = GetLayoutDefinition();
			if (layoutDefinition != null)
			{
				return
					layoutDefinition.GetNodes<LayoutDefinitionActionNode>()
						.Where(v => v.LayoutSlotName == LayoutSlotName)
						.Cast<ActionDefinition>();
			}
			return Enumerable.Empty<ActionDefinition>();
		}

		public IEnumerable<AbstractAttribute> GetAutoGeneratedAttributes()
		{
			LayoutDefinition layoutDefinition = GetLayoutDefinition();
			// generatedAttKeys stays null when there is no definition, and the filter below then
			// rejects every attribute, so the result is empty.
			HashSet<EntityKey> generatedAttKeys = null;
			if (layoutDefinition != null)
			{
				IEnumerable<LayoutDefinitionVariableNode> varDefinitions = layoutDefinition.GetNodes<LayoutDefinitionVariableNode>();
				IEnumerable<LayoutDefinitionTextblockNode> textDefinitions = layoutDefinition.GetNodes<LayoutDefinitionTextblockNode>();
				generatedAttKeys = new HashSet<EntityKey>(
					varDefinitions.Where(v => v.LayoutSlotName == LayoutSlotName).Select(v => new EntityKey(v.InternalName))
						.Concat(
							textDefinitions.Where(v => v.LayoutSlotName == LayoutSlotName).Select(v => new EntityKey(v.InternalName))));
			}

			// Keys of the entries already placed as children, taken from the InternalName of child
			// variable and text block nodes.
			HashSet<EntityKey> usedAttsKeys = new HashSet<EntityKey>(
				Nodes.OfType<LayoutVariableNode>().Select(v => new EntityKey(v.InternalName))
					.Concat(
						Nodes.OfType<TextBlockNode>()
							.Select(v => new EntityKey(v.InternalName))));
			// For example, if the slot defines variables A and B, a child LayoutVariableNode is
			// named A, and form attributes are based on A and B, only the attribute based on B is
			// returned. The key sets are built now, but Form.Nodes is read only when the result is
			// enumerated.
			return
				this.Form.Nodes.OfType<AbstractAttribute>()
					.Where(
						at =>
							at.BasedOn != null && generatedAttKeys != null && generatedAttKeys.Contains(at.BasedOn.ObjKey) &&
							!usedAttsKeys.Contains(at.BasedOn.ObjKey));
		}

		public IEnumerable<ActionDefinition> GetUsedActions()
		{
			LayoutDefinition layoutDefinition = GetLayoutDefinition();
			if (layoutDefinition != null)
			{
				// An action counts as used when some child TextBlockNode has a LayoutSlotName
				// equal to the action's InternalName.
				return
					layoutDefinition.GetNodes<LayoutDefinitionActionNode>()
						.Where(v => v.LayoutSlotName == LayoutSlotName)
						.Where(actionDefinition=>Nodes.OfType<TextBlockNode>().Any(layoutNode=>layoutNode.LayoutSlotName == actionDefinition.InternalName)).Cast<ActionDefinition>();
			}
			return Enumerable.Empty<ActionDefinition>();
		}

		public void ChildDeleted(BaseType child)
		{
			LayoutDefinition layoutDefinition = GetLayoutDefinition();
			if (layoutDefinition != null)
			{
				// Runs only when a layout definition is found, passing the generator names of the
				// form and of the definition to ClearAttRel.
				ClearBasedOnPropertyHelper.ClearAttRel(Form.InternalNameForGenerator, this.GetLayoutDefinition().InternalNameForGenerator);
			}
		}
	}
}
