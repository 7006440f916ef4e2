/*
 * Supplies what a layout content node needs in order to be printed, defaulted and edited. It
 * yields form variables: one typed by the SDT the node is based on, plus copies of the auxiliary
 * variables from its dynamic layout's root node. It answers default-value requests for the parent
 * layout type from the layout's data blocks. It decides whether a child may be deleted by choosing
 * the controls to convert and passing the first of them to the HTML layout check. The placeholder
 * helpers walk descendants for record-prefixed attribute names and for variables whose slot is not
 * in the web form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Properties;
using Artech.Common.ExtensionMethods;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Events;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Section, ControlVisibilityType_Enum.NoVisibleDependency, "{InternalName}_InvisibleControlsSection", true)]//Lo pongo como no visible para que se imprima sola
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.NoDependency, "{InternalName}_SDT", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		#region IDynamicVariablesGenerator Members
		/// <summary>
		/// Devuelve la lista de variables necesarias para imprimir el control: la variable del SDT en que se basa
		/// y las variables auxiliares del layout dinámico.
		/// </summary>
		/// <param name="varPart"></param>
		/// <returns></returns>
		public IEnumerable<FormVariable> GetDynamicVariables(VariablesPart varPart)
		{
			// The SDT variable is only produced when the node is based on an SDT; its name matches
			// the variable declared on the class attribute.
			if (this.BasedOnSDT != null)
			{
				Variable variable = new Variable(varPart);

				SDT sdt = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
				variable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, Jalnora.Genexus.Common.eDBType.GX_SDT));
				yield return new FormVariable(variable, "SDTVariable");
			}

			// The cast assumes the dynamic layout's designer root is a LayoutDefinitionRootNode;
			// each auxiliary variable is cloned into varPart under its own name.
			LayoutDefinitionRootNode layout = (LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
			foreach (Variable var in layout.GetAuxiliarVariables())
			{
				yield return new FormVariable(var.Clone(varPart), var.Name);
			}
		}
		#endregion
		#region SetParentDefaults
		const string ConstDefautParentLayout = "DefaultLayoutType";

		/// <summary>
		/// Método que proporciona el valor por defecto de un nodo
		/// </summary>
		/// <param name="key">Nombre del campo</param>
		/// <returns>Valor por defecto del nodo</returns>
		public IComparable GetDefaultValue(string key)
		{
			// This only applies to the parent layout key and a root-node parent; the first data
			// block decides the value.
			if (key == ConstDefautParentLayout && Parent is LayoutDefinitionRootNode)
			{
				DataBlockCollection collection = GetLayoutParts();
				foreach (DataBlock datablock in collection)
				{
					return datablock.DefaultLayout.Value;
				}
			}
			// Any other key, or an empty block collection, returns the key string itself as the
			// value.
			return key;
		}
		#endregion
		#region CanDeleteChildNode
		/// <summary>
		/// Returns four flags: [0], [1] and [2] mark a variable whose lower-cased attribute name
		/// starts with recordStartsWith, recordFooter or recordHeader; [3] marks a variable with no
		/// slot or a slot missing from slotsInWebForm. Flags only ever move from false to true.
		/// </summary>
		bool[] checkPlaceHoldersForChildRepeat(ContentControl[] childs, IEnumerable<string> slotsInWebForm)
		{
			bool[] placeHolders = { false, false, false, false };
			foreach (ContentControl child in childs)
			{
				foreach (ContentControl grandChild in child.getAllDescendants())
				{
					if (grandChild is LayoutVariableNode)
					{
						LayoutVariableNode lv = (grandChild as LayoutVariableNode);
						// With no attribute the name is null, which skips the prefix tests but
						// still runs the slot test.
						string name = lv.Attribute == null ? null : lv.Attribute.GetName((this as BaseDesignerNode).FormDesignerPart.Model);
						if (name != null)
						{
							if (name.ToLower().StartsWith(recordStartsWith))
							{
								placeHolders[0] |= true;
							}
							if (name.ToLower().StartsWith(recordFooter))
							{
								placeHolders[1] |= true;
							}
							if (name.ToLower().StartsWith(recordHeader))
							{
								placeHolders[2] |= true;
							}
						}
						if (String.IsNullOrEmpty(lv.LayoutSlotName) || !slotsInWebForm.Contains(lv.LayoutSlotName))
						{
							placeHolders[3] = true;
						}
					}
				}
			}
			return placeHolders;
		}

		/// <summary>
		/// Returns three flags: [0] and [1] come from repeat children's record-start and footer
		/// names, and [2] marks any unplaced variable, either direct or inside a repeat.
		/// </summary>
		bool[] checkPlaceHolders(ContentControl[] childs, IEnumerable<string> slotsInWebForm)
		{
			bool[] placeHolders = { false, false, false };
			foreach (ContentControl child in childs)
			{
				foreach (ContentControl grandChild in child.getAllDescendants())
				{
					if (grandChild is LayoutVariableNode)
					{
						LayoutVariableNode lv = (grandChild as LayoutVariableNode);
						if (String.IsNullOrEmpty(lv.LayoutSlotName) || !slotsInWebForm.Contains(lv.LayoutSlotName))
						{
							placeHolders[2] = true;
						}
					}
					else
					{
						// Only control instances with a repeat definition are examined, and the
						// four-flag check runs on their direct children.
						LayoutControlInstanceNode li = grandChild as LayoutControlInstanceNode;
						if (li != null && li.RepeatDefinition != null)
						{
							bool[] hasPlaceHolders = checkPlaceHoldersForChildRepeat(grandChild.Childs, slotsInWebForm);
							{
								placeHolders[0] |= hasPlaceHolders[0];
								placeHolders[1] |= hasPlaceHolders[1];
								// The child's slot flag at index 3 maps to index 2 here.
								placeHolders[2] |= hasPlaceHolders[3];
							}
						}
					}
				}
			}
			return placeHolders;
		}

		/// <summary>
		/// Método que comprueba que tipos de controles tiene que mesclar el layout
		/// </summary>
		/// <returns></returns>
		public ContentControl[] GetControlsChildToConvert()
		{
			// Only the first child counts. For a repeat instance with three children, those three
			// are returned; for a plain instance or variable, a one-element array; otherwise an
			// empty one.
			if (Childs.Count > 0)
			{
				LayoutControlInstanceNode li = Childs[0] as LayoutControlInstanceNode;
				if (li != null && li.RepeatDefinition != null && li.Childs.Count > 0)
				{
					return li.Childs.ToArray();
				}
				if (Childs[0] is LayoutControlInstanceNode ||
					Childs[0] is LayoutVariableNode)
				{
					return new ContentControl[1] { Childs[0] };
				}
			}
			return new ContentControl[0];
		}
		#endregion

		/// <summary>
		/// With nothing to convert, deletion is allowed with an empty message; otherwise the HTML
		/// layout check decides and sets the message.
		/// </summary>
		public bool CanDeleteChildNode(Node childNode, out string message)
		{
			ContentControl[] childs = GetControlsChildToConvert();
			if (childs.Length > 0)
			{
				return CanDeleteHTMLLayout.CanDeleteHTMLLayout.checkCanDeleteHTMLLayout(childs[0], childNode, out message);
			}
			message = "";
			return true;
		}

	}
}
