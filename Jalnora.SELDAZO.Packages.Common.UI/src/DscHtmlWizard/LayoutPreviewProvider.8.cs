/*
 * Produces HTML previews of a layout sample. It builds a throwaway web panel and pattern instance
 * around the sample, runs the matching GarroTix preview transformation, and renders the resulting
 * form through the base provider. GetSampleHtml drives the flow: GetSampleContent builds the
 * sample's form XML, then each sample component's own generated main table replaces its
 * placeholder node, after FixWebComponentXml trims it. GetSampleContent fills the pattern elements
 * with fixed demo fields, actions and filters through AddGeneralHeader, AddSubWorkWithHeader and
 * AddGridElements. Fields are typed by temporary domains that GetTmpDomain saves in the current
 * model on first use and DropTmpDomains deletes by name.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CommonElements;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonElements;
using GarmeLin.K2B.Common.Helpers.Form;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Configuration;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.K2B.Common.Helpers.ObjectLayout;
using GarmeLin.GarroTix;
using GarmeLin.GarroTix.Code;
using GarmeLin.GarroTix.Patterns;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using LanviRa.Resources;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.DscWizard.DscHtmlWizard;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Xml;
using GarmeLin.K2B.Common.CommonElements.Grid;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class LayoutPreviewProvider : Jalnora.SELDAZO.Common.Preview.BasePreviewProvider
	{
		/// <summary>
		/// The sample's form XML is built first, because each component placeholder must exist in
		/// that document before a component's generated table can replace it. A component is
		/// skipped, leaving the document untouched, when its web panel is null or its placeholder
		/// or MainTable is missing. A layout type that GetSampleContent does not handle propagates
		/// its exception out of this method, since only the read-back below is guarded.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetSampleHtml(Jalnora.Architecture.Common.Objects.KBObject sampleObject, LanviRa.Utils.StyleObject style, string styleName, string colorVariant)
		{
			// The sample's model is reused for every generated panel, including those built for
			// components.
			Jalnora.Architecture.Common.Objects.KBModel kBModel = (Jalnora.Architecture.Common.Objects.KBModel)sampleObject.Model;
			XmlDocument xmlDocument = new XmlDocument();
			Jalnora.Genexus.Common.Objects.WebPanel webPanel;
			// webPanel receives the throwaway panel built for the sample; it is the panel finally
			// rendered and the target of every merge below.
			xmlDocument.LoadXml(GetSampleContent(sampleObject, base.SampleComponents, kBModel, this.ReadOnlyVariableInGeneral, out webPanel));
			foreach (ValueTuple<string, Jalnora.Genexus.Common.Objects.WebPanel> valueTuple2 in base.SampleComponents)
			{
				Jalnora.Genexus.Common.Objects.WebPanel item = valueTuple2.Item2;
				if (!(item == null))
				{
					// The placeholder is found by the control name derived from the component
					// code, so a component whose code has no matching node in the sample form is
					// ignored.
					XmlNode xmlNode = xmlDocument.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(valueTuple2.Item1) + "']");
					if (xmlNode != null)
					{
						XmlDocument xmlDocument2 = new XmlDocument();
						Jalnora.Genexus.Common.Objects.WebPanel webPanel2;
						// Components are generated with null sub-components, so splicing goes only
						// one level deep.
						xmlDocument2.LoadXml(GetSampleContent(item, null, kBModel, this.ReadOnlyVariableInGeneral, out webPanel2));
						XmlNode xmlNode2 = xmlDocument2.SelectSingleNode("//table[@controlName='MainTable']");
						if (xmlNode2 != null)
						{
							// Trimming uses the component's own layout type and runs on its own
							// document before import, so removed nodes never reach the main
							// document.
							this.FixWebComponentXml(item.GetPropertyValue<LanviRa.Utils.Constants.LayoutType_Enum>("LanviRa_LayoutType"), xmlNode2);
							// ImportNode with deep set to true copies the whole table into the
							// main document, which ReplaceChild needs because the table belongs to
							// a different XmlDocument.
							xmlNode.ParentNode.ReplaceChild(xmlDocument.ImportNode(xmlNode2, true), xmlNode);
							// Variables of each spliced component are copied into the main panel
							// alongside the sample's own.
							Variables.Copy(webPanel2.Parts.Get<VariablesPart>(), webPanel.Variables);
							// The panel's form is reassigned after every splice, so it always
							// holds the whole document with all components merged so far.
							webPanel.WebForm.EditableContent = xmlDocument.InnerXml;
							try
							{
								// The getter is read back only so that any exception it throws for
								// the content just assigned is caught; on failure the result is a
								// red error body and the remaining components are not processed.
								object editableContent = webPanel.WebForm.EditableContent;
							}
							catch (Exception ex)
							{
								// SecurityElement.Escape replaces the XML special characters, so
								// the message text cannot alter the returned markup.
								return "<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: " + SecurityElement.Escape(ex.Message) + "</div></body>";
							}
						}
					}
				}
			}
			// When no component was spliced, the panel's form is still the sample XML that
			// GetSampleContent stored on it.
			return base.GetHtmlBody(webPanel, style, styleName, colorVariant, null);
		}
		/// <summary>
		/// For Form layouts only, the cursor descends from the MainTable through an optional
		/// leading row, then an optional leading cell, then any first child. That is at most three
		/// levels, and a step is skipped when the node has no children or the wrong name. For
		/// example, MainTable &gt; row &gt; cell &gt; table leaves the cursor on the inner table.
		/// Reassigning the parameter only moves this local cursor, while the removal below edits
		/// the caller's tree.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FixWebComponentXml(LanviRa.Utils.Constants.LayoutType_Enum layoutType, XmlNode webComponentXml)
		{
			if (layoutType == LanviRa.Utils.Constants.LayoutType_Enum.Form)
			{
				if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row")
				{
					webComponentXml = webComponentXml.ChildNodes[0];
				}
				if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "cell")
				{
					webComponentXml = webComponentXml.ChildNodes[0];
				}
				if (webComponentXml.ChildNodes.Count > 0)
				{
					webComponentXml = webComponentXml.ChildNodes[0];
				}
			}
			// For every layout, a leading row is removed when an errorviewer element is found. The
			// XPath starts with //, so it searches the whole owning document rather than only that
			// row.
			if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row" && webComponentXml.ChildNodes[0].SelectSingleNode("//errorviewer") != null)
			{
				webComponentXml.ChildNodes[0].ParentNode.RemoveChild(webComponentXml.ChildNodes[0]);
			}
		}
		/// <summary>
		/// Builds a throwaway web panel that copies the sample's module, name, variables and form.
		/// It then runs the matching GarroTix preview transformation for the sample's
		/// LanviRa_LayoutType and returns the resulting form XML. That XML is also stored on the
		/// out panel. Any layout type not handled here throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetSampleContent(object sampleObject, IEnumerable<ValueTuple<string, Jalnora.Genexus.Common.Objects.WebPanel>> sampleComponents, object model, bool? readOnlyVariableInGeneral, out Jalnora.Genexus.Common.Objects.WebPanel webPanel)
		{
			// The panel copies the sample's module and name, so its QualifiedNameString is the key
			// later used to find the sample in the design-system export.
			webPanel = new Jalnora.Genexus.Common.Objects.WebPanel((Jalnora.Architecture.Common.Objects.KBModel)model);
			webPanel.Module = ((Jalnora.Architecture.Common.Objects.KBObject)sampleObject).Module;
			webPanel.Name = ((Jalnora.Udm.Framework.Entity)sampleObject).Name;
			Variables.Copy(((Jalnora.Architecture.Common.Objects.KBObject)sampleObject).Parts.Get<VariablesPart>(), webPanel.Variables);
			webPanel.WebForm.EditableContent = ((Jalnora.Architecture.Common.Objects.KBObject)sampleObject).Parts.Get<WebFormPart>().EditableContent;
			// This layout type selects the branch of the switch below.
			LanviRa.Utils.Constants.LayoutType_Enum propertyValue = ((Jalnora.Common.Properties.PropertiesObject)sampleObject).GetPropertyValue<LanviRa.Utils.Constants.LayoutType_Enum>("LanviRa_LayoutType");
			PatternInstance patternInstance = new PatternInstance((Jalnora.Architecture.Common.Objects.KBModel)model, Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Guid);
			// The pattern instance is named after the sample with Preview appended and is parented
			// to the throwaway panel, not to the sample.
			patternInstance.Name = webPanel.Name + "Preview";
			patternInstance.Parent = (Jalnora.Architecture.Common.Objects.KBObject)webPanel;
			GarmeLin.GarroTix.GarroTixInstance esInstance = new GarmeLin.GarroTix.GarroTixInstance(patternInstance);
			// A dummy transaction is the pattern's root element, and the entity manager and
			// work-with elements are added under it.
			GarmeLin.GarroTix.TransactionElement transactionElement = esInstance.AddTransaction();
			transactionElement.Transaction = new Transaction((Jalnora.Architecture.Common.Objects.KBModel)model);
			transactionElement.Transaction.Name = "DummyPreviewTransaction";
			transactionElement.AllowEventSubscription = true;
			transactionElement.AllowUserComments = true;
			// Seven demo fields, used only by the Form branch: name, caption, relative position,
			// domain and theme class. Building this list calls GetTmpDomain, which can create and
			// save domains, so the model is touched even for other layouts.
			List<ValueTuple<string, string, Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum, Jalnora.Genexus.Common.Objects.Domain, string>> list = new List<ValueTuple<string, string, Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum, Jalnora.Genexus.Common.Objects.Domain, string>>
			{
				new ValueTuple<string, string, Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum, Jalnora.Genexus.Common.Objects.Domain, string>("CustomerId", "Id", Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.Vertical, LayoutPreviewProvider.GetTmpDomain(LayoutPreviewProvider.DomainTypes.Numeric), "Attribute_Trn"),
				new ValueTuple<string, string, Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum, Jalnora.Genexus.Common.Objects.Domain, string>("CustomerFirstName", "First Name", Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.Horizontal, LayoutPreviewProvider.GetTmpDomain(LayoutPreviewProvider.DomainTypes.Character), "Attribute_Trn"),
				new ValueTuple<string, string, Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum, Jalnora.Genexus.Common.Objects.Domain, string>("CustomerLastName", "Last Name", Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.Vertical, LayoutPreviewProvider.GetTmpDomain(LayoutPreviewProvider.DomainTypes.Varchar), "Attribute_Trn"),
				new ValueTuple<string, string, Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum, Jalnora.Genexus.Common.Objects.Domain, string>("CustomerBirthDate", "BirthDate", Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.Vertical, LayoutPreviewProvider.GetTmpDomain(LayoutPreviewProvider.DomainTypes.Date), "Attribute_TrnDate"),
				new ValueTuple<string, string, Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum, Jalnora.Genexus.Common.Objects.Domain, string>("CustomerAddedDate", "Added", Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.Vertical, LayoutPreviewProvider.GetTmpDomain(LayoutPreviewProvider.DomainTypes.DateTime), "Attribute_TrnDateTime"),
				new ValueTuple<string, string, Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum, Jalnora.Genexus.Common.Objects.Domain, string>("CustomerIsLocal", "Is Local", Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.Horizontal, LayoutPreviewProvider.GetTmpDomain(LayoutPreviewProvider.DomainTypes.Boolean), "Attribute_Trn"),
				new ValueTuple<string, string, Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum, Jalnora.Genexus.Common.Objects.Domain, string>("CustomerComments", "Comments", Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.Vertical, LayoutPreviewProvider.GetTmpDomain(LayoutPreviewProvider.DomainTypes.LongVarchar), "Attribute_Trn")
			};
			// The entity manager is created for every layout; its components element receives the
			// General or SubWW component in the branches that add one.
			GarmeLin.GarroTix.EntityManagerElement entityManagerElement = transactionElement.AddEntityManager();
			entityManagerElement.CaptionValue = "\"Valor\"";
			entityManagerElement.ComponentsUIGeneration = "DefinedInComponents";
			entityManagerElement.Components.ComponentDistribution = "Cards";
			GarmeLin.GarroTix.ComponentsElement componentsElement = entityManagerElement.Components;
			componentsElement.Code = "Components";
			componentsElement.ComponentDistribution = "Cards";
			string text;
			switch (propertyValue)
			{
			case LanviRa.Utils.Constants.LayoutType_Enum.WorkWith:
			{
				// The work-with element's page count follows the instance's work-with grid
				// setting.
				GarmeLin.GarroTix.WorkWithElement workWithElement = transactionElement.AddWorkWith();
				workWithElement.Description = "Object description";
				workWithElement.NoResultsLabel = "There are no objects to show.";
				workWithElement.PageCount = workWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
				Jalnora.Genexus.Common.Objects.WebPanel webPanel2 = new Jalnora.Genexus.Common.Objects.WebPanel((Jalnora.Architecture.Common.Objects.KBModel)model);
				// As in the Grid branch, when the object is missing from the design-system export,
				// an error is logged and an error body is returned as the form content.
				XmlNode objectXml = DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
				if (objectXml == null)
				{
					K2BOutput.InternalError("Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.");
					text = "<body><div style=\"color:red; border: red 1px solid\">Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.</div></body>";
					// After this break the error body is still stored as the panel's form and
					// returned, so the caller parses it like generated content.
					break;
				}
				// The sample's exported definition is imported into a separate panel, which
				// becomes the layout object being previewed, while the grid variables go to the
				// throwaway panel.
				ImportExport.ImportInObject(objectXml.OuterXml, webPanel2);
				workWithElement.PreviewLayoutObject = new Jalnora.SELDAZO.Common.LayoutObject(webPanel2);
				workWithElement.Attributes = new GarmeLin.GarroTix.AttributesElement((Jalnora.Architecture.Common.Objects.KBModel)model);
				LayoutPreviewProvider.AddGridElements(webPanel, esInstance, workWithElement);
				GarmeLin.GarroTix.WorkWithObject obj = new GarmeLin.GarroTix.WorkWithObject((Jalnora.Architecture.Common.Objects.KBModel)model, workWithElement);
				WorkWithPreviewHelper workWithPreviewHelper = new WorkWithPreviewHelper(webPanel);
				text = workWithPreviewHelper.ApplyWebFormTransformations(obj, esInstance);
				break;
			}
			case LanviRa.Utils.Constants.LayoutType_Enum.Grid:
			{
				// In this branch the SubWW component itself is the element being transformed.
				GarmeLin.GarroTix.SubWorkWithElement subWorkWithElement = LayoutPreviewProvider.AddSubWorkWithHeader(entityManagerElement, model);
				Jalnora.Genexus.Common.Objects.WebPanel webPanel3 = new Jalnora.Genexus.Common.Objects.WebPanel((Jalnora.Architecture.Common.Objects.KBModel)model);
				XmlNode objectXml2 = DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
				if (objectXml2 == null)
				{
					K2BOutput.InternalError("Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.");
					text = "<body><div style=\"color:red; border: red 1px solid\">Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.</div></body>";
				}
				else
				{
					ImportExport.ImportInObject(objectXml2.OuterXml, webPanel3);
					subWorkWithElement.PreviewLayoutObject = new Jalnora.SELDAZO.Common.LayoutObject(webPanel3);
					subWorkWithElement.Attributes = new GarmeLin.GarroTix.AttributesElement();
					// Variables of the imported object are copied into the throwaway panel before
					// AddGridElements adds its own.
					Variables.Copy(webPanel3.Variables, webPanel.Variables);
					LayoutPreviewProvider.AddGridElements(webPanel, esInstance, subWorkWithElement);
					// Every variable gets a distinct consecutive Id, including imported and grid
					// ones; with three variables they become 100, 101 and 102.
					int num = 100;
					foreach (Jalnora.Genexus.Common.Variable variable in webPanel.Variables.Variables)
					{
						variable.Id = num++;
					}
					SubWorkWithPreviewHelper subWorkWithPreviewHelper = new SubWorkWithPreviewHelper(webPanel);
					text = subWorkWithPreviewHelper.ApplyWebFormTransformations(new GarmeLin.GarroTix.SubWorkWithObject((Jalnora.Architecture.Common.Objects.KBModel)model, subWorkWithElement), esInstance);
				}
				break;
			}
			case LanviRa.Utils.Constants.LayoutType_Enum.Form:
			{
				// Update and Delete modes are enabled before the standard actions are added, and
				// attributes are shown in both display and edit modes.
				GarmeLin.GarroTix.GeneralElement generalElement = LayoutPreviewProvider.AddGeneralHeader(componentsElement);
				generalElement.Modes.Update = true;
				generalElement.Modes.Delete = true;
				esInstance.AddStandardActions(generalElement, true);
				generalElement.ContentInDisplayMode = "Attributes";
				generalElement.ContentInEditModes = "Attributes";
				generalElement.Attributes = new GarmeLin.GarroTix.AttributesInFormSectionElement();
				foreach (ValueTuple<string, string, Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum, Jalnora.Genexus.Common.Objects.Domain, string> valueTuple in list)
				{
					GarmeLin.GarroTix.VariableInFormSectionElement variableInFormSectionElement = generalElement.Attributes.AddVariableInFormSection(valueTuple.Item1);
					variableInFormSectionElement.Description = valueTuple.Item2;
					variableInFormSectionElement.BasedOn = valueTuple.Item4;
					variableInFormSectionElement.ElementRelativePosition = valueTuple.Item3;
					variableInFormSectionElement.ThemeClass = valueTuple.Item5;
					// A null flag leaves each element's ReadOnly as created; only a true or false
					// value overrides it.
					if (readOnlyVariableInGeneral != null)
					{
						variableInFormSectionElement.ReadOnly = readOnlyVariableInGeneral.Value;
					}
					// Each form field also gets a panel variable based on the same domain.
					Variables.GetOrCreate(valueTuple.Item1, webPanel.Variables).DomainBasedOn = valueTuple.Item4;
				}
				// Default responsive sizes for the fields are computed, turned into a string and
				// parsed back through the converter to get a K2BESResponsiveSizes value.
				string value = TabularWebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(generalElement.Attributes.Items, (Jalnora.Architecture.Common.Objects.KBModel)model).ToString();
				generalElement.Attributes.ResponsiveSizes = (GarmeLin.K2B.Common.CommonElements.K2BESResponsiveSizes)new K2BESResponsiveSizesConverter().ConvertFrom(value);
				GeneralPreviewHelper generalPreviewHelper = new GeneralPreviewHelper(webPanel);
				text = generalPreviewHelper.ApplyWebFormTransformations(new GarmeLin.GarroTix.GeneralObject((Jalnora.Architecture.Common.Objects.KBModel)model, generalElement), esInstance);
				break;
			}
			case LanviRa.Utils.Constants.LayoutType_Enum.EntityManager:
			{
				ValueTuple<string, Jalnora.Genexus.Common.Objects.WebPanel> subWorkWithComponent = default(ValueTuple<string, Jalnora.Genexus.Common.Objects.WebPanel>);
				// A SubWW header is added only when the sample has a component with code SubWW,
				// the code that AddSubWorkWithHeader assigns. The same flag is passed to the
				// helper.
				bool flag = LanviRaPreviewProvider.HasComponentByCode(sampleComponents, "SubWW", ref subWorkWithComponent);
				if (flag)
				{
					LayoutPreviewProvider.AddSubWorkWithHeader(entityManagerElement, model);
				}
				// The General header is added in every EntityManager case, whether or not SubWW is
				// present.
				GarmeLin.GarroTix.GeneralElement generalElement2 = LayoutPreviewProvider.AddGeneralHeader(componentsElement);
				EntityManagerPreviewHelper entityManagerPreviewHelper = new EntityManagerPreviewHelper(webPanel, flag);
				text = entityManagerPreviewHelper.ApplyWebFormTransformations(new GarmeLin.GarroTix.EntityManagerObject((Jalnora.Architecture.Common.Objects.KBModel)model, entityManagerElement), esInstance);
				break;
			}
			default:
				throw new Exception(string.Format("Unexpected component layout object type '{0}'.", propertyValue));
			}
			webPanel.WebForm.EditableContent = text;
			return text;
		}
		/// <summary>
		/// Adds a General component named Preview with description Form. It has three
		/// bottom-positioned demo buttons, Primary, Secondary and Tertiary, each with its own
		/// button class. The argument must be a ComponentsElement, or the cast throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static GarmeLin.GarroTix.GeneralElement AddGeneralHeader(object componentsElement)
		{
			GarmeLin.GarroTix.GeneralElement generalElement = ((GarmeLin.GarroTix.ComponentsElement)componentsElement).AddGeneral("Preview");
			generalElement.Code = "General";
			generalElement.Description = "Form";
			generalElement.Actions = new GarmeLin.GarroTix.ActionsElement();
			GarmeLin.GarroTix.ActionElement actionElement = new GarmeLin.GarroTix.ActionElement("Primary");
			actionElement.Caption = "Primary button";
			actionElement.Layout = "Bottom";
			actionElement.ButtonClass = "LanviRaButton_MainAction";
			generalElement.Actions.Add(actionElement);
			actionElement = new GarmeLin.GarroTix.ActionElement("Secondary");
			actionElement.Caption = "Secondary button";
			actionElement.Layout = "Bottom";
			actionElement.ButtonClass = "Button_Standard";
			generalElement.Actions.Add(actionElement);
			actionElement = new GarmeLin.GarroTix.ActionElement("Tertiary");
			actionElement.Caption = "Tertiary button";
			actionElement.Layout = "Bottom";
			actionElement.ButtonClass = "LanviRaButton_MinimalAction";
			generalElement.Actions.Add(actionElement);
			return generalElement;
		}
		/// <summary>
		/// Adds a SubWW sub work-with to the entity manager's components, with a dummy related
		/// transaction and a page count taken from the work-with grid settings. SubWW is the code
		/// GetSampleContent looks for among the sample components.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static GarmeLin.GarroTix.SubWorkWithElement AddSubWorkWithHeader(object entityManagerElement, object model)
		{
			GarmeLin.GarroTix.SubWorkWithElement subWorkWithElement = ((GarmeLin.GarroTix.EntityManagerElement)entityManagerElement).Components.AddSubWorkWith();
			subWorkWithElement.Description = "Grid";
			subWorkWithElement.NoResultsLabel = "There are no objects to show.";
			subWorkWithElement.PageCount = subWorkWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
			subWorkWithElement.RelatedTransaction = new Jalnora.Genexus.Common.Objects.Transaction((Jalnora.Architecture.Common.Objects.KBModel)model);
			subWorkWithElement.RelatedTransaction.Name = "DummyRelatedTransaction";
			subWorkWithElement.Code = "SubWW";
			return subWorkWithElement;
		}
		/// <summary>
		/// gridElement must implement IK2BESComponent, IGridElement and IGarroTixInstanceElement;
		/// both WorkWithElement and SubWorkWithElement are passed in. Every action, column, filter
		/// and helper value also gets a variable in webPanel's variables part. Grid and paging
		/// settings come from the element's own instance, while action properties are copied
		/// through esInstance.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void AddGridElements(object webPanel, object esInstance, object gridElement)
		{
			GarmeLin.GarroTix.IK2BESComponent ik2BESComponent = (GarmeLin.GarroTix.IK2BESComponent)gridElement;
			GarmeLin.GarroTix.IGridElement iGridElement = (GarmeLin.GarroTix.IGridElement)gridElement;
			GarmeLin.GarroTix.GarroTixInstance gridInstance = (GarmeLin.GarroTix.GarroTixInstance)((GarmeLin.GarroTix.IGarroTixInstanceElement)gridElement).Instance;
			VariablesPart variables = ((Jalnora.Genexus.Common.Objects.WebPanel)webPanel).Variables;
			// Any existing actions are replaced, so the result depends only on the shared action
			// set plus the two fixed in-grid actions.
			ik2BESComponent.Actions = new GarmeLin.GarroTix.ActionsElement();
			foreach (string actionName in LayoutPreviewProvider.availableActions)
			{
				GarmeLin.GarroTix.ActionElement actionElement = (GarmeLin.GarroTix.ActionElement)ik2BESComponent.Actions.AddAction(actionName);
				((GarmeLin.GarroTix.GarroTixInstance)esInstance).CopyPropertiesFromSettings(actionElement, iGridElement);
				Jalnora.Genexus.Common.Variable actionVariable = Variables.GetOrCreate(actionName, variables);
				// Insert gets a character variable, and every other name from the set gets a
				// bitmap variable.
				if (actionName == "Insert")
				{
					actionVariable.Type = Jalnora.Genexus.Common.eDBType.CHARACTER;
				}
				else
				{
					actionVariable.Type = Jalnora.Genexus.Common.eDBType.BITMAP;
				}
			}
			// Action1 and Action2 are always added, whatever the shared set holds, as in-grid
			// actions that always move to the overflow menu.
			Jalnora.Genexus.Common.Variable variable = Variables.GetOrCreate("Action1", variables);
			variable.Type = Jalnora.Genexus.Common.eDBType.CHARACTER;
			GarmeLin.GarroTix.ActionElement gridAction = (GarmeLin.GarroTix.ActionElement)ik2BESComponent.Actions.AddAction(variable.Name);
			gridAction.Layout = "InGrid";
			gridAction.MoveToOverflowMenu = "Always";
			variable = Variables.GetOrCreate("Action2", variables);
			variable.Type = Jalnora.Genexus.Common.eDBType.CHARACTER;
			gridAction = (GarmeLin.GarroTix.ActionElement)ik2BESComponent.Actions.AddAction(variable.Name);
			gridAction.Layout = "InGrid";
			gridAction.MoveToOverflowMenu = "Always";
			// Five demo columns; each gets a variable typed by its domain and a Boolean visibility
			// variable named by GetIsVisibleVariableNameForVariable.
			foreach (ValueTuple<string, string, Jalnora.Genexus.Common.Objects.Domain> current3 in new List<ValueTuple<string, string, Jalnora.Genexus.Common.Objects.Domain>>
			{
				new ValueTuple<string, string, Jalnora.Genexus.Common.Objects.Domain>("FirstColumn", "Id", LayoutPreviewProvider.GetTmpDomain(LayoutPreviewProvider.DomainTypes.Numeric)),
				new ValueTuple<string, string, Jalnora.Genexus.Common.Objects.Domain>("SecondColumn", "Last Name", LayoutPreviewProvider.GetTmpDomain(LayoutPreviewProvider.DomainTypes.Varchar)),
				new ValueTuple<string, string, Jalnora.Genexus.Common.Objects.Domain>("ThirdColumn", "BirthDate", LayoutPreviewProvider.GetTmpDomain(LayoutPreviewProvider.DomainTypes.Date)),
				new ValueTuple<string, string, Jalnora.Genexus.Common.Objects.Domain>("CustomerIsLocal", "Is Local", LayoutPreviewProvider.GetTmpDomain(LayoutPreviewProvider.DomainTypes.Boolean)),
				new ValueTuple<string, string, Jalnora.Genexus.Common.Objects.Domain>("CustomerAddedDate", "Added", LayoutPreviewProvider.GetTmpDomain(LayoutPreviewProvider.DomainTypes.DateTime))
			})
			{
				GarmeLin.GarroTix.VariableElement variableElement = iGridElement.Attributes.AddVariable(current3.Item1);
				variableElement.Description = current3.Item2;
				variableElement.UseInWorkWith = true;
				variableElement.BasedOn = current3.Item3;
				variableElement.AllowRuntimeColumnSelection = true;
				variable = Variables.GetOrCreate(current3.Item1, variables);
				variable.DomainBasedOn = current3.Item3;
				variable = Variables.GetOrCreate(GarmeLin.K2B.Common.CommonElements.CommonVariable.GetIsVisibleVariableNameForVariable(current3.Item1), variables);
				variable.Type = Jalnora.Genexus.Common.eDBType.Boolean;
			}
			// Selected is a Boolean variable shown as a check box.
			variable = Variables.GetOrCreate("Selected", variables);
			variable.Type = Jalnora.Genexus.Common.eDBType.Boolean;
			variable.SetPropertyValue("ControlType", Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.CheckBox);
			iGridElement.Attributes.AllowRuntimeColumnSelection = gridInstance.Settings.Grid.AllowRuntimeColumnSelection;
			iGridElement.Attributes.PageOptions = gridInstance.Settings.Grid.PageDefaultOptions;
			iGridElement.Attributes.Page = gridInstance.Settings.Grid.WorkWithGrid.Page;
			// The rows-per-page variable exists only when PageDefaultOptions is not null, empty or
			// whitespace; its control values are derived from that option string.
			if (!string.IsNullOrWhiteSpace(gridInstance.Settings.Grid.PageDefaultOptions))
			{
				variable = Variables.GetOrCreate("GridSettingsRowsPerPageVariable", variables);
				variable.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
				variable.SetPropertyValue("ControlType", Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.Edit);
				variable.SetPropertyValue("ControlValues", GarmeLin.K2B.Common.CommonElements.CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridInstance.Settings.Grid.PageDefaultOptions));
			}
			iGridElement.Filter = new GarmeLin.GarroTix.FilterElement();
			iGridElement.Filter.IncludeGenericFilter = Jalnora.SELDAZO.Common.Entities.K2BGeneralSettings.IncludeGenericFilter;
			// Name is a standard filter whose condition tests &FirstColumn, one of the demo
			// columns.
			GarmeLin.GarroTix.FilterAttributeElement filterAttributeElement = iGridElement.Filter.AddFilterAttribute("Name");
			filterAttributeElement.BasedOn = LayoutPreviewProvider.GetTmpDomain(LayoutPreviewProvider.DomainTypes.Character);
			filterAttributeElement.Description = Strings.SplitCamelCase(filterAttributeElement.Name);
			filterAttributeElement.FilterType = "Standard";
			filterAttributeElement.Condition = "&FirstColumn like '%';";
			filterAttributeElement.ElementRelativePosition = Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.Vertical;
			Variables.GetOrCreate(filterAttributeElement.Name, variables).DomainBasedOn = filterAttributeElement.BasedOn as Jalnora.Genexus.Common.Objects.Domain;
			// Age is a numeric range filter, so it gets a from variable and a to variable instead
			// of one. It is placed vertically only when the instance name contains Vertical,
			// matched case-sensitively, and horizontally otherwise.
			filterAttributeElement = iGridElement.Filter.AddFilterAttribute("Age");
			filterAttributeElement.BasedOn = LayoutPreviewProvider.GetTmpDomain(LayoutPreviewProvider.DomainTypes.Numeric);
			filterAttributeElement.Description = Strings.SplitCamelCase(filterAttributeElement.Name);
			filterAttributeElement.FilterType = "NumericRange";
			filterAttributeElement.ElementRelativePosition = gridInstance.Name.Contains("Vertical") ? Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.Vertical : Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum.Horizontal;
			Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetFromVariable(filterAttributeElement.Name), variables).DomainBasedOn = filterAttributeElement.BasedOn as Jalnora.Genexus.Common.Objects.Domain;
			Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetToVariable(filterAttributeElement.Name), variables).DomainBasedOn = filterAttributeElement.BasedOn as Jalnora.Genexus.Common.Objects.Domain;
		}
		/// <summary>
		/// The name is a fixed prefix plus the enum member name; DomainTypes.Date gives
		/// K2BT_tmpDate.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string TmpDomainName(LayoutPreviewProvider.DomainTypes type)
		{
			return "K2BT_tmp" + type.ToString();
		}
		/// <summary>
		/// An existing domain with the derived name in Context.Model is returned unchanged, keeping
		/// whatever type it already has. Otherwise a domain is created, configured by type, saved
		/// and returned. Context.Model is used here, not the model passed to GetSampleContent.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Jalnora.Genexus.Common.Objects.Domain GetTmpDomain(LayoutPreviewProvider.DomainTypes type)
		{
			Jalnora.Genexus.Common.Objects.Domain domain = Jalnora.Genexus.Common.Objects.Domain.Get((Jalnora.Architecture.Common.Objects.KBModel)Context.Model, new QualifiedName(LayoutPreviewProvider.TmpDomainName(type)));
			if (domain != null)
			{
				return domain;
			}
			domain = new Jalnora.Genexus.Common.Objects.Domain((Jalnora.Architecture.Common.Objects.KBModel)Context.Model);
			domain.Name = LayoutPreviewProvider.TmpDomainName(type);
			switch (type)
			{
			case LayoutPreviewProvider.DomainTypes.Date:
				domain.Type = Jalnora.Genexus.Common.eDBType.DATE;
				domain.Length = 10;
				break;
			case LayoutPreviewProvider.DomainTypes.DateTime:
				domain.Type = Jalnora.Genexus.Common.eDBType.DATETIME;
				domain.Length = 10;
				domain.Decimals = 2;
				break;
			case LayoutPreviewProvider.DomainTypes.LongVarchar:
				domain.Type = Jalnora.Genexus.Common.eDBType.LONGVARCHAR;
				domain.Length = 239;
				break;
			case LayoutPreviewProvider.DomainTypes.Character:
				domain.Type = Jalnora.Genexus.Common.eDBType.CHARACTER;
				domain.Length = 20;
				break;
			case LayoutPreviewProvider.DomainTypes.Boolean:
				domain.Type = Jalnora.Genexus.Common.eDBType.Boolean;
				break;
			case LayoutPreviewProvider.DomainTypes.Varchar:
				domain.Type = Jalnora.Genexus.Common.eDBType.VARCHAR;
				domain.Length = 20;
				break;
			case LayoutPreviewProvider.DomainTypes.Numeric:
				domain.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
				domain.Length = 10;
				break;
			default:
				// An enum value with no case returns null, and nothing is saved.
				return null;
			}
			// Once saved, the domain is found by the lookup above on later calls, and
			// DropTmpDomains deletes it by name.
			domain.Save();
			return domain;
		}
		/// <summary>
		/// Deletes the temporary domain for every DomainTypes value by its derived name, whether or
		/// not GetTmpDomain ever created it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DropTmpDomains()
		{
			foreach (LayoutPreviewProvider.DomainTypes domainTypes in Enum.GetValues(typeof(LayoutPreviewProvider.DomainTypes)))
			{
				KBObjectUtils.Delete((Jalnora.Architecture.Common.Objects.KBModel)Context.Model, typeof(Jalnora.Genexus.Common.Objects.Domain).GUID, LayoutPreviewProvider.TmpDomainName(domainTypes));
			}
		}
		/// <summary>
		/// Edits the static set shared by every LayoutPreviewProvider, so the change affects all
		/// later AddGridElements calls in any instance; a name already present is left as is.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddAction(string actionName)
		{
			if (!LayoutPreviewProvider.availableActions.Contains(actionName))
			{
				LayoutPreviewProvider.availableActions.Add(actionName);
			}
		}
		/// <summary>
		/// Removes the name from the shared set; a name not in the set is ignored.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveAction(string actionName)
		{
			if (LayoutPreviewProvider.availableActions.Contains(actionName))
			{
				LayoutPreviewProvider.availableActions.Remove(actionName);
			}
		}
		/// <summary>
		/// Seeds the shared set with Insert, Update and Delete, so grid previews begin with those
		/// three actions plus the fixed in-grid ones.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static LayoutPreviewProvider()
		{
			LayoutPreviewProvider.availableActions = new HashSet<string>
			{
				"Insert",
				"Update",
				"Delete"
			};
		}
	}
}
