/*
 * Represents a static text block in the web panel designer and produces its output in several
 * forms. Its Class, Caption, NoSkip and LayoutSlotName settings live in the node's property bag,
 * reached through GetPropertyValue and SetPropertyValue. From these it builds web form markup,
 * abstract layout markup, and edits to layout-definition XML. The layout-definition methods find
 * the textblock slot whose InternalName equals LayoutSlotName, then write this node's control name
 * and caption into the XML nodes that slot matches. Control names come from GetControlNameFromId
 * with the ids declared in the ControlDef attributes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Common.Properties;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef attributes declare the "Textblock" and "CellContainerTable" ids that
	/// GetControlNameFromId is called with below, each with a name pattern built from InternalName.
	/// </summary>
	[NodeDefinition("TextBlock", false, "LanviRa.Resources.Icons, Textblock", typeof(Icons), InternalNameVisible=true,InternalNameDescription="ControlName",CaptionProperties="InternalName")]
	[ControlDef("Textblock", ControlType_Enum.ControlComponent, ControlVisibilityType_Enum.Both, "{InternalName}", false)]
	[ControlDef("CellContainerTable", ControlType_Enum.ControlComponent, ControlVisibilityType_Enum.Both, "Textblock_{InternalName}_CellContainerTable", false)]
	public class TextBlockNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INoSkip, INodeIsVisibleProperty, IDynamicLayoutContentNode
	{		
		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				
				// When InternalName is null or empty, the caption falls back to the base class
				// caption, so an unnamed node still shows a caption.
				if (string.IsNullOrEmpty((string)this.InternalName)) 
				{ 
					return (string)base.InternalCaption; 
				} 
				else 
				{ 
					return (string)this.InternalName; 
				}
			}
		}
		#region Properties
		/// <summary>
		/// The class is kept in the property bag under "Class", and its default comes from
		/// ControlClassDefaultResolver; the generator methods pass "" when it is null.
		/// </summary>
		[NodePropertyDefinition, BaseClassType(BaseClassTypesEnum.ControlClass), DefaultResolver(typeof(ControlClassDefaultResolver)), Description("Class"), Category("Appearance"), DefaultValue("")]
		
		public ClassType Class 
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue <ClassType> ("Class");
				
			}
			 
			[MethodImpl(MethodImplOptions.NoInlining)] 
			set
			{
				SetPropertyValue ("Class", value);
			}
		}

		[NodePropertyDefinition,DefaultValue("")]
		public string Caption 
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue <string> ("Caption");
				
			}
			 
			[MethodImpl(MethodImplOptions.NoInlining)] 
			set
			{
				SetPropertyValue ("Caption", value);
			}
		}
		
		/// <summary>
		/// Whether NoSkip appears in the property grid is decided by IsVisibleProperty below; the
		/// resolver attribute names "OnParentChange" as its trigger.
		/// </summary>
		[NodePropertyDefinition,DefaultValue(true), BaseDesignerNodeVisibleResolver("OnParentChange")]		
		public bool NoSkip 
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue <bool> ("NoSkip");
				
			}
			 
			[MethodImpl(MethodImplOptions.NoInlining)] 
			set
			{
				SetPropertyValue ("NoSkip", value);
			}
		}

		/// <summary>
		/// LayoutSlotName is read-only in the property grid; the three layout methods below use it
		/// to find the slot to fill.
		/// </summary>
		[NodePropertyDefinition, ReadOnly(true), DefaultValue("")]
		public string LayoutSlotName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<string>("LayoutSlotName");

			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("LayoutSlotName", value);
			}
		}

		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			// The attribute dictionary stays empty, so the text block gets no extra HTML
			// attributes.
			Dictionary<string, object> attributes = new Dictionary<string, object>();
			
			// Under an AttributesNode the text block is returned on its own. Any other parent gets
			// it wrapped in a "Section_Basic_Width100" section, so BeginSection and EndSection
			// must stay paired.
			if (this.Parent is AttributesNode) //Text generado por Attributes
			{
				return WebForm.TextBlock((string)this.GetControlNameFromId("Textblock"), (this.Class != null ? this.Class.ToString() : ""), this.Caption, attributes);
			}
			else
			{
				StringBuilder s = new StringBuilder();

				s.Append(WebFormHelper.BeginSection("Section_Basic_Width100"));
				s.Append(WebForm.TextBlock((string)this.GetControlNameFromId("Textblock"), (this.Class != null ? this.Class.ToString() : ""), this.Caption, attributes));
				s.Append(WebFormHelper.EndSection());

				return s.ToString();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// The abstract form uses the same name, class and caption as GetWebForm, with no
			// section wrapper.
			return WebLayoutHelper.TextBlock(this.GetControlNameFromId("Textblock"), (this.Class != null ? this.Class.ToString() : ""), this.Caption);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Expects the layout node to have a child whose InternalName equals LayoutSlotName;
			// the first such child is cast to a textblock slot.
			LayoutDefinitionTextblockNode node = (LayoutDefinitionTextblockNode)layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName);
			var fieldControlNodes = xml.SelectNodes(node.TextblockXpathSearchExpression);
			// Every XML node matched by the slot's XPath gets the same control name and caption,
			// so one slot can feed several layout elements.
			foreach (XmlNode fieldControlNode in fieldControlNodes)
			{
				WebLayoutHelper.SetProperty(fieldControlNode, "controlName", this.GetControlNameFromId("Textblock"));
				WebLayoutHelper.SetProperty(fieldControlNode, "caption", this.Caption);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Uses the same slot lookup as ApplyTransformation, but with the slot's HTML XPath,
			// and sets the "id" and "CaptionExpression" properties instead.
			LayoutDefinitionTextblockNode node = (LayoutDefinitionTextblockNode)layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName);
			var HTMLControlTextNodes = htmlForm.SelectNodes(node.TextblockHTMLXpathSearchExpression);
			foreach (XmlNode HTMLControlTextNode in HTMLControlTextNodes)
			{
				WebLayoutHelper.SetProperty(HTMLControlTextNode, "id", this.GetControlNameFromId("Textblock"));
				WebLayoutHelper.SetProperty(HTMLControlTextNode, "CaptionExpression", this.Caption);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionTextblockNode node = (LayoutDefinitionTextblockNode)layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName);
			// The entry is keyed by the slot's own control name and holds this node's name. The
			// indexer overwrites an earlier entry for the same key instead of throwing, and the
			// two variable maps are left unchanged.
			controlNameMap[node.GetControlNameFromId("Textblock")] = this.GetControlNameFromId("Textblock");
		}
		
		/// <summary>
		/// These members return constants: the text block is visible and has no description, left
		/// or right text, label or contextual help, so those values are null or empty.
		/// </summary>
		public bool Visible { [MethodImpl(MethodImplOptions.NoInlining)] get { return true; } }
		public string Description { [MethodImpl(MethodImplOptions.NoInlining)] get { return string.Empty; } }
		public string LeftText { [MethodImpl(MethodImplOptions.NoInlining)] get { return string.Empty; } }
		public string RightText { [MethodImpl(MethodImplOptions.NoInlining)] get { return string.Empty; } }
		public bool Required { [MethodImpl(MethodImplOptions.NoInlining)] get { return false; } }
		public string DescriptionLayout { [MethodImpl(MethodImplOptions.NoInlining)] get { return "Left"; } }
		public string GenerateWebDescription { [MethodImpl(MethodImplOptions.NoInlining)] get { return string.Empty; } }
		public bool ForceGenerateSeparateDescription { [MethodImpl(MethodImplOptions.NoInlining)] get { return false; } }
		public bool IsVariableControl { [MethodImpl(MethodImplOptions.NoInlining)] get { return false; } }
		[MethodImpl(MethodImplOptions.NoInlining)] public bool ShouldBeIncludedInForm() { return true; }
		[MethodImpl(MethodImplOptions.NoInlining)] public string GetDescriptionTheme() { return null; }
		/// <summary>
		/// Only the container name is computed, from the "CellContainerTable" id.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] public string GetTableContainerControlName() { return (string)this.GetControlNameFromId("CellContainerTable"); }
		[MethodImpl(MethodImplOptions.NoInlining)] public string GetLabelControlName() { return null; }
		[MethodImpl(MethodImplOptions.NoInlining)] public string GetLeftTextControlName() { return null; }
		[MethodImpl(MethodImplOptions.NoInlining)] public string GetRightTextControlName() { return null; }
		[MethodImpl(MethodImplOptions.NoInlining)] public string GetLeftTextTheme() { return null; }
		[MethodImpl(MethodImplOptions.NoInlining)] public string GetRightTextTheme() { return null; }
		[MethodImpl(MethodImplOptions.NoInlining)] public string GetContextualHelpValue() { return string.Empty; }
		[MethodImpl(MethodImplOptions.NoInlining)] public string GetContextualHelpImageControlName() { return null; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{			
			// NoSkip is shown only when the parent is one of these six node types; every other
			// property is visible.
			if (propertyName == "NoSkip")
			{
				return this.Parent is LineSeparatorNode || this.Parent is AttributesNode || this.Parent is GroupNode || this.Parent is TabNode || this.Parent is ColumnNode || this.Parent is FiltersNode;
			}

			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId() 
		{ 
			// Returns a fixed help page id for this node type.
			return 20182;
		}
	}
}
