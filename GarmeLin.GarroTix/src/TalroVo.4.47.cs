/*
 * Rewrites pattern-instance XML in place into a new layout, one part per public method: Print and
 * Excel actions become a modes element, and links, selection, view and tab parameters, attributes
 * and variables, order attributes and filters are each reshaped. Most steps call helpers inherited
 * from PatternImportHelper in a fixed order, and later calls select attributes that earlier calls
 * in the same method act on, such as basedOn. Loops over node lists use an explicit enumerator
 * that is disposed in a finally block. The link check also reads currentModel and
 * _dummyWebPanelObject, which are not declared in this class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Language.Parser;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Forms;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Localization;
using Jalnora.Common.Properties;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.Packages.Patterns.Custom;

using Jalnora.Architecture.Common.Categories;
using Jalnora.Architecture.Language.Services;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Udm.Framework.ModelPropertyTypeProviders;
using Jalnora.Architecture.Common.Packaging;
using Jalnora.Common.Diagnostics.Rules;
using System.Windows.Forms;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.References;
using Jalnora.Common.UI;
using Jalnora.Architecture.UI.Framework.MultiEdit;
using Jalnora.Architecture.Common.RecentlyUsed;
using Jalnora.Architecture.UI.Framework.References;
using Jalnora.Genexus.Common.Objects;
using System.Xml;
using Jalnora.Genexus.Common;
using Jalnora.Packages.Patterns;
using WebPanel = Jalnora.Genexus.Common.Objects.WebPanel;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WorkWithDevices;
using GarmeLin.SELDAZO.Common;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
        /// <summary>
        /// Scans the actions/action children and records whether actions named Excel and Print
        /// exist and what their conditions are, then writes them as Report and Export settings on
        /// the modes element.
        /// </summary>
        public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
        {
            XmlNode modesNode = objectNode.SelectSingleNode("modes");
            // Creates an empty modes element when none exists, so AddStandardMode always has a
            // node to write to.
            if (modesNode == null)
            {
                modesNode = objectNode.OwnerDocument.CreateElement("modes");
                objectNode.AppendChild(modesNode);
            }
            bool excelActionExists = false;
            bool printActionExists = false;
            string printCondition = string.Empty;
            string excelCondition = string.Empty;
            // If several actions share a name, the last condition seen wins, and a later action
            // with no condition keeps the earlier one. For example, Print with condition "A"
            // followed by a Print with no condition leaves printCondition as "A".
            IEnumerator enumr = objectNode.SelectNodes("actions/action").GetEnumerator();
            try
            {
                while (enumr.MoveNext())
                {
                    XmlNode node = (XmlNode)enumr.Current;
                    // The name attribute is read without a null check, so an action with no name
                    // attribute throws NullReferenceException.
                    if (node.Attributes["name"].Value == "Excel")
                    {
                        excelActionExists = true;
                        if (node.Attributes["condition"] != null)
                        {
                            excelCondition = node.Attributes["condition"].Value;
                        }
                    }
                    if (node.Attributes["name"].Value == "Print")
                    {
                        printActionExists = true;
                        if (node.Attributes["condition"] != null)
                        {
                            printCondition = node.Attributes["condition"].Value;
                        }
                    }
                }
            }
            finally
            {
                IDisposable disp = enumr as IDisposable;
                if (disp != null) disp.Dispose();
            }
            // Print maps to Report and Excel maps to Export.
            AddStandardMode(modesNode, "Report", printActionExists, printCondition);
            AddStandardMode(modesNode, "Export", excelActionExists, excelCondition);
        }

        /// <summary>
        /// Example: mode "Report", hasMode true and condition "X" produce Report="&lt;default&gt;"
        /// and ReportCondition="X". With hasMode false and no condition, the only result is
        /// Report="False". XmlAttributeCollection.Append replaces an existing attribute of the same
        /// name.
        /// </summary>
        public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
        {
            XmlAttribute newMode = modesNode.OwnerDocument.CreateAttribute(mode);

            if (hasMode)
            {
                newMode.Value = "<default>";
            }
            else
            {
                newMode.Value = "False";
            }
            modesNode.Attributes.Append(newMode);

            // An empty condition adds no condition attribute.
            if(condition != string.Empty)
            {
                XmlAttribute conditionAttribute = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
                conditionAttribute.Value = condition;
                modesNode.Attributes.Append(conditionAttribute);
            }
        }

		/// <summary>
		/// Four inherited transforms run on link parameters in this order. Each later call selects
		/// the same parameter nodes after the earlier calls have changed them, and the parameters
		/// element is handled last.
		/// </summary>
		public void ConvertLink(XmlDocument instanceFile)
		{
			TransformParameterElementToArguments(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
			TransformParameterElementToAttribute(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
			TransformNodeToAttribute(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
			TransformNodeToAttribute(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}

		/// <summary>
		/// For each link, checks whether the knowledge base behind currentModel has a web panel
		/// named "H" followed by the converted web panel name. For example, "Customer" is looked up
		/// as "H" + ConvertName("Customer").
		/// </summary>
		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			string warningMessage;
			IEnumerator e = instanceFile.SelectNodes("//link").GetEnumerator();
			try
			{
				while (e.MoveNext())
				{
					// A link without a webpanel attribute throws NullReferenceException here.
					XmlElement linkElementNode = (XmlElement)e.Current;
					if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(@"H" + ConvertName(linkElementNode.Attributes["webpanel"].Value.ToString()))) == null)
					{
						warningMessage = @"Link to web panel " + linkElementNode.Attributes["webpanel"].Value.ToString() + @" doesn´t exist in Knowledge Base. Fix object name in converted instance";
						LogWarning(warningMessage);
						// The instance error is logged against the node three levels above the
						// link element.
						LogInstanceError(linkElementNode.ParentNode.ParentNode.ParentNode, warningMessage);
						// The missing name is swapped for the dummy web panel's name before
						// ConvertObjectAttribute, so that conversion sees the dummy name and not
						// the missing one.
						linkElementNode.Attributes["webpanel"].Value = _dummyWebPanelObject.Name;
					}
					ConvertObjectAttribute(linkElementNode, "webpanel", ObjClass.WebPanel);
				}
			}
			finally
			{
				IDisposable disp = e as IDisposable;
				if (disp != null) disp.Dispose();
			}
		}

		/// <summary>
		/// Selection, view and tab parameters each get the same three steps: domain becomes
		/// basedOn, basedOn is converted as a Domain reference, and then names become arguments.
		/// </summary>
		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
		{
			TransformParameterElementToAttribute(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
			ConvertObjectAttribute(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
			TransformParameterElementToArguments(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");
			TransformParameterElementToAttribute(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
			ConvertObjectAttribute(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
			TransformParameterElementToArguments(instanceFile.DocumentElement, "//view/parameters/parameter", "name");
			TransformParameterElementToAttribute(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
			ConvertObjectAttribute(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
			TransformParameterElementToArguments(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}

		public void ConvertAttributesAndVariables(XmlDocument instanceFile)
		{
			TransformParameterElementToAttribute(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
			ConvertObjectAttribute(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
			// Only attribute elements whose name starts with "&" are selected here.
			TransformNodeToAttribute(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");
			XmlAttribute attributeValue;
			// Example: a variable named "&Total" with value "0" becomes name "Total" and gains
			// onLoadValue="0". An absent or empty value adds nothing.
			IEnumerator e = instanceFile.DocumentElement.SelectNodes("//attributes/variable").GetEnumerator();
			try
			{
				while (e.MoveNext())
				{
					XmlNode variableNode = (XmlNode)e.Current;
					if (variableNode.Attributes["name"].Value.StartsWith(@"&"))
					{
						// Removes only the first leading "&", so "&&X" becomes "&X".
						variableNode.Attributes["name"].Value = variableNode.Attributes["name"].Value.Substring(1);
					}
					if (variableNode.Attributes["value"] != null && !string.IsNullOrEmpty(variableNode.Attributes["value"].Value))
					{
						attributeValue = variableNode.OwnerDocument.CreateAttribute("onLoadValue");
						attributeValue.Value = variableNode.Attributes["value"].Value;
						variableNode.Attributes.Append(attributeValue);
					}
				}
			}
			finally
			{
				IDisposable disp = e as IDisposable;
				if (disp != null) disp.Dispose();
			}
			// This runs after the loop, so the name-to-attribute step applies only to attribute
			// elements that remain.
			TransformParameterElementToAttribute(instanceFile.DocumentElement, "//attribute", "name", "attribute");
			ConvertObjectAttribute(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
			// Runs last, when variable names no longer carry a leading "&".
			FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
		}

		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
			// The name is turned into an attribute reference before the order/orderAttribute nodes
			// are transformed.
			TransformParameterElementToAttribute(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
			ConvertObjectAttribute(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
			TransformNodeToAttribute(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
		}

		/// <summary>
		/// For each filterAttribute, normalizes saveState, converts the name, marks disabled
		/// filters read-only and converts any controlInfo. The saveState, name and Enable
		/// attributes are read without null checks, so a missing one throws.
		/// </summary>
		public void ConvertFilters(XmlDocument instanceFile)
		{
			XmlAttribute attributeReadOnlyValue;
			IEnumerator e = instanceFile.DocumentElement.SelectNodes("//filterAttribute").GetEnumerator();
			try
			{
				while (e.MoveNext())
				{
					XmlNode filterAttribute = (XmlNode)e.Current;
					// saveState "<default>" becomes "True". Any other value is left unchanged.
					if (filterAttribute.Attributes["saveState"].Value == @"<default>")
					{
						filterAttribute.Attributes["saveState"].Value = @"True";
					}
					if (filterAttribute.Attributes["saveState"].Value == @"<defautl>")
					{
						filterAttribute.Attributes["saveState"].Value = @"True";
					}
					filterAttribute.Attributes["name"].Value = ConvertName(filterAttribute.Attributes["name"].Value);
					// ToLower makes "False" and "FALSE" match. Any other Enable value adds no
					// readOnly attribute.
					if (filterAttribute.Attributes["Enable"].Value.ToLower() == @"false")
					{
						attributeReadOnlyValue = filterAttribute.OwnerDocument.CreateAttribute("readOnly");
						attributeReadOnlyValue.Value = @"True";
						filterAttribute.Attributes.Append(attributeReadOnlyValue);
					}
					ConvertFilterControlInfo(filterAttribute);
				}
			}
			finally
			{
				IDisposable disp = e as IDisposable;
				if (disp != null) disp.Dispose();
			}
			// Domain-to-basedOn conversion and the variable fix run after the loop, and the
			// filterAttributes container is transformed last.
			TransformParameterElementToAttribute(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
			ConvertObjectAttribute(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
			FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
			TransformNodeToAttribute(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
		}

		/// <summary>
		/// Returns early when there is no controlInfo child. Otherwise it transforms itemValues to
		/// itemValue first, so the Attribute conversion can read itemValue, and then converts
		/// itemDescription.
		/// </summary>
		public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
		{
			if (filterAttributeNode.SelectSingleNode("controlInfo") == null)
			{
				return;
			}
			// SelectSingleNode returns only the first controlInfo child, so any further ones are
			// left untouched.
			XmlElement controlInfoElement = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
			TransformParameterElementToAttribute(controlInfoElement, "itemValues", "itemValue");
			ConvertObjectAttribute(controlInfoElement, "itemValue", ObjClass.Attribute);
			ConvertObjectAttribute(controlInfoElement, "itemDescription", ObjClass.Attribute);
		}
	}
}
