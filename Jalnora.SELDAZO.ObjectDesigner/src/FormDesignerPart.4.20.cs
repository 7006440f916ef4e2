/*
 * Regenerates an SD panel from the form designer's node tree and tracks which generated controls
 * were kept, added or dropped since the previous generation. OnSaveSDPanel works out variable
 * differences, then generates the layout while control collection is active. It then generates
 * events, passes public methods to an optional user customization callback, and builds a detail
 * XML element that is deserialized into the panel's pattern instance. StartCollectControls must
 * run before layout generation so that BeforeReturnGetControlNameFromId can record names into the
 * shared control fields. EndCollectControls then marks unmatched previous names as deleted, and
 * UpdateInformationOfGeneratedItems later stores the new name list on the root element. Source
 * renders the node tree as indented text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.UI.Framework;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Content;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// Performs the whole save: lastVariables and lastEvents are updated by the generators by
		/// ref, and the out collections report new, deleted and unchanged variables and methods.
		/// Throws ValidationException if the regenerated object fails validation, clearing the
		/// control collection fields first.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnSaveSDPanel(object part, ref List<string> lastVariables,
			out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables,
			out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods,
			out List<string> lastEvents)
		{
			// These constants are pieces of the opening tag; the attributes are written in the
			// order variables, events, conditions, rules, not in the order the constants are
			// numbered.
			const string DETAIL = "<detail variables=\"";
			const string ATT1 = "\" rules=\"";
			const string ATT2 = "\" events=\"";
			const string ATT3 = "\" conditions=\"";

			const string END_DETAIL = "</detail>";

			BaseCollection<CodeFragment> listMethodsInAhead;

			var sdPanel = ((FormDesignerPart)part).SDPanelPart as SDPanel;

			Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);

			Jalnora.Genexus.Common.Parts.VariablesPart variables = sdPanel.Variables;

			// Starts from the events recorded on the root element at the previous generation;
			// GenerateEvents then updates this list by ref.
			lastEvents = ((FormDesignerPart)part).RootElement.LastGeneratedEvents();

			((FormDesignerPart)part).StartCollectControls();
			// Layout generation must sit between StartCollectControls and EndCollectControls so
			// that control name lookups fill _sameControls and _deleteControls, which
			// GenerateEvents reads below.
			string detailLayout = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GenerateSDLayout();
			((FormDesignerPart)part).EndCollectControls();

			KBObject kbObject = ((KBObjectPart)part).KBObject;

			Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateEvents(part, new GarmeLin.WorkWithDevices.Parts.VirtualEventsPart(kbObject).Source, sameVariables, deleteVariables,
				((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out listMethodsInAhead);

			if (((FormDesignerPart)part).UserMethodCustomization != null)
			{
				foreach (var fragment in listMethodsInAhead)
				{
					// Only fragments that are public methods with a definition reach the callback,
					// and the Code it returns replaces the fragment's code before serialization.
					MethodCode methodCode = fragment as MethodCode;
					if (methodCode == null || methodCode.MethodDef == null)
						continue;
					if (methodCode.MethodDef.Visibility != MethodVisibilityType_Enum.Public)
						continue;

					var customizationArgs = new UserMethodCustomizationArgs(methodCode.Name, methodCode.Code, methodCode.MethodNode, methodCode.MethodDef);
					((FormDesignerPart)part).UserMethodCustomization.Invoke(part, customizationArgs);
					methodCode.Code = customizationArgs.Code;
				}
			}

			StringBuilder detailEvents = new StringBuilder();
			foreach (var element in listMethodsInAhead)
			{
				// Fragments are concatenated through ToString with no separator added between
				// them.
				detailEvents.Append(element.ToString());
			}

			string detailVariables = VariableTransformation.ToXml<KMString>(variables);
			// The conditions attribute is always written as an empty value.
			string detailConditions = "";

			StringBuilder sb = new StringBuilder();

			sb.Append(DETAIL);
			// SecurityElement.Escape turns &, <, >, quotes and apostrophes into entities so each
			// value fits inside a double-quoted attribute; the layout below is appended unescaped
			// as inner XML.
			sb.Append(SecurityElement.Escape(detailVariables));
			sb.Append(ATT2);
			sb.Append(SecurityElement.Escape(detailEvents.ToString().Trim()));
			sb.Append(ATT3);
			sb.Append(SecurityElement.Escape(detailConditions));
			sb.Append(ATT1);
			sb.Append(SecurityElement.Escape(sdPanel.Parts.Get<GarmeLin.WorkWithDevices.Parts.VirtualRulesPart>().Source));
			sb.Append("\">");
			sb.Append(detailLayout);
			sb.Append(END_DETAIL);

			XmlDocument xDoc = new XmlDocument();
			// Parsing here throws XmlException if the generated layout is not well formed, before
			// anything reaches the pattern instance.
			xDoc.LoadXml(sb.ToString());

			sdPanel.PatternPart.Instance.Deserialize(xDoc.OuterXml, SerializationFormat.Xml);

			kbObject.SetDirty();

			IGxDocument document = null;
			// When the UI is running and the panel is open in an editor, the first layout part
			// found is marked dirty so that the editor reflects the change.
			if (UIServices.IsInitialized && ((IDocumentManagerService)UIServices.DocumentManager).IsOpenDocument(sdPanel, out document))
			{
				foreach (IGxDocumentPart item in document.GetDocumentParts())
				{
					if (item.Part is GarmeLin.WorkWithDevices.Parts.VirtualLayoutPart)
					{
						((IGxDocumentPart)item).Dirty = true;
						break;
					}
				}
			}

			OutputMessages output = new OutputMessages();
			// On success the collection fields are kept, because UpdateInformationOfGeneratedItems
			// still needs _lastControls.
			if (!kbObject.Validate(output))
			{
				((FormDesignerPart)part).ReleaseCollectControls();
				throw new ValidationException(string.Format(Resources.SDPanelValidationError, kbObject.Name), output);
			}
		}

		/// <summary>
		/// Persists what was generated; it expects EndCollectControls to have already replaced
		/// _lastControls with the newly generated names.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
			foreach (BaseDesignerNode item in this.GetNodesCollection(true))
			{
				item.UpdatePropertiesUsedInGenerator();
			}

			this.RootElement.SetLastGeneratedVariables(lastVariables);
			this.RootElement.SetLastGeneratedEvents(lastEvents);
			this.RootElement.SetLastGeneratedControls(_lastControls);
		}

		#region Controls

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReleaseCollectControls()
		{
			_newControls = null;
			_deleteControls = null;
			_sameControls = null;
			_newLastControls = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EndCollectControls()
		{
			_insideWebFormGenerator = false;
			// Names still in _lastControls were never matched during generation, because matched
			// names are removed in BeforeReturnGetControlNameFromId. Example: if the previous list
			// was {A, B} and only A was generated again, B is added to the delete list.
			_deleteControls.AddRange(_lastControls);
			_lastControls = _newLastControls;
		}

		bool RuningFormGenerator { [MethodImpl(MethodImplOptions.NoInlining)] get { return _insideWebFormGenerator; } }

		public string Source
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				StringBuilder sb = new StringBuilder();

				// The explicit stack gives a depth-first, pre-order walk of the tree, pairing each
				// node with its depth.
				var stack = new Stack<(int level, BaseDesignerNode node)>();
				//pushes the root node to the stack to start ahead

				if (_RootNode != null)
					stack.Push((0, (BaseDesignerNode)_RootNode));

				while (stack.Count > 0)
				{
					var current = stack.Pop();

					if (current.level > 0)
					{
						// Example: a node at level 2 is written as three spaces, "-->", its name
						// and ";", and its properties are indented by six spaces.
						var spaceBefore = new string(' ', (current.level - 1) * 3);
						var dashes = new string('-', 3 - 1);

						sb.Append(spaceBefore + dashes + ">" + current.node.NodeName + ";");
					}

					var str = new string(' ', current.level * 3);
					PropertiesObject propertiesObject = current.node.PropertiesObject;

					foreach (Property item in propertiesObject.Properties)
					{
						// Properties that still hold their default value, and those listed in
						// InternalProperties, are left out of the text.
						if (item.IsDefault || InternalProperties.Contains(item.Name))
							continue;

						var displayName = propertiesObject.GetPropertyDescriptor(item.Name).DisplayName;
						var value = propertiesObject.GetPropertyValueString(item.Name);

						sb.Append(str + displayName + " = " + value + ";");
					}

					// Children are pushed one level deeper than the current node; only the popped
					// tuple copy changes.
					current.level += 1;

					//pushes children in inverse order to get to the first one first

					var children = current.node.Children.Cast<BaseDesignerNode>().Reverse().ToList();

					foreach (var child in children)
					{
						stack.Push((current.level, child));
					}
				}

				return sb.ToString();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Source is read-only; any assignment throws.
				throw new NotSupportedException();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartCollectControls()
		{
			_insideWebFormGenerator = true;
			_deleteControls = new BaseCollection<string>();
			_lastControls = RootElement.LastGeneratedControls();
			_newControls = new BaseCollection<string>();
			_sameControls = new Dictionary<string, string>();
			_newLastControls = new List<string>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode,
			ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			// Outside layout generation this does nothing, and controls whose CleanUp is None are
			// not tracked in any list.
			if (RuningFormGenerator)
			{
				if (controlDefAtt.CleanUp == CleanUpType.None)
					return;

				// Example: if oldName "Btn1" was generated last time and newName is "Btn2",
				// _sameControls maps Btn1 to Btn2 and Btn1 is removed, so EndCollectControls will
				// not mark it deleted.
				if (!_lastControls.Contains(oldName))
				{
					_newControls.Add(newName);
				}
				else
				{
					_sameControls[oldName] = newName;
					_lastControls.Remove(oldName);
				}
				_newLastControls.Add(newName);
			}
		}

		#endregion
	}
}
