/*
 * Turns an existing web panel whose form root is abstract into a new dynamic-layout web panel.
 * Execute runs a fixed chain of modal dialogs: the object name, the user region root table, then
 * the textblocks, variables, actions, actions tables and attributes tables to make dynamic.
 * Cancelling any dialog ends the chain before the new object is saved. Every step edits one
 * XmlDocument parsed from the source form and adds the XML nodes it claims to a shared list, so
 * the later table steps can skip tables holding earlier choices. PrepareLayout and UpdateWebPanel
 * then trim the XML, copy the referenced variables, store the form and save the new object.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.LayoutExtraction;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using LanviRa.Utils;
using LanviRa.Resources;

using LayoutNodes = Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Messages = LanviRa.Resources.Messages;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutExtraction
{
	public class LayoutExtractionWizard : DynamicLayoutExtractionWizardImplementation
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Execute(KBObject kbo)
		{
			// The try covers the whole wizard, so a thrown exception at any step, including a null
			// reference from an XPath query that finds no table, ends in the error dialog and is
			// not passed to the caller.
			try
			{
				if (GetLayoutObjectName(out string objectName))
				{
					// This runs after the name dialog, so choosing a name for a source that is not
					// a web panel, or whose form is not abstract, still ends in the catch below.
					XmlDocument xmlDoc = GetAbstractXML(kbo);
					string userRegionControlName = null;
					WebPanel layout = null;
					FormDesignerPart layoutFormPart;
					LayoutDefinitionUIElementsNode uiElementsNode = null;
					List<XmlNode> usedXmlNodes;

					if (GetUserRegionRootControlName(xmlDoc, out userRegionControlName))
					{
						// The layout object is created only after the root table is chosen, so
						// cancelling either of the first two dialogs creates nothing.
						layout = (WebPanel)InitializeLayout(objectName, kbo);
						layoutFormPart = layout.Parts.Get<FormDesignerPart>();
						// uiElementsNode sits under the layout root and receives one child node
						// per component chosen in the extraction steps.
						uiElementsNode = new LayoutDefinitionUIElementsNode((BaseDesignerNode)layoutFormPart.RootElement, layoutFormPart);
						layoutFormPart.RootElement.Children.Add(uiElementsNode);
						// The list is shared by all extraction steps and records each XML element
						// they have renamed or emptied.
						usedXmlNodes = new List<XmlNode>();
						// A user region with at least one grid makes a grid layout, and
						// UpdateGridControlName then requires exactly one grid.
						if (UserRegionContainsGrid(userRegionControlName, xmlDoc))
						{
							(layoutFormPart.RootElement as LayoutDefinitionRootNode).LayoutType = DynamicLayoutTypeEnum.Grid;
							UpdateGridControlName(userRegionControlName, layoutFormPart.RootElement as LayoutDefinitionRootNode, xmlDoc);
						}
						else
						{
							(layoutFormPart.RootElement as LayoutDefinitionRootNode).LayoutType = DynamicLayoutTypeEnum.StaticCode;
						}
						// The order matters because the two table steps read usedXmlNodes: tables
						// holding an already chosen textblock, variable or action are excluded,
						// and tables chosen as actions tables are excluded from the attributes
						// step.
						if (ExtractTextBlockNodes(userRegionControlName, xmlDoc, uiElementsNode, usedXmlNodes))
						{
							if (ExtractVariableNodes(userRegionControlName, xmlDoc, uiElementsNode, usedXmlNodes))
							{
								if (ExtractActionNodes(userRegionControlName, xmlDoc, uiElementsNode, usedXmlNodes))
								{
									if (ExtractActionsNodes(userRegionControlName, xmlDoc, uiElementsNode, usedXmlNodes))
									{
										if (ExtractAttributesNodes(userRegionControlName, xmlDoc, uiElementsNode, usedXmlNodes))
										{
											// PrepareLayout renames the user region table, so it
											// must run after the extraction steps, which still
											// look that table up by its original controlName.
											PrepareLayout(xmlDoc, layoutFormPart.RootElement as LayoutDefinitionRootNode, userRegionControlName);
											// The edited XML becomes the new layout's web form
											// here, and the source panel's variables are copied
											// into the layout.
											UpdateWebPanel(layout, kbo as WebPanel, xmlDoc);
											layout.Save();
											ShowSuccessMessages();
											UIServices.DocumentManager.OpenDocument(layout, new OpenDocumentOptions());
										}
									}
								}
							}
						}
					}
				}
			}
			catch (System.Exception e)
			{
				MessageBox.Show(string.Format(Messages.ErrorLayoutExtractorMessage, e.Message), Messages.ErrorLayoutExtractorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
				// kbo may be null here because the catch also receives exceptions thrown before
				// any check on kbo.
				ErrorHandler.ErrorToEventViewer(e, kbo != null ? kbo.Model : null);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ShowSuccessMessages()
		{
			CommonServices.Output.AddLine(Messages.DynamicLayoutExtracted);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlDocument GetAbstractXML(KBObject kbo)
		{
			// The source must be a web panel whose form root is abstract; either failure throws a
			// WebPanelDesignerException that Execute turns into the error dialog.
			WebPanel wp = kbo as WebPanel;

			if (wp == null)
			{
				throw new WebPanelDesignerException(Messages.ObjectToExtractNotFound);
			}

			if (!WebLayoutHelper.WebPanelFormRootIsAbstract(wp))
			{
				throw new WebPanelDesignerException(Messages.PELRETECLayoutObjectDoesNotContainAbstractForm);
			}

			XmlDocument abstractForm = new XmlDocument();
			// The parsed copy is changed in place by every later step and is stored only into the
			// new layout; this code never writes it back to the source panel.
			abstractForm.LoadXml(wp.WebForm.EditableContent);
			return abstractForm;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateGridControlName(string userRegionControlName, LayoutDefinitionRootNode root, XmlDocument doc)
		{
			// SelectSingleNode returns the first table with this controlName in document order,
			// and the query then collects every grid below it at any depth.
			var grid = doc.SelectSingleNode(String.Format(".//table[@controlName='{0}']", userRegionControlName)).SelectNodes(".//grid");
			// Zero grids or two or more grids both throw, so the loop below renames exactly one
			// node.
			if (grid.Count != 1)
			{
				throw new WebPanelDesignerException(Messages.SDUserRegionMustContainOneGrid);
			}
			foreach (XmlNode node in grid)
			{
				// The grid takes the control name that the layout root issues for the id "Grid".
				node.Attributes["controlName"].Value = root.GetControlNameFromId("Grid");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool GetLayoutObjectName(out string objectName)
		{
			LayoutObjectNameSelection objectNameSelection = new LayoutObjectNameSelection();
			// ShowDialog blocks until the dialog closes; any result other than OK counts as a
			// cancel.
			objectNameSelection.ShowDialog();
			if (objectNameSelection.DialogResult == DialogResult.OK)
			{
				objectName = objectNameSelection.ObjectName;
				return true;
			}
			else
			{
				objectName = null;
				return false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static WebPanel InitializeLayout(object objectName, object kbo)
		{
			// The new panel is created in the same model as the source and placed in the
			// "DesignerLayouts" folder. It is flagged as a designer dynamic layout and set not to
			// generate an object.
			WebPanel layout = new WebPanel((KBModel)(((KBObject)kbo).Model));
			layout.Name = (string)objectName;
			layout.Parent = Folder.Get(((KBObject)kbo).Model, new QualifiedName("DesignerLayouts"));
			layout.SetPropertyValue("SELDAZOObjectDesigner_IsDesignerDynamicLayout", true);
			layout.SetPropertyValue("GenerateObject", false);
			FormDesignerPart layoutFormPart = layout.Parts.Get<FormDesignerPart>();
			// The first generator that generates web panels and is of the dynamic layout type is
			// chosen; if none matches, the part keeps whatever generator it already has.
			var formManager = layoutFormPart.GeneratorManagers.GetGenerators().FirstOrDefault(g => g.GetGeneratedObjectGuid() == ObjClass.WebPanel && g.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator);
			if (formManager != null)
			{
				layoutFormPart.SetGeneratorManager(formManager);
			}
			(layoutFormPart.RootElement as LayoutDefinitionRootNode).Title = (string)objectName;
			return layout;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PrepareLayout(XmlDocument doc, LayoutDefinitionRootNode root, string userRegionControlName)
		{
			// Each layout element is reduced to its user region table alone. For example, a layout
			// holding a header table, region table T and a footer table ends up holding only T,
			// renamed. T is found before the children are removed; removing its ancestor detaches
			// it with its subtree, and it is then re-appended.
			foreach (XmlNode node in doc.SelectNodes("//layout"))
			{
				XmlNode userRegion = node.SelectSingleNode(string.Format(".//table[@controlName='{0}']", userRegionControlName));
				while (node.FirstChild != null)
				{
					node.RemoveChild(node.FirstChild);
				}
				userRegion.Attributes["controlName"].Value = root.GetControlNameFromId("UserRegion");
				node.AppendChild(userRegion);
			}
			// This strips onClickEvent from every action in the document, not only from the ones
			// chosen as dynamic actions.
			foreach (XmlNode node in doc.SelectNodes("//action"))
			{
				if (node.Attributes["onClickEvent"] != null)
				{
					node.Attributes.Remove(node.Attributes["onClickEvent"]);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateWebPanel(WebPanel layout, WebPanel original, XmlDocument doc)
		{
			FormDesignerPart layoutFormPart = layout.Parts.Get<FormDesignerPart>();
			// UpdateObject(true) runs once before the variable copy and again after the stored
			// form has changed.
			layoutFormPart.UpdateObject(true);

			VariablesPart originalVariables = original.Parts.Get<VariablesPart>();
			VariablesPart layoutVariables = layout.Parts.Get<VariablesPart>();
			// Each data element names a variable, for example attribute "&Total" gives the name
			// "Total". A name the layout already has is skipped, so repeated data elements copy a
			// variable only once. A name missing from the source panel is also skipped.
			var xmlNodes = doc.SelectNodes("//data").GetEnumerator();
			while (xmlNodes.MoveNext())
			{
				string name = (((XmlNode)xmlNodes.Current)).Attributes["attribute"].Value.Replace("&", "");
				Variable v = layoutVariables.GetVariable(name);
				if (v != null)
				{
					continue;
				}
				v = originalVariables.GetVariable(name);
				if (v != null)
				{
					// The source variable is cloned for the layout's VariablesPart rather than
					// added directly.
					layoutVariables.Add(v.Clone(layoutVariables));
				}
			}
			// The variables are saved before the form XML is stored into the WebFormPart.
			layoutVariables.Save();

			layout.Parts.Get<WebFormPart>().EditableContent = doc.OuterXml;
			// EditableToStored receives a new OutputMessages that is not read afterwards, so any
			// messages from the conversion are dropped.
			layout.Parts.Get<WebFormPart>().EditableToStored(new OutputMessages());
			layoutFormPart.UpdateObject(true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool GetUserRegionRootControlName(XmlDocument doc, out string controlName)
		{
			// A null region name makes the search cover every table under the first layout
			// element; none are removed as duplicates.
			ICollection<DetectedUIComponent> candidates = GetControlsCommonToAllLayouts(doc, null, "table");

			ComponentAbstractionSelection uiSelection = new ComponentAbstractionSelection("Layout extraction wizard", "Step 2 - Select layout root",
				LanviRa.Resources.UI.Icons.SDDynamicLayout.ToBitmap(), Messages.LayoutExtraction_SelectUCRoot, true, candidates);
			uiSelection.ShowDialog();
			if (uiSelection.DialogResult == DialogResult.OK)
			{
				// Only the first selected entry is used; an OK with an empty Result makes First
				// throw, which lands in Execute's catch.
				controlName = uiSelection.Result.First().ControlName;
				return true;
			}
			else
			{
				controlName = null;
				return false;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ExtractTextBlockNodes(string userRegionControlName, XmlDocument doc, LayoutDefinitionUIElementsNode uiElementsNode, List<XmlNode> usedXmlNodes)
		{
			// Candidates come only from inside the user region, but the renaming loop below
			// matches textblocks anywhere in the document, so every copy with the chosen
			// controlName in every layout is renamed.
			ICollection<DetectedUIComponent> textblockCandidates = GetControlsInAnyLayout(doc, userRegionControlName, "textblock");

			ComponentAbstractionSelection selectTextblocks = new ComponentAbstractionSelection("Layout extraction wizard", "Step 3 - Select textblock dynamic components",
				LanviRa.Resources.UI.Icons.Textblock.ToBitmap(), Messages.LayoutExtraction_SelectTextblocks, false, textblockCandidates);
			selectTextblocks.ShowDialog();
			if (selectTextblocks.DialogResult == DialogResult.OK)
			{
				foreach (DetectedUIComponent selected in selectTextblocks.Result)
				{
					// Each choice creates a textblock node whose CandidateInternalName is the
					// original controlName. Its issued control name and InternalName then
					// overwrite the XML's controlName and caption.
					LayoutDefinitionTextblockNode textblock = new LayoutDefinitionTextblockNode(uiElementsNode, uiElementsNode.FormDesignerPart);
					textblock.CandidateInternalName = selected.InternalName;
					uiElementsNode.AddNewChild(textblock);
					foreach (XmlNode node in doc.SelectNodes(String.Format("//textblock[@controlName='{0}']", selected.ControlName)))
					{
						node.Attributes["controlName"].Value = textblock.GetControlNameFromId("Textblock");
						node.Attributes["caption"].Value = textblock.InternalName;
						usedXmlNodes.Add(node);
					}
				}
				// Pressing OK with nothing selected still returns true, so the wizard moves on to
				// the next step.
				return true;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ExtractVariableNodes(string userRegionControlName, XmlDocument doc, LayoutDefinitionUIElementsNode uiElementsNode, List<XmlNode> usedXmlNodes)
		{
			// Candidates are keyed by the raw attribute value including any "&". For example
			// "&Amount" has the display name "Amount" and is matched below by "&Amount".
			ICollection<DetectedUIComponent> variableCandidates = GetDataInAnyLayout(doc, userRegionControlName);

			ComponentAbstractionSelection selectVariables = new ComponentAbstractionSelection("Layout extraction wizard", "Step 4 - Select variable dynamic components",
				LanviRa.Resources.UI.Icons.Variable.ToBitmap(), Messages.LayoutExtraction_SelectVariables, false, variableCandidates);
			selectVariables.ShowDialog();
			if (selectVariables.DialogResult == DialogResult.OK)
			{
				foreach (DetectedUIComponent selected in selectVariables.Result)
				{
					LayoutDefinitionVariableNode variableNode = new LayoutDefinitionVariableNode(uiElementsNode, uiElementsNode.FormDesignerPart);
					variableNode.CandidateInternalName = selected.InternalName;
					uiElementsNode.AddNewChild(variableNode);
					foreach (XmlNode node in doc.SelectNodes(String.Format("//data[@attribute='{0}']", selected.ControlName)))
					{
						// The rewritten attribute keeps the "&" prefix, which UpdateWebPanel
						// strips again when it looks up the variable name.
						node.Attributes["attribute"].Value = "&" + variableNode.GetVariableNameFromId("Variable");
						usedXmlNodes.Add(node);
					}
				}
				return true;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ExtractActionNodes(string userRegionControlName, XmlDocument doc, LayoutDefinitionUIElementsNode uiElementsNode, List<XmlNode> usedXmlNodes)
		{
			// The action step follows the same pattern as the textblock step: candidates from the
			// user region, renaming across the whole document.
			ICollection<DetectedUIComponent> actionCandidates = GetControlsInAnyLayout(doc, userRegionControlName, "action");

			ComponentAbstractionSelection selectActions = new ComponentAbstractionSelection("Layout extraction wizard", "Step 5 - Select action dynamic components",
				LanviRa.Resources.UI.Icons.Action.ToBitmap(), Messages.LayoutExtraction_SelectActions, false, actionCandidates);
			selectActions.ShowDialog();
			if (selectActions.DialogResult == DialogResult.OK)
			{
				foreach (DetectedUIComponent selected in selectActions.Result)
				{
					LayoutDefinitionActionNode action = new LayoutDefinitionActionNode(uiElementsNode, uiElementsNode.FormDesignerPart);
					action.CandidateInternalName = selected.InternalName;
					uiElementsNode.AddNewChild(action);
					foreach (XmlNode node in doc.SelectNodes(String.Format("//action[@controlName='{0}']", selected.ControlName)))
					{
						node.Attributes["controlName"].Value = action.GetControlNameFromId("Action");
						// onClickEvent is removed from each renamed action node, in addition to
						// PrepareLayout's later pass over all actions.
						node.Attributes.Remove(node.Attributes["onClickEvent"]);
						usedXmlNodes.Add(node);
					}
				}
				return true;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ExtractActionsNodes(string userRegionControlName, XmlDocument doc, LayoutDefinitionUIElementsNode uiElementsNode, List<XmlNode> usedXmlNodes)
		{
			// A table qualifies when none of its descendants is already claimed and every
			// descendant is a row, cell, table or action. Because chosen actions were claimed in
			// the previous step, only tables holding unchosen actions, or holding nothing, are
			// offered.
			ICollection<DetectedUIComponent> actionsCandidates = GetActionsTablesInAnyLayout(doc, userRegionControlName, usedXmlNodes);

			ComponentAbstractionSelection selectActions = new ComponentAbstractionSelection("Layout extraction wizard", "Step 6 - Select actions dynamic components",
				LanviRa.Resources.UI.Icons.Actions.ToBitmap(), Messages.LayoutExtraction_SelectActionss, false, actionsCandidates);
			selectActions.ShowDialog();
			if (selectActions.DialogResult == DialogResult.OK)
			{
				foreach (DetectedUIComponent selected in selectActions.Result)
				{
					LayoutDefinitionActionsNode theActions = new LayoutDefinitionActionsNode(uiElementsNode, uiElementsNode.FormDesignerPart);
					theActions.CandidateInternalName = selected.InternalName;

					uiElementsNode.AddNewChild(theActions);
					// The chosen table is renamed and emptied of its children, then claimed. This
					// keeps it out of the attributes step.
					foreach (XmlNode node in doc.SelectNodes(String.Format("//table[@controlName='{0}']", selected.ControlName)))
					{
						node.Attributes["controlName"].Value = theActions.GetControlNameFromId("AttributesTable");
						while (node.FirstChild != null)
						{
							node.RemoveChild(node.FirstChild);
						}

						usedXmlNodes.Add(node);
					}
				}
				return true;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ExtractAttributesNodes(string userRegionControlName, XmlDocument doc, LayoutDefinitionUIElementsNode uiElementsNode, List<XmlNode> usedXmlNodes)
		{
			// Any table below the user region is offered unless it or one of its descendants is
			// already claimed; element types inside it are not filtered.
			ICollection<DetectedUIComponent> attributesTables = GetAttributesTablesInAnyLayout(doc, userRegionControlName, usedXmlNodes);

			ComponentAbstractionSelection selectAttributes = new ComponentAbstractionSelection("Layout extraction wizard", "Step 7 - Select attributes dynamic components",
				LanviRa.Resources.UI.Icons.Attributes.ToBitmap(), Messages.LayoutExtraction_SelectAttributes, false, attributesTables);
			selectAttributes.ShowDialog();
			if (selectAttributes.DialogResult == DialogResult.OK)
			{
				foreach (DetectedUIComponent selected in selectAttributes.Result)
				{
					LayoutDefinitionAttributesNode theAttributes = new LayoutDefinitionAttributesNode(uiElementsNode, uiElementsNode.FormDesignerPart);
					theAttributes.CandidateInternalName = selected.InternalName;
					uiElementsNode.AddNewChild(theAttributes);
					foreach (XmlNode node in doc.SelectNodes(String.Format("//table[@controlName='{0}']", selected.ControlName)))
					{
						// The table is emptied after renaming, and its former content no longer
						// remains in the document.
						node.Attributes["controlName"].Value = theAttributes.GetControlNameFromId("Action");
						while (node.FirstChild != null)
						{
							node.RemoveChild(node.FirstChild);
						}
						usedXmlNodes.Add(node);
					}
				}
				return true;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private ICollection<DetectedUIComponent> GetControlsCommonToAllLayouts(XmlDocument xmlDoc, string userRegionControlName, string elementType)
		{
			ICollection<DetectedUIComponent> controls = new Collection<DetectedUIComponent>();
			// Only the first layout element in the document is searched, whatever its siblings
			// contain.
			XmlNode parent = xmlDoc.SelectSingleNode("//layout");
			XmlNode searchContext;
			if (userRegionControlName != null)
			{
				searchContext = parent.SelectSingleNode(String.Format(".//table[@controlName='{0}']", userRegionControlName));
			}
			else
			{
				searchContext = parent;
			}
			foreach (XmlNode control in searchContext.SelectNodes(String.Format(".//{0}", elementType)))
			{
				// Entries are not removed as duplicates here, unlike in the other candidate
				// builders.
				controls.Add(new DetectedUIComponent(elementType, control.Attributes["controlName"].Value, false, ""));
			}
			return controls;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private ICollection<DetectedUIComponent> GetControlsInAnyLayout(XmlDocument doc, string userRegionControlName, string elementType)
		{
			ICollection<DetectedUIComponent> controls = new Collection<DetectedUIComponent>();
			// The user region is the first table in the document with that controlName, and
			// candidates are its descendants of the given element name.
			foreach (XmlNode candidate in doc.SelectSingleNode(String.Format(".//table[@controlName='{0}']", userRegionControlName))
				.SelectNodes(String.Format(".//{0}", elementType)))
			{
				string actionName = (candidate.Attributes["controlName"].Value);
				// A controlName seen earlier in the region is skipped, so each name appears once
				// and serves as both control name and internal name.
				if (controls.All(c => c.ControlName != actionName))
				{
					controls.Add(new DetectedUIComponent(elementType, actionName, false, actionName));
				}
			}
			return controls;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private ICollection<DetectedUIComponent> GetDataInAnyLayout(XmlDocument doc, string userRegionControlName)
		{
			ICollection<DetectedUIComponent> dataElements = new Collection<DetectedUIComponent>();
			foreach (XmlNode candidate in doc.SelectSingleNode(String.Format(".//table[@controlName='{0}']", userRegionControlName))
				.SelectNodes(".//data"))
			{
				string dataName = (candidate.Attributes["attribute"].Value);
				// Data elements are deduplicated by raw attribute value, so "&A" appearing three
				// times in the region yields one candidate.
				if (dataElements.All(c => c.ControlName != dataName))
				{
					dataElements.Add(new DetectedUIComponent("data", dataName, false, dataName.Replace("&", String.Empty)));
				}
			}
			return dataElements;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private ICollection<DetectedUIComponent> GetActionsTablesInAnyLayout(XmlDocument doc, string userRegionControlName, List<XmlNode> usedNodes)
		{
			ICollection<DetectedUIComponent> actionsElements = new Collection<DetectedUIComponent>();
			// Only descendant tables are scanned, so the user region table itself is never a
			// candidate.
			foreach (XmlNode candidateParent in doc.SelectSingleNode(String.Format(".//table[@controlName='{0}']", userRegionControlName))
				.SelectNodes(".//table"))
			{
				bool alreadyUsed = false;
				// One claimed descendant at any depth disqualifies the whole table; the break
				// stops the scan at the first one found.
				foreach (XmlNode descendant in candidateParent.SelectNodes(".//*"))
				{
					if (usedNodes.Any(node => node == descendant))
					{
						alreadyUsed = true;
						break;
					}
				}
				if (!alreadyUsed &&
					candidateParent.SelectNodes(".//*[not(self::row or self::cell or self::table or self::action)]").Count == 0)
				{
					//certainly is a table/actions for user region table
					string tableName = candidateParent.Attributes["controlName"].Value;
					if (actionsElements.All(c => c.ControlName != tableName))
					{
						actionsElements.Add(new DetectedUIComponent("table", tableName, false, tableName));
					}
				}
			}
			return actionsElements;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private ICollection<DetectedUIComponent> GetAttributesTablesInAnyLayout(XmlDocument doc, string userRegionControlName, List<XmlNode> usedNodes)
		{
			ICollection<DetectedUIComponent> attributesElements = new Collection<DetectedUIComponent>();
			foreach (XmlNode candidate in doc.SelectSingleNode(String.Format(".//table[@controlName='{0}']", userRegionControlName))
				.SelectNodes(".//table"))
			{
				bool alreadyUsed = false;
				//check if candidate is already used            
				if (usedNodes.Any(n => n == candidate))
				{
					alreadyUsed = true;
				}

				//check if some candidate descendant is already used
				if (!alreadyUsed)
				{
					foreach (XmlNode descendant in candidate.SelectNodes(".//*"))
					{
						if (usedNodes.Any(node => node == descendant))
						{
							alreadyUsed = true;
							break;
						}
					}
				}

				if (!alreadyUsed)
				{
					string tableName = candidate.Attributes["controlName"].Value;
					if (attributesElements.All(c => c.ControlName != tableName))
					{
						attributesElements.Add(new DetectedUIComponent("table", tableName, false, tableName));
					}
				}
			}
			return attributesElements;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool UserRegionContainsGrid(string userRegionControlName, XmlDocument doc)
		{
			bool userRegionChildsContainsGrid = false;
			// The loop only tests for a first match: one grid or more gives true, none gives
			// false.
			foreach (XmlNode ignore in doc.SelectSingleNode(string.Format(".//table[@controlName='{0}']", userRegionControlName))
				.SelectNodes(".//grid"))
			{
				userRegionChildsContainsGrid = true;
				break;
			}
			return userRegionChildsContainsGrid;
		}
	}
}
