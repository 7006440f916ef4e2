/*
 * Describes an action in a layout definition that appears either as a button or, for every other
 * ActionTypeEnum value, as a variable, depending on Type. The node writes its abstract layout
 * markup and its web form markup, and declares a VARCHAR variable when it is not a button. It also
 * builds XPath expressions that find its own element in an existing abstract layout and in HTML
 * forms. AppendUnusedControlsAbtractLayoutContent uses those expressions so that a table cell
 * holding the action is added only when no matching element is found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Linq;

using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Common.Framework.Commands;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.UIElementDescriptor;
using Jalnora.Architecture.UI.Framework.Packages;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Genexus.Common.CommonUtils;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts.WWP;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;


using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Descriptors;
using Microsoft.VisualBasic;
using Jalnora.Genexus.Common.Parts.WWP.Parameters;
using Jalnora.Genexus.Common.Parameters;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
   // <summary>
   // A drag and dropable layout definition action node.
   // </summary>
	[NodeDefinition("Action", false, "Action", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", Description = "Action")]
	[ControlDef("Action", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "Action_{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "Action_{InternalName}", true)]
	public class LayoutDefinitionActionNode : BaseDesignerNode, IAbstractWebFormGenerator, IWebFormGenerator, IVariablesGenerator, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
	{
		/// <summary>
		/// The caption shown for this node is the same as its InternalName.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				return this.InternalName;
			}
		}
		/// <summary>
		/// Stored in the node's property bag under the key "UseAsInGridAction", and true when no
		/// value has been set. IsVisibleProperty decides whether it is shown.
		/// </summary>
		[NodePropertyDefinition, Category("Grid"), DefaultValue(true), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool UseAsInGridAction
		{
			get
			{
				return base.GetPropertyValue<bool>("UseAsInGridAction");
			}
			set
			{
				base.SetPropertyValue("UseAsInGridAction", value);
			}
		}

		/// <summary>
		/// Selects the output form. The methods below only test for Button, and treat every other
		/// value the same way, as a variable.
		/// </summary>
		[NodePropertyDefinition, DefaultValue(ActionTypeEnum.Button)]
		public ActionTypeEnum Type
		{
			get
			{
				return base.GetPropertyValue<ActionTypeEnum>("Type");
			}
			set
			{
				base.SetPropertyValue("Type", value);
			}
		}

		#region INodeIsVisibleProperty Members
		/// <summary>
		/// UseAsInGridAction is the only property that can be hidden. It is visible only when the
		/// node's grandparent is a LayoutDefinitionRootNode whose LayoutType is Grid. Every other
		/// property is always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "UseAsInGridAction")
			{
				// Requires the parent to be a BaseDesignerNode that has its own parent. The cast
				// throws when the parent is another type.
				BaseDesignerNode parent = (BaseDesignerNode)((BaseDesignerNode)this.Parent).Parent;
				if (parent is LayoutDefinitionRootNode)
					return ((LayoutDefinitionRootNode)parent).LayoutType == DynamicLayoutTypeEnum.Grid;

				return false;
			}
			return true;
		}
		#endregion

		#region IAbstractWebFormGenerator Members
		/// <summary>
		/// A button gets its control name from the "Action" id. Any other type gets its variable
		/// name from the same id. In both cases InternalName is passed as the third argument.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			switch(Type)
			{
				case ActionTypeEnum.Button:
					return WebLayoutHelper.Button(GetControlNameFromId("Action"), null, InternalName, null, null);
				
				default:
					return WebLayoutHelper.Variable(GetVariableNameFromId("Action"), null, InternalName, null, null);				
			}
		}
		#endregion

		#region IWebFormGenerator Members
		/// <summary>
		/// Same split as GetAbstractWebForm. The variable case passes only the name, not
		/// InternalName.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			switch(Type)
			{
				case ActionTypeEnum.Button:
					return WebForm.Button(GetControlNameFromId("Action"), null, InternalName, null, null);
				
				default:
					return WebForm.Variable(GetVariableNameFromId("Action"));
			}
		}
		#endregion

		#region IVariablesGenerator Members
		/// <summary>
		/// Gets the Variables table.
		/// </summary>
		/// <returns>A list of variables.</returns>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// A button needs no variable, so yield break returns an empty sequence. Every other
			// type yields exactly one VARCHAR variable with the id "Action".
			if (Type == ActionTypeEnum.Button)
				yield break;

			Variable newVar = new Variable(varPart);
			newVar.Type = eDBType.VARCHAR;
			yield return new FormVariable(newVar, "Action");
		}

		#endregion
       
        #region IAbstractLayout Members Helpers

        public string VariableXpathSearchExpression
        {
            // If the variable name were V, the expression would be .//data[@attribute="&V"]. The
            // quote characters and the & before the name are part of the match.
            get { return ".//data[@attribute=\"&" + GetVariableNameFromId("Action") + "\"]"; }
        }

        public string ButtonXpathSearchExpression
        {
            // Matches an action element in the abstract layout by its controlName attribute. The
            // HTML variants below search gxAttribute and gxButton elements instead.
            get { return ".//action[@controlName=\"" + GetControlNameFromId("Action") + "\"]"; }
        }

       public string VariableHTMLXpathSearchExpression
        {
            get
            {
                return ".//gxAttribute[@AttID=\"&" + GetVariableNameFromId("Action") + "\"]";
            }
        }

        public string ButtonHTMLXpathSearchExpression
        {
            get
            {
	            return ".//gxButton[@ControlName=\"" + GetControlNameFromId("Action") + "\"]";
            }
        }


        #endregion
       
        /// <summary>
        /// Only Button chooses the button expression. Every other type falls through to the
        /// variable expression, matching the split used by the generators.
        /// </summary>
        public string GetAbstractFormSearchExpression()
        {
            switch (this.Type)
            {
                case ActionTypeEnum.Button:
                    return this.ButtonXpathSearchExpression;
            }
            return this.VariableXpathSearchExpression;
        }

        public string GetHTMLFormSearchExpression()
        {
            switch (this.Type)
            {
                case ActionTypeEnum.Button:
                    return this.ButtonHTMLXpathSearchExpression;
            }
            return this.VariableHTMLXpathSearchExpression;
        }


        /// <summary>
        /// Always false, so the node never reports itself as optional.
        /// </summary>
        public bool Optional
        {
            get { return false; }
        }


        /// <summary>
        /// Both branches append the same cell, made with GetAbstractWebForm on the owning object's
        /// WebFormPart. Only the existence check differs by Type, and nothing is appended when the
        /// element is already present.
        /// </summary>
        public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer, List<XmlNode> htmlForms)
        {
            switch (this.Type)
            {
                case ActionTypeEnum.Button:
                    if (!LayoutButtonElementExists(contentContainer, htmlForms))
                    {
                        sb.Append(WebLayoutHelper.BeginTableCell());
                        sb.Append(GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                        sb.Append(WebLayoutHelper.EndTableCell());
                    }
                    break;
                default:
                    if (!LayoutVariableElementExists(contentContainer, htmlForms))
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
            // A null contentContainer short-circuits to false, so the cell is appended even if an
            // HTML form already has the button. When the container is not null, htmlForms must
            // also be non-null for Any to run.
            return contentContainer != null && (contentContainer.SelectSingleNode(this.ButtonXpathSearchExpression) != null || htmlForms.Any(hf => hf.SelectSingleNode(this.ButtonHTMLXpathSearchExpression) != null));
        }

        private bool LayoutVariableElementExists(XmlNode contentContainer, List<XmlNode> htmlForms)
        {
            // Same rule as LayoutButtonElementExists, using the variable expressions instead of
            // the button ones.
            return contentContainer != null && (contentContainer.SelectSingleNode(this.VariableXpathSearchExpression) != null || htmlForms.Any(hf => hf.SelectSingleNode(this.VariableHTMLXpathSearchExpression) != null));
        }

        /// <summary>
        /// Returns a fixed help page id.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20792;
        }
    }
}
