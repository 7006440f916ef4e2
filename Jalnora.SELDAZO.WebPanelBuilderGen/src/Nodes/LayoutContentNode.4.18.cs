/*
 * Supplies the formal variables a layout content node adds to its object, and reports empty
 * inherited panel and transaction names. GetDynamicVariables is an iterator, so none of its code
 * runs until the caller enumerates it. It first yields a variable typed by the node's SDT, when
 * one is set, and then a copy of each auxiliary variable declared by the root of the linked
 * dynamic layout.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Collections;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Editors.PropertiesGrid.Editors;
using Jalnora.SELDAZO.ObjectDesigner.Editors.PropertiesGrid.TypeConverters;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts;
using Artech.Common.Menus;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Events;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.UI;
using Jalnora.SELDAZO.ObjectDesigner.Editors.PropertiesGrid.Dialogs;
using Jalnora.SELDAZO.ObjectDesigner.Editors.PropertiesGrid;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Types.Picture;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Parts.WWP;
using System.ComponentModel.Design.Serialization;
using Jalnora.SELDAZO.ObjectDesigner.Editors.Common.ComboBox;
using Artech.Architecture.Common.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{	
	[NodeDefinition("LayoutContent",
					false,
					"LanviRa.Resources.Icons, LayoutContent",
					typeof(LanviRa.Resources.Icons),
					InternalNameVisible = false,
					ManagesChildrenSet = true,
					CaptionProperties = "DynamicLayout"
					)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Footer, ControlVisibilityType_Enum.Normal, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.GlobalAndMethod, "{InternalName}_SDT", true)]
	partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{	
		/// <summary>
		/// Same name as the VariableDef attribute on the class, so the SDT variable yielded below
		/// carries the declared variable's name.
		/// </summary>
		private const string SDT_NAME = "SDTVariable";

		public String InheritedDVP
		{
			get
			{
				return "";
			}
		}

		public String InheritedTRN
		{
			get
			{
				return "";
			}
		}
		
		/// <summary>
		/// Devuelve una collecion con todas las variables definidas en el Layout y las retorna como variables formales del objeto
		/// </summary>
		/// <returns>
		///     Retorna una coleccion de FormVariable del objeto
		/// </returns>
		public IEnumerable<FormVariable> GetDynamicVariables(VariablesPart varPart)
		{
			// The SDT variable exists only when the node is based on an SDT, and it is then
			// yielded ahead of the layout variables.
			if (BasedOnSDT != null)
			{
				// The as cast gives null when the referenced object is not an SDT.
				SDT sdt = BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
				Variable v = new Variable(varPart);
				v.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.NULL));
				yield return new FormVariable(v, SDT_NAME);
			}

			// DynamicLayout must be set and its designer root must be a LayoutDefinitionRootNode,
			// or this line throws. Because execution is deferred, that happens during enumeration,
			// after any SDT variable has already been yielded.
			LayoutDefinitionRootNode layout = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
			// Each copy is cloned against the target variables part and keeps the layout
			// variable's own name.
			foreach (Variable layoutVar in layout.GetAuxiliarVariables())
				yield return new FormVariable((Variable)layoutVar.Clone(varPart), layoutVar.Name);
		}
	}
}
