/*
 * Writes the layout wrapper for a card component: a user control carrying the card's settings,
 * with a responsive table in its Content slot holding one row and one cell.
 * AppendAbstractWebFormStart opens these four levels and AppendAbstractWebFormEnd closes them in
 * reverse order, so each start needs a matching end around the content. WrapGridInComponent does
 * exactly that for a grid layout. Section wrappers and icon initialization code are emitted by
 * separate helpers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public static class CardComponentGeneratorHelper
    {
        public static void AppendAbstractWebFormStart(StringBuilder sb, ICardComponent cardComponent, KBModel model)
        {
            // The user control name comes from the model's general settings; if those settings are
            // missing, the null-conditional passes a null name on.
            AppendAbstractWebFormStart(sb, cardComponent, SELDAZOGeneralSettings.Get(model)?.ComponentUserControlName, model);
        }

        public static void AppendAbstractWebFormStart(StringBuilder sb, ICardComponent cardComponent, string userControlName, KBModel model)
        {
            Dictionary<string, object> userControlProperties = new Dictionary<string, object>();
            userControlProperties.Add("Title", cardComponent.Title);
            userControlProperties.Add("Collapsible", cardComponent.Collapsible);
            // Open is the inverse of StartCollapsed: a card that starts collapsed is written with
            // Open false.
            userControlProperties.Add("Open", !cardComponent.StartCollapsed);
            userControlProperties.Add("ShowBorders", cardComponent.ShowBorders);
            userControlProperties.Add("ContainsEditableForm", cardComponent.ContainsEditableForm);
            sb.Append(WebLayoutHelper.BeginUserControl(model, cardComponent.ControlResponsiveTable_ContainerNode(), userControlName, userControlProperties));
            // Content is placed in the user control's Content slot, inside a responsive table
            // named after the card's container node.
            sb.Append(WebLayoutHelper.BeginResponsiveTableForUserControlSlot(cardComponent.ControlResponsiveTable_ContainerNode(), "Content"));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
        }

        public static void AppendAbstractWebFormEnd(StringBuilder sb)
        {
            // Closes in the reverse order of AppendAbstractWebFormStart: cell, row, table, then
            // user control.
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndUserControl());
        }

        public static void StartSimpleAttributesNode(StringBuilder sb, string controlName)
        {
            // The section item must be closed before its section, as EndSimpleAttributesNode does.
            sb.Append(WebLayoutHelper.BeginSection(controlName));
            sb.Append(WebLayoutHelper.BeginSectionItem());
        }

        public static void EndSimpleAttributesNode(StringBuilder sb)
        {
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());
        }

        public static string WrapGridInComponent(System.Xml.XmlNode gridLayoutDoc, ICardComponent comp, KBModel model)
        {
            StringBuilder sb = new StringBuilder();
            AppendAbstractWebFormStart(sb, comp, model);
            // Example: the grid layout's outer XML ends up inside the single cell, between the
            // four opening and four closing fragments.
            sb.Append(gridLayoutDoc.OuterXml);
            AppendAbstractWebFormEnd(sb);
            return sb.ToString();
        }

        public static void AppendInitializationCode(StringBuilder sb, ICardComponent cardComponent, FormDesignerPart formDesignerPart)
        {
            // Only cards with an icon image get code; the emitted line sets the container's Icon
            // to the Link() of the image, written with its fully qualified name in the model.
            if (cardComponent.IconImage != null)
            {
                sb.AppendLine(cardComponent.ControlResponsiveTable_ContainerNode() + ".Icon = " + cardComponent.IconImage.GetFullQualifiedName(formDesignerPart.Model) + ".Link()");
            }
        }
    }
}
