/*
 * Turns the designer's layout definition tree into the layout XML of a Smart Device panel, and
 * supplies the root node's caption, validation and default event code. GetLayout serializes the
 * panel's pattern element into a temporary detail document. It then rewrites each layout element
 * as a root table with two rows: the user region, and a collapsible section for unused items. When
 * a layout already holds a user region, UpdateLayoutNames maps its controls and variables from
 * generation-time names to current names before the region is copied. Otherwise an empty region is
 * built, with a grid when LayoutType is SDGrid.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Core;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	/// <summary>
	/// Declares the controls and methods this node exposes. RootTable and GridInnerTable have names
	/// with an {InternalName} placeholder; the other names are fixed. The ids given here are the
	/// ones later passed to GetControlNameFromId.
	/// </summary>
	[ControlDefAttribute("UnusedItemsSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Static, "UnusedItemsSection", true)]
	[ControlDefAttribute("UserRegion", ControlType_Enum.Section, ControlVisibilityType_Enum.Static, "UserRegion", true)]
	[MethodDefAttribute("Load", MethodType_Enum.Public, MethodVisibilityType_Enum.Standard, "Load", true)]
	[MethodDefAttribute("Refresh", MethodType_Enum.Public, MethodVisibilityType_Enum.Standard, "Refresh", true)]
	[MethodDefAttribute("ClientStart", MethodType_Enum.Public, MethodVisibilityType_Enum.Standard, "ClientStart", true)]
    [ControlDefAttribute("RootTable", ControlType_Enum.Section, ControlVisibilityType_Enum.Static, "RootTable_{InternalName}", true)]
    [ControlDefAttribute("GridInnerTable", ControlType_Enum.Section, ControlVisibilityType_Enum.Static, "GridInnerTable_{InternalName}", true)]
    [ControlDefAttribute("Grid", ControlType_Enum.Section, ControlVisibilityType_Enum.Static, "Grid", true)]
	[NodeDefinitionAttribute("SDPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, SDFlexibleLayout", typeof(LanviRa.Resources.Resources), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDefAttribute("Start", MethodType_Enum.Public, MethodVisibilityType_Enum.Standard, "Start", true)]
	internal class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, ISDRootLayoutGenerator
	{
		#region Public Methods

		/// <summary>
		/// Shows the Title when it is set. A null or empty Title falls back to the base caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.Title))
				{
					return base.InternalCaption;
				}
				else
				{
					return this.Title;
				}
			}
		}

		/// <summary>
		/// Never returns false. A property the base class cannot resolve raises
		/// SDPanelDesignerException, with the property name and this node's path.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (base.GetDefaultValue(propertyName, properties, out value))
				return true;

			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// A layout definition is valid only when it has a LayoutDefinitionUIElementsNode child.
		/// Several methods below read that child without checking for null.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.GetChildByType<LayoutDefinitionUIElementsNode>() == null)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.LayoutDefinitionMustContainComponents));
				return false;
			}

			return true;
		}


		/// <summary>
		/// The pattern's panel element is written in External format into a new detail element.
		/// That element then becomes the document root, so callers can search it with XPath.
		/// </summary>
		private XmlDocument GetAbstractXML()
		{
			SDPanel sdp = this.FormDesignerPart.KBObject as SDPanel;

			XmlDocument xmlDocument = new XmlDocument();
			XmlElement detailNode = xmlDocument.CreateElement("detail");
			sdp.PatternPart.PanelElement.ToXml(detailNode, Jalnora.Packages.Patterns.Objects.SerializationFormat.External);
			xmlDocument.AppendChild(detailNode);

			return xmlDocument;
		}


		/// <summary>
		/// Besides building the layout, this writes Title into the panel's description property, so
		/// the KB object is changed as a side effect. Every layout element anywhere in the detail
		/// tree gets its content replaced, and the detail wrapper itself is left out of the
		/// returned string.
		/// </summary>
		public string GetLayout()
		{
			XmlDocument document = GetAbstractXML();

			SDPanel sdPanel = this.FormDesignerPart.KBObject as SDPanel;

			//Get DESCRIPTION
			sdPanel.SetPropertyValue("description", this.Title);

			XmlNodeList abstractLayoutNodes = document.SelectNodes("//layout");
			foreach (XmlNode layoutContainer in abstractLayoutNodes)
				UpdateLayoutContent(layoutContainer);

			return document.DocumentElement.InnerXml;

		}

		/// <summary>
		/// Builds a one-column root table: row one holds the user region, row two holds the unused
		/// items section. The unused section is built before layoutNode.InnerXml is replaced, while
		/// the found user region is still attached to the document.
		/// </summary>
		private void UpdateLayoutContent(XmlNode layoutNode)
		{
			StringBuilder sb = new StringBuilder();

			//Table que contiene la flexible layout propiamente tal
			sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("RootTable"), null, null));

			XmlNode innerDataTag;

			sb.Append(SDLayoutHelper.BeginTableRow());
			sb.Append(SDLayoutHelper.BeginTableCell());
			// innerDataTag is set to the existing user region table, or to null when a fresh one
			// was generated.
			AppendDynamicLayoutContent(sb, layoutNode, out innerDataTag);
			sb.Append(SDLayoutHelper.EndTableCell());
			sb.Append(SDLayoutHelper.EndTableRow());

			sb.Append(SDLayoutHelper.BeginTableRow());
			sb.Append(SDLayoutHelper.BeginTableCell());
			AppendUnusedControlsContent(sb, innerDataTag);
			sb.Append(SDLayoutHelper.EndTableCell());
			sb.Append(SDLayoutHelper.EndTableRow());

			sb.Append(SDLayoutHelper.EndTable());

			layoutNode.InnerXml = sb.ToString();
		}


		/// <summary>
		/// Opens the UnusedItemsSection table with invisible mode CollapseSpace, then lets each
		/// dynamic-layout child of the UI elements node append its own content into one shared row.
		/// </summary>
		private void AppendUnusedControlsContent(StringBuilder sb, XmlNode contentContainer)
		{
			sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("UnusedItemsSection"), null, true, InvisibleModeEnum.CollapseSpace, true, null));
			sb.Append(SDLayoutHelper.BeginTableRow());

			foreach (IDynamicLayoutDefinitionNode node in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
				node.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer);

			sb.Append(SDLayoutHelper.EndTableRow());
			sb.Append(SDLayoutHelper.EndTable());
		}

		public string UserRegionXpathSearchExpression
		{
			get { return string.Format(".//table[@controlName=\"{0}\"]", this.GetControlNameFromId("UserRegion")); }
		}
		public string GridXpathSearchExpression
		{
			get { return string.Format(".//grid[@controlName=\"{0}\"]", this.GetControlNameFromId("Grid")); }
		}

		/// <summary>
		/// Uses an existing user region when the layout has one. For an SDGrid layout that region
		/// must contain the named grid, or an exception is thrown. The region is copied verbatim
		/// after its names are updated.
		/// </summary>
		private void AppendDynamicLayoutContent(StringBuilder sb, XmlNode layoutNode, out XmlNode node)
		{
			#region Inner DATA Grid Table
			XmlNode gridNode = layoutNode.SelectSingleNode(this.UserRegionXpathSearchExpression);

			node = gridNode;

			if (gridNode != null)
			{
				// Renaming happens before OuterXml is read, so the copied markup carries the
				// current names.
				UpdateLayoutNames(gridNode);

				DynamicLayoutTypeEnum layoutTypeFromProperty = this.LayoutType;

				if (layoutTypeFromProperty == DynamicLayoutTypeEnum.SDGrid)
				{
					XmlNodeList innerTables = gridNode.SelectNodes(this.GridXpathSearchExpression);

					if (innerTables.Count == 0)
						throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));
				}

				sb.Append(gridNode.OuterXml);
			}
			else
			{
				// Fallback region: a UserRegion table with one row and one cell. The cell is left
				// empty unless the layout type is SDGrid.
				sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("UserRegion"), null, null));

				//Contenedor layout
				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.BeginTableCell());

				DynamicLayoutTypeEnum layoutTypeFromProperty = this.LayoutType;

				if (layoutTypeFromProperty == DynamicLayoutTypeEnum.SDGrid)
				{
					#region single row grid

					//Grid
					sb.Append(SDLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"), autoGrow: false, controlCaption: null, visible: true, invisibleMode: InvisibleModeEnum.CollapseSpace, enabled: true, data: null, showSelector: ShowSelectorEnum.PlatformDefault, selectionType: SelectionTypeEnum.PlatformDefault));

					// The grid holds an inner table with a single empty row, to be filled with
					// content later.
					sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("GridInnerTable"), null, null));
					sb.Append(SDLayoutHelper.BeginTableRow());
					sb.Append(SDLayoutHelper.EndTableRow());
					sb.Append(SDLayoutHelper.EndTable());

					//END Grid row
					sb.Append(SDLayoutHelper.EndGrid());
					#endregion 
				}

				sb.Append(SDLayoutHelper.EndTableCell());
				sb.Append(SDLayoutHelper.EndTableRow());

				//Table wrapper
				sb.Append(SDLayoutHelper.EndTable());
			}
			#endregion
		}

		//Añade ids y aplica las transformaciones pertinentes para la generación de las tablas de varios atributos
		private void UpdateLayoutNames(XmlNode node)
		{
			// Without a UI elements node there is nothing to map names against, so the XML is left
			// untouched.
			LayoutDefinitionUIElementsNode layoutDefinition = this.GetChildByType<LayoutDefinitionUIElementsNode>();

			if (layoutDefinition == null)
				return;

			List<string> generatedVariables = this.LastGeneratedVariables();

			// Update attributes variables
			foreach (XmlNode attributeNode in node.SelectNodes("//data"))
			{
				// The & prefix is stripped so the name can be compared with
				// LastGeneratedVariables; for example &Total becomes Total. The rewritten value
				// adds the prefix back in front of the variable's current name.
				string nodeAttributeName = (attributeNode.Attributes["attribute"].Value).Replace("&", "");

				if (generatedVariables.Contains(nodeAttributeName))
				{
					// Fix Variable Name
					foreach (LayoutDefinitionVariableNode variable in this.SelectElements("//Variable"))
					{
						//Variable Name must have the form &varname
						if (nodeAttributeName == variable.GetVariableNameUsedInGenerationFromId("Variable"))
						{
							attributeNode.Attributes["attribute"].Value = "&" + variable.GetVariableNameFromId("Variable");
							break;
						}
					}
				}
			}

			//Se actualizan los textblocks
			foreach (XmlNode attributeNode in node.SelectNodes("//textblock"))
			{
				// Only textblocks that carry a controlName are considered. The first textblock
				// node whose generation-time name matches supplies the new name.
				if (attributeNode.Attributes["controlName"] != null && attributeNode.Attributes["controlName"].Value != null)
				{
					string id = attributeNode.Attributes["controlName"].Value;

					foreach (LayoutDefinitionTextblockNode txtblock in layoutDefinition.GetChildrenByType<LayoutDefinitionTextblockNode>())
					{
						if (id == txtblock.GetControlNameUsedInGenerationFromId("Textblock"))
						{
							attributeNode.Attributes["controlName"].Value = txtblock.GetControlNameFromId("Textblock");
							break;
						}
					}
				}
			}
			//Se actualizan las tablas de atributos
			foreach (XmlNode attributeNode in node.SelectNodes("//table"))
			{
				if (attributeNode.Attributes["controlName"] != null && attributeNode.Attributes["controlName"].Value != null)
				{
					// Attributes tables are matched first, then actions nodes. The found flag
					// keeps a name already remapped from being compared again against the actions
					// nodes.
					bool found = false;

					//se recorren los atributos
					foreach (LayoutDefinitionAttributesNode attributeLdn in layoutDefinition.GetChildrenByType<LayoutDefinitionAttributesNode>())
					{
						if (attributeLdn.GetControlNameUsedInGenerationFromId("AttributesTable") == attributeNode.Attributes["controlName"].Value)
						{
							attributeNode.Attributes["controlName"].Value = attributeLdn.GetControlNameFromId("AttributesTable");
							found = true;
							break;
						}
					}

					//Se buscan en las acciones si no se encuentran ya
					if (!found)
						foreach (LayoutDefinitionActionsNode attributeLdn in layoutDefinition.GetChildrenByType<LayoutDefinitionActionsNode>())
						{
							if (attributeLdn.GetControlNameUsedInGenerationFromId("AttributesTable") == attributeNode.Attributes["controlName"].Value)
							{
								attributeNode.Attributes["controlName"].Value = attributeLdn.GetControlNameFromId("AttributesTable");
								break;
							}
						}


				}
			}

			//Se actualizan las acciones
			foreach (XmlNode attributeNode in node.SelectNodes("//action"))
			{
				// Action controls are renamed the same way, using the Action id of each
				// LayoutDefinitionActionNode.
				if (attributeNode.Attributes["controlName"] != null && attributeNode.Attributes["controlName"].Value != null)
				{
					string id = attributeNode.Attributes["controlName"].Value;

					foreach (LayoutDefinitionActionNode actionNode in layoutDefinition.GetChildrenByType<LayoutDefinitionActionNode>())
					{
						if (id == actionNode.GetControlNameUsedInGenerationFromId("Action"))
						{
							attributeNode.Attributes["controlName"].Value = actionNode.GetControlNameFromId("Action");
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// The root node contributes no form variables of its own.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			return Enumerable.Empty<FormVariable>();
		}


		/// <summary>
		/// Start, ClientStart and Refresh always get a placeholder comment. Load gets one only for
		/// SDGrid layouts and null otherwise. Any other method is left to the base class.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			string methodName = method.InternalId;

			if (methodName == "Start" || methodName == "ClientStart" || methodName == "Refresh")
			{
				return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
			}
			else if (methodName == "Load")
			{
				if (this.LayoutType == DynamicLayoutTypeEnum.SDGrid)
					return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete this comment", method.MethodType);
				else
					return null;
			}

			return base.GetMethod(method);
		}


		#region INodeGetStandardEventNameSource Members

		/// <summary>
		/// Parses the virtual events source into code fragments and matches them to this node's
		/// method definitions. It returns the source of the generated event whose InternalId equals
		/// eventId, or null when none matches.
		/// </summary>
		internal string GetStandardEventNameSourceFromId(string eventId)
		{
			Func<MethodDefAttribute, bool> existsMethod = delegate(MethodDefAttribute def) { return def.InternalId == eventId; };

			//Parsing Eventos y codigo adicional
			Jalnora.Common.Collections.BaseCollection<CodeFragment> events = CodeFragment.GetParsedEventLines(
				this.FormDesignerPart.KBObject.Parts.Get<VirtualEventsPart>().Source);

			//Tomar todos los que tienen un evento asociado.
			//Despues verificar si existe el evento en los metodos de la clase
			Dictionary<MethodDefAttribute, MethodCode> generatedEvents = this.GetEventsPartGeneratedEvents(events);
			MethodDefAttribute def = generatedEvents.Keys.FirstOrDefault(existsMethod);

			if (def == null)
				return null;

			return generatedEvents[def].Source;
		}

		#endregion

		#region INodeGetMethodParameters Members

		/// <summary>
		/// Supplies no parameters for any method.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		#endregion

		#region INodeGetMethodParameters Members

		/// <summary>
		/// User-written parameters are never kept for any method.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		#endregion

		/// <summary>
		/// Collects the internal name of each direct child of the UI elements node, in child order.
		/// </summary>
		public override List<string> GetCustomizableContentFields()
		{
			List<string> cgcFields = new List<string>();

			foreach (BaseDesignerNode node in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children)
				cgcFields.Add(node.InternalName);

			return cgcFields;
		}

		/// <summary>
		/// Returns the first event node whose MethodName matches, or null when none does. Unlike
		/// the method below, this expects the events node to exist.
		/// </summary>
		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			return this.GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && ((LayoutDefinitionEventNode)n).MethodName == methodName) as LayoutDefinitionEventNode;
		}

		/// <summary>
		/// An absent events node yields an empty sequence rather than null. Children that are not
		/// event nodes are filtered out.
		/// </summary>
		internal IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			LayoutDefinitionEventsNode eventsNode = this.GetChildByType<LayoutDefinitionEventsNode>();

			if (eventsNode == null)
				return Enumerable.Empty<LayoutDefinitionEventNode>();

			return eventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
		}

		#endregion

		#region IHasHelp Members

		public override int GetHelpPageId()
		{
			return 20787;
		}
		#endregion

	}
}
