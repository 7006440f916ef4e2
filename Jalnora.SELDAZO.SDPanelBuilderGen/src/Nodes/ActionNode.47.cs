/*
 * Represents one action in a panel designer and turns it into layout XML. Each property keeps its
 * value in the base property bag. The defaults for Type, ButtonType and Variant come from the
 * layout slot that the parent ActionsNode names. Which properties are visible depends on Type, on
 * ButtonType and on whether the parent renders as a toolbar. GetLayout picks a path by the
 * parent's Render and by Type, then either clones a template action element from the layout
 * definition or builds one through SDLayoutHelper. GetEstimatedHeight and GetEstimatedWidth read
 * the same templates to size the action.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using Artech.Architecture.Common.Objects;
	using Artech.Common.Properties;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
	using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
	using Artech.Genexus.Common.Resolvers;
	using LanviRa.Resources;
	using System;
	using System.ComponentModel;
	using System.Linq;
	using System.Text;
	using System.Xml;

	/// <summary>
	/// Each property is stored under a string key equal to its name, so the keys in the getters and
	/// setters, in GetDefaultValue and in IsVisibleProperty must stay in step.
	/// </summary>
	[NodeDefinition ("Action", false, "LanviRa.Resources.Icons, Action",
		typeof (Icons), InternalNameVisible = true,
		InternalNameDescription = "ActionName",
		CaptionProperties = "InternalName")]
	public class ActionNode : BaseStandaloneAction,
		INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		#region Constructors

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ActionNode (BaseDesignerNode parent, FormDesignerPart formDesignerPart) :
			base (parent, formDesignerPart)
		{

		}

		#endregion
		#region Properties

		#region Common properties
		/// <summary>
		/// Returns the InternalName if it is not empty, else returns the base caption
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				// A null or empty InternalName falls back to the base caption; any other value is
				// shown as is.
				if (string.IsNullOrEmpty (this.InternalName))
					return base.InternalCaption;

				return this.InternalName;
			}
		}
		#endregion

		#region Action Properties

		/// <summary>
		/// Type has no DefaultValue attribute; its default is worked out in GetDefaultValue from
		/// the parent's layout slot.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver ("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver ("OnParentChange")]
		public ActionTypeEnum Type
		{
			get
			{
				return base.GetPropertyValue<ActionTypeEnum> ("Type");
			}
			set
			{
				base.SetPropertyValue ("Type", value);
			}
		}

		/// <summary>
		/// Shown only when the parent is not an ActionsNode (see IsVisibleProperty).
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue (false)]
		[BaseDesignerNodeVisibleResolver ("OnParentChange")]
		public bool NoSkip
		{
			get
			{
				return base.GetPropertyValue<bool> ("NoSkip");
			}
			set
			{
				base.SetPropertyValue ("NoSkip", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue (Region_Enum.Left)]
		[BaseDesignerNodeVisibleResolver ("OnParentChange")]
		[Category ("Layout")]
		public Region_Enum Region
		{
			get
			{ return base.GetPropertyValue<Region_Enum> ("Region"); }
			set { base.SetPropertyValue ("Region", value); }
		}
		#endregion

		#region Button specific

		/// <summary>
		/// The default comes from GetDefaultValue; the property is shown only for Button actions
		/// outside a toolbar.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver ("OnParentChange")]
		[BaseDesignerNodeVisibleResolver ("Type:OnParentChange")]
		[Category ("Appearance")]
		public ButtonTypeEnum ButtonType
		{
			get { return base.GetPropertyValue<ButtonTypeEnum> ("ButtonType"); }
			set
			{
				base.SetPropertyValue ("ButtonType", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver ("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver ("OnParentChange")]
		[Category ("Appearance")]
		public ButtonVariantEnum Variant
		{
			get { return base.GetPropertyValue<ButtonVariantEnum> ("Variant"); }
			set { base.SetPropertyValue ("Variant", value); }
		}
		#endregion

		#region Image specific
		[BaseDesignerNodeVisibleResolver ("Type:OnParentChange")]
		[NodePropertyDefinition]
		[DefaultValue(ImagePositionEnum.AboveText)]
		public ImagePositionEnum ImagePosition
		{
			get { return base.GetPropertyValue<ImagePositionEnum> ("ImagePosition"); }
			set { base.SetPropertyValue ("ImagePosition", value); }
		}
		#endregion

		#region Custom button

		/// <summary>
		/// Shown for Button actions whose ButtonType is Custom, and for any action in a toolbar.
		/// </summary>
		[BaseDesignerNodeVisibleResolver ("ButtonType:Type")]
		[NodePropertyDefinition]
		[DefaultValue("")]
		[BaseClassType(BaseClassTypesEnum.Control)]
		[Category("Appearance")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		public ClassType Class
		{
			get { return base.GetPropertyValue<ClassType> ("Class"); }
			set { base.SetPropertyValue ("Class", value); }
		}
		#endregion

		#region Size properties

		/// <summary>
		/// Width 0 means no explicit width, and GetEstimatedWidth returns null for it; Width,
		/// Height and InvisibleMode are shown only for custom buttons outside a toolbar.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(0)]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver ("ButtonType:Type")]
		public int Width
		{
			get { return base.GetPropertyValue<int> ("Width"); }
			set { base.SetPropertyValue ("Width", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(0)]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver ("ButtonType:Type")]
		public int Height
		{
			get { return base.GetPropertyValue<int> ("Height"); }
			set { base.SetPropertyValue ("Height", value); }
		}
		#endregion

		#region Invisible mode
		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver ("ButtonType:Type")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return base.GetPropertyValue<InvisibleModeEnum> ("InvisibleMode"); }
			set { base.SetPropertyValue ("InvisibleMode",value); }
		}
		#endregion

		#region Toolbar Action Properties		
		/// <summary>
		/// Priority of the Toolbar Action
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(ToolbarActionPriority.Normal)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Toolbar properties")]
		public ToolbarActionPriority Priority
		{
			// Shown only inside a toolbar, where GetLayoutForToolbarAction passes it to
			// BeginActionBarItem.
			get { return base.GetPropertyValue<ToolbarActionPriority> ("Priority"); }
			set { base.SetPropertyValue ("Priority", value); }
		}
		#endregion
		#endregion

		#region Methods

		/// <summary>
		/// Returns true for every node, whatever its state.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool IsIncluded ()
		{
			return true;
		}


		/// <summary>
		/// Type, ButtonType and Variant get values computed from the layout slot. A non-null result
		/// returns at once, so the base method decides only while value is still null, which
		/// includes every other property name.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue (string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			switch (propertyName)
			{
				case "Type":
					value = this.GetTypeDefaultValue ();
					break;

				case "ButtonType":
					value = this.GetButtonTypeDefaultValue ();
					break;

				case "Variant":
					value = this.GetVariantDefaultValue ();
					break;
			}

			if (value != null)
				return true;

			return base.GetDefaultValue (propertyName, properties, out value);
		}


		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private object GetTypeDefaultValue ()
		{
			// Looks up the parent's LayoutSlotName among the layout definition's actions nodes and
			// takes that slot's DefaultType. Without a parent ActionsNode, with an empty slot name
			// or with no matching slot, the default is Button. For example, slot "Bottom" matching
			// a definition node "Bottom" yields that node's DefaultType.
			ActionsNode parent = this.Parent as ActionsNode;
			LayoutDefinitionActionsNode layoutActionSlot = null;

			if (parent == null || string.IsNullOrEmpty (parent.LayoutSlotName))
				return ActionTypeEnum.Button;

			// The cast needs the ActionsNode to have a LayoutContentNode ancestor; if several
			// slots share the name, FirstOrDefault takes the first.
			layoutActionSlot = ((LayoutContentNode)parent.GetParent<LayoutContentNode> ()).GetLayoutDefinitionUIElements ()
				.GetChildrenByType<LayoutDefinitionActionsNode> ().FirstOrDefault (
				delegate (LayoutDefinitionActionsNode acts)
				{
					return acts.InternalName ==
						parent.LayoutSlotName;
				});

			if (layoutActionSlot != null)
				return layoutActionSlot.DefaultType;
			else
				return ActionTypeEnum.Button;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private object GetButtonTypeDefaultValue ()
		{
			// Same slot lookup as GetTypeDefaultValue, taking DefaultButtonType and falling back
			// to Level2.
			ActionsNode parent = this.Parent as ActionsNode;
			LayoutDefinitionActionsNode layoutActionSlot = null;

			if (parent == null || string.IsNullOrEmpty (parent.LayoutSlotName))
				return ActionNode.ButtonTypeEnum.Level2;

			layoutActionSlot = ((LayoutContentNode)parent.GetParent<LayoutContentNode> ()).GetLayoutDefinitionUIElements ()
				.GetChildrenByType<LayoutDefinitionActionsNode> ().FirstOrDefault (
				delegate (LayoutDefinitionActionsNode acts)
				{
					return acts.InternalName ==
						parent.LayoutSlotName;
				});

			if (layoutActionSlot != null)
				return layoutActionSlot.DefaultButtonType;
			else
				return ActionNode.ButtonTypeEnum.Level2;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private object GetVariantDefaultValue ()
		{
			// Same slot lookup again, taking DefaultVariant and falling back to HighPriority.
			ActionsNode parent = this.Parent as ActionsNode;
			LayoutDefinitionActionsNode layoutActionSlot = null;

			if (parent == null || string.IsNullOrEmpty (parent.LayoutSlotName))
				return ActionNode.ButtonVariantEnum.HighPriority;

			layoutActionSlot = ((LayoutContentNode)parent.GetParent<LayoutContentNode> ()).GetLayoutDefinitionUIElements ()
				.GetChildrenByType<LayoutDefinitionActionsNode> ().FirstOrDefault (
				delegate (LayoutDefinitionActionsNode acts)
				{
					return acts.InternalName ==
						parent.LayoutSlotName;
				});

			if (layoutActionSlot != null)
				return layoutActionSlot.DefaultVariant;
			else
				return ActionNode.ButtonVariantEnum.HighPriority;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty (string propertyName, IPropertyBag propertyBag)
		{
			// For example, a custom Button under a parent whose Render is Toolbar hides Width,
			// Height, InvisibleMode, ButtonType and Variant but shows Class and Priority.
			switch (propertyName)
			{
				case "Width":
				case "Height":
				case "InvisibleMode":
					// Width, Height and InvisibleMode need all three conditions: Type Button,
					// ButtonType Custom and not in a toolbar.
					if (this.Type != ActionTypeEnum.Button)
						return false;

					if (this.ButtonType != ActionNode.ButtonTypeEnum.Custom)
						return false;

					return !this.IsIncludedInToolbar ();

				// Inside a toolbar the button look is fixed, so these two are hidden there;
				// elsewhere they apply only to Button actions.
				case "ButtonType":
				case "Variant":
					if (this.IsIncludedInToolbar ())
						return false;

					return (this.Type == ActionTypeEnum.Button);

				case "Class":
					if (this.Type == ActionTypeEnum.Button && this.ButtonType == ActionNode.ButtonTypeEnum.Custom)
						return true;

					return this.IsIncludedInToolbar ();

				// Image settings apply only to Image actions, and never inside a toolbar.
				case "Image":
				case "DisabledImage":
				case "ImagePosition":
					if (this.IsIncludedInToolbar ())
						return false;

					return (this.Type == ActionTypeEnum.Image);

				case "Type":
					return !this.IsIncludedInToolbar ();

				case "Priority":
					return this.IsIncludedInToolbar ();

				case "NoSkip":
					return !(this.Parent is ActionsNode);
			}

			// Any property name not listed above stays visible.
			return true;
		}
		#endregion

		#region Layout

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetButtonActionLayoutObjectControlId ()
		{
			// Builds the controlName that selects a template in the layout definition; ButtonType
			// Level2 with Variant HighPriority gives "Action_Level2_HighPriority".
			return "Action_" + this.ButtonType.ToString () + "_" + this.Variant.ToString ();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetImageActionLayoutObjectControlId ()
		{
			return "Action_Image";
		}
		

		/// <summary>
		/// Any Render other than the enum default goes down the toolbar path. Image actions use the
		/// image template, and any other Type throws.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetLayout (LayoutSize s, XmlNode layoutRoot)
		{
			ActionsNode parent = this.Parent as ActionsNode;

			if (parent != null && parent.Render != default (ActionsNode.ActionsRender_Enum))
				return GetLayoutForToolbarAction (layoutRoot);

			switch (this.Type)
			{
				case ActionTypeEnum.Button:
					// With GenerateLevel1ActionsInLayout set, a Button is always generated,
					// whatever its ButtonType; without it, ButtonType None yields null and the
					// action produces no layout.
					if (this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout)
						return this.GetLayoutForButtonAction (layoutRoot);

					if (this.ButtonType == ActionNode.ButtonTypeEnum.None)
						return null;

					return this.GetLayoutForButtonAction (layoutRoot);

				case ActionTypeEnum.Image:
					return GetLayoutForImageAction (layoutRoot);

				default:
					throw new SDPanelDesignerException (string.Format (Messages.UnsupportedTypeAction, this.Name));
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetLayoutForToolbarAction (XmlNode layoutRoot)
		{
			// Toolbar items are built from this node's own properties, with no template, and
			// wrapped in begin and end action-bar markers that carry Priority; the caption goes
			// through GetCaption.
			StringBuilder buffer = new StringBuilder ();
			buffer.Append (SDLayoutHelper.BeginActionBarItem (this.Priority));
			buffer.Append (SDLayoutHelper.Action (this.GetControlNameFromId ("Action"),
								this.GetEventNameFromId ("Event"),
								this.Width,
								this.Height,
								this.GetCaption(layoutRoot),
								true,
								this.InvisibleMode,
								true,
								this.Image,
								this.DisabledImage,
								this.ImagePosition,
								this.Class));
			buffer.Append (SDLayoutHelper.EndActionBarItem ());
			return buffer.ToString ();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetLayoutForImageAction (XmlNode layoutRoot)
		{
			XmlNode action;

			// The XPath "//" searches the whole layoutRoot document for an action whose
			// controlName is "Action_Image".
			action = layoutRoot.SelectSingleNode (string.Format ("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId ()));

			if (action != null)
			{
				// The copy takes the SetProperty changes, so the template inside layoutRoot stays
				// unchanged for later lookups by other nodes. Image actions get an empty caption.
				action = action.Clone ();
				SDLayoutHelper.SetProperty (action, "controlName", this.GetControlNameFromId ("Action"));
				SDLayoutHelper.SetProperty (action, "caption", string.Empty);
				SDLayoutHelper.SetProperty (action, "onClickEvent", this.GetEventNameFromId ("Event"));
				SDLayoutHelper.SetProperty (action, "image", this.Image);
				SDLayoutHelper.SetProperty (action, "enabled", true);
				SDLayoutHelper.SetProperty (action, "disabledImage", this.DisabledImage);
				return action.OuterXml;
			}

			// Reached when the definition has no image template; the message is formatted with
			// ButtonType and Variant.
			throw new SDPanelDesignerException (string.Format (Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString (), this.Variant.ToString ()));
		}

		/// <summary>
		/// Returns the layout specification for an underlying Action of type Button.
		/// For ButtonType.Custom the action tag is not taken from the Layout Definition but built from the properties of the Custom Button (Width, Height, Caption...).
		/// </summary>		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal string GetLayoutForButtonAction (XmlNode layoutRoot)
		{
			
			XmlNode action;
			ButtonTypeEnum actionType;

			actionType = this.ButtonType;

			// This test depends on the enum order: every ButtonType up to Level2 is taken from a
			// template looked up by "Action_{ButtonType}_{Variant}". A custom button is built from
			// Width, Height, InvisibleMode and Class, and uses this.Caption without the Android
			// uppercasing that GetCaption applies.
			if (actionType <= ButtonTypeEnum.Level2)
			{
				action = layoutRoot.SelectSingleNode (string.Format ("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId ()));

				// A missing template for the ButtonType and Variant pair stops generation with an
				// exception instead of producing partial XML.
				if (action == null)
					throw new SDPanelDesignerException (string.Format (Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString (), this.Variant.ToString ()));

				action = action.Clone ();
				SDLayoutHelper.SetProperty (action, "controlName", this.GetControlNameFromId ("Action"));
				SDLayoutHelper.SetProperty (action, "caption", GetCaption(layoutRoot));
				SDLayoutHelper.SetProperty (action, "onClickEvent", this.GetEventNameFromId ("Event"));
				SDLayoutHelper.SetProperty (action, "image", this.Image);
				SDLayoutHelper.SetProperty (action, "enabled", true);
				SDLayoutHelper.SetProperty (action, "disabledImage", this.DisabledImage);
				SDLayoutHelper.SetProperty (action, "imagePosition", this.ImagePosition);

				return action.OuterXml;
			}
			else if (actionType == ButtonTypeEnum.Custom)
			{
				// The action is built from this node's own custom properties instead of the layout definition.

				return SDLayoutHelper.Action (this.GetControlNameFromId ("Action"), this.GetEventNameFromId ("Event"), this.Width, this.Height, this.Caption, true, this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, this.Class);
			}

			// Reached for any ButtonType past Level2 other than Custom.
			throw new SDPanelDesignerException (string.Format (Messages.UnsupportedButtonTypeAction, this.Name));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetCaption (XmlNode layoutRoot)
		{
			// Uppercases the caption only when the layout's operating system resolves to Android
			// and CapitalizeAndroidActionDescriptions is on, so "Save" becomes "SAVE"; otherwise
			// the caption is returned unchanged.
			SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings> ();

			if (SDLayoutHelper.GetSDOperatingSystem (layoutRoot, this.FormDesignerPart.Model) == SDOSEnum.Android && settings.CapitalizeAndroidActionDescriptions)
				return this.Caption.ToUpper ();
			else
				return this.Caption;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal int GetEstimatedHeight (XmlNode layoutRoot)
		{
			// Returns 0 in these cases: an action under a non-default Render, a None button
			// without GenerateLevel1ActionsInLayout, a missing template or a missing height
			// attribute. The lookup uses the template ids, so a custom button's Height property is
			// never read here.
			XmlNode action = null;
			XmlAttribute attr;

			ActionsNode parent = this.Parent as ActionsNode;
			if (parent != null && parent.Render != default (ActionsNode.ActionsRender_Enum))
				return 0;

			switch (this.Type)
			{
				case ActionTypeEnum.Button:
					if (!this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout
						&& this.ButtonType == ActionNode.ButtonTypeEnum.None)
						break;

					action = layoutRoot.SelectSingleNode (string.Format ("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId ()));
					break;

				case ActionTypeEnum.Image:
					action = layoutRoot.SelectSingleNode (string.Format ("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId ()));
					break;
			}

			if (action == null)
				return 0;

			attr = action.Attributes["height"];
			if (attr == null)
				return 0;

			// int.Parse throws on a height that is not an integer; "48" gives 48.
			return int.Parse (attr.Value);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal bool IsIncludedInToolbar ()
		{
			// True only when Render is exactly Toolbar, whereas GetLayout and GetEstimatedHeight
			// treat any non-default Render as a toolbar.
			return this.Parent is ActionsNode && ((ActionsNode)this.Parent).Render == ActionsNode.ActionsRender_Enum.Toolbar;
		}

		/// <summary>
		/// The width of the Action. Null means as large as possible, as in GeneXus when you don't specify
		/// an explicit width for the button.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal string GetEstimatedWidth (XmlNode layoutRoot)
		{
			// Unlike GetEstimatedHeight, this method does not check the parent's Render and does
			// not skip ButtonType None.
			XmlNode action;

			switch (this.Type)
			{
				case ActionTypeEnum.Button:
					// A custom button reports its own Width property in dip. For example, Width
					// 120 gives "120dip", and Width 0 gives null, meaning "as large as possible".
					if (this.ButtonType == ActionNode.ButtonTypeEnum.Custom)
						return this.Width != 0 ? string.Format ("{0}dip", this.Width) : null;

					action = layoutRoot.SelectSingleNode (string.Format ("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId ()));
					break;
	
				case ActionTypeEnum.Image:
					action = layoutRoot.SelectSingleNode (string.Format ("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId ()));
					break;

				default:
					return null;
			}

			if (action == null)
				return null;

			// A template width comes back as a plain number with no unit, so "200" gives "200". A
			// width of "0" or a value that is not an integer gives null, the same "as large as
			// possible" meaning as a missing attribute.
			XmlAttribute attr = action.Attributes["width"];

			if (attr != null)
			{
				int width = 0;
				if (int.TryParse(attr.Value, out width) && width != 0)
					return width.ToString();
			}

			return null;
		}
		#endregion
	}
}
