/*
 * Represents an action in a dynamic layout and renders it either as a button control or as a BLOB
 * variable, depending on Type. The form generators, GetVariables and the XPath search properties
 * all switch on the same Type split, so an action's declared variable, its rendered element and
 * the expression used to locate it stay consistent. AppendUnusedControlsAbtractLayoutContent uses
 * those expressions to check the existing abstract layout and HTML forms, and appends the action
 * in its own table cell only when it is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Helpers;
using System.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	/// <summary>
	/// The "Action" id declared here is the id the methods pass to GetControlNameFromId,
	/// GetVariableNameFromId and FormVariable.
	/// </summary>
	[ControlDef("Action", ControlType_Enum.Action, ControlVisibilityType_Enum.Visible, "Action_{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Invisible, "Action_{InternalName}", true)]
	[NodeDefinition("Action", false, "Action", InternalNameDescription = "Name", CaptionProperties = "InternalName", Description = "Action", InternalNameVisible=true)]
	public class LayoutDefinitionActionNode : BaseDesignerNode, IAbstractWebFormGenerator, IWebFormGenerator, IVariablesGenerator, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
	{
		// The designer creates nodes through this constructor (parent and designer part), as for the SD panel's layout nodes.
		public LayoutDefinitionActionNode(BaseDesignerNode parent, Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// The designer caption is the internal name, as CaptionProperties in NodeDefinition also
		/// indicates.
		/// </summary>
		public override string InternalCaption
		{
			get { return this.InternalName; }
		}

		/// <summary>
		/// IsVisibleProperty shows this property only when the node's grandparent is a root node
		/// whose layout type is SmartDevices.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Grid"), DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool UseAsInGridAction
		{
			get { return GetPropertyValue<bool>("UseAsInGridAction"); }
			set { SetPropertyValue("UseAsInGridAction", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(global::Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ActionTypeEnum.Button)]
		public global::Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ActionTypeEnum Type
		{
			get { return GetPropertyValue<global::Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ActionTypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}

		/// <summary>
		/// Checks the grandparent, not the direct parent. Example: under a root with any other
		/// layout type, UseAsInGridAction is hidden. Every other property name is always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "UseAsInGridAction")
			{
				BaseDesignerNode parentNode = (BaseDesignerNode)((BaseDesignerNode)Parent).Parent;
				if (parentNode == null || !(parentNode is LayoutDefinitionRootNode))
					return false;
				return (parentNode as LayoutDefinitionRootNode).LayoutType == DynamicLayoutTypeEnum.SmartDevices;
			}
			return true;
		}

		#region IWebFormGenerator Members

		/// <summary>
		/// Only Button renders a control; Link, Both and any unlisted enum value render the
		/// variable that GetVariables declares.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			switch (this.Type)
			{
				case ActionTypeEnum.Button:
					return WebLayoutHelper.Button(GetControlNameFromId("Action"), null, this.InternalName, null);
				case ActionTypeEnum.Link:
				case ActionTypeEnum.Both:
				default:
					return WebLayoutHelper.Variable(GetVariableNameFromId("Action"), null, this.InternalName, null);
			}
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			switch (this.Type)
			{
				case ActionTypeEnum.Button:
					return WebForm.Button(GetControlNameFromId("Action"), null, this.InternalName, null);
				case ActionTypeEnum.Link:
				case ActionTypeEnum.Both:
				default:
					return WebForm.Variable(GetVariableNameFromId("Action"));
			}
		}

		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// For Button the sequence is empty. Otherwise it yields exactly one BLOB variable under
		/// the "Action" id, which the variable branches of the form methods refer to.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.Type == ActionTypeEnum.Button)
				yield break;
			Variable v = new Variable(varPart);
			v.Type = eDBType.BLOB;
			yield return new FormVariable(v, "Action");
			yield break;
		}
		#endregion

		#region IDynamicLayoutDefinitionNode Members

		public string VariableXpathSearchExpression
		{
			// The "&" prefix makes the expression match the variable reference rather than an
			// attribute of the same name.
			get { return ".//data[@attribute=\"&" + GetVariableNameFromId("Action") + "\"]"; }
		}

		public string ButtonXpathSearchExpression
		{
			get { return ".//action[@controlName=\"" + GetControlNameFromId("Action") + "\"]"; }
		}

		public string VariableHTMLXpathSearchExpression
		{
			get { return ".//gxAttribute[@AttID=\"&" + GetVariableNameFromId("Action") + "\"]"; }
		}

		public string ButtonHTMLXpathSearchExpression
		{
			get { return ".//gxButton[@ControlName=\"" + GetControlNameFromId("Action") + "\"]"; }
		}

		/// <summary>
		/// Returns the expression for the same branch GetAbstractWebForm renders, so searching
		/// finds what generation produced.
		/// </summary>
		public string GetAbstractFormSearchExpression()
		{
			switch (this.Type)
			{
				case ActionTypeEnum.Button:
					return ButtonXpathSearchExpression;
				case ActionTypeEnum.Link:
				case ActionTypeEnum.Both:
				default:
					break;
			}
			return VariableXpathSearchExpression;
		}

		public string GetHTMLFormSearchExpression()
		{
			switch (this.Type)
			{
				case ActionTypeEnum.Button:
					return ButtonHTMLXpathSearchExpression;
				case ActionTypeEnum.Link:
				case ActionTypeEnum.Both:
				default:
					break;
			}
			return VariableHTMLXpathSearchExpression;
		}

		public bool Optional
		{
			get { return false; }
		}
		/// <summary>
		/// Appends nothing when the matching element already exists. Otherwise it wraps the
		/// abstract form markup in a table cell. Both branches build identical markup and differ
		/// only in which existence check runs.
		/// </summary>
		public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer, List<XmlNode> htmlForms)
		{
			switch (this.Type)
			{
				case ActionTypeEnum.Button:
					if (LayoutButtonElementExists(contentContainer, htmlForms))
						return;
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(GetAbstractWebForm(FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
					sb.Append(WebLayoutHelper.EndTableCell());
					break;
				case ActionTypeEnum.Link:
				case ActionTypeEnum.Both:
				default:
					if (LayoutVariableElementExists(contentContainer, htmlForms))
						return;
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(GetAbstractWebForm(FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
					sb.Append(WebLayoutHelper.EndTableCell());
					break;
			}
		}

		private bool LayoutButtonElementExists(XmlNode contentContainer, List<XmlNode> htmlForms)
		{
			// A null contentContainer short-circuits to false, so the element is treated as
			// missing even if an HTML form contains it. With a non-null container, a match in the
			// container or in any HTML form counts.
			return !(contentContainer == null) && (contentContainer.SelectSingleNode(ButtonXpathSearchExpression) != null || htmlForms.Any(hf => hf.SelectSingleNode(ButtonHTMLXpathSearchExpression) != null));
		}

		private bool LayoutVariableElementExists(XmlNode contentContainer, List<XmlNode> htmlForms)
		{
			return !(contentContainer == null) && (contentContainer.SelectSingleNode(VariableXpathSearchExpression) != null || htmlForms.Any(hf => hf.SelectSingleNode(VariableHTMLXpathSearchExpression) != null));
		}

		public override int GetHelpPageId()
		{
			return 20792;
		}

		#endregion
	}

}
