/*
 * Part of a designer node for layout content that admits only layout variable children, supplies
 * the form variables it needs and answers property-grid questions. Dynamic variables come from two
 * sources: an SDT-typed variable when BasedOnSDT is set, then copies of the auxiliary variables of
 * the layout definition named by DynamicLayout. Separate methods give the default internal name,
 * decide which properties are visible from the navigation-title and level flags, and allow
 * deleting only certain variable children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Attributes;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Artech.Genexus.Common.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Actions;
using Artech.GXplorer.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.Common.Commands;
using Artech.Common.Localization;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Control, ControlVisibilityType_Enum.NotVisible, "{InternalName}_InvisibleControlsSection", true)]

	[VariableDef("SDTVariable", VariableVisibilityType_Enum.NotVisible, "{InternalName}_SDT", true)]
	partial class LayoutContentNode : BaseDesignerNode, IGetCommands,
	IDynamicMethodsGenerator,
	IMethodsGenerator,
	IVariablesGenerator,
	IDynamicVariablesGenerator,
	INodeIsVisibleProperty,
	IAbstractWebFormGenerator,
	ILayoutContent,
	ICanDeleteChildNode,
	INodeGetDefaultValue,
	IContentPageProperties
	{

		/// <summary>
		/// Only LayoutVariableNode is yielded, so it is the single child type this node declares.
		/// </summary>
		public override IEnumerable<Type> ChildTypes
		{
			get
			{
				yield return typeof(LayoutVariableNode);
			}
		}
        public virtual IEnumerable<FormVariable> GetDynamicVariables(VariablesPart varPart)
        {

			LayoutContentNode layoutContent = this;
			if (layoutContent.BasedOnSDT != null)
			{
				// The new variable takes its custom type from the SDT resolved through the
				// designer model and is bound to the SDTVariable definition on the class, whose
				// name pattern is {InternalName}_SDT.
				var newVariable = new Variable(varPart);
				var sdt = layoutContent.BasedOnSDT.GetKBObject(layoutContent.FormDesignerPart.Model) as SDT;
				newVariable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT));
				yield return new FormVariable(newVariable, "SDTVariable");
			}

			// DynamicLayout must resolve to an object whose FormDesignerPart root is a
			// LayoutDefinitionRootNode; otherwise the direct cast throws InvalidCastException.
			LayoutDefinitionRootNode layout = (LayoutDefinitionRootNode)layoutContent.DynamicLayout.GetKBObject(layoutContent.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
			foreach (Variable
						v
						in
						layout.GetAuxiliarVariables())
			{
				// Each auxiliary variable is cloned into varPart and keeps its own name as the
				// definition key.
				yield return new FormVariable(v.Clone(varPart), v.Name);
			}
		}

        /// <summary>
        /// Returns FullClassName for InternalName and null for any other name; for example,
        /// "Caption" gives null.
        /// </summary>
        public virtual string GetDefaultValue(string nodeName)
        {
			bool flag = nodeName == "InternalName";
			string result;
			if (flag)
			{
				result = this.FullClassName;
			}
			else
			{
				result = null;
			}
			return result;
		}

        /// <summary>
        /// Navigation-title properties appear only when AllowEnableNavTitle is set, and NavTitle,
        /// NavTitle2 and NavTitle2Visible also require EnableNavTitle.
        /// </summary>
        bool INodeIsVisibleProperty.IsVisible(string propertyName)
        {
			LayoutContentNode layoutContent = this;
			if (string.Equals(propertyName, "EnableNavTitle"))
			{
				return layoutContent.AllowEnableNavTitle;
			}
			if (string.Equals(propertyName, "NavTitle"))
			{
				return layoutContent.AllowEnableNavTitle && layoutContent.EnableNavTitle;
			}
			bool result;
			if (!string.Equals(propertyName, "NavTitle2"))
			{
				if (string.Equals(propertyName, "NavTitle2Visible"))
				{
					result = (layoutContent.AllowEnableNavTitle && layoutContent.EnableNavTitle);
				}
				else
				{
					// ResponsiveClasses shows on levels 2 to 4 and ConflictsLinks follows
					// IgnoreConflictsLinks. Vertical_Alignment and any name not checked here are
					// hidden.
					bool flag = string.Equals(propertyName, "ResponsiveClasses");
					if (flag)
					{
						result = (layoutContent.IsLevel2 || layoutContent.IsLevel3 || layoutContent.IsLevel4);
					}
					else
					{
						bool flag2 = string.Equals(propertyName, "Vertical_Alignment");
						if (flag2)
						{
							result = false;
						}
						else
						{
							if (string.Equals(propertyName, "ConflictsLinks"))
							{
								result = layoutContent.IgnoreConflictsLinks;
							}
							else
							{
								result = false;
							}
						}
					}
				}
			}
			else
			{
				result = (layoutContent.AllowEnableNavTitle && layoutContent.EnableNavTitle);
			}
			return result;
		}
		public virtual bool CanDeleteChild(BaseDesignerNode child)
		{
			// Children that are not layout variables can never be deleted.
			bool flag = !(child is LayoutVariableNode);
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				LayoutVariableNode lv = child as LayoutVariableNode;
				string[] slotsInWebForm = lv.Attribute.GetPropertyValue(LayoutHelper.AvailableSlotsInWebForm) as string[];
				// A variable child can be deleted when it has no slot name or its slot is missing
				// from the attribute's AvailableSlotsInWebForm list. For example, slot "Header"
				// with the list ["Header"] gives false, so the child stays.
				result = (string.IsNullOrEmpty(lv.LayoutSlotName) || !slotsInWebForm.Contains(lv.LayoutSlotName));
			}
			return result;
		}
    }
}
