/*
 * Defines a layout-definition node that adds one variable to the generated web panel for both the
 * abstract and the classic web form generators. Designer properties kept in the node's property
 * bag set whether the element is optional, whether it is used in grid navigation, and how a
 * data-source attribute is inferred. GetVariables creates the variable, typed from the preferred
 * domain or as VARCHAR. The XPath properties and AppendUnusedControlsAbtractLayoutContent add it
 * to a layout when it is absent, and SelectAttributeBasedOnInference applies the preference flags
 * in a fixed priority order.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	[VariableDef("Variable", VariableVisibilityType_Enum.Dynamic, @"Variable_{InternalName}", true)]
	[NodeDefinition(NodeNames.LayoutDefinitionVariableNode, false, "Variable", InternalNameVisible = true,
		InternalNameDescription = "Name", CaptionProperties = "InternalName", Description = "Variable")]
	public class LayoutDefinitionVariableNode : BaseDesignerNode, IAbstractWebFormGenerator, IWebFormGenerator, IVariablesGenerator, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
	{
		public LayoutDefinitionVariableNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		public override string InternalCaption
		{
			get { return base.InternalName; }
		}
		
		[DefaultValue(false)]
		[NodePropertyDefinition]
		public bool Optional
		{
			get
			{
				return GetPropertyValue<bool>("Optional");
			}
			set
			{
				SetPropertyValue("Optional", value);
			}
		}

		/// <summary>
		/// Defaults to true; IsVisibleProperty shows it only when the node's grandparent is a
		/// where-clause layout root.
		/// </summary>
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Grid")]
		[NodePropertyDefinition]
		public bool UseInGridNavigation
		{
			get
			{
				return GetPropertyValue<bool>("UseInGridNavigation");
			}
			set
			{
				SetPropertyValue("UseInGridNavigation", value);
			}
		}
		
		[DefaultValue(false)]
		[Category("Data Source Inference")]
		[NodePropertyDefinition]
		public bool PreferPrimaryKey
		{
			get
			{
				return GetPropertyValue<bool>("PreferPrimaryKey");
			}
			set
			{
				SetPropertyValue("PreferPrimaryKey", value);
			}
		}
		

		[DefaultValue(false)]
		[Category("Data Source Inference")]
		[NodePropertyDefinition]
		public bool PreferDescriptionAttribute
		{
			get
			{
				return GetPropertyValue<bool>("PreferDescriptionAttribute");
			}
			set
			{
				SetPropertyValue("PreferDescriptionAttribute", value);
			}
		}
		
		[DefaultValue(false)]
		[Category("Data Source Inference")]
		[NodePropertyDefinition]
		public bool PreferImageAttribute
		{
			get
			{
				return GetPropertyValue<bool>("PreferImageAttribute");
			}
			set
			{
				SetPropertyValue("PreferImageAttribute", value);
			}
		}

		/// <summary>
		/// No default is declared; a null reference makes GetVariables fall back to VARCHAR and
		/// skips all three domain-based inference steps.
		/// </summary>
		[Category("Data Source Inference")]
		[NodePropertyDefinition]
		public BasedOnReference PreferAttributesBasedOnDomain
		{
			get
			{
				return GetPropertyValue<BasedOnReference>("PreferAttributesBasedOnDomain");
			}
			set
			{
				SetPropertyValue("PreferAttributesBasedOnDomain", value);
			}
		}
		
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "UseInGridNavigation")
			{
				var parent = Parent.Parent;
				// Visible only when the grandparent is a LayoutDefinitionRootNode whose LayoutType
				// is WhereClause, and hidden when there is no grandparent; every other property
				// name is visible.
				return parent != null && parent is LayoutDefinitionRootNode && (parent as LayoutDefinitionRootNode).LayoutType == DynamicLayoutTypeEnum.WhereClause;
			}
			return true;
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			return WebLayoutHelper.Variable(GetVariableNameFromId(VariablesId.Variable), null, InternalName, null);
		}
		public string GetWebForm(WebFormPart webFormPart)
		{
			return WebForm.Variable(GetVariableNameFromId(VariablesId.Variable));
		}
		
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable variable = new Variable(varPart);
			// The variable takes the preferred domain only when the reference resolves to a Domain
			// in the model; an unresolved reference or one to another object type gives VARCHAR,
			// the same as having no preference.
			if (PreferAttributesBasedOnDomain != null)
			{
				KBObject kbDomain = PreferAttributesBasedOnDomain.GetKBObject(FormDesignerPart.Model);
				if (kbDomain != null && kbDomain is Artech.Genexus.Common.Objects.Domain)
				{
					variable.DomainBasedOn = kbDomain as Artech.Genexus.Common.Objects.Domain;
				}
				else
				{
					variable.Type = eDBType.VARCHAR;
				}
			}
			else
			{
				variable.Type = eDBType.VARCHAR;
			}
			// Exactly one variable is yielded, tagged with the Variable control id; the body runs
			// only when the sequence is enumerated.
			yield return new FormVariable(variable, ControlsId.Variable);
		}

		public string VariableXpathSearchExpression
		{
			get
			{
				// Matches a data element whose attribute is the variable name prefixed with &,
				// e.g. a variable named X gives &X; ControlsId.Variable and VariablesId.Variable
				// hold the same string, so this resolves the same name the web form methods use.
				return string.Format(".//data[@attribute=\"&{0}\"]", GetVariableNameFromId(ControlsId.Variable));
			}
		}

		public string VariableHTMLXpathSearchExpression
		{
			get
			{
				return string.Format(".//gxAttribute[@AttID=\"&{0}\"]", GetVariableNameFromId(ControlsId.Variable));
			}
		}

		public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer, List<XmlNode> htmlForms)
		{
			if (!LayoutElementExists(contentContainer, htmlForms))
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				// The abstract markup comes from GetAbstractWebForm, using the WebFormPart of the
				// object being designed.
				sb.Append(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				sb.Append(WebLayoutHelper.EndTableCell());
			}
		}
		
		private bool LayoutElementExists(XmlNode contentContainer, List<XmlNode> htmlForms)
		{
			// Same rule as the textblock node: a null container means the variable is appended,
			// and a match in the container or any HTML form suppresses it.
			return contentContainer != null && (contentContainer.SelectSingleNode(this.VariableXpathSearchExpression) != null || htmlForms.Any(hf => hf.SelectSingleNode(this.VariableHTMLXpathSearchExpression) != null));								 
		}

		/// <summary>
		/// Picks the data-source attribute by priority: primary key, description attribute, image
		/// attribute, then three domain-based searches, each step running only while nothing has
		/// been chosen yet. isPK becomes true as soon as PreferPrimaryKey is set.
		/// </summary>
		public void SelectAttributeBasedOnInference(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, out AbstractAttribute inferredAtt, out bool isPK)
		{
			inferredAtt = null;
			isPK = false;

			if (PreferPrimaryKey)
			{
				inferredAtt = pkAtts.FirstOrDefault();
				isPK = true;
			}

			// A null datt or iatt just leaves the choice open for the next step.
			if (inferredAtt == null && PreferDescriptionAttribute)
			{
				inferredAtt = datt;
			}

			if (inferredAtt == null && PreferImageAttribute)
			{
				inferredAtt = iatt;
			}
			
			// First domain step: an attribute whose BasedOn reference points directly at the
			// preferred domain.
			if (inferredAtt == null && PreferAttributesBasedOnDomain != null)
			{
				inferredAtt = candidateAttributes.FirstOrDefault(t => t.BasedOn != null && t.BasedOn.ObjKey == PreferAttributesBasedOnDomain.ObjKey);
			}
			// Second domain step: an attribute based on another attribute that is itself based on
			// the preferred domain, found by loading that attribute from the model.
			if (inferredAtt == null && PreferAttributesBasedOnDomain != null)
			{
				inferredAtt = candidateAttributes.FirstOrDefault(t =>
				{
					if (t.BasedOn == null)
						return false;
					Attribute basedOnAtt = Artech.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, t.BasedOn.ObjKey) as Attribute;
					return basedOnAtt != null && basedOnAtt.DomainBasedOn != null && basedOnAtt.DomainBasedOn.Key == PreferAttributesBasedOnDomain.ObjKey;
				});
			}
			// Last domain step: type matching against the preferred domain's typed object, among
			// filtered candidates, first by exact data type, then by equal Type, then by type
			// family.
			if (inferredAtt == null && PreferAttributesBasedOnDomain != null)
			{
				var tipo = PreferAttributesBasedOnDomain.GetTypedObject(FormDesignerPart.Model);
				if (tipo != null)
				{
					var candidates =
						candidateAttributes.Where(
							t => FilterProbablyAlreadyMatchedItemsAndNull(t)); ;
					inferredAtt =
						candidates.FirstOrDefault(
							t =>
								Jalnora.SELDAZO.Common.Helpers.Helpers.MatchExactDataType(tipo,
									t.BasedOn.GetTypedObject(FormDesignerPart.Model)));
					// For example, if no candidate matches exactly but a later one has the same
					// Type, that one wins over an earlier candidate that matches only by family.
					if (inferredAtt == null)
						inferredAtt =
							candidates.FirstOrDefault(
								t =>
									tipo.Type ==
									t.BasedOn.GetTypedObject(FormDesignerPart.Model).Type);
					if (inferredAtt == null)
						inferredAtt =
							candidates.FirstOrDefault(
								t =>
									Jalnora.SELDAZO.Common.Helpers.Helpers.MatchFamilyDataType(tipo,
										t.BasedOn.GetTypedObject(FormDesignerPart.Model)));
				}
			}
		}

		/// <summary>
		/// Drops candidates with no BasedOn or no typed object, which the type-matching lambdas
		/// rely on when they call GetTypedObject again, and drops description, image and primary
		/// key attributes, which earlier steps cover.
		/// </summary>
		private bool FilterProbablyAlreadyMatchedItemsAndNull(AbstractAttribute t)
		{
			return t.BasedOn != null && t.BasedOn.GetTypedObject(FormDesignerPart.Model) != null &&
				   !t.IsDescriptionAttribute && (!t.IsImageAttribute && !t.IsPrimaryKey);
		}

		public override int GetHelpPageId()
		{
			return 20791;
		}

		/// <summary>
		/// ControlsId and VariablesId both hold the string Variable, so control lookups and
		/// variable lookups resolve the same name.
		/// </summary>
		public static class ControlsId
		{
			public const string Variable = "Variable";
		}

		public static class VariablesId
		{
			public const string Variable = "Variable";
		}
	}
}
