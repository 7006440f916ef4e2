/*
 * Represents one variable inside a dynamic web panel layout. Its designer options are kept in the
 * node's property bag by name. GetVariables declares the variable under the id "Variable", and the
 * form generators and XPath lookups resolve their names from that same id, so the declaration, the
 * markup and the searches all refer to one variable. A table cell with the variable's markup is
 * added to the layout only when no existing element already references it.
 * SelectAttributeBasedOnInference picks the attribute to bind through a fixed chain of
 * preferences, and each later step runs only while nothing has been found.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Xml;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	[NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("Variable", VariableVisibilityType_Enum.VISIBLE_ONLY_IN_METHOD, "Variable_{InternalName}", true)]
	public class LayoutDefinitionVariableNode : BaseDesignerNode, IAbstractWebFormGenerator, IWebFormGenerator, IVariablesGenerator, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
	{
		/// <summary>
		/// The caption shown in the designer is the internal name, which agrees with
		/// CaptionProperties = "InternalName" in the node attribute.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				return InternalName;
			}
		}

		/// <summary>
		/// Each property reads and writes the property bag by a string key, so the key must stay
		/// identical to the property name that the designer uses.
		/// </summary>
		[NodePropertyDefinition(), DefaultValue(false)]
		public bool Optional
		{
			get { return GetPropertyValue<bool>("Optional"); }
			set
			{
				this.SetPropertyValue("Optional", value);
			}
		}

		/// <summary>
		/// IsVisibleProperty decides whether this property is shown, so it is hidden unless the
		/// layout is multirecord.
		/// </summary>
		[Category("Grid"), NodePropertyDefinition(), DefaultValue(true), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool UseInGridNavigation
		{
			get { return GetPropertyValue<bool>("UseInGridNavigation"); }
			set
			{
				this.SetPropertyValue("UseInGridNavigation", value);
			}
		}

		[Category("Data Source Inference"), NodePropertyDefinition(), DefaultValue(false)]
		public bool PreferPrimaryKey
		{
			get { return GetPropertyValue<bool>("PreferPrimaryKey"); }
			set { this.SetPropertyValue("PreferPrimaryKey", value); }
		}

		[Category("Data Source Inference"), NodePropertyDefinition(), DefaultValue(false)]
		public bool PreferDescriptionAttribute
		{
			get { return GetPropertyValue<bool>("PreferDescriptionAttribute"); }
			set { this.SetPropertyValue("PreferDescriptionAttribute", value); }
		}

		[Category("Data Source Inference"), NodePropertyDefinition(), DefaultValue(false)]
		public bool PreferImageAttribute
		{
			get { return GetPropertyValue<bool>("PreferImageAttribute"); }
			set { this.SetPropertyValue("PreferImageAttribute", value); }
		}

		[Category("Data Source Inference"), NodePropertyDefinition()]
		public Jalnora.SELDAZO.Common.Types.BasedOnReference PreferAttributesBasedOnDomain
		{
			get { return GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("PreferAttributesBasedOnDomain"); }
			set { this.SetPropertyValue("PreferAttributesBasedOnDomain", value); }
		}

		/// <summary>
		/// Only UseInGridNavigation is conditional, and every other property is visible. The root
		/// is looked up two levels up, at the grandparent. For example, a variable inside a group
		/// under a Multirecord root shows the property, while a grandparent that is not a
		/// LayoutDefinitionRootNode hides it.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (propertyName == "UseInGridNavigation")
			{
				BaseDesignerNode root = this.Parent.Parent;
				if (root != null && root is LayoutDefinitionRootNode)
				{
					return (root as LayoutDefinitionRootNode).LayoutType == DynamicLayoutTypeEnum.Multirecord;
				}
				return false;
			}
			return true;
		}

		#region Form generators and others

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// The abstract form also passes InternalName, whereas the plain web form passes only
			// the resolved variable name.
			return WebLayoutHelper.Variable(this.GetVariableNameFromId("Variable"), null, this.InternalName, null);
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			return WebForm.Variable(this.GetVariableNameFromId("Variable"), null);
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// The loop yields exactly one variable. It is based on the preferred domain when that
			// reference resolves to a Domain, and it falls back to VARCHAR when there is no
			// reference or the reference resolves to something else.
			Variable v = new Variable(varPart);
			if (PreferAttributesBasedOnDomain != null)
			{
				Domain probablyKBObject = PreferAttributesBasedOnDomain.GetKBObject(this.FormDesignerPart.Model) as Domain;
				if (probablyKBObject != null)
				{
					v.DomainBasedOn = probablyKBObject;
				}
				else
				{
					v.Type = eDBType.VARCHAR;
				}
			}
			else
			{
				v.Type = eDBType.VARCHAR;
			}
			yield return new FormVariable(v, "Variable");
		}

		public string VariableXpathSearchExpression
		{
			get
			{
				// For a variable resolved to "Customer", this yields
				// .//data[@attribute="&Customer"], which matches the abstract layout markup.
				return ".//data[@attribute=\"&" + this.GetVariableNameFromId("Variable") + "\"]";
			}
		}

		public string VariableHTMLXpathSearchExpression
		{
			get
			{
				// This matches HTML form markup, where the variable appears as a gxAttribute whose
				// AttID carries the "&" prefix.
				return ".//gxAttribute[@AttID=\"&" + this.GetVariableNameFromId("Variable") + "\"]";
			}
		}

		public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer, List<XmlNode> htmlForms)
		{
			// The cell is appended only when the variable is not yet placed in the layout, so
			// existing controls are not duplicated.
			if (!LayoutElementExists(contentContainer, htmlForms))
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				sb.Append(WebLayoutHelper.EndTableCell());
			}
		}

		private bool LayoutElementExists(XmlNode contentContainer, List<XmlNode> htmlForms)
		{
			// A null container counts as "not found", and the HTML forms are then never searched.
			// As a result, the cell is appended even if an HTML form already contains the
			// variable.
			return contentContainer != null &&
				(contentContainer.SelectSingleNode(this.VariableXpathSearchExpression) != null ||
					htmlForms.Any(hf => hf.SelectSingleNode(this.VariableHTMLXpathSearchExpression) != null));
		}
		#endregion
		public void SelectAttributeBasedOnInference(List<AbstractAttribute> pkAtts,
			AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes,
			out AbstractAttribute inferredAtt, out bool isPK)
		{
			inferredAtt = null;
			isPK = false;
			// Steps are tried in order: primary key, description, image, then three domain-based
			// searches. Each step runs only while inferredAtt is still null, so the first success
			// wins.
			if (PreferPrimaryKey)
			{
				inferredAtt = pkAtts.FirstOrDefault();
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
			if (inferredAtt == null && PreferAttributesBasedOnDomain != null)
			{
				// This first domain pass matches candidates whose own BasedOn key equals the
				// preferred domain key.
				inferredAtt = candidateAttributes.FirstOrDefault(
				t => t.BasedOn != null && t.BasedOn.ObjKey == PreferAttributesBasedOnDomain.ObjKey);
			}
			if (inferredAtt == null && PreferAttributesBasedOnDomain != null)
			{
				// This second pass matches candidates based on another attribute whose domain is
				// the preferred domain.
				inferredAtt = candidateAttributes
					.FirstOrDefault(t =>
					{
						if (t.BasedOn == null)
						{
							return false;
						}
						Jalnora.Genexus.Common.Objects.Attribute basedOnAtt = KBObject.Get(
							this.FormDesignerPart.Model, t.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
						return basedOnAtt != null && basedOnAtt.DomainBasedOn != null
							&& basedOnAtt.DomainBasedOn.Key == PreferAttributesBasedOnDomain.ObjKey;
					});
			}
			if (inferredAtt == null && PreferAttributesBasedOnDomain != null)
			{
				ITypedObject typedObject = PreferAttributesBasedOnDomain.GetTypedObject(this.FormDesignerPart.Model);
				if (typedObject != null)
				{
					// Where is lazy, so the filter runs again for each FirstOrDefault below. The
					// three passes try an exact data type match, then an equal base Type, then the
					// same type family.
					IEnumerable<AbstractAttribute> filtered = candidateAttributes.Where(t => FilterProbablyAlreadyMatchedItemsAndNull(t));
					inferredAtt = filtered.FirstOrDefault(t => Jalnora.SELDAZO.Common.Helpers.Helpers.MatchExactDataType(
							typedObject, t.BasedOn.GetTypedObject(FormDesignerPart.Model)));
					if (inferredAtt == null)
					{
						inferredAtt = filtered.FirstOrDefault(t => typedObject.Type == t.BasedOn.GetTypedObject(FormDesignerPart.Model).Type);
					}
					if (inferredAtt == null)
					{
						inferredAtt = filtered.FirstOrDefault(t => Jalnora.SELDAZO.Common.Helpers.Helpers.MatchFamilyDataType(
							typedObject, t.BasedOn.GetTypedObject(FormDesignerPart.Model)));
					}
				}
			}
		}

		/// <summary>
		/// The filter keeps only candidates that have a resolvable BasedOn typed object. It drops
		/// description, image and primary key attributes, which the earlier preference steps
		/// already cover.
		/// </summary>
		private bool FilterProbablyAlreadyMatchedItemsAndNull(AbstractAttribute t)
		{
			if ((t.BasedOn != null)
				&& t.BasedOn.GetTypedObject(this.FormDesignerPart.Model) != null
				&& !t.IsDescriptionAttribute && !t.IsImageAttribute
				&& !t.IsPrimaryKey)
			{
				return true;
			}
			return false;
		}

		public override int GetHelpPageId()
		{
			return 20791;
		}
	}
}
