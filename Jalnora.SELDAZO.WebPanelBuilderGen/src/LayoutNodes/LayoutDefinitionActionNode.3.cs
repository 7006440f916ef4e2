/*
 * Represents an action in a layout that renders either as a button control or, for Variable,
 * Attribute and any other type, as a character variable, both named from the "Action" id. The Type
 * property drives every branch: it selects the markup for the abstract and real web forms, whether
 * a backing variable is declared, and which XPath expression finds the element.
 * AppendUnusedControlsAbtractLayoutContent combines these by searching the abstract layout XML and
 * the HTML forms with the matching expressions. It appends a table cell holding the abstract
 * markup only when neither search finds the element.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Resources;
using eDBType = Artech.Genexus.Common.eDBType;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    [ControlDefAttribute("Action", ControlType_Enum.Control, ControlVisibilityType_Enum.AbsoluteValue, "Action_{InternalName}", true)]

    [VariableDefAttribute("Action", VariableVisibilityType_Enum.Form, "Action_{InternalName}", true)]

    [NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")] 

    public class LayoutDefinitionActionNode : BaseDesignerNode, IAbstractWebFormGenerator, IWebFormGenerator, IVariablesGenerator, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
    {
        public override string InternalCaption => InternalName;

		/// <summary>
		/// Defaults to true; whether the property is shown in the designer is decided by
		/// IsVisibleProperty below.
		/// </summary>
		[Category("Grid")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		public bool UseAsInGridAction
		{
			get { return GetPropertyValue<bool>("UseAsInGridAction"); }
			set { SetPropertyValue("UseAsInGridAction", value); }
		}

        [NodePropertyDefinition]
        [DefaultValue(ActionTypeEnum.Button)]
        public ActionTypeEnum Type
        {
            get { return GetPropertyValue<ActionTypeEnum>("Type"); }
            set { SetPropertyValue("Type", value); }
        }

        /// <summary>
        /// Hides UseAsInGridAction unless the node's grandparent is a LayoutDefinitionRootNode
        /// whose LayoutType equals the enum's default (zero) value. Every other property name is
        /// always visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "UseAsInGridAction")
            {
                BaseDesignerNode parent = this.Parent.Parent as BaseDesignerNode; 
                if (parent != null && parent is LayoutDefinitionRootNode)
                    return ((parent as LayoutDefinitionRootNode).LayoutType == default(DynamicLayoutTypeEnum));

                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Button type gives abstract button markup using the control name; every other type falls
        /// to the variable branch, with InternalName passed as the last argument in both.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
			switch (Type)
			{
				case ActionTypeEnum.Button:
					return WebLayoutHelper.Button(this.GetControlNameFromId("Action"), null, this.InternalName);
				case ActionTypeEnum.Variable:
				case ActionTypeEnum.Attribute:
				default:
					return WebLayoutHelper.Variable(this.GetVariableNameFromId("Action"), null, this.InternalName);
			}
		}

        /// <summary>
        /// Same branching as GetAbstractWebForm, but the variable branch passes only the variable
        /// name, not InternalName.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
			switch (Type)
			{
				case ActionTypeEnum.Button:
					return WebForm.Button(this.GetControlNameFromId("Action"), null, this.InternalName);
				case ActionTypeEnum.Variable:
				case ActionTypeEnum.Attribute:
				default:
					return WebForm.Variable(this.GetVariableNameFromId("Action"));
			}
		}

        /// <summary>
        /// Lazy iterator: for Button it yields nothing, so no variable is declared; for any other
        /// type it yields exactly one CHARACTER variable tagged "Action".
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable v;

			switch (Type)
			{
				case ActionTypeEnum.Button:
					break;
				case ActionTypeEnum.Variable:
				case ActionTypeEnum.Attribute:
				default:
					v = new Variable(varPart);
					v.Type = eDBType.CHARACTER;
					yield return new FormVariable(v, "Action");
					break;
			}
		}

        public string VariableXpathSearchExpression
        {
			// Abstract layout lookup: matches a data element whose attribute value is the variable
			// name with a leading ampersand.
			get { return ".//data[@attribute=\"&" + this.GetVariableNameFromId("Action") + "\"]"; }
		}

        public string ButtonXpathSearchExpression
        {
			// Abstract layout lookup for buttons, matched on the action element's controlName
			// attribute.
			get { return ".//action[@controlName=\"" + this.GetControlNameFromId("Action") + "\"]"; }
		}

        public string VariableHTMLXpathSearchExpression
        {
			// HTML form lookup: gxAttribute whose AttID is the variable name with a leading
			// ampersand.
			get { return ".//gxAttribute[@AttID=\"&" + this.GetVariableNameFromId("Action") + "\"]"; }
		}

        public string ButtonHTMLXpathSearchExpression
        {
			get { return ".//gxButton[@ControlName=\"" + this.GetControlNameFromId("Action") + "\"]"; }
		}

        /// <summary>
        /// Returns the button or variable abstract-layout expression according to Type, mirroring
        /// the branches used for markup generation.
        /// </summary>
        public string GetAbstractFormSearchExpression()
		{
			switch (Type)
			{
				case ActionTypeEnum.Button:
					return ButtonXpathSearchExpression;
				case ActionTypeEnum.Variable:
				case ActionTypeEnum.Attribute:
				default:
					return VariableXpathSearchExpression;
			}
		}

        public string GetHTMLFormSearchExpression()
		{
			switch (Type)
			{
				case ActionTypeEnum.Button:
					return ButtonHTMLXpathSearchExpression;
				case ActionTypeEnum.Variable:
				case ActionTypeEnum.Attribute:
				default:
					return VariableHTMLXpathSearchExpression;
			}
		}

        public bool Optional => false;

        /// <summary>
        /// Example: for a Button whose control name appears in neither the container nor any HTML
        /// form, sb receives a begin-cell, the abstract button markup and an end-cell; if either
        /// search finds it, nothing is appended.
        /// </summary>
        public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer, List<XmlNode> htmlForms)
        {
			switch (Type)
			{
				case ActionTypeEnum.Button:
					if (!this.LayoutButtonElementExists(contentContainer, htmlForms))
					{
						sb.Append(WebLayoutHelper.BeginTableCell());
						sb.Append(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
						sb.Append(WebLayoutHelper.EndTableCell());
					}
					break;
				case ActionTypeEnum.Variable:
				case ActionTypeEnum.Attribute:
				default:
					if (!this.LayoutVariableElementExists(contentContainer, htmlForms))
					{
						sb.Append(WebLayoutHelper.BeginTableCell());
						sb.Append(GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
						sb.Append(WebLayoutHelper.EndTableCell());
					}
					break;
			}
        }

        private bool LayoutButtonElementExists(XmlNode contentContainer, List<XmlNode> htmlForms)
		{
			// Returns false when contentContainer is null, so the action is then appended without
			// consulting htmlForms. Otherwise a match in the container or in any HTML form counts
			// as present.
			return (contentContainer != null && 
				(contentContainer.SelectSingleNode(this.ButtonXpathSearchExpression) != null || 
				htmlForms.Any(hf => hf.SelectSingleNode(this.ButtonHTMLXpathSearchExpression) != null)));
		}

        private bool LayoutVariableElementExists(XmlNode contentContainer, List<XmlNode> htmlForms)
		{
			// Same rule as the button check, using the variable expressions instead.
			return (contentContainer != null && 
				(contentContainer.SelectSingleNode(this.VariableXpathSearchExpression) != null || 
				htmlForms.Any(hf => hf.SelectSingleNode(this.VariableHTMLXpathSearchExpression) != null)));
		}

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20792;
        }
    }
}
