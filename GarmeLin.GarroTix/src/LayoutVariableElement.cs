/*
 * Applies one layout variable to a generated web layout. It registers the variable's name mapping,
 * rewrites or removes the matching nodes in the layout XML and in the HTML form, and supplies the
 * names that grid builders ask for. Each step first looks up the LayoutDefinitionVariableNode
 * whose InternalName equals LayoutSlotName. The variable is kept when that slot is not optional or
 * when Include is true. What gets written depends on Source: "Variable" gives "&" plus Name, and
 * "Attribute" gives the attribute's name.
 */
namespace GarmeLin.GarroTix
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using System.Xml;

	using Artech.Architecture.Common;
	using Artech.Architecture.Common.Descriptors;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Services;
	using Artech.Common.Properties;
    using Artech.Packages.Patterns.Objects;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common;
	using Artech.Genexus.Common.Types;
    using Artech.Genexus.Common.Parts.SDT;
	using Jalnora.SELDAZO.Common;

	using GarmeLin.SELDAZO.Common;
	using GarmeLin.SELDAZO.Common.Item;
	using GarmeLin.SELDAZO.Common.CommonElements;

    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
    using Jalnora.SELDAZO.Common.Helpers;

    using Attribute = Artech.Genexus.Common.Objects.Attribute;

    public partial class LayoutVariableElement : CommonLayoutVariable, IDynamicLayoutContentNode,IGenericGridItem
	{
        #region TransformationBase Members

        /// <summary>
        /// Does nothing when LayoutSlotName is empty. Otherwise it maps the slot's "&amp;"-prefixed
        /// variable name to GetAttributeValue. Dictionary.Add throws ArgumentException if that key
        /// is already in the map.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            if (!String.IsNullOrEmpty(LayoutSlotName))
            {
                LayoutDefinitionVariableNode layoutNodeVariable = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                if (!layoutNodeVariable.Optional || Include)
                {
                    variableNameMap.Add("&" + layoutNodeVariable.GetVariableNameFromId("Variable"), GetAttributeValue());
                }
            }
        }

        /// <summary>
        /// For a kept variable, each node matched by the slot's XPath gets its "attribute" set to
        /// the value and its "labelCaption" set to Description. The labelCaption attribute is
        /// created first if the node lacks one. Otherwise every matched node is removed.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {   
            LayoutDefinitionVariableNode layoutNodeVariable = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
               
            if (!layoutNodeVariable.Optional || Include)
            {                
                foreach (XmlNode node in xml.SelectNodes(layoutNodeVariable.VariableXpathSearchExpression))
                {
                    node.Attributes["attribute"].Value = GetAttributeValue();
                    if (node.Attributes["labelCaption"] == null)
                    {                        
                        XmlAttribute labelCaptionAtt = xml.OwnerDocument.CreateAttribute("labelCaption");
                        node.Attributes.Append(labelCaptionAtt);
                    }
                    node.Attributes["labelCaption"].Value = Description;

                    // A variable whose grandparent is a grid is shown read-only.
                    if(Parent.Parent is BaseGridNode)
                       WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
                }
            }
            else
            {
                //Has to be done this way because of the select list, which modifies during iteration
                List<XmlNode> xmlvariablesNodesToDelete = new List<XmlNode>();
                foreach (XmlNode node in xml.SelectNodes(layoutNodeVariable.VariableXpathSearchExpression))
                {
                    xmlvariablesNodesToDelete.Add(node);
                }

                

                //Delete all the variablenodes corresponding to this layoutNodeVariable (normaly just 1 node)
                foreach (XmlNode node in xmlvariablesNodesToDelete)
                {
                    node.ParentNode.RemoveChild(node);
                }
            }
        }

        /// <summary>
        /// Does the same for the HTML form, writing "AttID" instead and using the separate HTML
        /// XPath expression. No caption is set here.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            LayoutDefinitionVariableNode layoutNodeVariable = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            
            if (!layoutNodeVariable.Optional || Include)
            {
                foreach (XmlNode node in htmlForm.SelectNodes(layoutNodeVariable.VariableHTMLXpathSearchExpression))
                {
                    node.Attributes["AttID"].Value = GetAttributeValue();

                    if (Parent.Parent is BaseGridNode)
                        WebLayoutHelper.SetProperty(node, "ReadOnly", "True");
                }
            }
            else
            {
                //Has to be done this way because of the select list, which modifies during iteration
                List<XmlNode> htmlFormNodesToDelete = new List<XmlNode>();
                foreach (XmlNode node in htmlForm.SelectNodes(layoutNodeVariable.VariableHTMLXpathSearchExpression))
                {
                    htmlFormNodesToDelete.Add(node);
                }

                //Delete all the variablenodes corresponding to this layoutNodeVariable (normaly just 1 node)
                foreach (XmlNode node in htmlFormNodesToDelete)
                {
                    node.ParentNode.RemoveChild(node);
                }
            }
        }

        /// <summary>
        /// For example, with Source "Variable" and Name "Total" this returns "&amp;Total". With
        /// Source "Attribute" and no attribute it returns null. Any other Source throws
        /// NotImplementedException.
        /// </summary>
        public override string GetAttributeValue()
        {            
            switch (Source)
            {
                case SourceValue.Variable:
                    return "&" + Name;
                case SourceValue.Attribute:
                    return this.Attribute?.Name;
                default:
                    throw new NotImplementedException(LanviRa.Resources.Messages.LayoutVariableSourceNotSupported);
            }
        }

        /// <summary>
        /// An attribute source yields "Attribute:" plus AttributeName. Otherwise the prefix depends
        /// on the type of BasedOn, and a BasedOn that is not an Attribute, including null, yields
        /// "Domain:".
        /// </summary>
        public string GetBaseItemBasedOn()
        {
            if (Source == SourceValue.Attribute)
            {
                return "Attribute:" + this.AttributeName;
            }
            else
            {
                return BasedOn is Attribute ? "Attribute:" + this.BasedOnName : "Domain:" + this.BasedOnName;
            }
        }

        public bool GetIsSelectedKey()
        {
            return SelectedKey;
        }

        /// <summary>
        /// For example, a variable named "Total" becomes the member "varTotal", while an attribute
        /// keeps its own name.
        /// </summary>
        public string GetMultiRowSdtMemberName()
        {
            if (Source == SourceValue.Attribute)
            {
                return this.AttributeName;
            }
            else
            {
                return "var" + Name;
            }
        }

        /// <summary>
        /// For example, a variable named "Total" becomes the column "&amp;Total".
        /// </summary>
        public string GetColumnName()
        {
            if (Source == SourceValue.Attribute)
            {
                return this.AttributeName;
            }
            else
            {
                return "&" + this.Name;
            }
        }

        public Attribute GetAttribute()
        {
            return this.Attribute;
        }

        public override LayoutVariableSource GetSource()
        {
            // Enum.Parse matches the Source string to a member name, case-sensitively, and throws
            // ArgumentException when no member matches.
            return (LayoutVariableSource)Enum.Parse(typeof(LayoutVariableSource), this.Source);
        }

        public override string GetName()
        {
            return Name;
        }

        public override ITypedObject GetBasedOn()
        {
            // The "as" cast returns null when BasedOn is unset or is not an ITypedObject.
            return BasedOn as ITypedObject;
        }

        #endregion
    }

}
