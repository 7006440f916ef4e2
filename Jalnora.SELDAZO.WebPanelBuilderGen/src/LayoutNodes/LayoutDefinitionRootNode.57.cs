/*
 * Turns the stored web form of a dynamic layout into abstract web form XML and maps the layout's
 * event source, so that a layout instance can be merged into a generated Web Panel. The designer
 * takes its form, variables and event stubs from GetAbstractWebForm, GetVariables and GetMethod,
 * and validates the layout through InternalValidateData. The grid and detail paths start from
 * GetDynamicLayoutWebFormRoot. Each builds control, variable and auxiliary-variable rename maps
 * with GetControlsAndVariablesTransformationMap, then rewrites a fresh copy of the user region and
 * the HTML forms it references in a fixed order. GetMappedSource applies the same maps to event
 * source text with regular expressions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Text.RegularExpressions;
using System.Text;
using System.Resources;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Collections.Generic;

using Artech.Common.Framework.Services;
using Artech.Common.Localization;
using Artech.Common.Diagnostics;
using Artech.Common.Framework;
using Artech.Common.Properties;
using Artech.Common.Location;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Printer;

using Artech.Udm.Framework;
using Artech.Udm.Framework.Navigation;
using Artech.Udm.Framework.References;

using Artech.Core.UI.Widgets;

using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.UI;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.structure;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Entities.ObjectList;
using Artech.Genexus.Common.References;
using Artech.Genexus.Common.Compilation;
using Artech.Genexus.Common.Helpers;

using Artech.Common.Controls;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Accessors;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Operations;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	// Node for a dynamic layout definition whose attributes declare the methods, controls and the
	// Selected variable that the designer generates for it; names in braces are filled from the
	// node's InternalName. Method ids handled in GetMethod below decide which of these get a stub
	// body.
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("DisplaySingleActions", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.EventHandler, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Protected, "'DisplaySingleActions({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("DisplayPersistentActions", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.EventHandler, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Protected, "'DisplayPersistentActions({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("HideMultipleActions", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.EventHandler, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Protected, "'HideMultipleActions({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("UserPagingFirst", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.EventHandler, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Protected, "'U_PagingFirst({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("HideSingleActions", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.EventHandler, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Protected, "'HideSingleActions({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("RefreshGridPanelActions", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.EventHandler, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Protected, "'RefreshGridActions({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("Load", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.DataEgine, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.RemoteMethod, "Load", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("Refresh", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.DataEgine, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.RemoteMethod, "Refresh", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("Start", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.DataEgine, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.RemoteMethod, "Start", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("UpdatePagingControls", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.EventHandler, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Protected, "'UpdatePagingControls({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("LoadGridState", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.EventHandler, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Protected, "'LoadGridState({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("SaveGridState", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.EventHandler, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Protected, "'SaveGridState({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("SubGridSearch", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.EventHandler, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Protected, "'U_Search({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("MainTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Protected, "MainTable_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Selected", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "Selected_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("MultirowItemSelectedSubroutine", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.EventHandler, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Protected, "'ProcessSelection({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Grid", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "Grid", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("UnusedItemsSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "UnusedItemsSection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("UserRegion", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "UserRegion", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("GridTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "GridTable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("UserPagingLast", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.EventHandler, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Protected, "'U_PagingLast({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("UserPagingNext", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.EventHandler, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Protected, "'U_PagingNext({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("UserPagingPrevious", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.EventHandler, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Protected, "'U_PagingPrevious({InternalName})'", true)]
	public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
	{
		public override string InternalCaption
		{
			get
			{
				// An empty or null Title falls back to the base caption, so the tree never shows a
				// blank label.
				return string.IsNullOrEmpty(this.Title) ? base.InternalCaption : this.Title;
			}
		}

		// Stored in the node's property bag; when no value is set, GetDefaultValue below decides
		// between Concerto and Legacy from the model, and IsVisibleProperty hides the property
		// from the grid.
		[NodePropertyDefinition]
		[System.ComponentModel.Category(@"Web Form Generation")]
		[System.ComponentModel.DefaultValue(WebFormGenerators_Enum.Concerto)]
		[BaseDesignerNodeVisibleResolver("")]
		public WebFormGenerators_Enum WebFormGenerator
		{
			get
			{
				return this.GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator");
			}
			set
			{
				this.SetPropertyValue("WebFormGenerator", value);
			}
		}

		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The base resolver gets the first chance; only property names it does not resolve
			// reach the cases below.
			if (base.GetDefaultValue(propertyName, properties, out value))
				return true;

			if (string.Equals(propertyName, "WebFormGenerator"))
			{
				// Example: a model whose web form defaults are responsive gets Concerto, any other
				// model gets Legacy.
				bool responsiveLayout = LanviRa.Utils.PropertiesDefinition.WebFormDefaultsProperty.IsResponsive(this.FormDesignerPart.Model);

				value = responsiveLayout ? WebFormGenerators_Enum.Concerto : WebFormGenerators_Enum.Legacy;


				return true;
			}

			// Any property name other than WebFormGenerator that the base cannot resolve ends here
			// with an exception naming the property and the node path.
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only WebFormGenerator is hidden; every other property stays visible.
			if (string.Equals(propertyName, "WebFormGenerator"))
				return false;

			return true;
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			// The && short-circuits, so the folder check only runs when the layout has UI
			// components.
			return ValidateComponentsPresence(output) && ValidateObjectLocation(output);
		}

		private bool ValidateObjectLocation(OutputMessages output)
		{
			// Walks up the Parent chain of the layout's object until it reaches the
			// DesignerLayouts folder or runs out of parents.
			KBObject obj = this.FormDesignerPart.KBObject;
			Folder f = Folder.Get(this.FormDesignerPart.KBObject.Model, new QualifiedName("DesignerLayouts"));
			// When the model has no DesignerLayouts folder, no location check is made and no
			// message is added.
			if (f != null)
			{
				// Example: an object in DesignerLayouts/Sub has parent Sub, then DesignerLayouts,
				// whose key matches, so the loop stops with obj not null and no error is added.
				while (obj != null && obj.Key != f.Key)
				{
					obj = obj.Parent;
				}
				if (obj == null)
				{
					// Reaching null means no ancestor was the DesignerLayouts folder, so an error
					// is added that names the object.
					output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutOutsideDesignerLayoutsFolder, this.FormDesignerPart.KBObject.Name), MessageLevel.Error, new FormDesignerPosition(this)));
				}
			}
			return true;
		}

		private bool ValidateComponentsPresence(OutputMessages output)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			// A missing UI elements node and one without children are treated alike: a warning is
			// added and validation stops there.
			if (uiElementsNode == null || uiElementsNode.Children.Count == 0)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.DynamicLayoutMustContainComponents, MessageLevel.Warning, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Gets the context-generated LayoutAbstractWebForm part of the dynamic layout definition.
		/// </summary>
		/// <returns>The LayoutAbstractWebForm part of the dynamic layout definition.</returns>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// The result wraps a single Form with id 1 whose detail is a MainTable of two rows:
			// the user region first, then the section of unused controls; any HTML forms the user
			// region references follow as further Form elements.
			StringBuilder sb = new StringBuilder();
			sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\">");
			sb.Append("<Form id=\"1\" type=\"layout\">");
			sb.Append("<detail>");
			sb.Append(WebLayoutHelper.BeginLayout());
			sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("MainTable"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			
			XmlNode node;
			// node receives the user region table found in the stored form, or null when a default
			// region was emitted instead.
			AppendDynamicLayoutContent(sb, webFormPart, out node);

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			XmlNode container = node;
			// The same user region node is used to find a Selected variable already placed by the
			// user, so the unused-items section only adds what is not placed yet.
			AppendUnusedControlsContent(sb, webFormPart, container);

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndLayout());
			sb.Append("</detail></Form>");
			// This must come after the closing Form tag, because the referenced forms become
			// siblings of Form 1 inside GxMultiForm rather than part of its detail.
			AppendLayoutsUsedInUserRegion(sb, container);
			sb.Append("</GxMultiForm>");
			return sb.ToString();
		}

		private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
		{
			// With no user region, nothing is appended.
			if (node != null)
			{
				foreach (XmlNode inputNode in node.SelectNodes(".//html"))
				{
					// Each html element carries a formId; the matching Form element is looked up
					// in the whole source document and copied as is. Example: an html element with
					// formId 3 copies the Form whose id is 3.
					sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + inputNode.Attributes["formId"].Value + "]").OuterXml);
				}
			}
		}		

		private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
		{
			sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("UnusedItemsSection"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());

			List<XmlNode> htmlForms = GetHtmlForms(contentContainer);

			// In a grid layout the Selected variable gets its own cell only when it is found
			// neither in the user region's data elements nor in any of its HTML forms; a null
			// container counts as not found.
			if (this.LayoutType == DynamicLayoutTypeEnum.Grid
				&& (contentContainer == null
					|| (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null
						&& !htmlForms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
			{
				sb.Append(WebLayoutHelper.BeginTableCell());

				Dictionary<string, object> parameters = new Dictionary<string, object>();
				// The variable is written with no label, as it only holds the row selection flag.
				parameters["labelPosition"] = "None";

				sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("Selected"), null, this.InternalName, null, parameters));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			// Only children implementing IDynamicLayoutDefinitionNode take part; each writes its
			// own unused controls, given the user region and its HTML forms so that placed
			// controls can be checked for.
			foreach (IDynamicLayoutDefinitionNode node in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(n => n is IDynamicLayoutDefinitionNode))
			{
				node.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
		}

		private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
		{
			// Returns the Form elements referenced by html elements under the container, in
			// document order; a null container gives an empty list.
			List<XmlNode> htmlForms = new List<XmlNode>();
			if (contentContainer != null)
			{
				foreach (XmlNode inputNode in contentContainer.SelectNodes(".//html"))
				{
					// A formId with no matching Form adds null to the list.
					htmlForms.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + inputNode.Attributes["formId"].Value + "\"]"));
				}
			}
			return htmlForms;
		}

		public string SelectedVariableXpathSearchExpression
		{
			get
			{
				// Matches data elements bound to the Selected variable in the abstract form.
				// Example: if the Selected variable were named X, the expression is
				// .//data[@attribute="&X"].
				return ".//data[@attribute=\"&" + this.GetVariableNameFromId("Selected") + "\"]";
			}
		}

		public string SelectedVariableHTMLXpathSearchExpression
		{
			get
			{
				// Same search as above in HTML forms, where the bound variable sits in the AttID
				// attribute of gxAttribute elements.
				return ".//gxAttribute[@AttID=\"&" + this.GetVariableNameFromId("Selected") + "\"]";
			}
		}

		public string UserRegionXpathSearchExpression
		{
			get
			{
				// Finds the user region table by its control name; GetDynamicLayoutWebFormRoot and
				// AppendDynamicLayoutContent use it to locate the layout's editable content.
				return ".//table[@controlName=\"" + this.GetControlNameFromId("UserRegion") + "\"]";
			}
		}

		public string GridXpathSearchExpression
		{
			get
			{
				// Finds the grid by its control name; a grid layout must contain it, as both
				// AppendDynamicLayoutContent and ApplyGridSpecificTransformations throw when it is
				// missing.
				return ".//grid[@controlName=\"" + this.GetControlNameFromId("Grid") + "\"]";
			}
		}

		private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
		{
			XmlDocument doc = new XmlDocument();
			// The stored editable content is parsed into a new document, so the returned node
			// belongs to that document and changes to it do not touch the part.
			doc.LoadXml(webFormPart.EditableContent);

			node = doc.SelectSingleNode(UserRegionXpathSearchExpression);

			if (node != null)
			{
				// A user-built region in a grid layout must still contain the grid control, or
				// generation stops with an exception naming it.
				if (this.LayoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(GridXpathSearchExpression).Count == 0)
				{
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));
				}

				// An existing user region is copied verbatim and nothing default is emitted.
				sb.Append(node.OuterXml);
				return;
			}

			// No user region was found, so a default responsive table is emitted; node stays null,
			// which makes the callers skip the Selected and HTML form checks.
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("UserRegion"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
			{
				// Grid layouts get an empty grid holding an empty GridTable, so the grid control
				// exists for later grid transformations.
				sb.Append(WebLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"), null));
				sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("GridTable"), null));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
				sb.Append(WebLayoutHelper.EndGrid());
			}

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
		}

		/// <summary>
		/// Gets the WebForm part of the dynamic layout definition.
		/// </summary>
		/// <returns>An empty string.</returns>
		public string GetWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}
		
		#region IVariablesGenerator Members

		/// <summary>
		/// Returns a list of the variables that will be injected into the Web Panel by the layout.
		/// </summary>
		/// <returns>List of the variables that will be injected into the Web Panel.</returns>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Lazy iterator: a grid layout yields a single Boolean variable under the id Selected,
			// and any other layout type yields an empty sequence.
			if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
			{
				Variable genericMultiSelectOnGridVariable = new Variable(varPart);
				genericMultiSelectOnGridVariable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(genericMultiSelectOnGridVariable, "Selected");
			}
		}
		#endregion

		#region IMethodGenerator Members
		/// <summary>
		/// Returns a method source for the node. Grid methods get a stub implementation in grid layouts.
		/// </summary>
		/// <param name="method">Method definition to be generated.</param>
		/// <returns>Method formatted to be written inline in the form part.</returns>
		public override string GetMethod(MethodDefAttribute method)
		{
			string methodId = method.InternalId;
			// Grid-related ids get a stub only in grid layouts and null otherwise; Start and
			// Refresh always get a note comment; Load gets one only in grid layouts; every other
			// id falls through to the base implementation.
			switch (methodId)
			{
				case "DisplaySingleActions":
				case "DisplayPersistentActions":
				case "DisplayMultipleActions":
				case "HideMultipleActions":
				case "UserPagingFirst":					
				case "HideSingleActions":					
				case "RefreshGridPanelActions":
				case "UpdatePagingControls":
				case "LoadGridState":
				case "SaveGridState":
				case "SaveGridSettings":
				case "SubGridSearch":
				case "MultirowItemSelectedSubroutine":
				case "UMultirowItemSelected":
				case "UserPagingLast":
				case "UserPagingNext":
				case "UserPagingPrevious":
					{
						if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
							return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
						
						return null;
					}
				case "Start":
				case "Refresh":
					{
						// The note includes the method type of the definition, so the same text
						// serves Start and Refresh.
						return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
					}
				case "Load":
					{
						if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
						{
							return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
						}
						return null;
					}
			}

			return base.GetMethod(method);
		}

		public string GetStandardEventNameSourceFromId(string eventId)
		{
			// Parses the current Events part source into fragments and asks the base class which
			// of them are generated events.
			Jalnora.Common.Collections.BaseCollection<CodeFragment> eventsLines = CodeFragment.GetParsedEventLines(
					this.FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source);
			Dictionary<MethodDefAttribute, MethodCode> generatedEvents = base.GetEventsPartGeneratedEvents(eventsLines);

			// The first definition whose InternalId equals eventId wins; null is returned when
			// none matches.
			MethodDefAttribute definitionAttribute = generatedEvents.Keys.FirstOrDefault(def => def.InternalId == eventId);
			if (definitionAttribute != null)
				return generatedEvents[definitionAttribute].Source;

			return null;
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			// Null means no parameters are added to generated methods of this node.
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			// False means parameters the user wrote are not kept for any method of this node.
			return false;
		}

		#endregion

		/// <summary>
		/// Gets the internal names of the UI elements in the layout.
		/// </summary>
		public override List<string> GetCustomizableContentFields()
		{
			// One entry per child of the UI elements node, in child order, with duplicates kept if
			// names repeat.
			List<string> list = new List<string>();

			foreach (BaseDesignerNode node in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children)
			{
				list.Add(node.InternalName);
			}

			return list;
		}

		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			// Returns the first event node whose MethodName equals methodName, or null when none
			// does.
			return this.GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
		}

		/// <summary>
		/// Gets the list of Action nodes in the Dynamic Panel that indicate control events
		/// </summary>
		public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			LayoutDefinitionEventsNode eventsNode = this.GetChildByType<LayoutDefinitionEventsNode>();
			// A layout without an events node yields an empty sequence rather than null.
			if (eventsNode == null)
				return Enumerable.Empty<LayoutDefinitionEventNode>();

			return eventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
		}

		public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
		{
			// A fresh copy of the user region is loaded, so the transformations never alter the
			// stored web form.
			XmlNode node = this.GetDynamicLayoutWebFormRoot();
						
			ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
			
			return node.OuterXml;
		}

		public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows,  bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
		{
			// The HTML forms are captured before any change, keyed by their original formId;
			// UpdateHtmlForms later relies on those original keys to find the html elements.
			Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

			// The rename maps must be complete before the grid step, which reads the grid's target
			// name from controlNameMap; that entry exists only when the content implements a grid,
			// otherwise the lookup throws KeyNotFoundException.
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
			
			ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap);

			// Order matters: variables are renamed and instance changes applied before control
			// names and events get their namespace, UpdateHtmlForms then registers the finished
			// HTML forms, and the invisible section is added last so its names are not remapped.
			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
			UpdateHtmlForms(node, htmlFormNodes, processor);
			AddInvisibleAttributes(node, content);
		}

		private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
		{
			List<XmlNode> nodesToRemove = new List<XmlNode>();
			// An attributes node counts as missing when no content node has a LayoutSlotName equal
			// to its InternalName. Example: with content slots {A}, attributes nodes A and B leave
			// A in place and mark B's tables for removal.
			foreach (var attsNode in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (XmlNode attsTableInAbstractWF in node.SelectNodes(attsNode.AttributesTableXpathSearchExpression))
					nodesToRemove.Add(attsTableInAbstractWF);
				foreach (XmlNode htmlForm in htmlFormNodes.Values)
				{
					foreach (XmlNode attsTableInHTML in htmlForm.SelectNodes(attsNode.AttributesTableHTMLXpathSearchExpression))
						nodesToRemove.Add(attsTableInHTML);
				}
			}
			// Action nodes follow the same rule; their buttons are searched with the node's own
			// abstract and HTML form expressions.
			foreach (var actionNode in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
			{
				foreach (XmlNode buttonInAbstractWF in node.SelectNodes(actionNode.GetAbstractFormSearchExpression()))
					nodesToRemove.Add(buttonInAbstractWF);
				foreach (XmlNode htmlForm in htmlFormNodes.Values)
				{
					foreach (XmlNode buttonInHTMLForm in htmlForm.SelectNodes(actionNode.GetHTMLFormSearchExpression()))
						nodesToRemove.Add(buttonInHTMLForm);
				}
			}
			// Nodes are collected first and removed only after every search has run, so no search
			// walks a tree that is being changed.
			foreach (XmlNode buttonNode in nodesToRemove)
			{
				buttonNode.ParentNode.RemoveChild(buttonNode);
			}
		}

		private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
		{
			IEnumerable<string> attributes = content.GetInvisibleAttributes();
			IEnumerable<string> variables = content.GetInvisibleVariables();			
			StringBuilder sb = null;
			XmlDocument htmlDoc = null;
			XmlNode sectionNode = null;

			// With no invisible attributes and no invisible variables, the form is left unchanged.
			if (Jalnora.Common.Collections.Enumerable.IsEmpty(attributes) && Jalnora.Common.Collections.Enumerable.IsEmpty(variables))
				return;

			// The section is added under the first table directly inside a grid; without one,
			// nothing is added.
			sectionNode = node.SelectSingleNode(".//grid/table");
			if (sectionNode == null)
				return;

			sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			// Builds one row holding one section, named by the content, with a section item per
			// invisible attribute and then per invisible variable.
			sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));
			foreach (string attribute in attributes)
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.Attribute(attribute));
				sb.Append(WebLayoutHelper.EndSectionItem());
			}
			foreach (string variable in variables)
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.Variable(variable));
				sb.Append(WebLayoutHelper.EndSectionItem());
			}
			sb.Append(WebLayoutHelper.EndSection());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			
			htmlDoc = new XmlDocument();
			htmlDoc.LoadXml(sb.ToString());
			// The row is parsed in its own document and must be imported before it can be appended
			// to the form's document; it becomes the last child of the grid table.
			sectionNode.AppendChild(sectionNode.OwnerDocument.ImportNode(htmlDoc.DocumentElement, true));
		}

		private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (IDynamicLayoutContentNode contentNode in contentNodes)
			{
				// Each content node first transforms the abstract form; only then are all HTML
				// forms transformed, each one by every content node in turn.
				contentNode.ApplyTransformation(node, uiElementsNode);
			}
			foreach (XmlNode htmlForm in htmlFormNodes.Values)
			{
				foreach (IDynamicLayoutContentNode contentNode in contentNodes)
				{
					contentNode.ApplyTransformationToHtmlForm(htmlForm, uiElementsNode);
				}
			}
		}

		private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap)
		{
			XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);
			if (gridNode == null)
			{
				// A grid layout whose stored form lacks the grid cannot be generated; the message
				// names the object and the expected grid control.
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.FormDesignerPart.KBObject.Name, GetControlNameFromId("Grid")));
			}
			
			// The grid takes the panel's grid control name taken from controlNameMap.
			gridNode.Attributes["controlName"].Value = gridControlName;

			// A null collection leaves any collection property the grid already has.
			if (gridSDTCollection != null)
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);

			XmlDocument customPropertyDocument = new XmlDocument();

			if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"]!=null)
			{
				string customPropValue = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				// Each variable is replaced both in its plain form and in its "&amp;" escaped
				// form, because custom properties are stored as XML text and may hold either. All
				// names are replaced in one pass and only whole names match, so a longer name that
				// starts with the key, for example &Selected for &Sel, is left alone.
				Dictionary<string, string> replacements = new Dictionary<string, string>();
				foreach (KeyValuePair<string, string> controlVariableMatch in variableNameMap)
				{
					replacements[controlVariableMatch.Key] = controlVariableMatch.Value;
					replacements[controlVariableMatch.Key.Replace("&", "&amp;")] = controlVariableMatch.Value.Replace("&", "&amp;");
				}
				if (replacements.Count > 0)
				{
					customPropValue = Regex.Replace(customPropValue, "(" + string.Join("|", replacements.Keys.OrderByDescending(k => k.Length).Select(Regex.Escape)) + ")(?![A-Za-z0-9_])", m => replacements[m.Value]);
				}

				// The replaced text is loaded as XML again; escaped keys map to escaped values so
				// the text stays well formed.
				XmlDocument docTrans = new XmlDocument();
				docTrans.LoadXml(customPropValue);
				// The four column counts from the content overwrite or add the multi_columns
				// properties, one per screen size.
				SetCustomProperty(docTrans, "multi_columns_xs", columnsExtraSmall.ToString());
				SetCustomProperty(docTrans, "multi_columns_sm", columnsSmall.ToString());
				SetCustomProperty(docTrans, "multi_columns_md", columnsMedium.ToString());
				SetCustomProperty(docTrans, "multi_columns_lg", columnsLarge.ToString());
				customPropertyDocument.InnerXml = docTrans.OuterXml;
			}
			else
				customPropertyDocument.InnerXml = "<Properties></Properties>";

			// Order is written only when non-empty, while the where condition is always written.
			if (!string.IsNullOrEmpty(orders))
				SetProperty(customPropertyDocument, "ControlOrder", orders);

			SetProperty(customPropertyDocument, "ControlWhere", conditions);

			// The rebuilt custom properties are stored back as XML text in the attribute, which is
			// created if missing, and the row count becomes maxRows.
			SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", customPropertyDocument.OuterXml);
			SetXmlProperty(gridNode, "rows", maxRows.ToString());

			UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
		}

		private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
		{
			// node is the Name element whose text equals propName; when found, the sibling Value
			// under the same Property gets the new text, otherwise a new Property with Name and
			// Value is added under Properties.
			XmlNode node = customPropDoc.SelectSingleNode(@"//Property/Name[text()='" + propName + @"']");
			if (node == null)
			{
				XmlNode propertyNode = customPropDoc.CreateElement("Property");
				XmlNode nameNode = customPropDoc.CreateElement("Name");

				nameNode.InnerText = propName;

				XmlNode valueNode = customPropDoc.CreateElement("Value");
				valueNode.InnerText = value;

				propertyNode.AppendChild(nameNode);
				propertyNode.AppendChild(valueNode);

				XmlNode properties = customPropDoc.SelectSingleNode(@"//Properties");
				properties.AppendChild(propertyNode);
				return;
			}

			((node.ParentNode).SelectSingleNode(@"./Value")).InnerText = value;
		}

		private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
		{
			// With row selection, every binding of the layout's Selected variable in the grid and
			// in the HTML forms is renamed to the panel's variable; without it, each binding is
			// removed.
			if (shouldIncludeRowSelection)
			{
				// The entry comes from AddControlTransformationsForGrids, so it exists only when
				// the content implements a grid; a missing key throws KeyNotFoundException.
				string selectedVariableNameToReplaceWith = variableNameMap["&" + GetVariableNameFromId("Selected")];                

				bool foundSelectedVariable = false;
				foreach (XmlNode selectedVariableNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					selectedVariableNode.Attributes["attribute"].Value = selectedVariableNameToReplaceWith;
					foundSelectedVariable = true;
				}

				foreach (XmlNode htmlForm in htmlFormNodes.Values)
				{
					foreach (XmlNode selectedVariableNode in htmlForm.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						selectedVariableNode.Attributes["AttID"].Value = selectedVariableNameToReplaceWith;
						foundSelectedVariable = true;
					}
				}

				// Row selection was asked for but the layout has no Selected variable to rename,
				// so generation stops with an exception naming the object.
				if (!foundSelectedVariable)
				{
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, this.FormDesignerPart.KBObject.Name));
				}
			}
			else
			{
				foreach (XmlNode selectedVariableNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
				{
					selectedVariableNode.ParentNode.RemoveChild(selectedVariableNode);
				}
				foreach (XmlNode htmlForm in htmlFormNodes.Values)
				{
					foreach (XmlNode selectedVariableNode in htmlForm.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
					{
						selectedVariableNode.ParentNode.RemoveChild(selectedVariableNode);
					}
				}
			}
		}

		public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
		{
			// Like the grid path, this works on a fresh copy of the user region and returns only
			// that region's XML.
			XmlNode node = this.GetDynamicLayoutWebFormRoot();
			// webFormNode serves as the HTML form processor, which registers the rewritten HTML
			// forms.
			ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);
			return node.OuterXml;
		}

		// The detail path skips the grid-specific step, the removal of unused slots and the
		// invisible section, but keeps the same relative order for the remaining steps.
		public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
			
			Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);
			ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
			ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
			AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
			UpdateHtmlForms(node, htmlFormNodes, processor);
		}

		private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
		{
			foreach (KeyValuePair<string, string> pair in auxiliarVariablesMap)
			{
				// Keys and values carry the leading ampersand, matching how variables appear in
				// the attribute of data elements. Example: a key &A bound as attribute="&A"
				// becomes the mapped name.
				foreach (XmlNode inputNode in node.SelectNodes(string.Format(".//data[@attribute=\"{0}\"]", pair.Key)))
				{
					inputNode.Attributes["attribute"].Value = pair.Value;
				}
			}
			foreach (XmlNode htmlForm in htmlFormNodes.Values)
			{
				foreach (KeyValuePair<string, string> pair in auxiliarVariablesMap)
				{
					// The same renames apply in HTML forms, where variables appear in the AttID
					// attribute of gxAttribute elements.
					foreach (XmlNode inputNode in htmlForm.SelectNodes(string.Format(".//gxAttribute[@AttID=\"{0}\"]", pair.Key)))
					{
						inputNode.Attributes["AttID"].Value = pair.Value;
					}
				}
			}
		}

		private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
		{
			foreach (KeyValuePair<string, string> pair in controlNameMap)
			{
				// Every element whose controlName equals a map key gets the mapped name; event
				// names are then mapped through onClickEvent in the abstract form.
				foreach (XmlNode inputNode in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", pair.Key)))
				{
					WebLayoutHelper.SetProperty(inputNode, "controlName", pair.Value);
				}
			}
			foreach (KeyValuePair<string, string> pair in layoutEventsMap)
			{
				foreach (XmlNode inputNode in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", pair.Key)))
				{
					WebLayoutHelper.SetProperty(inputNode, "onClickEvent", pair.Value);
				}
			}
			foreach (XmlNode htmlForm in htmlFormNodes.Values)
			{
				foreach (KeyValuePair<string, string> pair in layoutEventsMap)
				{
					// In HTML forms, events can sit in either eventGX or Event, so both are
					// rewritten, followed by ControlName and id.
					foreach (XmlNode inputNode in htmlForm.SelectNodes(string.Format("//*[@eventGX=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(inputNode, "eventGX", pair.Value);
					}
					foreach (XmlNode inputNode in htmlForm.SelectNodes(string.Format("//*[@Event=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(inputNode, "Event", pair.Value);
					}
				}
				foreach (KeyValuePair<string, string> pair in controlNameMap)
				{
					foreach (XmlNode inputNode in htmlForm.SelectNodes(string.Format("//*[@ControlName=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(inputNode, "ControlName", pair.Value);
					}
				}
				foreach (KeyValuePair<string, string> pair in controlNameMap)
				{
					foreach (XmlNode inputNode in htmlForm.SelectNodes(string.Format("//*[@id=\"{0}\"]", pair.Key)))
					{
						WebLayoutHelper.SetProperty(inputNode, "id", pair.Value);
					}
				}
			}
		}

		private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
		{
			foreach (KeyValuePair<string, XmlNode> pair in htmlFormNodes)
			{
				// The html element is found by the original formId, then pointed at the section id
				// returned by the processor after it stores the form's inner XML. Example: an html
				// element with formId 3 whose form is stored as section 12 ends up with formId 12.
				XmlNode inputNode = node.SelectSingleNode(".//html[@formId=\"" + pair.Key + "\"]");
				int htmlFormId = processor.AddHTMLFormSection(pair.Value.InnerXml);
				inputNode.Attributes["formId"].Value = htmlFormId.ToString();
			}
		}

		/// <summary>
		/// Returns the html forms referenced from the html nodes below the given node.
		/// </summary>
		/// <param name="node">starting node</param>
		/// <returns>
		/// Dictionary where the key is the FormId required by the HTML node to retrieve the form xml part and the value is the XmlNode of the html form.
		/// </returns>
		private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
		{
			Dictionary<string, XmlNode> contentFormNodes = new Dictionary<string, XmlNode>();
			foreach (XmlNode inputNode in node.SelectNodes(".//html"))
			{
				// add each html form to the dictionary with its own id as the key and the value in the part
				contentFormNodes.Add(inputNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + inputNode.Attributes["formId"].Value + "\"]"));
			}
			return contentFormNodes;
		}

		public string GetMappedSource(string layoutSource, ILayoutContent content)
		{
			Dictionary<string, string> controlMap = new Dictionary<string, string>();
			Dictionary<string, string> variableMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> methodNameMap = null;
			// Each map is built the same way as for the web form, so names in the source match
			// names in the generated form.
			string mappedSource = layoutSource;

			GetControlsAndVariablesTransformationMap(content, controlMap, variableMap, varAsControlNameMap);

			// The method map comes from the content itself; the four passes that follow run in
			// this order, so variable references followed by a property are mapped through
			// varAsControlNameMap before the plain variable pass sees them.
			methodNameMap = content.GetMethodNameTransformationMap(this);

			// update references to layout controls to refer to equivalent panel controls
			mappedSource = Regex.Replace(layoutSource, @"\W(\w+)\W", new ControlMatchEvaluator(controlMap).Evaluator);
			// update references to layout variables to refer to equivalent panel variables used in the RC
			mappedSource = Regex.Replace(mappedSource, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", webControlProperties) + @")\W?", new ControlMatchEvaluator(varAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);
			// update references to layout variables to refer to equivalent panel variables
			mappedSource = Regex.Replace(mappedSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableMap).Evaluator);
			// change tokens in Do statements into a single literal string value
			mappedSource = Regex.Replace(mappedSource, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);
			// The slot removal runs after all renames and only changes grid content.
			mappedSource = RemoveUnneededSlots(mappedSource, content);

			return mappedSource;
		}

		private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
		{
			// Content without a grid keeps its source unchanged.
			if (content.ImplementsGrid())
				return RemoveUnneddedSlotsForGrids(eventSource, content);

			return eventSource;
		}

		private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
		{
			string returnValue = eventSource;

			// Example: grid content with actions but no row selection loses only the
			// GridHasRowSelection slot.
			if (!content.HasRowSelection())
				returnValue = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", returnValue);
			if (!content.HasActions())
				returnValue = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", returnValue);

			return returnValue;
		}

		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
			// The auxiliary map is discarded here, but its entries still reach variableNameMap
			// through the overload below.
			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
		}

		public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
		{
			LayoutDefinitionUIElementsNode layoutElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			// The user region is mapped first and with Add, so a second entry for the same name
			// throws ArgumentException.
			controlNameMap.Add(this.GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());
			AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
			AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
			AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);
			// Auxiliary variables are copied into variableNameMap with Add, so a key already
			// mapped by a child node throws ArgumentException.
			foreach (KeyValuePair<string, string> pair in auxiliarVariablesMap)
			{
				variableNameMap.Add(pair.Key, pair.Value);
			}
			// The form-based fills run last and only add names not yet in the map, so mappings
			// from the grid, the user region and child nodes always win.
			XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
			AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
			AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
		}

		private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			// only add the grid and grid variables if the layout has a grid
			if (content.ImplementsGrid())
			{
				controlNameMap.Add(this.GetControlNameFromId("Grid"), content.GetGridControlName());
				// Example: if the layout's Selected variable were named X and the content's
				// selection variable Y, the map gets &X mapped to &Y.
				variableNameMap["&" + this.GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
			}
		}

		private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionUIElementsNode node = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (IDynamicLayoutContentNode childNode in content.GetContentNodes())
			{
				// Each content node adds its own control and variable mappings, resolved against
				// the layout's UI elements node.
				childNode.AddControlsToTransformationMap(node, controlNameMap, variableNameMap, varAsControlNameMap);
			}
		}

		private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
		{
			// Auxiliary variables are the user-added variables; each one maps to the name the
			// content gives for the same id, with the ampersand added on both sides.
			foreach (Variable auxiliarVariable in this.GetAuxiliarVariables())
			{
				variableNameMap["&" + auxiliarVariable.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(auxiliarVariable.Name);
			}
		}
		
		private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			// set the transformation for controlName attr whose value is not empty but was not added through a child node
			foreach (XmlNode node in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
			{
				if (!controlNameMap.ContainsKey(node.Attributes["controlName"].Value))
				{
					controlNameMap[node.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(node.Attributes["controlName"].Value);
				}
			}
		}

		private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
		{
			// set the transformation for controlName/id attr whose values are not empty but was not added through a child node
			foreach (XmlNode htmlForm in dynLayoutForm.SelectNodes(".//html"))
			{
				foreach (XmlNode node in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
				{
					if (!controlNameMap.ContainsKey(node.Attributes["ControlName"].Value))
					{
						controlNameMap[node.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(node.Attributes["ControlName"].Value);
					}
				}
				foreach (XmlNode node in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
				{
					if (!controlNameMap.ContainsKey(node.Attributes["id"].Value))
					{
						// Element ids not yet mapped get the parent node's InternalName as a
						// prefix. Example: parent P1 and id btn give P1_btn.
						controlNameMap[node.Attributes["id"].Value] = this.Parent.InternalName + "_" + node.Attributes["id"].Value;
					}
				}
			}
		}

		public IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			XmlNode root = GetDynamicLayoutWebFormRoot();
			// The classes come from the first table directly inside a grid in the stored form.
			XmlNode gridTable = root.SelectSingleNode(@"//grid/table");
			if (gridTable != null && gridTable.Attributes != null && gridTable.Attributes["class"] != null)
			{
				string classStr = gridTable.Attributes["class"].Value;
				if (!string.IsNullOrEmpty(classStr))
				{
					// Split on single spaces leaves empty pieces for repeated spaces, which are
					// dropped. Example: "  a  b" yields a and b.
					return classStr.Split(' ')
						.Select(c=>c.Trim()).Where(c=>!string.IsNullOrEmpty(c));
				}
			}

			return Enumerable.Empty<string>();
		}

        public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
			Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
			Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
			Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();

			GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);

			var nodeGrid = GetDynamicLayoutWebFormRoot().SelectSingleNode(@"//grid/table");
			// When there is no grid table or it has no controlName, the key is null and the
			// dictionary lookup below throws ArgumentNullException; a name without a mapping
			// throws KeyNotFoundException.
			string gridTableControlNameId = nodeGrid != null && nodeGrid.Attributes["controlName"] != null ? nodeGrid.Attributes["controlName"].Value : null;
			return controlNameMap[gridTableControlNameId];
		}

		public IEnumerable<Variable> GetAuxiliarVariables()
		{
			// Variables the layout itself generated last time and standard variables are left out;
			// the remaining variables of the Variables part are the auxiliary ones.
			List<string> layoutGeneratedVariables = this.LastGeneratedVariables();
			return this.FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
		}

		public XmlNode GetDynamicLayoutWebFormRoot()
		{
			XmlDocument doc = new XmlDocument();
			// Each call parses the stored form again and returns the user region from a new
			// document, or null when there is none, so callers may change the result freely.
			doc.LoadXml(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);
			return doc.SelectSingleNode(UserRegionXpathSearchExpression);
		}

		private static void SetProperty(object doc, object propName, object propValue)
		{
			// Finds the Value of the Property whose Name text equals propName and overwrites it;
			// otherwise a new Property is built and appended under the root Properties element.
			XmlNode xmlNode = (XmlNode)((XmlDocument)doc).SelectSingleNode(String.Format(@"//Name[text() = '{0}']/parent::Property/Value", propName));
			if (xmlNode != null)
			{
				xmlNode.InnerText = propValue.ToString();
				return;
			}

			XmlNode value = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Value", null);
			value.InnerText = propValue.ToString();

			XmlNode name = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Name", null); ;
			name.InnerText = propName.ToString();

			XmlNode property = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Property", null);

			property.AppendChild(name);
			property.AppendChild(value);

			((XmlNode)((XmlDocument)doc).SelectSingleNode("/Properties")).AppendChild(property);
		}

		private void SetXmlProperty(XmlNode node, string name, string value)
		{
			// The attribute is created first when missing, so the assignment after it always has a
			// target.
			if (node.Attributes[name] == null)
			{
				XmlAttribute attribute = node.OwnerDocument.CreateAttribute(name);
				node.Attributes.Append(attribute);
			}
			node.Attributes[name].Value = value;
		}

		public override int GetHelpPageId()
		{
			return 20787;
		}

	}
}
