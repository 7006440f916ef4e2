/*
 * Supplies the editor's preview data for GarroTix pattern instance elements. The abstract base
 * binds to one element and forwards every change of its pattern part to InstanceChanged. It also
 * answers the object key, theme, in-grid action map and action-group queries; the two subclasses
 * choose the template names. The entity-manager provider builds an unsaved WebPanel: it first
 * merges variables from the element, its sub-grids and its tabular components. It then renders the
 * web form from a trimmed copy of the instance and splices the sub-grid and tabular forms into
 * placeholder components. The grid provider also reports which filter controls are hidden.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Environment;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.InterestsManagement;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Environment;
using Jalnora.SELDAZO.Common.Preview;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.PatternParts;
using GarmeLin.K2B.Common.Helpers;
using GarmeLin.K2B.Common.Preview;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Artech.Udm.Framework;
using System.Xml;
using LanviRa.Base;
using System.Collections;
using System.Text;
using LanviRa.Utils.Preview;
using LanviRa.Utils;

namespace GarmeLin.GarroTix.Editor
{
	public abstract class GarroTixPreviewProvider : PatternPreviewProvider
	{
		/// <summary>
		/// Element the preview is built for; its Instance supplies the model, key, parent
		/// transaction and settings used by every method below.
		/// </summary>
		protected readonly PatternInstanceElement m_element;
		/// <summary>
		/// Captured once at construction and returned unchanged by GetObjectKey.
		/// </summary>
		protected readonly EntityKey m_instanceKey;

		public GarroTixPreviewProvider(PatternInstanceElement element)
			: base(element.Instance.Model)
		{
			m_element = element;
			m_instanceKey = element.Instance.Key;
			// Each change to the owning pattern part raises InstanceChanged so the preview can be
			// rebuilt; the handler stays attached for the part's lifetime.
			GetPatternInstance().PatternPart.InstanceChanged += PatternPart_InstanceChanged;
		}

		/// <summary>
		/// Locates, in a fresh dummy copy, the element at the same path as instanceElement.
		/// </summary>
		public static PatternInstanceElement CreateAndGetDummyInstanceElement(PatternInstance instance, PatternInstanceElement instanceElement)
		{
			return GetPreviewInstanceElement(CreateDummyPatternInstanceFoPreview(instance), instanceElement);
		}

        private static PatternInstanceElement GetPreviewInstanceElement(PatternInstance instance, PatternInstanceElement nodeToFind)
        {
            // Only elements inside the cloned transaction branch can be found here, since nothing
            // else is copied into the dummy instance.
            return instance.PatternPart.SelectSingleElement(nodeToFind.Path);
        }

        /// <summary>
        /// Creates a copy of the instance with just enough information to generate the preview
        /// </summary>
        public static PatternInstance CreateDummyPatternInstanceFoPreview(PatternInstance patternInstance)
		{
			// The dummy shares the original's Parent and KBObjectKey, so templates reading the
			// parent transaction see the real one. Edits made to the dummy for the preview, such
			// as the tab setting change, leave the real instance untouched.
			PatternInstance dummyInstance = new PatternInstance(patternInstance.Model, K2BPattern.EntityServices.Guid);
			dummyInstance.Name = patternInstance.Name + "Preview";
			dummyInstance.Parent = patternInstance.Parent;
			dummyInstance.KBObjectKey = patternInstance.Parent.Key;

			PatternInstanceElement newRoot = dummyInstance.PatternPart.RootElement;
			var currentRoot = patternInstance.PatternPart.RootElement;

			// Only the "transaction" child of the root is cloned under the new root.
			var transactionCopy = currentRoot.SelectSingleElement("transaction").CreateClone(newRoot);
			newRoot.Children.Add(transactionCopy);

			return dummyInstance;
		}
		private void PatternPart_InstanceChanged(object sender, InstanceChangedEventArgs e)
		{
			InstanceChanged();
		}

		public override EntityKey GetObjectKey()
		{
			return m_instanceKey;
		}

		public override Guid GetPatternGuid()
		{
			return K2BPattern.EntityServices.Guid;
		}

		public override PatternInstance GetPatternInstance()
		{
			return m_element.Instance as PatternInstance;
		}

		public override PatternInstanceElement GetPatternInstanceElement()
		{
			return m_element;
		}

		protected override KBObject GetStyleObject()
		{
			// Uses the instance theme first; otherwise it falls back to the general settings,
			// reading the responsive theme property when generating responsive and "Theme"
			// otherwise. It returns null when neither is set.
			GarroTixInstance instance = GarroTixInstance.FastLoad(m_element.Instance as PatternInstance);
			KBObject style = instance.Theme;
			if (style == null)
			{
				K2BGeneralSettings k2bSettings = K2BGeneralSettings.Get(instance.Model);
				string themeProperty = (instance.ShouldGenerateResponsive()) ? PropertiesDefinition.ResponsiveWebThemeProperty.Instance.Name : "Theme";
				if (k2bSettings.GetPropertyValue<KBObjectReference>(themeProperty) != null)
				{
					style = k2bSettings.GetPropertyValue<KBObjectReference>(themeProperty).GetKBObject(instance.Model);
				}
			}
			return style;
		}

		protected override string GetGridActionsMap()
		{
			Dictionary<string, string> transformations = new Dictionary<string, string>();
			GarroTixSettings k2bSettings = GarroTixSettings.Get(m_element.Instance.Model);
			// The quotes are written as \" inside the string so each HTML snippet can sit inside
			// the double-quoted value built at the return.
			transformations["Update"] = "<img class=\\\"Image_Action\\\" title=\\\"" + k2bSettings.StandardActions.Update.Caption +
										"\\\" src=\\\"" + GetImageUrl(k2bSettings.StandardActions.Update.Image) + "\\\">";
			transformations["Delete"] = "<img class=\\\"Image_Action\\\" title=\\\"" + k2bSettings.StandardActions.Delete.Caption +
											"\\\" src=\\\"" + GetImageUrl(k2bSettings.StandardActions.Delete.Image) + "\\\">";

			// An in-grid action named "Update" or "Delete" replaces the seeded entry, because the
			// indexer overwrites existing keys.
			foreach (PatternInstanceElement action in m_element.SelectElements(".//action").Where((e) =>
				{ return e.Attributes.GetPropertyValue<string>("layout") == "InGrid"; }))
			{
				KBObject image = action.Attributes.GetPropertyValue<KBObject>("image");
				if (image != null)
				{
					transformations[action.Attributes.GetPropertyValue<string>("name")] = "<img class=\\\"Image_Action\\\" title=\\\"" + action.Attributes.GetPropertyValue<string>("caption") +
						"\\\" src=\\\"" + GetImageUrl(image as Image) + "\\\">";
				}
				else
				{
					// An action without an image is shown as a plain anchor holding its name.
					transformations[action.Attributes.GetPropertyValue<string>("name")] = "<a>" + action.Attributes.GetPropertyValue<string>("name") + "</a>";
				}
			}

			// With only the two seeded entries the result is [{name:"Update", value:"<img
			// ...>"},{name:"Delete", value:"<img ...>"}]; keys are unquoted, so it is a JavaScript
			// literal rather than strict JSON.
			return "[" + string.Join(",", transformations.Keys.Select(k => "{name:\"" + k + "\", value:\"" + transformations[k] + "\"}")) + "]";
		}

		protected static IEnumerable<ActionGroupPreviewMetadata> ExtractActionGroupMetadata(PatternInstanceElement e)
		{
			// Covers in-grid actionGroup elements at any depth under e. Each child item becomes a
			// variable "&GroupAction_" plus its name; the caption falls back to the name when
			// empty. The query is lazy and runs when enumerated.
			return e.SelectElements(".//actionGroup").Where((el) =>
				{ return el.Attributes.GetPropertyValue<string>("layout") == "InGrid"; }).Select((el) =>
				{
					return new ActionGroupPreviewMetadata()
					{
						Caption = el.Attributes.GetPropertyValue<string>("caption"),
						Items = el.Children.Select((item) =>
							{
								return new ActionGroupItemPreviewMetadata()
								{
									VariableName = "&GroupAction_" + item.Attributes.GetPropertyValue<string>("name"),
									Caption = (string.IsNullOrEmpty(item.Attributes.GetPropertyValue<string>("caption"))) ? item.Attributes.GetPropertyValue<string>("name") : item.Attributes.GetPropertyValue<string>("caption"),
									Image = item.Attributes.GetPropertyValue<Image>("image")
								};
							}).ToList()
					};
				});
		}
	}

	public class EntityManagerPreviewProvider : GarroTixPreviewProvider
	{
		public EntityManagerPreviewProvider(PatternInstanceElement e)
			: base(e)
		{
		}

		public override string GetVariablesDKT()
		{
			return "AllObjectVariables";
		}

		public override string GetWebFormDKT()
		{
			return "EntityManagerWebForm";
		}

		protected override KBObject GetObjectForElement()
		{
			// The panel is never saved; it only carries the merged variables and web form.
			// Variables are filled first, so the panel already holds them when the web form
			// templates receive it.
			WebPanel panel = new WebPanel(GetPatternInstance().Model);
			UpdateVariables(panel);
			UpdateWebForm(panel);
			return panel;
		}

		private void UpdateWebForm(WebPanel obj)
		{
			// Renders from a dummy copy; the element is found in it by path, so the tab change
			// below stays local to the preview.
			PatternInstance instance = CreateDummyPatternInstanceFoPreview(GetPatternInstance());
			UpdateTabsNotIncludedInUrl(instance);
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(GetWebFormSource((new GeneratedObject(instance.PatternPart.SelectSingleElement(GetPatternInstanceElement().Path))).GetWebFormPartContent(obj)));

			IncludeSubWorkWithForms(obj, doc);

			IncludeTabularForms(obj, doc);
			UpdateTitleCaption(doc);

			obj.WebForm.EditableContent = doc.OuterXml;
		}

		private void UpdateTabsNotIncludedInUrl(PatternInstance patternInstance)
		{
			// The "//" path walks every components element in the copy; a Tabs distribution with
			// the code in the URL is switched off for the preview.
			foreach (var component in patternInstance.PatternPart.RootElement.SelectElements("//components").Where((elem) =>
			{
				return elem.Attributes.GetPropertyValue<string>("componentDistribution") == "Tabs" && elem.Attributes.GetPropertyValue<bool>("tabCodeIncludedInURL");
			}))
			{
				component.Attributes.SetPropertyValue("tabCodeIncludedInURL", false);
			}
		}

		private void UpdateTitleCaption(XmlDocument doc)
		{
			var textBlock = doc.SelectSingleNode("//textblock[@controlName='K2BPgmDesc']");
			if (textBlock != null)
			{
				// Sets the caption to the description plus " - ", e.g. "Customers - ".
				textBlock.Attributes["caption"].Value = m_element.Attributes.GetPropertyValue<string>("description") + " - ";
			}
		}

		private void IncludeTabularForms(WebPanel obj, XmlDocument doc)
		{
			// For each general or paralelTransaction element it looks for the placeholder named by
			// ControlNames.ComponentWebComponent(code); elements without a placeholder in the form
			// are skipped.
			foreach (PatternInstanceElement element in m_element.SelectElements(".//general|.//paralelTransaction"))
			{
				XmlNode nodeToReplace = doc.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(element.Attributes.GetPropertyValue<string>("code")) + "']");
				if (nodeToReplace != null)
				{
					string content = GeneratedObject.GetPartContent(obj, obj.WebForm, GetPatternInstance(), element, GetTemplatesPath(), "TabularComponentWebForm");
					content = GetWebFormSource(content);
					XmlDocument tabularRaw = new XmlDocument();
					tabularRaw.LoadXml(content);
					string contentInDisplayMode = element.Attributes.GetPropertyValue<string>("contentInDisplayMode");
					// "Attributes" keeps the attributes table and drops the transaction component.
					// "Transaction" and "WebComponent" drop the table and put the first layout
					// table of the transaction's or web component's form where the component was.
					// Any other value leaves the template output as rendered.
					switch (contentInDisplayMode)
					{
						case "Attributes":
							XmlNode transactionComponent = tabularRaw.SelectSingleNode("//component[@controlName='TransactionComponent']");
							if (transactionComponent != null)
							{
								// Remove the component to replace for the preview for a panel (could also render the attributes of the transaction)
								transactionComponent.ParentNode.RemoveChild(transactionComponent);
							}
							break;
						case "Transaction":
						case "WebComponent":
							XmlNode tableToReplace = tabularRaw.SelectSingleNode("//table[@controlName='TableAttributes']");
							if (tableToReplace != null)
							{
								tableToReplace.ParentNode.RemoveChild(tableToReplace);
							}
							XmlNode parent = null;
							XmlNode transactionNode = tabularRaw.SelectSingleNode("//component[@controlName='TransactionComponent']");
							if (transactionNode != null)
							{
								parent = transactionNode.ParentNode;
								parent.RemoveChild(transactionNode);
							}
							XmlDocument webformComponentDoc = new XmlDocument();
							// When the web component is null, webformComponentDoc stays empty, its
							// DocumentElement is null, and nothing is appended below.
							if (contentInDisplayMode == "Transaction")
							{
								Transaction childTransaction = GetTransactionForTabularElement(element);
								webformComponentDoc.LoadXml(childTransaction.WebForm.EditableContent);
							}
							else
							{
								WebPanel webComponent = element.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
								if (webComponent != null)
								{
									webformComponentDoc.LoadXml(webComponent.WebForm.EditableContent);
								}
							}
							if (parent != null && webformComponentDoc.DocumentElement != null)
							{
								parent.AppendChild(tabularRaw.ImportNode(webformComponentDoc.SelectSingleNode("//layout/table"), true));
							}
							break;
					}

					XmlNode grandParent = nodeToReplace.ParentNode;
					// The whole parent of the placeholder is emptied, not just the placeholder, so
					// its siblings are removed too before the tabular layout table is inserted.
					grandParent.RemoveAll();
					grandParent.AppendChild(doc.ImportNode(tabularRaw.SelectSingleNode("//layout/table"), true));
				}
			}
		}

		private Transaction GetTransactionForTabularElement(PatternInstanceElement tabular)
		{
			Transaction transaction = null;
			// A "ParalelTransaction" uses its related transaction; every other type uses the
			// instance's parent, which is null if that parent is not a Transaction.
			if (tabular.Type == "ParalelTransaction")
			{
				transaction = tabular.Attributes.GetPropertyValue<Transaction>("relatedTransaction");
			}
			else
			{
				transaction = GetPatternInstance().Parent as Transaction;
			}

			return transaction;
		}

		private void IncludeSubWorkWithForms(WebPanel obj, XmlDocument doc)
		{
			// Same splicing as the tabular forms, rendering each sub-grid with the
			// BaseGridObjectWebForm template and replacing the placeholder's parent contents.
			foreach (PatternInstanceElement element in m_element.SelectElements(".//subWorkWith"))
			{
				XmlNode nodeToReplace = doc.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(element.Attributes.GetPropertyValue<string>("code")) + "']");
				if (nodeToReplace != null)
				{
					string content = GeneratedObject.GetPartContent(obj, obj.WebForm, GetPatternInstance(), element, GetTemplatesPath(), "BaseGridObjectWebForm");
					content = GetWebFormSource(content);
					XmlDocument rawContent = new XmlDocument();
					rawContent.LoadXml(content);
					XmlNode secondaryGridGrandParent = nodeToReplace.ParentNode;
					secondaryGridGrandParent.RemoveAll();
					secondaryGridGrandParent.AppendChild(doc.ImportNode(rawContent.SelectSingleNode("//layout/table"), true));
				}
			}
		}

		private void UpdateVariables(WebPanel obj)
		{
			// Strips the Part wrapper from each sub-grid and tabular variables part and
			// concatenates them.
			StringBuilder variablesBuilder = new StringBuilder();
			foreach (PatternInstanceElement element in m_element.SelectElements(".//subWorkWith"))
			{
				variablesBuilder.Append(new GeneratedObject(element).GetVariablesPartContent(obj).Replace(string.Format(@"<Part type=""{0}"">", PartType.Variables), "").Replace("</Part>", ""));
			}

			foreach (PatternInstanceElement element in m_element.SelectElements(".//general | .//paralelTransaction"))
			{
				variablesBuilder.Append(GeneratedObject.GetPartContent(obj, obj.Variables, GetPatternInstance(), element, GetTemplatesPath(), "TabularComponentVariables").Replace(string.Format(@"<Part type=""{0}"">", PartType.Variables), "").Replace("</Part>", ""));
			}

			// Wraps the element's own variables and the collected ones in a single <Variables>
			// root. For example, own <Variable Name="A"/> plus collected <Variable Name="a"/>
			// gives <Variables><Variable Name="A"/><Variable Name="a"/></Variables>.
			string preparedVariables = new GeneratedObject(GetPatternInstanceElement()).GetVariablesPartContent(obj).Replace(string.Format(@"<Part type=""{0}"">", PartType.Variables), "<Variables>").Replace("</Part>", variablesBuilder.ToString() + "</Variables>");

			XmlDocument variablesDoc = new XmlDocument();
			variablesDoc.LoadXml(preparedVariables);
			List<XmlNode> nodesToRemove = new List<XmlNode>();
			List<string> processedVariablesNames = new List<string>();
			// Names are compared ignoring case, and the first occurrence wins; in the example the
			// later "a" is dropped. Removals are collected and applied after the scan so the node
			// list being walked is not changed.
			foreach (XmlNode node in variablesDoc.SelectNodes("//Variable"))
			{
				string varName = node.Attributes["Name"].Value;
				if (processedVariablesNames.Any((adv) => { return adv.Equals(varName, StringComparison.InvariantCultureIgnoreCase); }))
				{
					nodesToRemove.Add(node);
				}
				else
				{
					processedVariablesNames.Add(varName);
				}
			}
			foreach (XmlNode nodeToRemove in nodesToRemove)
			{
				nodeToRemove.ParentNode.RemoveChild(nodeToRemove);
			}

			VariableTransformation.Deserialize<KMString>(variablesDoc.OuterXml, obj.Variables);

			// Variables are not correctly loaded by deserializing from the doc since they are also references to the transaction variables (they belog to both)
			foreach (PatternInstanceElement element in m_element.SelectElements(".//general | .//paralelTransaction"))
			{
				// Adds a clone of each non-standard variable of the tabular transaction unless a
				// variable with the same name, ignoring case, is already on the panel.
				foreach (Variable variable in GetTransactionForTabularElement(element).Variables.Variables.Where(v => !v.IsStandard))
				{
					if (obj.Variables.Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != variable.Name.ToLowerInvariant()))
					{
						obj.Variables.Variables.Add(variable.Clone(obj.Variables));
					}
				}

				// In WebComponent mode the web component's non-standard variables are merged by
				// the same name rule.
				if (element.Attributes.GetPropertyValue<string>("contentInDisplayMode") == "WebComponent")
				{
					WebPanel webComponent = element.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
					if (webComponent != null)
					{
						foreach (Variable variable in webComponent.Variables.Variables.Where(v => !v.IsStandard))
						{
							if (obj.Variables.Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != variable.Name.ToLowerInvariant()))
							{
								obj.Variables.Variables.Add(variable.Clone(obj.Variables));
							}
						}
					}
				}
			}
		}

		protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
		{
			// The "//" path gathers action groups of every subWorkWith in the instance; the value
			// argument is not used.
			return m_element.SelectElements("//subWorkWith").SelectMany((e) => ExtractActionGroupMetadata(e));
		}
	}

	public class GridObjectPreviewProvider : GarroTixPreviewProvider
	{
		public GridObjectPreviewProvider(PatternInstanceElement e)
			: base(e)
		{
		}

		public override string GetVariablesDKT()
		{
			return "AllObjectVariables";
		}

		public override string GetWebFormDKT()
		{
			return "BaseGridObjectWebForm";
		}

		protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
		{
			// Only action groups under this grid element are returned.
			return ExtractActionGroupMetadata(m_element);
		}

		protected override List<string> GetInvisibleControlNames()
		{
			// Each filterAttribute whose "visible" is false yields two control names: for a name
			// "Country" these are "&Country" and "LanviRaTable_AttributeContainerCountry".
			return m_element.SelectElements("//filterAttribute").Where((v) =>
				{ return !v.Attributes.GetPropertyValue<bool>("visible"); }).SelectMany(v =>
					new string[] { "&" + v.Attributes.GetPropertyValue<string>("name"), "LanviRaTable_AttributeContainer" + v.Attributes.GetPropertyValue<string>("name") }).ToList();
		}
	}
}
