/*
 * Supplies the designer and the generator with what a layout content node contributes: commands,
 * visibility, variables and methods. The dynamic-slot features depend on an invisible controls
 * section, the first descendant control that is an external object. When it exists,
 * DynamicVariables, DynamicMethods and Methods all produce output; otherwise they return empty
 * lists. DynamicVariables and DynamicMethods both read the slot list from the parameters of a
 * GetSQLSlotsInWebForm call. GetVariables reads the layout definition through DynamicLayout.
 */
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;
using Artech.Genexus.Common.CustomTypes;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[CustomCreationProcess(typeof(LayoutContentNodeCreationProcess))]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.OnlyParts, "{InternalName}_SDT", true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Control, ControlVisibilityType_Enum.OnlyParts, "{InternalName}_InvisibleControlsSection", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Open layout is offered first, and only when the parent is a BaseGridNode; change layout
		/// is always offered.
		/// </summary>
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Commands.IBaseDesignerNodeCommand> Commands
		{
			get
			{
				if (Parent is BaseGridNode)
				{
					yield return new CommandOpenLayout();
				}
				yield return new CommandChangeLayout();
			}
		}

		/// <summary>
		/// GetVariables loads this object's FormDesignerPart and reads its root as a
		/// LayoutDefinitionRootNode, so it needs a value here.
		/// </summary>
		virtual public KBObjectReference DynamicLayout { get; set; }

		/// <summary>
		/// The node is hidden only when it sits directly under a WebPanelNode.
		/// </summary>
		bool INodeIsVisibleProperty.IsVisible
		{
			get
			{
				if (Parent is WebPanelNode)
					return false;
				else
					return true;
			}
		}

		/// <summary>
		/// A null result means there are no dynamic slots, which leaves the three generator members
		/// below empty.
		/// </summary>
		public ControlNode GetInvisibleControlsSection()
		{
			return Iterator.Nodes<ControlNode>(this).FirstOrDefault(control => control.IsExternalObject);
		}

		/// <summary>
		/// Takes the first ControlNode child, then its first SolvingMethodNode, then the call named
		/// GetSQLSlotsInWebForm, and returns each parameter value as a string. None of these
		/// lookups is null-checked, so each must exist.
		/// </summary>
		string[] GetSlotsInWebForm()
		{
			string functionName = "GetSQLSlotsInWebForm";
			SolvingMethodNode method = this.GetFirstChild<ControlNode>().GetFirstChild<SolvingMethodNode>();
			return method.GetFirstChild<ValueCallHelperNode>(node => ((ValueCallHelperNode)node).Name == functionName).Signature.Parameters.Select(param => param.Value.ToString()).ToArray();
		}

		/// <summary>
		/// LayoutVariableNode is the one node type listed here.
		/// </summary>
		IEnumerable<Type> IVariablesGenerator.NodeTypesWithOwnVariablesGeneration
		{
			get
			{
				yield return typeof(LayoutVariableNode);
			}
		}

		/// <summary>
		/// This always returns null, so Methods builds its AUX_CURRENT_WEB_PANEL parameter from an
		/// empty reference.
		/// </summary>
		Jalnora.Architecture.Common.Objects.KBObjectReference I_BasedOnSDT
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// When _node has BasedOnSDT, the SDT is loaded from the model and its SDTType text is
		/// returned for the default language. Without BasedOnSDT the result is null, and assigning
		/// a value always throws.
		/// </summary>
		string ILayoutContent.LayoutSlotContentName
		{
			get
			{
				if (_node.BasedOnSDT != null)
				{
					Jalnora.Genexus.Common.Objects.SDT sdt = _node.BasedOnSDT.GetKBObject(_node.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
					return (Util.Attribute.CreateFromObject(sdt, Jalnora.Genexus.Common.eDBType.CHARACTER).SDTType(SupportedLanguage.Default));
				}
				else
				{
					return null;
				}
			}
			set { throw new NotSupportedException(); }
		}

		/// <summary>
		/// This is a lazy iterator: the SDT variable comes first when BasedOnSDT is set, then the
		/// layout's auxiliary variables. DynamicLayout is only read once enumeration gets past the
		/// SDT variable.
		/// </summary>
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
		{
			if (BasedOnSDT != null)
			{
				// Create a new variable based on the original variable part
				Variable sdtVariable = new Variable(varPart);
				Jalnora.Genexus.Common.Objects.SDT layoutSDT = BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
				sdtVariable.SetPropertyValue("ATTCUSTOMTYPE", Jalnora.Genexus.Common.CustomTypes.AttCustomType.CreateFromObject(layoutSDT, Jalnora.Genexus.Common.eDBType.GX_SDT));
				// Tell the generator to solve the variable type
				yield return new FormVariable(sdtVariable, "SDTVariable");
			}
			// A null DynamicLayout throws here, and so does a root element that is not a
			// LayoutDefinitionRootNode.
			LayoutDefinitionRootNode layoutDefinition = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
			foreach (Variable v in layoutDefinition.GetAuxiliarVariables())
			{
				// Each auxiliary variable is cloned into varPart and keeps its original name as
				// the key.
				yield return new FormVariable((Variable)v.Clone(varPart), v.Name);
			}
		}
		/// <summary>
		/// A layout variable gets a variable when its slot name is empty or missing from the web
		/// form slots. For example, slots {"A","B"} and slot names "A", "" and "C" produce
		/// variables for "" and "C" only.
		/// </summary>
		IEnumerable<FormVariable> IDynamicVariablesGenerator.DynamicVariables
		{
			get
			{
				bool areDynamicSlots;
				List<FormVariable> dynamicSlotsVariablesList = new List<FormVariable>();
				if ((areDynamicSlots = this.GetInvisibleControlsSection() != null) == true)
				{
					string[] slotsInWebForm = GetSlotsInWebForm();

					foreach (LayoutVariableNode lv in Iterator.Nodes<LayoutVariableNode>(this).Where(lv => string.IsNullOrEmpty(lv.LayoutSlotName) || !slotsInWebForm.Contains(lv.LayoutSlotName)))
					{
						// When Attribute is missing, the variable is not passed by reference and
						// attrDef is null.
						bool isPassedByReference = ((LayoutVariableNode)lv)?.Attribute?.Portability.PassingStyle == Jalnora.Genexus.Common.Portability.eStyleType.Reference;
						string attrDef = ((LayoutVariableNode)lv).Attribute?.GetName(FormDesignerPart.Model);
						// The attribute name is used for both name arguments.
						VariableDefAttribute attr = new VariableDefAttribute(attrDef, VariableVisibilityType_Enum.Always, attrDef, isPassedByReference);
						string name = ((IGeneratorKeywordsProvider)lv).InternalName;
						string type = VariableDefAttribute.GetDefaultType(lv);
						Variable var = TypeHelper.CreateVariable(ref name, type);
						FormVariable fv = new FormVariable(var, attr);
						dynamicSlotsVariablesList.Add(fv);
					}
				}
				return dynamicSlotsVariablesList;
			}
		}
		/// <summary>
		/// Every DefinitionMethodNode named MainLoadInsteadPanel inside the invisible section is
		/// found recursively. Its children configuration is cloned, and the callback rewires the
		/// cloned call nodes.
		/// </summary>
		public IEnumerable<IDesignerMethod> DynamicMethods
		{
			get
			{
				string methodName = "MainLoadInsteadPanel";
				bool areDynamicSlots;
				var dynamicPanelsMethods = new List<IDesignerMethod>();
				if ((areDynamicSlots = this.GetInvisibleControlsSection() != null) == true)
				{
					foreach (DefinitionMethodNode modelMethodNode in Iterator.ChildrenRecursive<DefinitionMethodNode>(this.GetInvisibleControlsSection()))
					{
						if (modelMethodNode.Name == methodName)
						{
							// The slot list is read again for each matching method.
							string[] slotsInWebForm = GetSlotsInWebForm();
							dynamicPanelsMethods.AddRange(((DefinitionMethodNode)modelMethodNode).CloneChildrenConfiguration((node) =>
							{
								if (node is CallHelperNode)
								{
									CallHelperNode cn = (CallHelperNode)node;
									foreach (var referencedWebPanel in cn.GetReferencedModelNodes<LayoutVariableNode>(cn.GetMainModel(), null))
									{
										// Unlike DynamicVariables, this compares the layout
										// variable's InternalName, not its slot name. A reference
										// is rewired only when that name is a slot and the slot
										// name is non-empty.
										if (slotsInWebForm.Contains(((IGeneratorKeywordsProvider)referencedWebPanel).InternalName))
										{
											if (!string.IsNullOrEmpty((referencedWebPanel.LayoutSlotName)))
											{
												// Both object references are pointed at
												// _node.Object, and both part references at
												// _node.PartReference.
												cn.ReplaceModelNodeReference(referencedWebPanel.Object, _node.Object);
												cn.ReplaceModelNodeReference(referencedWebPanel.PartReference, _node.PartReference);
												cn.ReplaceModelNodeReference(referencedWebPanel.PartialKeyPartReference, _node.PartReference);
												cn.ReplaceModelNodeReference(referencedWebPanel.PartialKeyObjectReference, _node.Object);
											}
										}
									}
								}
							}));
						}
					}
				}
				return dynamicPanelsMethods;
			}
		}

		/// <summary>
		/// This yields two entries, both named LoadDataInit, in a fixed order: first a definition
		/// carrying the output parameter, then the dynamic panel implementation.
		/// </summary>
		IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.BaseMethod> IAbstractWebFormGenerator.Methods
		{
			get
			{
                var dynamicPanelsLoadDataInitMembers = new List<Jalnora.SELDAZO.ObjectDesigner.Generator.BaseMethod>();
				bool areDynamicSlots;
				if ((areDynamicSlots = this.GetInvisibleControlsSection() != null) == true)
				{
					string methodName = "LoadDataInit";
                    var currentPanelMethodNode = new DefinitionMethodNode(_node);
                    currentPanelMethodNode.Name = methodName;
                    currentPanelMethodNode.Signature = new Signature();
                    var sigParam = new SignatureParameter();
                    sigParam.Name = "AUX_CURRENT_WEB_PANEL";
                    sigParam.Value = I_BasedOnSDT != null ? Jalnora.Architecture.Common.Objects.KBObjectReference.FromObject(I_BasedOnSDT.GetKBObject(FormDesignerPart.Model)) : new Jalnora.Architecture.Common.Objects.KBObjectReference();
                    sigParam.IsOutputParameter = true;
                    // PartType is cleared on whichever reference was chosen above.
                    sigParam.Value.PartType = Guid.Empty;
                    currentPanelMethodNode.Signature.Parameters.Add(sigParam);

                    dynamicPanelsLoadDataInitMembers.Add(currentPanelMethodNode);

                    var loadDataDynamicSlot = new DynamicPanelLoadDataInitNode(this);
                    loadDataDynamicSlot.Name = methodName;

                    dynamicPanelsLoadDataInitMembers.Add(loadDataDynamicSlot);
				}
                 
				return dynamicPanelsLoadDataInitMembers;
			}
		}

		/// <summary>
		/// Only a LayoutVariableNode can be refused, and only when its Attribute or the attribute's
		/// name is null. Every other node may be deleted and gets a null reason.
		/// </summary>
		bool ICanDeleteChildNode.CanDeleteChild(BaseDesignerNode parentNode, BaseDesignerNode node, out string reason)
		{
			reason = null;
			if (node is LayoutVariableNode)
			{
				string slot = ((LayoutVariableNode)node)?.Attribute?.Name;
				if (slot == null)
				{
					reason = StringResources.Keyword_BaseAttribute + " not defined.";
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Every child type gets a null default, and the call always reports success.
		/// </summary>
		bool INodeGetDefaultValue.GetDefaultValue(string childNodeType, IChildNodeCreationArguments creationArguments, out string defaultValue)
		{
			defaultValue = null;
			return true;
		}
	}
}
