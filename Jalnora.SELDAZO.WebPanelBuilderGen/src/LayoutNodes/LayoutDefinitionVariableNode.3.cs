/*
 * A designer node that stands for one form variable in a dynamic layout definition, with its data
 * source inference preferences kept as node properties. It declares the variable, typed from a
 * chosen domain or else as VARCHAR, and renders it as abstract and plain web form markup. It adds
 * that markup to unused-controls content only when XPath searches over the existing layout and
 * HTML forms find no element for it. SelectAttributeBasedOnInference picks one candidate attribute
 * by applying the preferences in a fixed order. The variable name is resolved from the "Variable"
 * id on each use, so the markup, the XPaths and the declaration all use the same name.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    [NodeDefinition("LayoutDefinitionVariable", false, "Variable",
    InternalNameVisible = true,
    InternalNameDescription = "Name",
    Description = "Variable", CaptionProperties = "InternalName")]
    [VariableDef("Variable", VariableVisibilityType_Enum.Always,"Variable_{InternalName}", true)]
    public class LayoutDefinitionVariableNode : BaseDesignerNode, IAbstractWebFormGenerator, IWebFormGenerator, IVariablesGenerator, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
    {
        public override string InternalCaption { get { return (string) InternalName; } }
        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool Optional { get { return GetPropertyValue<bool>("Optional"); } set { SetPropertyValue("Optional", value); } }
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]        
        [Category("Grid")]
        public bool UseInGridNavigation { get { return GetPropertyValue<bool>("UseInGridNavigation"); } set { SetPropertyValue("UseInGridNavigation", value); } }

        [NodePropertyDefinition]
        [DefaultValue(false)]
        [Category("Data Source Inference")]
        public bool PreferPrimaryKey { get { return GetPropertyValue<bool>("PreferPrimaryKey"); } set { SetPropertyValue("PreferPrimaryKey", value); } }

        [NodePropertyDefinition]
        [DefaultValue(false)]
        [Category("Data Source Inference")]
        public bool PreferDescriptionAttribute { get { return GetPropertyValue<bool>("PreferDescriptionAttribute"); } set { SetPropertyValue("PreferDescriptionAttribute", value); } }

        [NodePropertyDefinition]
        [DefaultValue(false)]
        [Category("Data Source Inference")]
        public bool PreferImageAttribute { get { return GetPropertyValue<bool>("PreferImageAttribute"); } set { SetPropertyValue("PreferImageAttribute", value); } }

        [NodePropertyDefinition]
        [Category("Data Source Inference")]
        public BasedOnReference PreferAttributesBasedOnDomain { get { return GetPropertyValue<BasedOnReference>("PreferAttributesBasedOnDomain"); } set { SetPropertyValue("PreferAttributesBasedOnDomain", value); } }


        /// <summary>
        /// Shows UseInGridNavigation only when the node's grandparent is a LayoutDefinitionRootNode
        /// whose layout type is Grid; every other property is always visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "UseInGridNavigation")
            {
                BaseDesignerNode parent = (BaseDesignerNode)((BaseDesignerNode)Parent).Parent;
                if (parent == null || !(parent is LayoutDefinitionRootNode)) { return false; }
                return ((parent as LayoutDefinitionRootNode).LayoutType == DynamicLayoutTypeEnum.Grid);
            }
            return true;
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            return WebLayoutHelper.Variable(GetVariableNameFromId("Variable"), null, (string)InternalName);
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            return WebForm.Variable(GetVariableNameFromId("Variable"));
        }

        /// <summary>
        /// Yields exactly one variable under the id "Variable". If the domain reference is set but
        /// does not resolve to a Domain, the variable falls back to VARCHAR, the same as when no
        /// domain is chosen.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable var = new Variable(varPart);

            if (PreferAttributesBasedOnDomain != null)
            {
                KBObject domainObj = PreferAttributesBasedOnDomain.GetKBObject(FormDesignerPart.Model);
                if (domainObj != null && domainObj is Domain)
                {
                    var.DomainBasedOn = domainObj as Domain;
                }
                else
                {
                    var.Type = eDBType.VARCHAR;
                }
            }
            else
            {
                var.Type = eDBType.VARCHAR;
            }

            yield return new FormVariable(var, "Variable");
        }

        public string VariableXpathSearchExpression
        {
            get
            {
                // For a variable resolved to Customer this gives .//data[@attribute="&Customer"],
                // which matches the abstract layout element written by GetAbstractWebForm.
                return ".//data[@attribute=\"&" + GetVariableNameFromId("Variable") + "\"]";
            }
        }

        public string VariableHTMLXpathSearchExpression
        {
            get
            {
                // Same lookup as above, but for the gxAttribute elements of the HTML forms.
                return ".//gxAttribute[@AttID=\"&" + GetVariableNameFromId("Variable") + "\"]";
            }
        }

        /// <summary>
        /// Appends one table cell holding the abstract markup, and only when LayoutElementExists
        /// finds no element for the variable. The web form part passed in is taken from the
        /// designer part's object.
        /// </summary>
        public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer, List<XmlNode> htmlForms)
        {
            if (!LayoutElementExists(contentContainer, htmlForms))
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(GetAbstractWebForm(FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                sb.Append(WebLayoutHelper.EndTableCell());
            }
        }

        private bool LayoutElementExists(XmlNode contentContainer, List<XmlNode> htmlForms)
        {
            // A null container counts as absent, so the cell is appended without searching
            // htmlForms. The HTML forms are searched only after the container search fails.
            return contentContainer != null &&
                (contentContainer.SelectSingleNode(VariableXpathSearchExpression) != null ||
                htmlForms.Any(hf => hf.SelectSingleNode(VariableHTMLXpathSearchExpression) != null));
        }

        /// <summary>
        /// Each step runs only if every earlier step left inferredAtt null, so the first enabled
        /// preference that yields an attribute wins. The order is primary key, description
        /// attribute, image attribute, then three domain-based passes from strictest to loosest.
        /// </summary>
        public void SelectAttributeBasedOnInference(List<AbstractAttribute> pkAtts, 
            AbstractAttribute datt, 
            AbstractAttribute iatt, 
            List<AbstractAttribute> candidateAttributes, 
            out AbstractAttribute inferredAtt, out bool isPK)
        {
            inferredAtt = null;
            isPK = false;

            if (PreferPrimaryKey)
            {
                inferredAtt = pkAtts.FirstOrDefault();
                // isPK is set whenever PreferPrimaryKey is on, even when pkAtts is empty and a
                // later step supplies the attribute.
                isPK = true;
            }

            if (inferredAtt == null && PreferDescriptionAttribute)
            {
                inferredAtt = datt;
            }

            if (inferredAtt == null && PreferImageAttribute)
            {
                inferredAtt = iatt;
            }

            // First domain pass: the candidate's BasedOn key equals the preferred domain's key.
            if (inferredAtt == null && PreferAttributesBasedOnDomain != null)
            {
                inferredAtt = candidateAttributes.FirstOrDefault(
                    t => t.BasedOn != null && ((BasedOnReference)t.BasedOn).ObjKey == PreferAttributesBasedOnDomain.ObjKey);
            }

            // Second pass: the candidate's BasedOn key is loaded as an attribute, and that
            // attribute's own domain is compared with the preferred domain.
            if (inferredAtt == null && PreferAttributesBasedOnDomain != null)
            {
                inferredAtt = candidateAttributes.FirstOrDefault(
                    t=>
                    {
                        if (t.BasedOn != null)
                        {
                            Jalnora.Genexus.Common.Objects.Attribute attObj = KBObject.Get(FormDesignerPart.Model, ((BasedOnReference)t.BasedOn).ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                            if (attObj != null)
                            {
                                return attObj.DomainBasedOn != null && attObj.DomainBasedOn.Key == PreferAttributesBasedOnDomain.ObjKey;
                            }
                        }

                        return false;
                    });
            }      
            
            // Last pass compares data types instead of keys. Among the filtered candidates it
            // tries an exact type match, then the same base type, then the same type family.
            if (inferredAtt == null && PreferAttributesBasedOnDomain != null)
            {
                ITypedObject typedObject = PreferAttributesBasedOnDomain.GetTypedObject(FormDesignerPart.Model);
                if (typedObject != null)
                {
                    // Where is lazy, so each FirstOrDefault below filters again. The filter
                    // guarantees that GetTypedObject is non-null inside the lambdas.
                    IEnumerable<AbstractAttribute> directlyMatchCandidateAttributes = candidateAttributes.Where(t => FilterProbablyAlreadyMatchedItemsAndNull(t));

                    inferredAtt = directlyMatchCandidateAttributes.FirstOrDefault(
                        t => Helpers.MatchExactDataType(typedObject, ((ITypedObject)t.BasedOn.GetTypedObject(FormDesignerPart.Model))));
                    if (inferredAtt == null)
                    {
                        inferredAtt = directlyMatchCandidateAttributes.FirstOrDefault(
                            t => typedObject.Type == ((ITypedObject)t.BasedOn.GetTypedObject(FormDesignerPart.Model)).Type);
                    }
                    if (inferredAtt == null)
                    {
                        inferredAtt = directlyMatchCandidateAttributes.FirstOrDefault(
                            t => Helpers.MatchFamilyDataType(typedObject, ((ITypedObject)t.BasedOn.GetTypedObject(FormDesignerPart.Model))));
                    }
                }
            }
        }

        
        /// <summary>
        /// Keeps only candidates whose BasedOn resolves to a typed object. It drops description,
        /// image and primary key attributes, which the earlier preference steps can pick directly.
        /// </summary>
        private bool FilterProbablyAlreadyMatchedItemsAndNull(AbstractAttribute t)
        {
            return t.BasedOn !=
                null && t.BasedOn.GetTypedObject(FormDesignerPart.Model) != null && !t.IsDescriptionAttribute && !t.IsImageAttribute
                && !t.IsPrimaryKey;
        }

        public override int GetHelpPageId()
        {
            return 20791;
        }
    }
}
