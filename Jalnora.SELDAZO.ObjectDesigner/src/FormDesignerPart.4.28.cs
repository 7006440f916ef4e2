/*
 * Renders the designer node tree as indented text and, for SD panels, regenerates variables,
 * events and the layout variable block from the designer tree, then loads them into the panel's
 * pattern instance. Control names are tracked in a collection window. StartCollectControls loads
 * the previously generated names and opens the window. While it is open,
 * BeforeReturnGetControlNameFromId sorts each code control into same or new, and
 * EndCollectControls turns the names left unmatched into deletions. OnSaveSDPanel opens this
 * window only around the read of VariablesBlockFormat and passes the same and deleted controls to
 * event generation. UpdateInformationOfGeneratedItems stores the variable, event and control lists
 * on the root element, where a later StartCollectControls reads the control list back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// Read-only text dump of the node tree: a depth-first walk that writes one header per node
		/// and one "Name = value" entry per shown property, all separated by ";" with no line
		/// breaks.
		/// </summary>
		public string Source
		{
			get
			{
				// Indent step and arrow width. A node at depth 2 gets 3 spaces, then "-->", then
				// its ToString and ";".
				int lengthsep = 3;
				StringBuilder sb_Source = new StringBuilder();
				// Each entry pairs a node with its depth; the root starts at depth 0.
				Stack<(int, BaseDesignerNode)> stack = new Stack<(int, BaseDesignerNode)>();
				if (this._RootNode != null)
					stack.Push((0, (BaseDesignerNode)this._RootNode));
				while (stack.Count > 0)
				{
					var currentNode = stack.Pop();
					// The root has no header line, so its properties come first in the output.
					if (currentNode.Item1 > 0)
					{
						string sparator = new String(' ', (currentNode.Item1 - 1) * lengthsep);
						string arrow = new String('-', lengthsep - 1);
						sb_Source.Append(sparator + arrow + ">" + currentNode.Item2.ToString() + ";");
					}
					// Properties sit one indent step deeper than their node's header, so root
					// properties get no indent and depth-1 properties get 3 spaces.
					string sparatorLater = new String(' ', currentNode.Item1 * lengthsep);

					PropertiesObject nodeProperties = (PropertiesObject)currentNode.Item2.Properties;
					foreach (Property prop in nodeProperties.Properties)
					{
						// Only properties changed from their default and not listed in
						// InternalProperties are written, using the descriptor's display name.
						if (prop.IsDefault)
							continue;
						if (InternalProperties.Contains(prop.Name))
							continue;
						string propName = nodeProperties.GetPropertyDescriptor(prop.Name).DisplayName;
						string propValue = nodeProperties.GetPropertyValueString(prop.Name);
						sb_Source.Append(sparatorLater + propName + " = " + propValue + ";");
					}

					// Raises the depth on this local copy of the tuple only; the children receive
					// the new depth.
					currentNode.Item1++;
					// Pushed in reverse so the stack pops the children in their original order.
					foreach (BaseDesignerNode child in Enumerable.Reverse(currentNode.Item2.Children))
					{
						stack.Push((currentNode.Item1, child));
					}
				}

				return sb_Source.ToString();
			}
			set
			{

			}
		}

		/// <summary>
		/// Expects a FormDesignerPart whose KBObject is an SDPanel. lastVariables is updated by
		/// ref, and the diff lists are returned to the caller.
		/// </summary>
		static void OnSaveSDPanel(object part, ref List<string> lastVariables,
		out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables,
		out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			SDPanel panel = ((FormDesignerPart)part).KBObject as SDPanel;
			// New, kept and removed variables are worked out by comparing against lastVariables.
			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			VariablesPart variablesPart = (VariablesPart)panel.VariablesPart;

			// The events generated last time are read first; GenerateEvents updates this list by
			// ref.
			lastEvents = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedEvents();

			((FormDesignerPart)part).StartCollectControls();
			// Control names are collected only while this property is read, because
			// BeforeReturnGetControlNameFromId ignores calls outside the Start/End window.
			string varList = (String)((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).VariablesBlockFormat;
			((FormDesignerPart)part).EndCollectControls();

			BaseCollection<CodeFragment> codeFragment;
			Generator.Generator.GenerateEvents(part, new VirtualEventsPart(((FormDesignerPart)part).KBObject), sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out codeFragment);

			// Customization runs only when dm is set, and only for method fragments with
			// properties and Server visibility; the CustomParameters the handler sets are copied
			// back onto the fragment.
			if (((FormDesignerPart)part).dm != null)
			{
				foreach (CodeFragment codeCleint in codeFragment)
				{
					if (codeCleint is MethodCode)
					{
						MethodCode origMethod = (MethodCode)codeCleint;
						if (origMethod.MethodProperties != null)
						{
							if (origMethod.MethodProperties.GetMethodVisibility() != MethodVisibilityType_Enum.Server)
								continue;
							UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(origMethod.NodeType, origMethod.Name, origMethod.Node, origMethod.MethodProperties);
							((FormDesignerPart)part).dm.Invoke(part, args);
							origMethod.CustomParameters = args.CustomParameters;
						}
					}
				}
			}

			StringBuilder sbEvents = new StringBuilder();
			foreach (CodeFragment fragment in codeFragment)
			{
				sbEvents.Append(fragment.ToString());
			}

			// Attribute values are escaped so quotes, ampersands and angle brackets cannot break
			// the markup. conditions is always empty, and varList goes in unescaped as element
			// content, so LoadXml throws if it is not well-formed.
			StringBuilder sb = new StringBuilder();
			sb.Append("<detail variables=\"");
			sb.Append(SecurityElement.Escape(VariableTransformation.ToXml<KMString>(variablesPart)));
			sb.Append("\" events=\"");
			sb.Append(SecurityElement.Escape(sbEvents.ToString().Trim()));
			sb.Append("\" conditions=\"");
			sb.Append(SecurityElement.Escape(String.Empty));
			sb.Append("\" rules=\"");
			VirtualRulesPart vRule = ((KBPartCollection<KBObject, KBObjectPart>)panel.Parts).Get<VirtualRulesPart>();
			sb.Append(SecurityElement.Escape(vRule.Source));
			sb.Append("\">");
			sb.Append(varList);
			sb.Append("</detail>");

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(sb.ToString());

			panel.PatternPart.Instance.LoadFromXml(doc.DocumentElement, SerializationFormat.Xml);
			((FormDesignerPart)part).KBObject.SetDirty();

			// The refresh happens only when the UI is running and the panel is open; just the
			// first VirtualLayoutPart is refreshed.
			if (UIServices.IsInitialized)
			{
				IGxDocument document;
				if (UIServices.DocumentManager.IsOpenDocument(panel, out document))
				{
					foreach (IGxDocumentPart documentPart in document.GetDocumentParts())
					{
						if (documentPart.Part is VirtualLayoutPart)
						{
							documentPart.Refresh(true);
							break;
						}
					}
				}
			}

			// Validation runs after the load. On failure the collected control sets are cleared
			// and the validation messages travel with the exception.
			OutputMessages output = new OutputMessages();
			if (((FormDesignerPart)part).KBObject.Validate(output) == false)
			{
				((FormDesignerPart)part).ReleaseCollectControls();
				StringBuilder strTemp = new StringBuilder();
				strTemp.AppendFormat(Resources.ErrorDefineinProperty, ((FormDesignerPart)part).KBObject.Description);
				throw new ValidationException(strTemp.ToString(), output);
			}
		}

		/// <summary>
		/// Stores the lists from the latest generation. _lastControls holds whatever list
		/// EndCollectControls last assigned.
		/// </summary>
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
			// Update properties information
			foreach (BaseDesignerNode node in GetNodesCollection(true))
			{
				node.UpdatePropertiesUsedInGenerator();
			}

			// Update last generation information
			RootElement.SetLastGeneratedVariables(lastVariables);
			RootElement.SetLastGeneratedEvents(lastEvents);
			RootElement.SetLastGeneratedControls( _lastControls);
		}

		void ReleaseCollectControls()
		{
			_sameControls = null;
			_newLastControls = null;
			_deleteControls = null;
			_newControls = null;
		}

		/// <summary>
		/// Names still in _lastControls were never matched during collection, so they count as
		/// deleted. Example: previous ["a","b"], with only "a" seen, adds "b" to the deletions.
		/// </summary>
		void EndCollectControls()
		{
			_insideWebFormGenerator = false;
			// add all controls than do not exist anymore...
			_deleteControls.AddRange(_lastControls);
			_lastControls = _newLastControls;
		}

		/// <summary>
		/// Must come before the generator reads control names; it resets the diff sets and loads
		/// the names from the previous generation.
		/// </summary>
		void StartCollectControls()
		{
			_insideWebFormGenerator = true;
			_newControls = new BaseCollection<string>();
			_deleteControls = new BaseCollection<string>();
			_sameControls = new Dictionary<string, string>();
			_lastControls = RootElement.LastGeneratedControls();
			_newLastControls = new List<string>();
		}

		/// <summary>
		/// Classifies a code control during collection. With previous ["btnA"], oldName "btnA" and
		/// newName "btnA1", it maps btnA to btnA1 and removes btnA. A repeated oldName is then no
		/// longer found, so it is counted as new. Every recorded newName joins the list saved for
		/// the next run.
		/// </summary>
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			if (!RuningFormGenerator)
				return;
			if (controlDefAtt.CodeControl == false)
				return;
			if (_lastControls.Contains(oldName))
			{
				_sameControls[oldName] = newName;
				_lastControls.Remove(oldName);
			}
			else
			{
				_newControls.Add(newName);
			}
			_newLastControls.Add(newName);
		}

		/// <summary>
		/// True only between StartCollectControls and EndCollectControls.
		/// </summary>
		private bool RuningFormGenerator
		{
			get { return _insideWebFormGenerator; }
		}


	}
}
