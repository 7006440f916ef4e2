/*
 * Derives the older default description for a designer variable or attribute node. When the node
 * refers to an attribute, the text is that attribute's contextual title, title or column title.
 * The choice depends on the settings and on whether the node sits directly under a grid columns
 * node. Otherwise the description comes from the node's InternalName property.
 */
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common.Helpers.Language;
using System.Text.RegularExpressions;
using System;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public static class VersionAdapterDescriptionHelper
    {
        public static string GetVariableOldDescription(VariableNode varNode, WebPanelDesignerSettings settings)
        {
            if (varNode.IsBasedOnAttribute())
            {
                Attribute a = (Attribute)KBObject.Get(varNode.FormDesignerPart.Model, varNode.BasedOn.ObjKey);
                // The GetType comparison matches only an exact GridColumnsNode parent, not a
                // subclass; grid columns get the column title, and any other parent gets the
                // title.
                if (varNode.Parent.GetType() == typeof(GridColumnsNode))
                    return GetSingleAttributeDescription(settings, a, false);
                else
                    return GetSingleAttributeDescription(settings, a, true);
            }
            else
            {
                // A null or empty InternalName returns an empty string before any singularizing.
                if (string.IsNullOrEmpty(varNode.Attributes.GetPropertyValue<string>("InternalName")))
                {
                    return string.Empty;
                }
                string unformattedVariableTitle = Pluralizer.ToSingular(varNode.Attributes.GetPropertyValue<string>("InternalName"));
                // Inserts a space at each lowercase-to-uppercase boundary, so CustomerName becomes
                // Customer Name. HTTPCode stays as it is, because no lowercase letter comes before
                // a capital.
                Regex regex = new Regex("([a-z])([A-Z])", RegexOptions.Compiled);
                string variableDescription = regex.Replace(unformattedVariableTitle, "$1 $2");

                return variableDescription;
            }
        }

        public static string GetAttributeOldDescription(AttributeNode attNode, WebPanelDesignerSettings settings)
        {
            //Attributes
            Attribute att = null;
            KBObjectReference attReference = attNode.Attributes.GetPropertyValue<KBObjectReference>("Attribute");

            if (attReference != null)
            {
                att = attReference.GetKBObject(attNode.FormDesignerPart.Model) as Attribute;
                if (attNode.Parent.GetType() == typeof(GridColumnsNode))
                    return GetSingleAttributeDescription(settings, att, false);
                else
                    return GetSingleAttributeDescription(settings, att, true);
            }
            else
            {

                // Without an attribute reference, the description is just the singular
                // InternalName; unlike the variable case, no spaces are inserted.
                return Pluralizer.ToSingular(attNode.Attributes.GetPropertyValue<string>("InternalName"));
            }
        }

        public static string GetSingleAttributeDescription(WebPanelDesignerSettings settings, Attribute att, bool isTitle)
        {
            // The contextual title takes precedence over isTitle whenever
            // UseContextualTitleForDescriptions is on.
            if (settings.UseContextualTitleForDescriptions)
                return att.ContextualTitleProperty;
            else
                if (isTitle)
                    return att.Title;
                else
                    return att.ColumnTitle;
        }

    }
}
