/*
 * Builds the two web form renderings of a user region node. GetWebForm wraps the part's editable
 * HTML for this region in a themed section. GetAbstractWebForm builds a layout section from the
 * editable XML: it reuses an existing section or table registered under the region's control name,
 * or emits a placeholder text block. When existing content is reused, AddReferencedHTMLForms
 * copies each referenced form into the root web form node and rewrites the formId references.
 * GetDefaultValue picks the Theme default from the root node's generator.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

using LanviRa.Resources;

using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Language.Services;
using Jalnora.Common.Properties;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Services;
using Jalnora.Genexus.Common.Helpers;

using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.DomParser;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// GetAbstractWebForm passes the ids "UserRegion" and "AuxTextBlock" from these ControlDef
	/// entries to GetControlNameFromId.
	/// </summary>
	[NodeDefinition("UserRegion", false, "LanviRa.Resources.Icons, UserRegion",
        typeof(Icons), InternalNameDescription = "Id", InternalNameVisible = false)]
	[ControlDef("AuxTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Invisible, "I_UserRegion_TextBlock_{InternalName}", true)]
	[ControlDef("UserRegion", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Invisible, "I_UserRegion_{InternalName}", true)]
	public class UserRegionNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
	{
        #region General

        #region Properties

        #region Theme

        [BaseClassType(BaseClassTypesEnum.UserDefinedClasses)]
        [NodePropertyDefinition]
        [Description("Class")]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public ClassType Theme
        {
            get { return GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            // Only "Theme" gets a default, so any other property name leaves value null and
            // returns false.
            if (propertyName == "Theme")
            {
                // An AccordionSections root yields "Section", and every other generator yields
                // "Section_UserRegionEdit".
                value = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AccordionSections ? "Section" : "Section_UserRegionEdit";
            }
            return value != null;
        }

        #endregion

        #endregion

        #region Generation

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
		{
            StringBuilder bld = new StringBuilder();

            // A null Theme becomes an empty class string.
            bld.Append(WebFormHelper.BeginSection(this.InternalName, this.Theme != null ? this.Theme.ToString() : string.Empty));

            // With no editable content, the result is just an empty section.
            if (webFormPart.EditableContent != null)
            {
                XmlDocument eContent = new XmlDocument();
                eContent.LoadXml(webFormPart.EditableContent);

                #region HTML

                // XPath is case-sensitive, so both div and DIV tags are matched, and only the
                // first match in document order is used.
                XmlNode node = eContent.SelectSingleNode(string.Format("//div[@id=\"{0}\"] | //DIV[@id=\"{0}\"]", this.InternalName));

                if (node != null)
                {
                    // InnerXml copies only the div's children, so the div itself is dropped and
                    // the section wrapper replaces it.
                    bld.Append(node.InnerXml);
                }

                #endregion 
            }

            bld.Append(WebFormHelper.EndSection());

            return bld.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder bld = new StringBuilder();

			// The name is registered as non-deletable before any early return, so every path keeps
			// it.
			string sectionName = (string)GetControlNameFromId("UserRegion"); //"I_UserRegion_" + this.InternalName
			(FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(sectionName);

			// With no editable content this document stays empty, both lookups find nothing, and
			// the placeholder branch runs.
			XmlDocument eContent = new XmlDocument();
			if (webFormPart.EditableContent != null)
			{
				eContent.LoadXml(webFormPart.EditableContent);
			}

			#region AuxilliaryObjects

			// An existing section is returned whole as OuterXml, without the BeginSection wrapper
			// built below.
			XmlNode auxSection = eContent.SelectSingleNode(@"//section[@controlName=""" + sectionName + @"""]");
            if (auxSection != null)
            {
                #region Generate web forms that need this aux section

                AddReferencedHTMLForms(eContent, auxSection);

                #endregion

                return auxSection.OuterXml;
            }

            bld.Append(WebLayoutHelper.BeginSection(sectionName, this.Theme != null ? this.Theme.ToString() : string.Empty));

			// For InternalName "R1" this looks for a table named "I_UserRegion_R1", which is then
			// renamed "I_UserRegion_R1migratedUserRegionControlName".
			XmlNode auxTable = eContent.SelectSingleNode(@"//table[@controlName=""" + sectionName + @"""]");
            if (auxTable != null)
            {
                //It is necessary to migrate the user control name, because this is a user region and that name cannot be used to instantiate the user control in the MainPanel
                auxTable.Attributes["controlName"].Value = sectionName + "migratedUserRegionControlName";

                #region Generate web forms that need this aux table

                // The rename and the formId rewrites change the loaded document in place, so they
                // must happen before OuterXml is read.
                AddReferencedHTMLForms(eContent, auxTable);

                #endregion

                bld.Append(WebLayoutHelper.BeginSectionItem());
                bld.Append(auxTable.OuterXml);
                bld.Append(WebLayoutHelper.EndSectionItem());
            }
            else
            {
                bld.Append(WebLayoutHelper.BeginSectionItem());
                bld.Append(WebLayoutHelper.TextBlock((string)GetControlNameFromId("AuxTextBlock"), null, "User Region placeholder - Replace this textblock with the section's content"));
                bld.Append(WebLayoutHelper.EndSectionItem());
            }

            bld.Append(WebLayoutHelper.EndSection());

            #endregion

			return bld.ToString();
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddReferencedHTMLForms(XmlDocument xmlDocument, XmlNode node)
        {
            // Each nested html element points by formId to a Form element anywhere in the
            // document.
            foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
            {
                // The old formId is read here, before it is overwritten below.
                XmlNode web = xmlDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]");
                // The form's inner XML becomes a new section on the root node, and the id it
                // returns replaces the reference.
                int formId = ((WebFormNode)this.FormDesignerPart.RootElement).AddHTMLFormSection(web.InnerXml);
                htmlNode.Attributes["formId"].Value = formId.ToString();
            }
        }

        #endregion

        #region Help

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 19931;
        }

        #endregion

        #endregion
    }
}
