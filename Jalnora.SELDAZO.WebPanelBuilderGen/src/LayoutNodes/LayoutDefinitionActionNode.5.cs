/*
 * Models one layout action that renders either as a button control or as a small-integer variable,
 * chosen by its Type property. That one Type check drives the abstract and web form markup, the
 * variable list, and the XPath expressions that locate the rendered element in existing layout
 * XML. AppendUnusedControlsAbtractLayoutContent uses those expressions to add a table cell with
 * the action's markup only when the element is not already present. Control and variable names
 * come from GetControlNameFromId and GetVariableNameFromId, both called with the "Action" id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	[NodeDefinition("Action", false,
		ImageAccessor = "LanviRa.Resources.Icons, Action",
		ResourceType = typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = new string[] { "InternalName" })]

	[VariableDef("Action", VariableVisibilityType.OnVariablesList, "Action_{InternalName}")]
	[ControlDef("Action", Generator.ControlType.Variable, ControlVisibilityType.OnControlsList, "Action_{InternalName}")]
	public class LayoutDefinitionActionNode : BaseDesignerNode, IAbstractWebFormGenerator, IWebFormGenerator, IVariablesGenerator, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
	{

		public override string InternalCaption
		{
			get
			{
				// The caption shown for the node is just its internal name.
				return this.InternalName;
			}
		}

		// Whether this property is shown is decided in IsVisibleProperty, which hides it outside
		// grid layouts.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Grid")]
		[DefaultValue(true)]
		public bool UseAsInGridAction
		{
			get { return base.GetPropertyValue<bool>("UseAsInGridAction"); }
			set { this.SetPropertyValue("UseAsInGridAction", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(ActionTypeEnum.Button)]
		public ActionTypeEnum Type
		{
			get { return base.GetPropertyValue<ActionTypeEnum>("Type"); }
			set { this.SetPropertyValue("Type", value); }
		}

		// Every property except UseAsInGridAction is always visible; that one depends on the node
		// two levels up.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "UseAsInGridAction")
			{
				// The grandparent decides; when it is not a BaseDesignerNode, the 'as' yields null
				// and the property is hidden.
				BaseDesignerNode node = ((BaseDesignerNode)this.Parent).Parent as BaseDesignerNode;
				if (node != null && node is LayoutDefinitionRootNode)
					return (node as LayoutDefinitionRootNode).LayoutType == DynamicLayoutTypeEnum.Grid;
				return false;
			}
			return true;
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			ActionTypeEnum actionType = this.Type;
            if (actionType == ActionTypeEnum.Button)
				return WebLayoutHelper.Button(this.GetControlNameFromId("Action"), null, this.InternalName, null, null);
			return WebLayoutHelper.Variable(this.GetVariableNameFromId("Action"), null, this.InternalName, null, null);
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			ActionTypeEnum actionType = this.Type;
			if (actionType == ActionTypeEnum.Button)
				return WebForm.Button(this.GetControlNameFromId("Action"), null, this.InternalName, null, null);
			return WebForm.Variable(this.GetVariableNameFromId("Action"));
		}

		// This is a lazy iterator: a Button yields nothing, and any other type yields exactly one
		// SMALLINT variable tagged "Action".
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			if (this.Type != ActionTypeEnum.Button)
			{
				Variable variable = new Variable(varParts);
				variable.Type = eDBType.SMALLINT;
				yield return new FormVariable(variable, "Action");
			}
		}

        public string VariableXpathSearchExpression
        {
            // Variable references carry an ampersand prefix, so for a variable named X this gives
            // .//data[@attribute="&X"].
            get { return ".//data[@attribute=\"&" + this.GetVariableNameFromId("Action") + "\"]"; }
        }

        public string ButtonXpathSearchExpression
        {
            get { return ".//action[@controlName=\"" + this.GetControlNameFromId("Action") + "\"]"; }
        }

        public string VariableHTMLXpathSearchExpression
        {
            // This is the HTML form counterpart of the abstract-layout variable search, matching
            // gxAttribute elements by AttID.
            get { return ".//gxAttribute[@AttID=\"&" + this.GetVariableNameFromId("Action") + "\"]"; }
        }

        public string ButtonHTMLXpathSearchExpression
        {
            get { return ".//gxButton[@ControlName=\"" + this.GetControlNameFromId("Action") + "\"]"; }
        }

        // The Type check mirrors GetAbstractWebForm, so the expression finds exactly the element
        // that method would emit.
        public string GetAbstractFormSearchExpression()
        {
            ActionTypeEnum actionType = this.Type;
            if (actionType == ActionTypeEnum.Button)
				return ButtonXpathSearchExpression;
            return VariableXpathSearchExpression;
        }

        public string GetHTMLFormSearchExpression()
        {
            ActionTypeEnum actionType = this.Type;
            if (actionType == ActionTypeEnum.Button)
                return ButtonHTMLXpathSearchExpression;
            return VariableHTMLXpathSearchExpression;
        }

        public bool Optional
        {
            // The action is never optional.
            get { return false; }
        }

        // Both branches append the same abstract markup, built from the KB object's WebFormPart;
        // they differ only in which existence check guards them.
        public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer, List<XmlNode> htmlForms)
        {
            switch (this.Type)
            {
                case ActionTypeEnum.Button:
                    if (!this.LayoutButtonElementExists(contentContainer, htmlForms))
                    {
                        sb.Append(WebLayoutHelper.BeginTableCell());
                        sb.Append(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                        sb.Append(WebLayoutHelper.EndTableCell());
                    }
                    break;
                default:
                    if (!this.LayoutVariableElementExists(contentContainer, htmlForms))
                    {
                        sb.Append(WebLayoutHelper.BeginTableCell());
                        sb.Append(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                        sb.Append(WebLayoutHelper.EndTableCell());
                    }
                    break;
            }
        }

        private bool LayoutButtonElementExists(XmlNode contentContainer, List<XmlNode> htmlForms)
        {
            // A null contentContainer returns false without consulting htmlForms, so the cell is
            // appended. Otherwise htmlForms must be non-null, because Any is called on it.
            return contentContainer != null && (contentContainer.SelectSingleNode(this.ButtonXpathSearchExpression) != null ||
                htmlForms.Any(hf => hf.SelectSingleNode(this.ButtonHTMLXpathSearchExpression) != null));
        }

        private bool LayoutVariableElementExists(XmlNode contentContainer, List<XmlNode> htmlForms)
        {
            // This applies the same rule as the button check, using the variable expressions
            // instead.
            return contentContainer != null && (contentContainer.SelectSingleNode(this.VariableXpathSearchExpression) != null ||
                htmlForms.Any(hf => hf.SelectSingleNode(this.VariableHTMLXpathSearchExpression) != null));
        }

		public override int GetHelpPageId()
		{
			// A fixed help page id for this node type.
			return 20792;
		}
	}
}
