/*
 * Turns an SD panel into a reusable dynamic layout through a series of dialogs. The panel element
 * is serialized to an XML document, the user picks a table present in every layout as the user
 * region, then picks textblocks, variables, actions, actions tables and attributes tables found
 * inside it. Each pick adds a UI element node to the new layout and renames the matching XML nodes
 * to generated names. It also records those nodes in a shared list, which the two table steps use
 * to exclude candidates. The XML is then trimmed to the user region and loaded into a new SD
 * panel, which is saved and opened. Cancelling any dialog ends the run before anything is saved.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutExtraction
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Forms;
	using System.Xml;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.UI.Framework.Services;
	using Artech.Architecture.Common.Services;
	using Jalnora.SELDAZO.ObjectDesigner.LayoutExtraction;
	using Artech.Packages.Patterns.WorkWithDevices.Objects;
	using Artech.Packages.Patterns.Objects;
	using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Artech.Genexus.Common.Parts;
	using Resources = Jalnora.SELDAZO.SDPanelBuilderGen.Resources;
	using Messages = LanviRa.Resources.Messages;
	using Artech.Genexus.Common;
	using Jalnora.SELDAZO.ObjectDesigner.Managers;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
	using System.Collections.ObjectModel;

	/// <summary>
	/// Wizard with no fields of its own: the XML document, the new layout and the list of used XML
	/// nodes are created in Execute and passed down to each step.
	/// </summary>
	public class LayoutExtractionWizard : DynamicLayoutExtractionWizardImplementation
	{
		/// <summary>
		/// Steps run in a fixed order: name dialog, XML snapshot, user-region dialog, then the five
		/// extraction dialogs, and only then trimming, copying and saving. Any step returning false
		/// returns here, so the in-memory layout is dropped unsaved. Any exception, including the
		/// designer exceptions thrown by the helpers, is caught below.
		/// </summary>
		public override void Execute(KBObject kbo)
		{
			try
			{
				string layoutObjectName;
				if (!this.GetLayoutObjectName(out layoutObjectName))
					return;

				// Throws when kbo is not an SD panel, which also guarantees the kbo as SDPanel
				// cast passed to UpdateSDPanel later is not null.
				XmlDocument detailXml = GetAbstractXML(kbo);

                string userRegionControlName;
				if (!this.GetUserRegionRootControlName(detailXml, out userRegionControlName))
                    return;

                // The new layout exists only in memory until Save is called near the end.
                SDPanel layout = InitializeLayout(layoutObjectName, kbo);

                // Every extraction step adds its nodes as children of this single UI elements node
                // under the designer root.
                LayoutDefinitionUIElementsNode uiElementsNode = new LayoutDefinitionUIElementsNode(layout.GetPart<FormDesignerPart>().RootElement, layout.GetPart<FormDesignerPart>());

				layout.GetPart<FormDesignerPart>().RootElement.Children.Add(uiElementsNode);

                // Shared across the steps: the first three steps add the XML nodes they rename,
                // and the actions and attributes table steps skip tables that contain, or are, one
                // of these nodes.
                List<XmlNode> usedXmlNodes = new List<XmlNode>();

                // The layout type is Grid when the user region holds at least one grid in any
                // layout, otherwise Detail.
                if(UserRegionContainsGrid(userRegionControlName, detailXml))
                {
                    (layout.GetPart<FormDesignerPart>().RootElement as LayoutDefinitionRootNode).LayoutType = DynamicLayoutTypeEnum.Grid;
                    // Throws unless every layout's user region holds exactly one grid.
                    this.UpdateGridControlName(userRegionControlName, layout.GetPart<FormDesignerPart>().RootElement as LayoutDefinitionRootNode, detailXml);
                }
                else
                    (layout.GetPart<FormDesignerPart>().RootElement as LayoutDefinitionRootNode).LayoutType = DynamicLayoutTypeEnum.Detail;

				if (!this.ExtractTextBlockNodes(userRegionControlName, detailXml, uiElementsNode, usedXmlNodes))
					return;

				if (!this.ExtractVariableNodes(userRegionControlName, detailXml, uiElementsNode, usedXmlNodes))
					return;

				if (!this.ExtractActionNodes(userRegionControlName, detailXml, uiElementsNode, usedXmlNodes))
					return;

				if (!this.ExtractActionsNodes(userRegionControlName, detailXml, uiElementsNode, usedXmlNodes))
					return;

				if (!this.ExtractAttributesNodes(userRegionControlName, detailXml, uiElementsNode, usedXmlNodes))
					return;

				// Must run after extraction: the extraction selectors rename matches across the
				// whole document, and this call then discards everything outside the user region.
				this.PrepareLayouts(detailXml, layout.GetPart<FormDesignerPart>().RootElement as LayoutDefinitionRootNode, userRegionControlName);

				// Copies the needed variables and loads the prepared XML into the new layout
				// before it is saved.
				this.UpdateSDPanel(layout, kbo as SDPanel, detailXml);

				layout.Save();

				this.ShowSuccessMessages();

    			UIServices.DocumentManager.OpenDocument(layout, new OpenDocumentOptions());
			}
			catch (Exception exc)
			{
                // The exception message is shown inside the localized error text, then logged
                // together with the source object's model when there is one.
                MessageBox.Show(string.Format(LanviRa.Resources.Messages.ErrorLayoutExtractorMessage, exc.Message), LanviRa.Resources.Messages.ErrorLayoutExtractorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);

                LanviRa.Utils.ErrorHandler.ErrorToEventViewer(exc, kbo != null ? kbo.Model : null);
            }
		}

		private void ShowSuccessMessages()
		{
			CommonServices.Output.AddLine(Messages.DynamicLayoutExtracted);
		}

		/// <summary>
		/// The returned document has a root element named detail that holds the panel element's
		/// internal serialization. Every later XPath query runs against this one document and
		/// changes it in place.
		/// </summary>
		private XmlDocument GetAbstractXML(KBObject kbo)
		{
			SDPanel sdPanel = kbo as SDPanel;
			if (sdPanel == null) //NOTE: Just a little safeguard.
				throw new SDPanelDesignerException(Messages.SDObjectNotFound);

			XmlDocument doc = new XmlDocument();
			XmlElement detail = doc.CreateElement("detail");
			sdPanel.PatternPart.PanelElement.ToXml(detail, SerializationFormat.Internal);
			doc.AppendChild(detail);
			return doc;
		}

        /// <summary>
        /// Each layout's user-region table must contain exactly one grid, otherwise a designer
        /// exception is thrown. That grid's controlName is replaced with the root's generated name
        /// for the Grid id, so each layout's grid ends up with the same name. The region table is
        /// found in each layout because the region was chosen from tables common to all layouts.
        /// </summary>
        private void UpdateGridControlName(string userRegionControlName, LayoutDefinitionRootNode root, XmlDocument doc)
        {
            foreach (XmlNode layout in doc.SelectNodes("//layout"))
            {
                XmlNodeList grids = layout.SelectSingleNode(string.Format(".//table[@controlName='{0}']", userRegionControlName)).SelectNodes(".//grid");
                if (grids.Count != 1)
                    throw new SDPanelDesignerException(Messages.SDUserRegionMustContainOneGrid);

                foreach(XmlNode grid in grids)
                    grid.Attributes["controlName"].Value = root.GetControlNameFromId("Grid");
            }
        }

		/// <summary>
		/// Returns false with a null name when the naming dialog ends with anything other than OK,
		/// which stops Execute before any layout is created.
		/// </summary>
		private bool GetLayoutObjectName(out string objectName)
		{
            LayoutObjectNameSelection layoutObjectNameSelection = new LayoutObjectNameSelection();
            if (layoutObjectNameSelection.ShowDialog() != DialogResult.OK)
            {
                objectName = null;
                return false;
            }
            objectName = layoutObjectNameSelection.ObjectName;
            return true;
        }

		/// <summary>
		/// Creates the layout in the source object's model under the DesignerLayouts folder, marks
		/// it as a designer dynamic layout and turns off its generation. The first generator
		/// manager that targets the SD panel class and is a dynamic layout generator is installed;
		/// when none matches, the part keeps whatever it already had. The root title is set to the
		/// chosen name.
		/// </summary>
		private static SDPanel InitializeLayout(object objectName, object kbo)
		{
			SDPanel layout = new SDPanel(((KBObject)kbo).Model);
			layout.Name = (string)objectName;
			layout.Parent = Folder.Get(((KBObject)kbo).Model, new QualifiedName("DesignerLayouts"));
			layout.SetPropertyValue("SELDAZOObjectDesigner_IsDesignerDynamicLayout", true);
			layout.SetPropertyValue("GenerateObject", false);

			IGeneratorManager generator = layout.GetPart<FormDesignerPart>().GeneratorManagers.GetGenerators().FirstOrDefault(g => g.GetGeneratedObjectGuid() == ObjClass.SDPanel && g.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator);
			if (generator != null)
				layout.GetPart<FormDesignerPart>().SetGeneratorManager(generator);

            (layout.GetPart<FormDesignerPart>().RootElement as LayoutDefinitionRootNode).Title = (string)objectName;

			return layout;
		}

		/// <summary>
		/// The user-region table is looked up before the layout's children are removed; removal
		/// detaches it, and AppendChild puts it back as the layout's only child. For example, a
		/// layout holding a header table and the region table ends up holding just the region
		/// table. Its controlName is then set to the root's name for the UserRegion id.
		/// </summary>
		private void PrepareLayouts(XmlDocument doc, LayoutDefinitionRootNode root, string userRegionControlName)
		{
			foreach (XmlNode layout in doc.SelectNodes("//layout"))
			{
				XmlNode userRegion = layout.SelectSingleNode(string.Format(".//table[@controlName='{0}']", userRegionControlName));

				while ((layout as XmlElement).FirstChild != null)
					(layout as XmlElement).RemoveChild((layout as XmlElement).FirstChild);

				layout.AppendChild(userRegion);

				//NOTE: Require this to properly prepare the file.
				userRegion.Attributes["controlName"].Value = root.GetControlNameFromId("UserRegion");
			}

			// Removes every onClickEvent attribute from every action in the document. The while
			// loop repeats until the indexer finds no attribute of that name.
			foreach (XmlNode layout in doc.SelectNodes("//action"))
			{
				while (layout.Attributes["onClickEvent"] != null)
					layout.Attributes.Remove(layout.Attributes["onClickEvent"]);
			}

            // Same removal for defaultAction on every grid.
            foreach (XmlNode layout in doc.SelectNodes("//grid"))
            {
                while (layout.Attributes["defaultAction"] != null)
                    layout.Attributes.Remove(layout.Attributes["defaultAction"]);
            }
		}

		/// <summary>
		/// UpdateObject(true) runs on the designer part both before the XML is loaded and after it.
		/// </summary>
		private void UpdateSDPanel(SDPanel layout, SDPanel original, XmlDocument doc)
		{
			FormDesignerPart f = layout.GetPart<FormDesignerPart>();
			f.UpdateObject(true);

			VariablesPart originalVariables = original.GetPart<VariablesPart>();
			VariablesPart layoutVariables = layout.GetPart<VariablesPart>();

			XmlDocument xmlDetail = new XmlDocument();
			XmlElement detail = xmlDetail.CreateElement("detail");

			// A variable is copied from the source panel only when the layout lacks it and the
			// source has one of that exact name. Names renamed during extraction match a source
			// variable only if one already carries the generated name.
			foreach (XmlNode var in doc.SelectNodes("//data"))
			{
				// For example, the attribute value &Customer gives the variable name Customer.
				string variableName = var.Attributes["attribute"].Value.Replace("&", "");
				if (layoutVariables.GetVariable(variableName) == null)
				{
					Variable origVar = originalVariables.GetVariable(variableName);
					if (origVar != null)
						layoutVariables.Add(origVar.Clone(layoutVariables));
				}

				// The variables part is written back once for each data node, not once after the
				// loop.
				new SDPanelHelper(layout).SetVariablesPart(layoutVariables);
			}

			xmlDetail.AppendChild(detail);
			// The layout's own serialization goes into the new detail element first, so any
			// attributes it writes on that element stay. Its children are then replaced by the
			// prepared document's children, and the result is read back into the layout's panel
			// element.
			layout.PatternPart.PanelElement.ToXml(xmlDetail.DocumentElement, SerializationFormat.Internal);
			xmlDetail.DocumentElement.InnerXml = doc.DocumentElement.InnerXml;
			layout.PatternPart.PanelElement.FromXml(xmlDetail.DocumentElement, SerializationFormat.Internal);

			f.UpdateObject(true);
		}

		/// <summary>
		/// Candidates are tables found by controlName in every layout, searched across whole
		/// layouts because no region is passed. On OK, the first selected component's control name
		/// becomes the user region. Any other dialog result returns false with a null name.
		/// </summary>
		private bool GetUserRegionRootControlName(XmlDocument doc, out string controlName)
		{
            // With layouts A and B, a table T1 present in both is offered, while T2 present only
            // in A is not.
            ICollection<DetectedUIComponent> detectedPossibleDynamicLayoutUserRegions = this.GetControlsCommonToAllLayouts(doc, null, "table");

			ComponentAbstractionSelection ucRoots = new ComponentAbstractionSelection("Layout extraction wizard", "Step 2 - Select layout root", LanviRa.Resources.UI.Icons.SDDynamicLayout.ToBitmap(), Resources.LayoutExtraction_SelectUCRoot, true, detectedPossibleDynamicLayoutUserRegions);
            ucRoots.ShowDialog();
			if(ucRoots.DialogResult == DialogResult.OK)
			{
				controlName = ucRoots.Result.First().ControlName;
				return true;
			}

			controlName = null;
			return false;
		}

		/// <summary>
		/// Offers each distinct textblock control name found inside the user region of any layout.
		/// For each one selected, a textblock node is added. Then every textblock with that name
		/// anywhere in the document gets the node's generated control name and has its caption
		/// replaced by the node's internal name. Those XML nodes are recorded as used. Returns
		/// false on cancel.
		/// </summary>
		private bool ExtractTextBlockNodes(string userRegionControlName, XmlDocument doc, LayoutDefinitionUIElementsNode uiElementsNode, List<XmlNode> usedXmlNodes)
		{
            ICollection<DetectedUIComponent> dynComponents = this.GetControlsInAnyLayout(doc, userRegionControlName, "textblock");

			ComponentAbstractionSelection cds = new ComponentAbstractionSelection("Layout extraction wizard", "Step 3 - Select textblock dynamic components", LanviRa.Resources.UI.Icons.Textblock.ToBitmap(), Resources.LayoutExtraction_SelectTextblocks, false, dynComponents);
            cds.ShowDialog();

            if (cds.DialogResult == DialogResult.OK)
            {
                foreach (DetectedUIComponent dynComponent in cds.Result)
                {
                    LayoutDefinitionTextblockNode newNode = new LayoutDefinitionTextblockNode(uiElementsNode, uiElementsNode.FormDesignerPart);
                    newNode.CandidateInternalName = dynComponent.InternalName;
					uiElementsNode.AddNewChild(newNode);

                    string selector = string.Format("//textblock[@controlName='{0}']", dynComponent.ControlName);
                    XmlNodeList components = doc.SelectNodes(selector);
                    foreach (XmlNode component in components)
                    {
						component.Attributes["controlName"].Value = newNode.GetControlNameFromId("Textblock");
						component.Attributes["caption"].Value = newNode.InternalName;

                        usedXmlNodes.Add(component);
                    }
                }
                return true;
            }

            return false;
        }

		/// <summary>
		/// Variables are keyed by the data element's attribute value, such as &amp;Name, rather
		/// than by control name. Each selected one adds a variable node, and every data element
		/// carrying that value is rewritten to an ampersand followed by the node's generated
		/// variable name, then recorded as used.
		/// </summary>
		private bool ExtractVariableNodes(string userRegionControlName, XmlDocument doc, LayoutDefinitionUIElementsNode uiElementsNode, List<XmlNode> usedXmlNodes)
        {
			ICollection<DetectedUIComponent> dynComponents = this.GetDataInAnyLayout(doc, userRegionControlName);

			ComponentAbstractionSelection cds = new ComponentAbstractionSelection("Layout extraction wizard", "Step 4 - Select variable dynamic components", LanviRa.Resources.UI.Icons.Variable.ToBitmap(), Resources.LayoutExtraction_SelectVariables, false, dynComponents);
			cds.ShowDialog();

			if (cds.DialogResult == DialogResult.OK)
			{
				foreach (DetectedUIComponent dynComponent in cds.Result)
				{
					LayoutDefinitionVariableNode newNode = new LayoutDefinitionVariableNode(uiElementsNode, uiElementsNode.FormDesignerPart);
					newNode.CandidateInternalName = dynComponent.InternalName;
					uiElementsNode.AddNewChild(newNode);

					string selector = string.Format("//data[@attribute='{0}']", dynComponent.ControlName);
					XmlNodeList components = doc.SelectNodes(selector);
					foreach (XmlNode component in components)
					{
						component.Attributes["attribute"].Value = "&" + newNode.GetVariableNameFromId("Variable");
						usedXmlNodes.Add(component);
					}
				}
				return true;
			}

			return false;
		}

		/// <summary>
		/// Selected actions are renamed to the node's generated Action control name, lose their
		/// onClickEvent attribute and are recorded as used.
		/// </summary>
		private bool ExtractActionNodes(string userRegionControlName, XmlDocument doc, LayoutDefinitionUIElementsNode uiElementsNode, List<XmlNode> usedXmlNodes)
		{
            ICollection<DetectedUIComponent> dynComponents = this.GetControlsInAnyLayout(doc, userRegionControlName, "action");

            ComponentAbstractionSelection cds = new ComponentAbstractionSelection("Layout extraction wizard", "Step 5 - Select action dynamic components", LanviRa.Resources.UI.Icons.Action.ToBitmap(), Resources.LayoutExtraction_SelectActions, false, dynComponents);
            cds.ShowDialog();

            if (cds.DialogResult == DialogResult.OK)
            {
                foreach (DetectedUIComponent dynComponent in cds.Result)
                {
                    LayoutDefinitionActionNode newNode = new LayoutDefinitionActionNode(uiElementsNode, uiElementsNode.FormDesignerPart);
                    newNode.CandidateInternalName = dynComponent.InternalName;
					uiElementsNode.AddNewChild(newNode);

                    string selector = string.Format("//action[@controlName='{0}']", dynComponent.ControlName);
                    XmlNodeList components = doc.SelectNodes(selector);
                    foreach (XmlNode component in components)
                    {
						component.Attributes["controlName"].Value = newNode.GetControlNameFromId("Action");
						component.Attributes.Remove(component.Attributes["onClickEvent"]);
                        usedXmlNodes.Add(component);
                    }
                }
                return true;
            }

            return false;
        }

		/// <summary>
		/// Candidates are nested tables that contain no node used so far and that contain only
		/// rows, cells, tables and actions. Each selected table is renamed with the generated
		/// AttributesTable control name and emptied of all children, so only the table element
		/// stays in the XML. It is then recorded as used, which removes it from the
		/// attributes-table candidates in the next step.
		/// </summary>
		bool ExtractActionsNodes(string userRegionControlName, XmlDocument doc, LayoutDefinitionUIElementsNode uiElementsNode, List<XmlNode> usedXmlNodes)
        {
			ICollection<DetectedUIComponent> dynComponents = this.GetActionsTablesInAnyLayout(doc, userRegionControlName, usedXmlNodes);

            ComponentAbstractionSelection cds = new ComponentAbstractionSelection("Layout extraction wizard", "Step 6 - Select actions dynamic components", LanviRa.Resources.UI.Icons.Actions.ToBitmap(), Resources.LayoutExtraction_SelectActionss, false, dynComponents);
            cds.ShowDialog();

            if (cds.DialogResult == DialogResult.OK)
            {
                foreach (DetectedUIComponent dynComponent in cds.Result)
                {
					LayoutDefinitionActionsNode newNode = new LayoutDefinitionActionsNode(uiElementsNode, uiElementsNode.FormDesignerPart);
                    newNode.CandidateInternalName = dynComponent.InternalName;
					uiElementsNode.AddNewChild(newNode);

                    string selector = string.Format("//table[@controlName='{0}']", dynComponent.ControlName);
                    XmlNodeList components = doc.SelectNodes(selector);
                    foreach (XmlNode component in components)
                    {
						//NOTE: Mitigate table's problematic initial state.
						component.Attributes["controlName"].Value = newNode.GetControlNameFromId("AttributesTable");
						while (component.FirstChild != null)
							component.RemoveChild(component.FirstChild);

                        usedXmlNodes.Add(component);
                    }
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Candidates are nested tables that are not used themselves and contain no used node. A
        /// table wrapping an actions table picked in the previous step is therefore excluded too.
        /// Selected tables are renamed, emptied and recorded as used, as in the actions step.
        /// </summary>
        bool ExtractAttributesNodes(string userRegionControlName, XmlDocument doc, LayoutDefinitionUIElementsNode uiElementsNode, List<XmlNode> usedXmlNodes)
		{
            ICollection<DetectedUIComponent> dynComponents = this.GetAttributesTablesInAnyLayout(doc, userRegionControlName, usedXmlNodes);

            ComponentAbstractionSelection cds = new ComponentAbstractionSelection("Layout extraction wizard", "Step 7 - Select attributes dynamic components", LanviRa.Resources.UI.Icons.Attributes.ToBitmap(), Resources.LayoutExtraction_SelectAttributes, false, dynComponents);
            cds.ShowDialog();

            if (cds.DialogResult == DialogResult.OK)
            {
                foreach (DetectedUIComponent dynComponent in cds.Result)
                {
					LayoutDefinitionAttributesNode newNode = new LayoutDefinitionAttributesNode(uiElementsNode, uiElementsNode.FormDesignerPart);
                    newNode.CandidateInternalName = dynComponent.InternalName;
					uiElementsNode.AddNewChild(newNode);

                    string selector = string.Format("//table[@controlName='{0}']", dynComponent.ControlName);
                    XmlNodeList components = doc.SelectNodes(selector);
                    foreach (XmlNode component in components)
                    {
						//NOTE: Mitigate table's problematic initial state.
						component.Attributes["controlName"].Value = newNode.GetControlNameFromId("AttributesTable");
						while (component.FirstChild != null)
							component.RemoveChild(component.FirstChild);

                        usedXmlNodes.Add(component);
                    }
                }
                return true;
            }

            return false;
        }

		/// <summary>
		/// Only the first layout supplies candidates: elements of the given type under it, or under
		/// its user-region table when a region name is passed. A candidate is kept only if every
		/// layout has an element of the same type with the same controlName in the same scope.
		/// There is no deduplication, so a name repeated in the first layout is listed once per
		/// occurrence. The internal name is left empty.
		/// </summary>
		ICollection<DetectedUIComponent> GetControlsCommonToAllLayouts(XmlDocument xmlDoc, string userRegionControlName, string elementType)
        {
            ICollection<DetectedUIComponent> controls = new Collection<DetectedUIComponent>();

			XmlNode referenceDoc = xmlDoc.SelectSingleNode("//layout");

            foreach (XmlNode node in (userRegionControlName != null ? referenceDoc.SelectSingleNode(string.Format(".//table[@controlName='{0}']", userRegionControlName)) : referenceDoc).SelectNodes(string.Format(".//{0}", elementType)))
            {
                bool common = true;
                foreach (XmlNode layout in xmlDoc.SelectNodes("//layout"))
                {
					if((userRegionControlName != null ? layout.SelectSingleNode(string.Format(".//table[@controlName='{0}']", userRegionControlName)) : layout).SelectSingleNode(string.Format(".//{0}[@controlName='{1}']", elementType, node.Attributes["controlName"].Value)) == null)
                    {
                        common = false;
                        break;
                    }
                }
                if (common)
                    controls.Add(new DetectedUIComponent(elementType, node.Attributes["controlName"].Value, false, ""));
            }

            return controls;
        }

        /// <summary>
        /// Takes the union over all layouts of the elements of this type inside each user-region
        /// table. Entries are deduplicated by controlName, kept in first-seen order, and use the
        /// control name as internal name.
        /// </summary>
        ICollection<DetectedUIComponent> GetControlsInAnyLayout(XmlDocument doc, string userRegionControlName, string elementType)
		{
            ICollection<DetectedUIComponent> dynComponents = new Collection<DetectedUIComponent>();

            foreach (XmlNode layoutNode in doc.SelectNodes("//layout"))
            {
                foreach (XmlNode textnode in layoutNode.SelectSingleNode(string.Format(".//table[@controlName='{0}']", userRegionControlName)).SelectNodes(string.Format(".//{0}", elementType)))
                {
                    var controlName = textnode.Attributes["controlName"].Value;
                    // For example, a textblock Title in layouts A and B yields a single entry.
                    if (dynComponents.All(c => c.ControlName != controlName))
                        dynComponents.Add(new DetectedUIComponent(elementType, controlName, false, controlName));
                }
            }

            return dynComponents;
        }

        /// <summary>
        /// Keyed by the data element's attribute value; the internal name drops the ampersands, so
        /// &amp;Total is shown as Total.
        /// </summary>
        ICollection<DetectedUIComponent> GetDataInAnyLayout(XmlDocument doc, string userRegionControlName)
		{
            ICollection<DetectedUIComponent> dynComponents = new Collection<DetectedUIComponent>();

            foreach (XmlNode layoutNode in doc.SelectNodes("//layout"))
            {
                foreach (XmlNode textnode in layoutNode.SelectSingleNode(string.Format(".//table[@controlName='{0}']", userRegionControlName)).SelectNodes(".//data"))
                {
                    var controlName = textnode.Attributes["attribute"].Value;
                    if (dynComponents.All(c => c.ControlName != controlName))
                        dynComponents.Add(new DetectedUIComponent("data", controlName, false, controlName.Replace("&", string.Empty)));
                }
            }

            return dynComponents;
        }

		/// <summary>
		/// The descendant query from the region table returns only tables nested inside it, not the
		/// region table itself. A table is skipped as soon as any of its descendants is a used
		/// node. Nested tables are checked independently, so an outer table and an inner one can
		/// both qualify.
		/// </summary>
		ICollection<DetectedUIComponent> GetActionsTablesInAnyLayout(XmlDocument doc, string userRegionControlName, List<XmlNode> usedNodes)
        {
            ICollection<DetectedUIComponent> detectedActionsTables = new Collection<DetectedUIComponent>();

            foreach (XmlNode layoutNode in doc.SelectNodes("//layout"))
            {
                foreach (XmlNode candidate in layoutNode.SelectSingleNode(string.Format(".//table[@controlName='{0}']", userRegionControlName)).SelectNodes(".//table"))
                {
					bool skip = false;

                    foreach (XmlNode des in candidate.SelectNodes(".//*"))
                    {
                        if (usedNodes.Any(node => node == des))
                        {
                            skip = true;
                            break;
                        }
                    }
                    if (!skip)
                    {
						//NOTE: If it does not contain any descendant different to table, row, cell or action.
                        if (candidate.SelectNodes(".//*[not(self::row or self::cell or self::table or self::action)]").Count == 0)
                        {
                            // Deduplicated by controlName across layouts, keeping the first
                            // occurrence.
                            var controlName = candidate.Attributes["controlName"].Value;
                            if (detectedActionsTables.All(c => c.ControlName != controlName))
                                detectedActionsTables.Add(new DetectedUIComponent("table", controlName, false, controlName));
                        }
                    }
                }
            }

            return detectedActionsTables;
        }

        /// <summary>
        /// Unlike the actions-table search, this one puts no limit on content: any nested table
        /// that is neither used nor contains a used descendant is offered, deduplicated by
        /// controlName.
        /// </summary>
        ICollection<DetectedUIComponent> GetAttributesTablesInAnyLayout(XmlDocument doc, string userRegionControlName, List<XmlNode> usedNodes)
        {
            ICollection<DetectedUIComponent> detectedAttributesTables = new Collection<DetectedUIComponent>();

            foreach (XmlNode layoutNode in doc.SelectNodes("//layout"))
            {
                foreach (XmlNode candidate in layoutNode.SelectSingleNode(string.Format(".//table[@controlName='{0}']", userRegionControlName)).SelectNodes(".//table"))
                {
					bool skip = false;

					//NOTE: If the node is a part of a used node, skip it.
					if (usedNodes.Any(n => n == candidate))
						skip = true;

					if (!skip)
					{
                        foreach (XmlNode des in candidate.SelectNodes(".//*"))
						{
							if (usedNodes.Any(node => node == des))
							{
								skip = true;
								break;
							}
						}
					}
                    if (!skip)
                    {
                        var controlName = candidate.Attributes["controlName"].Value;
                        if (detectedAttributesTables.All(c => c.ControlName != controlName))
                            detectedAttributesTables.Add(new DetectedUIComponent("table", controlName, false, controlName));
                    }
                }
            }

            return detectedAttributesTables;
        }

        /// <summary>
        /// Returns true at the first grid found inside the user region of any layout; returns false
        /// only when no layout's region contains a grid.
        /// </summary>
        bool UserRegionContainsGrid(string userRegionControlName, XmlDocument doc)
        {
            foreach (XmlNode layout in doc.SelectNodes("//layout"))
            {
                XmlNodeList grids = layout.SelectSingleNode(string.Format(".//table[@controlName='{0}']", userRegionControlName)).SelectNodes(".//grid");
                foreach (XmlNode grid in grids)
                    return true;
            }
            return false;
        }


		public LayoutExtractionWizard() : base() { }
	}
}
