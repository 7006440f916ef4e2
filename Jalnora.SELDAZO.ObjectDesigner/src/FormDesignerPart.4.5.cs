/*
 * Saves the designer part of an SD panel by regenerating its variables, layout and events and
 * serializing them into the panel's pattern instance. OnSaveSDPanel drives the save.
 * StartCollectControls and EndCollectControls bracket layout generation. While the running flag is
 * set, BeforeReturnGetControlNameFromId sorts each named control into same, new or kept lists
 * against the names stored from the previous generation. EndCollectControls turns unmatched old
 * names into deletions before event generation consumes the same and deleted controls.
 * UpdateInformationOfGeneratedItems writes the resulting lists back to the root element, and
 * Source renders the node tree as indented text.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Text;
using System.Runtime.InteropServices;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Environment;
using Artech.Common.Properties;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Collections;
using Artech.Packages.Patterns.Objects;
using Diagnostics = System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IOptionalPart, 
											ISource,
											IXPathNavigable
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			SDPanel sdPanel = ((FormDesignerPart)part).GetTopElement() as SDPanel;
			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			VariablesPart variablesPart = (VariablesPart)sdPanel.Parts.Get(VariablesPart.PART_TYPE_GUID);
			// The previous event list is read before generation and passed by ref, so
			// GenerateEvents receives the old names and can replace them.
			lastEvents = ((FormDesignerPart)part).RootElement.LastGeneratedEvents();
			((FormDesignerPart)part).StartCollectControls();
			// Layout generation must sit between StartCollectControls and EndCollectControls,
			// because the _sameControls and _deleteControls passed to GenerateEvents below are
			// only filled by that bracket.
			string sourceOfRoot = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GenerateLayout();
			((FormDesignerPart)part).EndCollectControls();

			BaseCollection<CodeFragment> codeFragments = null;
			Generator.Generator.GenerateEvents(part, new VirtualEventsPart(((FormDesignerPart)part).KBObject), sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out codeFragments);

			// Only methods whose definition is External are offered to the ei handler, and
			// whatever Source the handler leaves in the event args replaces the generated method
			// body.
			if (((FormDesignerPart)part).ei != null)
			{
				foreach (CodeFragment codeFragment in codeFragments)
				{
					if (codeFragment is MethodCode)
					{
						MethodCode methodCode = (MethodCode)codeFragment;
						if (methodCode.MethodDef != null && methodCode.MethodDef.VisibilityType == MethodVisibilityType_Enum.External)
						{
							UserMethodCustomizationEventArgs ea = new UserMethodCustomizationEventArgs(methodCode.MethodName, methodCode.Params, methodCode.MethodNode, methodCode.MethodDef);
							((FormDesignerPart)part).ei(part, ea);
							methodCode.Source = ea.Source;
						}
					}
				}
			}

			// Every fragment is appended in generator order, including any External methods
			// already rewritten above.
			StringBuilder sb = new StringBuilder();
			foreach (CodeFragment fragment in codeFragments)
			{
				sb.Append(fragment.ToString());
			}

			string baseVariables = VariableTransformation.ToXml<KMString>(variablesPart);
			string conditions = "";

			// Each attribute value goes through ms before being placed between double quotes, and
			// the layout markup is appended as the element's child content.
			StringBuilder sbpvariables = new StringBuilder();
			sbpvariables.Append("<detail variables=\"");
			sbpvariables.Append(ms(baseVariables));
			sbpvariables.Append("\" events=\"");
			sbpvariables.Append(ms(sb.ToString()));
			sbpvariables.Append("\" conditions=\"");
			sbpvariables.Append(ms(conditions));
			sbpvariables.Append("\" rules=\"");
			sbpvariables.Append(ms(((VirtualRulesPart)sdPanel.Parts.Get<VirtualRulesPart>()).Source));
			sbpvariables.Append("\">");
			sbpvariables.Append(sourceOfRoot);
			sbpvariables.Append("</detail>");

			XmlDocument doc = new XmlDocument();
			// LoadXml throws if the assembled text is not well-formed, and in that case nothing is
			// serialized or marked dirty.
			doc.LoadXml(sbpvariables.ToString());

			XmlHelper.Serialize(sdPanel.PatternPart.Instance, doc.DocumentElement, SerializationFormat.Xml);
			((FormDesignerPart)part).KBObject.SetDirty();

			// Only with the UI running and the panel open is its first VirtualLayoutPart document
			// part flagged, and the break keeps later layout parts untouched.
			if (UIServices.IsUIRunning)
			{
				KBObject kboSDChoice = sdPanel;
				IDocumentManagerService docManagerService = UIServices.DocumentManager;
				IGxDocument doc2;
				if (docManagerService.IsOpenDocument(kboSDChoice, out doc2)) 
				{
					foreach (IGxDocumentPart titem in doc2.GetDocumentParts())
					{
						if (titem.Part is VirtualLayoutPart)
						{
							SetCheckedPart(titem, true);
							break;
						}
					}
				}
			}

			OutputMessages errors = new OutputMessages();
			// On failure the control collections are released before the exception escapes. On
			// success they stay populated for later use.
			if (!((FormDesignerPart)part).KBObject.Validate(errors))
			{
				((FormDesignerPart)part).ReleaseCollectControls();
				throw new ValidationException(string.Format(Resources.ObjectValidationFailed, ((FormDesignerPart)part).KBObject.Name), errors);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
			foreach (BaseDesignerNode designerNode in this.GetNodesCollection(true))
			{
				designerNode.UpdatePropertiesUsedInGenerator();
			}
			this.RootElement.SetLastGeneratedVariables(lastVariables);
			this.RootElement.SetLastGeneratedEvents(lastEvents);

			this.RootElement.SetLastGeneratedControls(_lastControls);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ReleaseCollectControls()
		{
			this._newControls = null;
			this._deleteControls = null;
			this._sameControls = null;
			this._newLastControls = null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void EndCollectControls()
		{
			this._insideWebFormGenerator = false;
			// Names still in _lastControls were never matched during generation, so they become
			// deletions. For example, with last [btnOk, btnCancel] and generated btnOk and btnNew,
			// the result is same {btnOk: btnOk}, new [btnNew], delete [btnCancel] and last [btnOk,
			// btnNew].
			this._deleteControls.AddRange(this._lastControls);
			this._lastControls = this._newLastControls;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void StartCollectControls()
		{
			this._insideWebFormGenerator = true;
			this._newControls = new BaseCollection<string>();
			this._sameControls = new Dictionary<string, string>();
			this._deleteControls = new BaseCollection<string>();
			// Removals from this list during generation are what leave only unmatched names for
			// EndCollectControls.
			this._lastControls = this.RootElement.LastGeneratedControls();
			this._newLastControls = new List<string>();
		}

		private bool RuningFormGenerator
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this._insideWebFormGenerator;
			}
		}

        public string Source
        {
             [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
             get
            {
                const int PROPERTY_INDENT = 3;
                StringBuilder stringBuilder = new StringBuilder();

                if (this._RootNode != null)
                {
                    Stack<(int, BaseDesignerNode)> nodeStack = new Stack<(int, BaseDesignerNode)>();
                    nodeStack.Push((0, (BaseDesignerNode)this._RootNode));
                    do
                    {
                        var nodeInfo = nodeStack.Pop();
                        // Children are pushed in reverse so they pop in their original order,
                        // giving a pre-order listing.
                        foreach (var child in nodeInfo.Item2.ChildNodes.Reverse())
                        {
                            nodeStack.Push((nodeInfo.Item1 + 1, child));
                        }
                        // The root at depth 0 prints no name line, and its properties get no
                        // indent.
                        if(nodeInfo.Item1 > 0)
                        {
                            // At depth 2 this yields three spaces followed by "-->" and the node
                            // name, while that node's properties are indented by six spaces.
                            string leftColumn = new string(' ', (nodeInfo.Item1 - 1) * PROPERTY_INDENT);
                            string lineFormat = new string('-', PROPERTY_INDENT - 1);
                            stringBuilder.Append($"{leftColumn}{lineFormat}>{nodeInfo.Item2.Name};");
                        }
                        foreach (Property p in nodeInfo.Item2.Properties.Properties)
                        {
                            string propertyLeftColumn = new string(' ', (nodeInfo.Item1) * PROPERTY_INDENT);
                            // Default-valued properties and names listed in InternalProperties are
                            // omitted.
                            if (p.IsDefault) continue;
                            if (InternalProperties.Contains(p.Name))continue;
                            string propertyName = nodeInfo.Item2.Properties.GetPropertyDescriptor(p.Name).DisplayName;
                            string propertyValue = nodeInfo.Item2.Properties.GetPropertyValueString(p.Name);
                            stringBuilder.Append($"{propertyLeftColumn}{propertyName} = {propertyValue};");
                        }
                    }
                    while (nodeStack.Count() > 0);
                }

                return stringBuilder.ToString();
            }
        }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			// Names are recorded only while layout generation is running and for controls with a
			// defined type. A matched old name maps to its new name and leaves _lastControls, an
			// unmatched one counts as new, and either way the new name joins the next generation's
			// list.
			if (this.RuningFormGenerator && controlDefAtt.ControlType != ControlType_Enum.NotDefine)
			{
				if (this._lastControls.Contains(oldName))
				{
					this._sameControls[oldName] = newName;
					this._lastControls.Remove(oldName);
				}
				else
				{
					this._newControls.Add(newName);
				}
				this._newLastControls.Add(newName);
			}
		}
	}
}
