/*
 * Regenerates a mobile panel's detail from the designer tree on save, and tracks which controls
 * are new, kept or deleted between generations. OnSaveSDPanel first produces the variables, then
 * the layout source, then the events. It wraps them in one detail XML document, deserializes that
 * into the panel's pattern instance and validates the object. StartCollectControls,
 * BeforeReturnGetControlNameFromId and EndCollectControls must run in that order around layout
 * generation, sharing the _lastControls, _newControls, _sameControls, _deleteControls and
 * _newLastControls fields. Source renders the node tree as flat text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security;

using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Xml;
using Artech.Architecture.Common.Descriptors;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Xml.XPath;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Common.Properties;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0B6C8A65-E172-4196-A2B6-ABD64EBD96D6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {

		/// <summary>
		/// Runs the whole save pipeline for an SDPanel; part must be a FormDesignerPart whose
		/// KBObject is an SDPanel, or the casts fail. The out and ref lists report what the
		/// variable and event generators found changed, so the caller can record them afterwards.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out  BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out  BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out  BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
			BaseCollection<CodeFragment> codeFragments;
            SDPanel sdp = ((FormDesignerPart)part).KBObject as SDPanel;
			// Variables are generated before events because the same and deleted variable sets
			// feed GenerateEvents below.
			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			VariablesPart varsPart = (VariablesPart)sdp.Parts.Get<VariablesPart>();
			// Previously generated event names are read here, before GenerateEvents updates
			// lastEvents by reference.
			lastEvents = ((BaseDesignerRootNode)(object)((FormDesignerPart)part).RootElement).LastGeneratedEvents();
			((FormDesignerPart)part).StartCollectControls();
			// GetSource must stay between Start and EndCollectControls: control-name lookups made
			// during it fill _sameControls and _deleteControls, which GenerateEvents then uses to
			// rename or drop event code.
			string source = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GetSource();
			((FormDesignerPart)part).EndCollectControls();
			Generator.Generator.GenerateEvents(part, new VirtualEventsPart(((FormDesignerPart)part).KBObject).Source, sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out codeFragments);
			if (((object)((FormDesignerPart)part).dn) != null)
			{
				foreach (CodeFragment cf in codeFragments)
				{
					if ((object)cf is MethodCode)
					{
						MethodCode mm = (MethodCode)(object)cf;
						// Only MethodCode fragments whose method definition has NoDefine
						// visibility are handed out. The Answer set on the args replaces the
						// fragment's Answer, so it shows up in the events text built next.
						if (mm.MethodDef != null && mm.MethodDef.Visibility == MethodVisibilityType_Enum.NoDefine)
						{
							UserMethodCustomizationArgs umArgs = new UserMethodCustomizationArgs(mm.Answer, mm.MethodFullName, mm.MethodNode, mm.MethodDef);
							((FormDesignerPart)part).dn(part, umArgs);
							mm.Answer = umArgs.Answer;
						}
					}
				}
			}
			StringBuilder eventsSource = new StringBuilder();
			foreach (CodeFragment cs in codeFragments)
			{
				eventsSource.Append(((object)cs).ToString());
			}
			// The conditions attribute is always written empty, because forVarValues is never
			// assigned.
			string varsData = VariableTransformation.ToXml<Jalnora.Common.Properties.KMString>(varsPart);
			string forVarValues = "";
			StringBuilder s = new StringBuilder();
			// Every attribute value is escaped with SecurityElement.Escape so quotes and angle
			// brackets in code stay inside the attribute. The layout source is appended unescaped
			// as child XML, so it must already be well-formed.
			s.Append("<detail variables=\"");
			s.Append(SecurityElement.Escape(varsData));
			s.Append(@""" events=""");
			s.Append(SecurityElement.Escape(eventsSource.ToString().Trim()));
			s.Append(@""" conditions=""");
			s.Append(SecurityElement.Escape(forVarValues));
			s.Append(@""" rules=""");
			s.Append(SecurityElement.Escape(sdp.Parts.Get<VirtualRulesPart>().Source));
			s.Append("\">");
			s.Append(source);
			s.Append("</detail>");
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(s.ToString());
			// Deserializing replaces the pattern instance's content with the new detail; SetDirty
			// then marks the object as needing a save.
			sdp.PatternPart.Instance.Deserialize(doc.DocumentElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.Standard);
			((FormDesignerPart)part).KBObject.SetDirty();
			IGxDocument document;
			if (UIServices.IsAvailable && UIServices.DocumentManager.IsOpenDocument(sdp, out document))
			{
				foreach (IGxDocumentPart kBPart in document.GetDocumentParts())
				{
					// Only the first VirtualLayoutPart of an open editor is flagged as modified,
					// so the editor notices the change.
					if (kBPart.Part is GarmeLin.WorkWithDevices.Parts.VirtualLayoutPart)
					{
						kBPart.Modified = true;
						break;
					}
				}
			}
			OutputMessages outMessages = new OutputMessages();
			// On success the method returns with the control-tracking fields still set. Only the
			// failure path clears them, before throwing with the collected messages.
			if (((FormDesignerPart)part).KBObject.Validate(outMessages))
			{
				return;
			}

			((FormDesignerPart)part).ReleaseCollectControls();
			throw new ValidationException(string.Format("An error occurred while loading XML into {0}.", ((FormDesignerPart)part).KBObject.Name), outMessages);
        }

		/// <summary>
		/// Update all information in the designer node and rules related to what was used in the last generation
		/// </summary>
		/// <param name="lastVariables"></param>
		/// <param name="lastEvents"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
			// Each node first records its properties used by generation, then the root stores the
			// last variables, events and controls. _lastControls at this point holds the list
			// swapped in by EndCollectControls.
			foreach(BaseDesignerNode n in this.GetNodesCollection(true))
			{
				n.UpdatePropertiesUsedInGenerator();
			}
			this.RootElement.SetLastGeneratedVariables(lastVariables);
			this.RootElement.SetLastGeneratedEvents(lastEvents);
			this.RootElement.SetLastGeneratedControls(_lastControls);
			
		}

		/// <summary>
		/// This method resets any information on controls
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReleaseCollectControls()
		{
			// _lastControls is not cleared here, so the root's previous control list stays
			// available.
			_newControls = null;
			_deleteControls = null;
			_sameControls = null;
			_newLastControls = null;
		}

		/// <summary>
		/// This method is called after controller generatation; the controls that were not generated again are marked as deleted.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EndCollectControls()
		{
			_insideWebFormGenerator = false;
			// Any names still in _lastControls were not matched during generation, so they count
			// as deleted.
			if (_lastControls.Count > 0)
			{
				_deleteControls.AddRange(_lastControls);
			}
			// The controls produced in this run become the baseline for the next generation.
			this._lastControls = this._newLastControls;
		}
		
		/// <summary>
		/// Property used to know if we are inside a form generation process
		/// </summary>
		private bool RuningFormGenerator
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this._insideWebFormGenerator; }
		}
		public string Source
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get 
			{
				// Output is one line with ';' separators. A node at depth d is written as (d-1)*3
				// spaces, then "-->" and its name, and its properties get d*3 spaces. For example,
				// a depth-2 node named Grid gives "   -->Grid;" followed by properties such as "
				// Rows = 5;".
				int spaceFactor = 3;
				StringBuilder sb = new StringBuilder();
				Stack<(int, BaseDesignerNode)> stack = new Stack<(int, BaseDesignerNode)>();
				// An empty tree yields an empty string.
				if (this._RootNode != null)
				{
					stack.Push((0, (BaseDesignerNode)this._RootNode));
				}
				while (stack.Count > 0)
				{
					var nextnodedepth = stack.Pop();
					// The root (depth 0) writes no name line, only its properties.
					if (nextnodedepth.Item1 > 0)
					{
						string nodePrefix = new string(' ', (nextnodedepth.Item1 - 1) * spaceFactor);
						string dashes = new string('-', spaceFactor - 1);
						sb.Append($"{nodePrefix}{dashes}>{nextnodedepth.Item2.Name};");
					}
					string prefix = new string(' ', nextnodedepth.Item1 * spaceFactor);
					foreach (Property p in nextnodedepth.Item2.Properties.Properties)
					{
						// Properties left at their default, and names listed in
						// InternalProperties, are skipped.
						if (!p.IsDefault && !InternalProperties.Contains(p.Name))
						{
							string propName = nextnodedepth.Item2.Properties.GetPropertyDescriptor(p.Name).DisplayName;
							string propValue = nextnodedepth.Item2.Properties.GetPropertyValueString(p.Name);
							sb.Append($"{prefix}{propName} = {propValue};");
						}
					}
					// The popped tuple is a local copy, so incrementing its depth only affects the
					// depth given to its children.
					nextnodedepth.Item1 = ++nextnodedepth.Item1;
					// Children are pushed in reverse so they pop in their original order, giving a
					// pre-order walk without recursion.
					foreach (BaseDesignerNode node in Enumerable.Reverse<BaseDesignerNode>(nextnodedepth.Item2.TreeAllChildren()))
					{
						stack.Push((nextnodedepth.Item1, node));
					}
				}
				return sb.ToString();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { throw new NotSupportedException(); }
		}
		

		/// <summary>
		/// This method is called before start the controller generatation and it set the _lastControls variable, this variable is an output.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartCollectControls()
		{
			// Seeds the baseline from the root's last generated controls and creates fresh result
			// collections. Matched names are later removed from this list.
			this._lastControls = this.RootElement.LastGeneratedControls();
			this._newControls = new BaseCollection<string>();
			this._insideWebFormGenerator = true;
			this._deleteControls = new BaseCollection<string>();
			this._sameControls = new Dictionary<string, string>();
			this._newLastControls = new List<string>();
		}
        
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			// Outside a StartCollectControls/EndCollectControls window this call does nothing.
			// Controls of type CloseControlOnlyProp are never tracked.
			if (this.RuningFormGenerator)
			{
				if (controlDefAtt.ControlType != ControlDefAttribute.ControlType_Enum.CloseControlOnlyProp)
				{
					// Example: with last controls {A, B}, a call with oldName A and newName A2
					// maps A to A2 and leaves {B}. A call with oldName C adds its new name to
					// _newControls. EndCollectControls then marks B as deleted.
					if (this._lastControls.Contains(oldName))
					{
						this._sameControls[oldName] = newName;
						this._lastControls.Remove(oldName);
					}
					else
					{
						this._newControls.Add(newName);
					}
					// Every tracked control is recorded under its new name, whether kept or new.
					this._newLastControls.Add(newName);
				}
			}
		}
    }
}
