/*
 * Renders a user region into two web form layouts, with Theme supplying the section class whose
 * default depends on the root form's generator. GetWebForm wraps, in a section, the inner markup
 * of the div whose id equals InternalName in the part's editable content. GetAbstractWebForm marks
 * the region's table name as non-deletable on the root WebFormNode. It then returns an existing
 * section for that name unchanged, or builds a new section around the matching table, or around a
 * placeholder text block if there is none. AddReferencedHTMLForms rewires html elements in the
 * reused markup to form sections registered on the root.
 */
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.Genexus.Common.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.Factory;
using Jalnora.Common.Session;
using Jalnora.SELDAZO.Common.Options;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("UserRegion", ControlType_Enum.Text, ControlVisibilityType_Enum.GONE, "I_UserRegion_{InternalName}", true)]
	[ControlDef("AuxTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.GONE, "I_UserRegion_TextBlock_{InternalName}", true)]
	[NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Id")]
	public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
	{
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.SDPanelBaseClass)]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver(WebSection.ClassProperty)]
		[Description("Class")]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			// RootElement must be a WebFormNode here. The GeneXusAbstraction generator yields
			// "Section" and any other generator yields "Section_UserRegionEdit".
			if (propertyName == "Theme")
				value = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXusAbstraction ? "Section" : "Section_UserRegionEdit";
			// Only "Theme" gets a default and returns true. Every other property leaves value null
			// and returns false.
			return value != null;
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();
			
			// A null Theme gives the section an empty class string.
			stringBuilder.Append(WebFormHelper.BeginSection(InternalName, (this.Theme != null) ? this.Theme.ToString() : string.Empty));
			
			// Without editable content the section is emitted empty.
			if (webFormPart.EditableContent != null)
			{
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(webFormPart.EditableContent);
				// XML is case-sensitive, so both tag spellings are queried; for InternalName "R1"
				// this is //div[@id="R1"] | //DIV[@id="R1"], and the first match in document order
				// wins.
				XmlNode regionNode = xmlDocument.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]",  InternalName));
				if (regionNode != null)
				{						
					stringBuilder.Append(regionNode.InnerXml);
				}
			}
			stringBuilder.Append(WebFormHelper.EndSection());
			
			return stringBuilder.ToString();
		}

		// Abstraction support
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();

			string tableName = (string)GetControlNameFromId("UserRegion");

			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(tableName);

			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(webFormPart.EditableContent);

			// an already migrated user region section is kept as it is
			XmlNode userRegionSectionNode = xmlDocument.SelectSingleNode(string.Format("//section[@controlName=\"{0}\"]", tableName));
			// This early return skips BeginSection, so the existing section's OuterXml, with its
			// form ids rewired, is the whole result.
			if (userRegionSectionNode != null)
			{
				AddReferencedHTMLForms(xmlDocument, userRegionSectionNode);
				return userRegionSectionNode.OuterXml;
			}

			stringBuilder.Append(WebLayoutHelper.BeginSection(tableName, (this.Theme != null) ? this.Theme.ToString() : string.Empty));

			XmlNode prototypeTableNode = xmlDocument.SelectSingleNode(string.Format("//table[@controlName=\"{0}\"]", tableName));
			if (prototypeTableNode != null)
			{
				// The suffix renames the reused table, e.g. "T" becomes
				// "TmigratedUserRegionControlName", leaving tableName to the new section alone.
				prototypeTableNode.Attributes["controlName"].Value = tableName + "migratedUserRegionControlName";
				// replace all references to real HTMLForms...
				AddReferencedHTMLForms(xmlDocument, prototypeTableNode);
				stringBuilder.Append(WebLayoutHelper.BeginSectionItem());
				stringBuilder.Append(prototypeTableNode.OuterXml);
				stringBuilder.Append(WebLayoutHelper.EndSectionItem());
			}
			else
			{
				// With no prototype table, a placeholder text block named after the AuxTextBlock
				// control fills the section.
				stringBuilder.Append(WebLayoutHelper.BeginSectionItem());
					stringBuilder.Append(WebLayoutHelper.TextBlock((string)GetControlNameFromId("AuxTextBlock"), null, "User Region placeholder - Replace this textblock with the section's content"));
				stringBuilder.Append(WebLayoutHelper.EndSectionItem());
			}
			
			stringBuilder.Append(WebLayoutHelper.EndSection());
			return stringBuilder.ToString();
		}
		
		private void AddReferencedHTMLForms(XmlDocument xmlDocument, XmlNode node)
		{
			XmlNode referencedXMLForm;
			// Each html element below node needs a formId attribute matching some Form's id in the
			// document. That Form's inner XML is registered on the root, and formId is overwritten
			// with the id the root returns.
			foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
			{
				referencedXMLForm = xmlDocument.SelectSingleNode(string.Format("//Form[@id=\"{0}\"]", htmlNode.Attributes["formId"].Value));
				int id = (this.FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(referencedXMLForm.InnerXml);
				htmlNode.Attributes["formId"].Value = id.ToString();
			}
		}
		
		public override int GetHelpPageId()
		{
			// The help page id is fixed for this node type.
			return 19931;
		}
	}
}
