/*
 * Models an action item in a dynamic layout designer. Its Type property decides whether the action
 * is a button control or a VARCHAR variable. That choice drives the markup it emits, the variable
 * it declares and the XPath used to find its existing element.
 * AppendUnusedControlsAbtractLayoutContent uses those XPath expressions to check the abstract
 * layout and the HTML forms. It appends the action in a new table cell only when neither already
 * holds it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	/// <summary>
	/// The "Action" id passed to GetVariableNameFromId and GetControlNameFromId below matches the
	/// first argument of VariableDef and ControlDef here, whose names follow the
	/// "Action_{InternalName}" pattern.
	/// </summary>
	[
	NodeDefinition ( "Action", false, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName"),
    VariableDef("Action", VariableVisibilityType.AsInComponent, "Action_{InternalName}", true),
    ControlDef("Action", ControlType.VariableAction, ControlVisibilityType.AsInComponent, "Action_{InternalName}", true)]
	public class LayoutDefinitionActionNode: Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, IAbstractWebFormGenerator, IWebFormGenerator, IVariablesGenerator, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
	{
		/// <summary>
		/// The caption is the InternalName itself, so renaming the node also changes what the
		/// designer shows.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
                return InternalName;
			}
		}
        [
        Category("Grid"),
        NodePropertyDefinition(),
        BaseDesignerNodeVisibleResolver("OnParentChange"),
        DefaultValue(true)
        ]
        public bool UseAsInGridAction
        {
        	get{ return GetPropertyValue<bool>( "UseAsInGridAction");}
        	set{ SetPropertyValue ( "UseAsInGridAction", value);}
        }
		/// <summary>
		/// UseAsInGridAction is the only property with conditional visibility; every other property
		/// name returns true.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (propertyName == "UseAsInGridAction")
			{
				// The grandparent is read through two casts, so Parent must be a BaseDesignerNode
				// or the cast throws. A grandparent of any other type hides the property.
				BaseDesignerNode node = (BaseDesignerNode)((BaseDesignerNode)Parent).Parent;
				if (node is LayoutDefinitionRootNode)
					return ((LayoutDefinitionRootNode)node).LayoutType == Jalnora.SELDAZO.ObjectDesigner.UDM.DynamicLayoutTypeEnum.Grid;
				return false;
			}
			return true;
		}
        [
        NodePropertyDefinition()
        ]
        [
         DefaultValue(ActionTypeEnum.Button)
        ]
        public ActionTypeEnum Type
        {
            get { return GetPropertyValue<ActionTypeEnum>( "Type");}
            set { SetPropertyValue ("Type", value);}
        }
	#region IAbstractWebFormGenerator members
		
	
	/// <summary>
	/// Button renders the control named by the "Action" id. Variable, VarAndBean and any unlisted
	/// value render the variable instead, so a new enum member defaults to the variable form.
	/// </summary>
	public string GetAbstractWebForm(WebFormPart webFormPart)
	{
        ActionTypeEnum actionType = Type;
        switch (actionType)
        {
            case ActionTypeEnum.Button:
                return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(GetControlNameFromId("Action"), null, InternalName, null, null);
            case ActionTypeEnum.Variable:
            case ActionTypeEnum.VarAndBean:
            default:
                return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableNameFromId("Action"), null, InternalName, null, null);
        }
	}
        #endregion
		#region IWebFormGenerator members
		/// <summary>
		/// Same split as GetAbstractWebForm, but using the WebForm helper; the variable branch
		/// passes only the variable name, without the caption.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
            
            ActionTypeEnum actionType = Type;
            switch (actionType)
            {
                case ActionTypeEnum.Button:
                    return Jalnora.Genexus.Common.Helpers.WebForm.Button(GetControlNameFromId("Action"), null, InternalName, null, null);
                case ActionTypeEnum.Variable:
                case ActionTypeEnum.VarAndBean:
                default:
                    return Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("Action"));
            }
		}
		#endregion
		#region IVariablesGenerator members
		/// <summary>
		/// This is an iterator, so Type is read when enumeration starts, not when the method is
		/// called. Button yields nothing, so no variable is declared; any other type yields exactly
		/// one VARCHAR variable bound to the "Action" id.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			ActionTypeEnum actionType = Type;
            switch (actionType)
            {
                case ActionTypeEnum.Button:
                    yield break;
                default:
                    Variable variable = new Variable(varParts);
                    variable.Type = eDBType.VARCHAR;
                    yield return new FormVariable(variable, "Action");
                    break;
            }
		}
		#endregion
     
        #region IDynamicLayoutDefinitionNode members
        public string VariableXpathSearchExpression
        {
            get { return ".//data[@attribute=\"&" + GetVariableNameFromId("Action") + "\"]"; }
        }
        
        public string ButtonXpathSearchExpression
        {
            get { return ".//action[@controlName=\"" + GetControlNameFromId("Action") + "\"]"; }
        }
        /// <summary>
        /// HTML form counterpart of VariableXpathSearchExpression: gxAttribute elements keyed by
        /// AttID with the same "&amp;" prefix.
        /// </summary>
        public string VariableHTMLXpathSearchExpression
        {
            get { return ".//gxAttribute[@AttID=\"&" + GetVariableNameFromId("Action") + "\"]"; }
        }

        public string ButtonHTMLXpathSearchExpression
        {
            get { return ".//gxButton[@ControlName=\"" + GetControlNameFromId("Action") + "\"]"; }
        }
        
		/// <summary>
		/// Picks the expression that matches the markup GetAbstractWebForm emits for the same Type,
		/// so lookups and generation stay in step.
		/// </summary>
		public string GetAbstractFormSearchExpression()
		{
            ActionTypeEnum actionType = Type;
            switch (actionType)
            {
                case ActionTypeEnum.Button:
                    return ButtonXpathSearchExpression;
                case ActionTypeEnum.Variable:
                case ActionTypeEnum.VarAndBean:
                default:
                    return VariableXpathSearchExpression;
            }

		}

		public string GetHTMLFormSearchExpression()
		{
            ActionTypeEnum actionType = Type;
            switch (actionType)
            {
                case ActionTypeEnum.Button:
                    return ButtonHTMLXpathSearchExpression;
                case ActionTypeEnum.Variable:
                case ActionTypeEnum.VarAndBean:
                default:
                    return VariableHTMLXpathSearchExpression;
            }
		}
       
        /// <summary>
        /// Always false: this node never reports itself as optional.
        /// </summary>
        public bool Optional
        {
            get { return false; }
        }
        
        /// <summary>
        /// The web form part comes from the KB object that owns FormDesignerPart, which must be a
        /// KBObjectPart. Both branches emit the same abstract markup and differ only in which
        /// existence check runs first.
        /// </summary>
        public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer, List<XmlNode> htmlForms)
        {
            ActionTypeEnum actionType = Type;
            switch (actionType)
            {
                case ActionTypeEnum.Button:
                    if (!LayoutButtonElementExists(contentContainer, htmlForms))
                    {
                        sb.Append(WebLayoutHelper.BeginTableCell());
                        sb.Append(GetAbstractWebForm(((KBObjectPart)FormDesignerPart).KBObject.Parts.Get<WebFormPart>()));
                        sb.Append(WebLayoutHelper.EndTableCell());
                    }
                    break;
                case ActionTypeEnum.Variable:
                case ActionTypeEnum.VarAndBean:
                default:
                    if (!LayoutVariableElementExists(contentContainer, htmlForms))
                    {
                        sb.Append(WebLayoutHelper.BeginTableCell());
                        sb.Append(GetAbstractWebForm(((KBObjectPart)FormDesignerPart).KBObject.Parts.Get<WebFormPart>()));
                        sb.Append(WebLayoutHelper.EndTableCell());
                    }
                    break;
            }

        }
        /// <summary>
        /// A null contentContainer returns false, so the button is appended even if an HTML form
        /// already holds it. The HTML forms are searched only when the container is non-null and
        /// has no match, and htmlForms must then be non-null.
        /// </summary>
        private bool LayoutButtonElementExists(XmlNode contentContainer, List<XmlNode> htmlForms)
        {
			return (contentContainer != null && ((contentContainer.SelectSingleNode(ButtonXpathSearchExpression)) != null ||
				htmlForms.Any((hf) => { return hf.SelectSingleNode(ButtonHTMLXpathSearchExpression) != null; } ) ));
        }
        
        /// <summary>
        /// Same short-circuit rules as LayoutButtonElementExists, applied to the variable
        /// expressions.
        /// </summary>
        private bool LayoutVariableElementExists(XmlNode contentContainer, List<XmlNode> htmlForms)
        {
			return (contentContainer != null && ((contentContainer.SelectSingleNode(VariableXpathSearchExpression)) != null ||
				htmlForms.Any((hf) => { return hf.SelectSingleNode(VariableHTMLXpathSearchExpression) != null; } ) ));
        }
    
        #endregion
		/// <summary>
		/// Returns a fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20792;
		}
	}
}
