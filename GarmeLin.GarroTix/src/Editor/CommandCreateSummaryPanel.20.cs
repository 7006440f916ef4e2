/*
 * Builds a new web component panel that summarizes the pattern instance's parent transaction, then
 * links that panel back to the pattern element. Query enables the command only while no link
 * exists. For a Transaction element it checks for an entitySummary child; for any other element it
 * checks the summaryPanelReference property. Exec creates and names the panel and applies security
 * settings. It then asks the user for an attribute layout, adds a parm rule and the form
 * structure, stores the link and opens the panel.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Editor.Drivers;
using Artech.Packages.Patterns.UI;
using Jalnora.SELDAZO.Common;
using System.Reflection;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandCreateSummaryPanel : PatternEditorCommand
	{
		#region Properties

		public override string Text
		{
			get { return GarmeLin.GarroTix.Resources.Messages.CmdCreateSummaryPanel; }
		}

		#endregion

		#region Command facilities

		bool IsCommandExecutedFromTransaction()
		{
			// The element's Type string decides which of the two linking paths Query and Exec
			// follow.
			return ((PatternInstanceElement)BaseElement).Type == "Transaction";
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (IsCommandExecutedFromTransaction())
			{
				//if an entity summary exists, disable
				if (((PatternInstanceElement)BaseElement).SelectSingleElement("entitySummary") != null)
				{
					// Only one summary is allowed per transaction element, so an existing
					// entitySummary child disables the command.
					status.State = CommandState.Disabled;
					return;
				}

				status.State = CommandState.Enabled;
			}
			else
            {
				// Other element types keep the link in the summaryPanelReference property, and a
				// null reference means no panel is attached yet.
				if (((PropertiesObject)((PatternInstanceElement)BaseElement).Attributes).GetPropertyValue<KBObjectReference>("summaryPanelReference") != null)
                {
		            status.State = CommandState.Disabled;
                }
		        else
		        {
			        status.State = CommandState.Enabled;
		        }
			}
        }
		#endregion

		/// <summary>
		/// Acts only when the parent's Security property is true, and otherwise leaves both the
		/// node and the panel unchanged. The node must be a WebFormNode, because the as-cast result
		/// is used directly.
		/// </summary>
		private void SetSecurityPropertiesToPanel(WebPanel summaryPanel, BaseDesignerNode node)
		{
			WebFormNode webFormNode = node as WebFormNode;
            if (((PropertiesObject)((PatternInstanceElement)BaseElement).Instance.Parent).GetPropertyValue<bool>("Security"))
			{
				string entitySecurityName = ((PropertiesObject)((PatternInstanceElement)BaseElement).Instance.Parent).GetPropertyValue<string>("EntitySecurityName");

                webFormNode.EntityName = entitySecurityName;
                webFormNode.TransactionName = ((PatternInstanceElement)BaseElement).Instance.Parent.Name;
				// The summary panel only shows data, so it takes the Display activity type and the
				// parent's display activity name.
				webFormNode.StandardActivityType = "Display";
                webFormNode.ActivityName = ((PropertiesObject)((PatternInstanceElement)BaseElement).Instance.Parent).GetPropertyValue<string>("UserActivityDisplay");
                // The permission prefix uses the same entity name that was set on the form node.
                summaryPanel.SetPropertyValue("IntegratedSecurityPermissionPrefix", entitySecurityName);
			}
		}
	
		public override void Exec(CommandData cmdData)
		{
			WebPanel summaryPanel = null;

			summaryPanel = new WebPanel(((PatternInstanceElement)BaseElement).Instance.Model);

			Module outputModule = ((PatternInstanceElement)BaseElement).Instance.Parent.Module;

			// The candidate name is the parent name plus "Summary", so a parent named Customer
			// gives CustomerSummary unless that name is already taken.
			summaryPanel.Name = GenerateObjectCandidateName(((PatternInstanceElement)BaseElement).Instance.Parent.Name + "Summary", outputModule);
			summaryPanel.Module = outputModule;
			summaryPanel.SetPropertyValue("Folder", ((PropertiesObject)((PatternInstanceElement)BaseElement).Instance.Parent).GetPropertyValue("Folder"));
			summaryPanel.SetPropertyValue("WEB_COMP", "Yes");

			FormDesignerPart formPart = summaryPanel.Parts.Get<FormDesignerPart>();

			// Selects the web panel designer's generator manager for the form before its root node
			// is taken and filled.
			formPart.SetGeneratorManager(formPart.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
			BaseDesignerNode designerNode = formPart.RootElement;

			SetSecurityPropertiesToPanel(summaryPanel, designerNode);

			CommandHelpers.CheckResourcesVersion(((PatternInstanceElement)BaseElement).Instance.Model);

            SelectAttributesRenderDialog dialog = new SelectAttributesRenderDialog(((PatternInstanceElement)BaseElement).Instance.Model, WebFormGenerators_Enum.WorkWithPlus_Popover, "Popover");
            dialog.WebFormGenerator = WebFormGenerators_Enum.WorkWithPlus_Popover;

            // Any result other than OK returns early, so the panel gets no rules, attributes or
            // link and is never opened.
            if (dialog.ShowDialog() != DialogResult.OK)                   
            {
				return;
	        }

			bool useStandardAttributes = dialog.UseStandardAttributes;
            DynamicLayoutDefinition dynamicLayoutDef = (DynamicLayoutDefinition)dialog.SelectedLayout;

			AddRulesToPanel(summaryPanel);
            // The attribute structure is generated from the parent transaction using the Database
            // datasource and the layout chosen in the dialog.
            AttributesAdditionActionHelper.GenerateAttributesStructure(designerNode, Datasource_Enum.Database, ((PatternInstanceElement)BaseElement).Instance.Parent, true, useStandardAttributes, dynamicLayoutDef);

			PatternInstanceElement pie_GenPanel = (PatternInstanceElement)this.BaseElement;
			PatternInstanceElement pie_WebPanelRef;

			if (IsCommandExecutedFromTransaction())
			{
				// From a transaction, a new entitySummary child is created and inserted at index
				// 0. Otherwise the element itself holds the link.
				pie_WebPanelRef = (PatternInstanceElement)pie_GenPanel.Children.CreateChildElement("entitySummary");
				pie_GenPanel.Children.Insert(0, pie_WebPanelRef);
			}
			else
			{
				pie_WebPanelRef = pie_GenPanel;
			}

			// Setting this attribute is what makes Query disable the command on later checks.
			pie_WebPanelRef.Attributes["summaryPanel"] = summaryPanel;

			UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
        }

		string GenerateObjectCandidateName(string baseName, Module module)
		{

			// The existence check uses the module together with the base name. If a panel with
			// that name exists, the provider derives a default name from the base name and the
			// model.
			if (WebPanel.Get(((PatternInstanceElement)BaseElement).Instance.Model, new QualifiedName(module, baseName)) != null)
			{
				return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(((PatternInstanceElement)BaseElement).Instance.Model, baseName, KBObjectDescriptor.Get(Jalnora.Genexus.Common.ObjClass.WebPanel));
            }
			
			return baseName;
		}

		void AddRulesToPanel(WebPanel summaryPanel)
		{
			// CreateSummaryPanelParmRule casts its argument to Transaction directly, so the parent
			// must be a Transaction.
			Transaction trn = ((PatternInstanceElement)BaseElement).Instance.Parent as Transaction;
			summaryPanel.Rules.Source = CreateSummaryPanelParmRule(trn);
		}

		public static string CreateSummaryPanelParmRule(object trn)
		{
			StringBuilder source = new StringBuilder();
            source.Append("parm(");
            // Each primary key attribute becomes an In: parameter in key order. For example, a key
            // of CustomerId and OrderId yields parm(In:CustomerId,In:OrderId);.
            source.Append(string.Join(",", ((TransactionLevel)((Transaction)trn).Structure.Root).PrimaryKey.ConvertAll<string>(trnAtt => "In:" + trnAtt.Name)));
            source.Append(");");
			return source.ToString();
		}
    }
}
