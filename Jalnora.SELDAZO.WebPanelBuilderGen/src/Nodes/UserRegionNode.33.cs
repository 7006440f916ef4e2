/*
 * Builds the web form output for a user region designer node from the editable XML content of a
 * WebFormPart. GetWebForm wraps the inner markup of the div whose id equals InternalName in a
 * themed section. GetAbstractWebForm first marks the region's control name as non-deletable on the
 * root WebFormNode. It then returns an existing section with that control name, or builds a new
 * section around a matching table or a placeholder text block. In the abstract path, HTML forms
 * referenced inside the chosen node are registered with the root and renumbered.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Artech.Genexus.Common.Parts;
    using System;
    using LanviRa.Resources;
    using System.Text;
    using System.Xml;
    using System.ComponentModel;

	[ControlDef("UserRegion", ControlType_Enum.Control, ControlVisibilityType_Enum.Designer, "I_UserRegion_{InternalName}", true)]
	[ControlDef("AuxTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Designer, "I_UserRegion_TextBlock_{InternalName}", true)]
	[NodeDefinition("UserRegion", false, @"LanviRa.Resources.Icons, UserRegion", typeof(LanviRa.Resources.Icons), InternalNameDescription = "Id", InternalNameVisible = false)]

	public	class	UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
	{
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseClassType(BaseClassTypesEnum.class_Section)]
		[NodePropertyDefinition]
		[Category( "Appearance" )]
		[Description( "Class" )]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// Only "Theme" gets a default, and the method returns true only then. Under the KB2
		/// generator the default is "Section", otherwise "Section_UserRegionEdit". Any other
		/// property name leaves value null and returns false.
		/// </summary>
		public	bool GetDefaultValue( string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Theme")
			{
				value = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.KB2 ? "Section" : "Section_UserRegionEdit";			
			}
			return value != null;
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(WebFormHelper.BeginSection(InternalName, Theme != null ? Theme.ToString() : string.Empty));
			// When there is no editable content, the result is an empty begin/end section pair.
			if (webFormPart.EditableContent != null)
			{
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(webFormPart.EditableContent);
				// The union matches both lower- and upper-case div elements, because XPath element
				// names are case-sensitive.
				XmlNode node = xmlDocument.SelectSingleNode(String.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", InternalName));
				
				if (node != null)
				{
					sb.Append(node.InnerXml);
				}
			}
			sb.Append(WebFormHelper.EndSection());
			return sb.ToString();
		}

        public override int GetHelpPageId()
        {
            return 19931;
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder s = new StringBuilder();
			String controlName = (string)GetControlNameFromId("UserRegion");
			(FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);

            XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(webFormPart.EditableContent);

            XmlNode node = xmlDocument.SelectSingleNode("//section[@controlName=\"" + controlName + "\"]");
				
            // A section already carrying this control name is returned as it stands, after its
            // referenced forms are registered. No new section is built in that case.
            if (node != null)
			{
				AddReferencedHTMLForms(xmlDocument, node);
				return node.OuterXml;
			}

            s.Append(WebLayoutHelper.BeginSection(controlName, Theme != null ? Theme.ToString() : string.Empty));

			XmlNode refNode = xmlDocument.SelectSingleNode("//table[@controlName=\"" + controlName + "\"]");
			// A table with the region's control name gets a suffix on its controlName, so the name
			// no longer equals the new section's. The table is then wrapped as the section's only
			// item.
			if(refNode != null)
			{
				//Update migratedUserRegionControlName
				refNode.Attributes["controlName"].Value = controlName + "migratedUserRegionControlName";

				AddReferencedHTMLForms(xmlDocument, refNode);

                s.Append(WebLayoutHelper.BeginSectionItem());
                s.Append(refNode.OuterXml);
                s.Append(WebLayoutHelper.EndSectionItem());
			}
			else
			{
	            // Without a matching table, the section holds one placeholder text block named
	            // from the AuxTextBlock control.
	            s.Append(WebLayoutHelper.BeginSectionItem());
	            s.Append(WebLayoutHelper.TextBlock((string)GetControlNameFromId("AuxTextBlock"), null, "User Region placeholder - Replace this textblock with the section's content"));
	            s.Append(WebLayoutHelper.EndSectionItem());
			}

            s.Append(WebLayoutHelper.EndSection());

            return s.ToString();

        }

		/// <summary>
		/// Each html element below node names a Form by its formId. That Form's inner XML is added
		/// as an HTML form section on the root WebFormNode, and the integer the root returns
		/// replaces the html element's formId.
		/// </summary>
		private void AddReferencedHTMLForms(XmlDocument xmlDocument, XmlNode node)
		{
            foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
            {
                XmlNode formNode = xmlDocument.SelectSingleNode("//Form[@id=\"" + (htmlNode.Attributes["formId"].Value) + "\"]");

                int endOfSectionId = (FormDesignerPart.RootElement as WebFormNode).AddHTMLFormSection(formNode.InnerXml);

                htmlNode.Attributes["formId"].Value = endOfSectionId.ToString();
            }
		}
	}
}
