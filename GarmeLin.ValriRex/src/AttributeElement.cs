/*
 * Builds the rendering and generated rule and event text for one attribute element, using its
 * place in the parent chain, its description and left or right texts, and model settings. The
 * required-field methods append generated lines to a caller-supplied StringBuilder. The readonly
 * and editable variants match except for the style class suffixes, and the readonly path for
 * non-responsive forms only hides the required text block. When GenerateSeparatePromptImage is
 * set, the abstract layout and the HTML are rebuilt so that a prompt image follows the attribute.
 * Otherwise the base class output is returned unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.ValriRex.Editor;
using GarmeLin.ValriRex.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Microsoft.CSharp;
using Jalnora.SELDAZO.Common.Resolvers;
using GarmeLin.SELDAZO.Common.Item;
using System;
using GarmeLin.SELDAZO.Common.Helpers;
using System.Text;

namespace GarmeLin.ValriRex
{
	public partial class AttributeElement: CommonAttribute, IValriRexInstanceElement, IK2BInstanceElement, ILinkAttribute
	{
		public bool ForceToEditInGrid
		{
			get
			{
				return false;
			}
		}

		protected override bool IsGridAttribute
		{
			get
			{
				// Only the direct parent is checked, unlike IsInGrid and IsInAnyGrid, which walk
				// every ancestor.
				return this.Parent is AttributesElement;
			}
		}

		public override bool ForceGenerateSeparateDescription()
		{
			return this.GenerateSeparatePromptImage;
		}

		/// <summary>
		/// Inside an AttributesInFormSectionElement ancestor, the section's DescriptionsLayout is
		/// resolved through ValidValue with the model's TransactionDescriptionsLayout setting
		/// passed in. Anywhere else, that model setting is converted directly.
		/// </summary>
		public override DescriptionLayoutValue DescriptionLayout()
		{
			DescriptionLayoutValue result;
			if(this.GetParent<AttributesInFormSectionElement>() != null)
			{
				result = this.GetParent<AttributesInFormSectionElement>().DescriptionsLayout.ValidValue(SELDAZOGeneralSettings.Get(this.Instance.Model).GetPropertyValue<string>("TransactionDescriptionsLayout")).ToDescriptionLayoutValue();
			}
			else
			{
				result = SELDAZOGeneralSettings.Get(this.Instance.Model).GetPropertyValue<string>("TransactionDescriptionsLayout").ToDescriptionLayoutValue(); 
			}
			return result;
		}

		internal void AppendRequiredRules(StringBuilder rules)
		{
			// The rule is wrapped in a "[web]" block opened here and closed by the matching check
			// at the end, so both checks must stay on the same flag.
			if(this.RequiredRuleOnlyForWeb)
			{
				rules.AppendLine("[web]\n{");
			}
			// Attribute type 14 gets the same rule with "on aftervalidate" appended, which changes
			// when it fires.
			if(this.Attribute.Type != (eDBType)14)
			{
				// With RequiredMessage "<Description> is required", a description resolving to
				// "Name" and attribute CustName, this emits: Error(format('%1 is required',
				// 'Name')) if CustName.IsEmpty();
				rules.AppendLine("Error(format('" + this.RequiredMessage.Replace("<Description>", "%1") + "', '" + DynamicDescriptionResolver.GetDescriptionValue(this.Description, this.Instance.Model) + "')) if " + this.AttributeName + ".IsEmpty();");
			}
			else
			{
				rules.AppendLine("Error(format('" + this.RequiredMessage.Replace("<Description>", "%1") + "', '" + DynamicDescriptionResolver.GetDescriptionValue(this.Description, this.Instance.Model) + "')) if " + this.AttributeName + ".IsEmpty() on aftervalidate;");
			}
			if(this.RequiredRuleOnlyForWeb)
			{
				rules.AppendLine("}");
			}
		}

		/// <summary>
		/// Turns a space-separated class list into a rule expression. "Attribute Big" becomes
		/// StyleClass:Attribute + !" " +  StyleClass:Big, and empty tokens from repeated spaces are
		/// dropped. A value with no space becomes a single StyleClass term.
		/// </summary>
		public string SplitThemeClassForRule(string themeClass)
		{
			if(themeClass.Contains(" "))
			{
				return string.Join(" + !\" \" +  ", 
				                   themeClass.Split(' ')
				                   .Where(s => !string.IsNullOrEmpty(s))
				                   .Select(classInTheme => "StyleClass:" + classInTheme));
			}
			else
			{
				return "StyleClass:" + themeClass;
			}
		}

		public void AppendRequiredUIInitializationForReadonlyModes(bool isGeneratingResponsive, StringBuilder sb)
		{
			// Non-responsive forms get no class assignment here, only the required text block
			// hidden.
			if(!isGeneratingResponsive)
			{
				sb.AppendLine("" + this.GetRequiredTextBlockControlId() + ".Visible = false");
				return;
			}

			ITabularSectionThemeHelper itemTheme = Instance.GetItemHelper(this);
			var standardThemeClass = itemTheme.StandardThemeClass(new Dictionary<string, object>(), this);
			
			bool shouldGenerateAndEnableDescription = TabularWebFormHelper.ShouldGenerateSeparateDescription(GetDescription(),
			                                                           GetLeftText(),
			                                                           GetRightText(),
			                                                           IsRequired());

			// The description class is set only when a separate description is generated, the
			// element is not FloatLeft, and the description is non-empty.
			if(shouldGenerateAndEnableDescription)
			{
				shouldGenerateAndEnableDescription = this.ElementRelativePosition != ElementRelativePositionEnum.FloatLeft && !string.IsNullOrEmpty(GetDescription()) && true;
			}

			var formattedStandardThemeClass = SplitThemeClassForRule(standardThemeClass);
			// For example: CustName.Class = StyleClass:Attribute + !" " +
			// StyleClass:Attribute_RequiredReadOnly. GetClassPropertyName may substitute
			// AttributeClass for Class.
			sb.AppendLine(string.Format("{0}.{1} = {2} + !\" \" + StyleClass:Attribute_RequiredReadOnly", 
			                            this.GetAttributeName(), GetClassPropertyName(), 
			                            formattedStandardThemeClass));
			
			//When in a Grid the attribute AND the description are rendered in the same textblock!
			if(shouldGenerateAndEnableDescription && !IsInGrid())
			{
				var standardDescriptionThemeClass = itemTheme.StandardDescriptionThemeClass(new Dictionary<string, object>(), this);
				var descriptionControlName = TabularWebFormHelper.GetDescriptionTextBlockControlId(this.GetAttributeName());
				sb.AppendLine(descriptionControlName + ".Class = " + SplitThemeClassForRule(standardDescriptionThemeClass) + " + !\" \" +  StyleClass:Attribute_RequiredReadOnlyLabel");
			}
		}

		private object GetClassPropertyName()
		{
			// DataViewer controls take the class through AttributeClass. Any other control type,
			// or a null control info, uses Class.
			return (this.GetControlInfo()?.ControlType == Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum.DataViewer) ? "AttributeClass" : "Class";
		}

		/// <summary>
		/// Mirrors the responsive branch of the readonly method, with Attribute_Required and
		/// Attribute_RequiredLabel as suffixes and no non-responsive branch.
		/// </summary>
		public void AppendRequiredUIInitializationForEditableModes(StringBuilder sb)
		{
			ITabularSectionThemeHelper itemTheme = Instance.GetItemHelper(this);
			var standardThemeClass = itemTheme.StandardThemeClass(new Dictionary<string, object>(), this);
			
			bool shouldGenerateAndEnableDescription = TabularWebFormHelper.ShouldGenerateSeparateDescription(GetDescription(),
			                                                           GetLeftText(),
			                                                           GetRightText(),
			                                                           IsRequired());
			if(shouldGenerateAndEnableDescription)
			{
				shouldGenerateAndEnableDescription = this.ElementRelativePosition != ElementRelativePositionEnum.FloatLeft && !string.IsNullOrEmpty(GetDescription()) && true;
			}

			var formattedStandardThemeClass = SplitThemeClassForRule(standardThemeClass);
			sb.AppendLine(string.Format("{0}.{1} = {2} + !\" \" +  StyleClass:Attribute_Required", 
			                            this.GetAttributeName(), GetClassPropertyName(), 
			                            formattedStandardThemeClass));

			//When in a Grid the attribute AND the description are rendered in the same textblock!
			if(shouldGenerateAndEnableDescription && !IsInGrid())
			{
				var standardDescriptionThemeClass = itemTheme.StandardDescriptionThemeClass(new Dictionary<string, object>(), this);
				var descriptionControlName = TabularWebFormHelper.GetDescriptionTextBlockControlId(this.GetAttributeName());
				sb.AppendLine(descriptionControlName + ".Class = " + SplitThemeClassForRule(standardDescriptionThemeClass) + " + !\" \" +  StyleClass:Attribute_RequiredLabel");
			}
		}

		/// <summary>
		/// Walks every ancestor up to the root and counts free-style levels as grids too, whereas
		/// IsInGrid only matches LevelGridElement.
		/// </summary>
		public bool IsInAnyGrid()
		{
			for(IValriRexInstanceElement parent = this.Parent; parent != null; parent = parent.Parent)
			{
				if(parent is LevelGridElement || parent is LevelFreeStyleElement)
				{
					return true;
				}
			}
			return false;
		}
		
		private bool IsInGrid()
		{
			for(IValriRexInstanceElement parent = this.Parent; parent != null; parent = parent.Parent)
			{
				if(parent is LevelGridElement)
				{
					return true;
				}
			}
			return false;
		}

		public override string AbstractLayoutValue(Dictionary<string, object> properties)
		{
			// The base layout is built first and then handed to SeparatePromptImage, so base
			// changes carry through.
			if(this.GenerateSeparatePromptImage)
			{
			  string unSeparatedAbstractLayout = base.AbstractLayoutValue(properties);
			  return TabularAbstractFormHelper.SeparatePromptImage(this.Instance.Model, this.GetAttributeName(), unSeparatedAbstractLayout);
			}
			return base.AbstractLayoutValue(properties);
		}

		public override string HtmlValue(Dictionary<string, object> properties)
		{
			if(this.GenerateSeparatePromptImage)
			{
				// The prompt image comes from the model's PROMPT_IMAGE property, and its key
				// becomes the image source.
				Artech.Genexus.Common.Objects.Image image = Instance.Model.GetPropertyValue<LocalizableImageReference>("PROMPT_IMAGE").GetKBObject(this.Instance.Model) as Artech.Genexus.Common.Objects.Image;
		        string imageDescriptionToRender = Artech.Genexus.Common.Helpers.WebForm.Image("ImagePrompt" + this.AttributeName, 
		                                                                                       "gx-prompt Image", 
		                                                                                       image.Key.ToString());
		        string htmlAttribute = null;
		        ITabularSectionThemeHelper itemHelper = this.GetIGetItemHelper().GetItemHelper(this);
		        Dictionary<string, object> toPropagate;
		        // Fills toPropagate and htmlAttribute, which both HTML branches below pass to
		        // WebForm.Attribute.
		        this.GetThemeAndPropertiesForControl(itemHelper, properties, out toPropagate, out htmlAttribute);
		      
		        // With side texts the order is left text block, attribute, prompt image, then
		        // right text block. Each text block is emitted only when its text is non-empty.
		        if((!string.IsNullOrEmpty(this.GetRightText())) || (!string.IsNullOrEmpty(this.GetLeftText())))
		        {
					var controlName = this.GetAttributeName();
					var htmlBuilder = new StringBuilder();
		            if(!string.IsNullOrEmpty(this.GetLeftText()))
		            {
			            htmlBuilder.Append(Artech.Genexus.Common.Helpers.WebForm.TextBlock(CommonAttribute.GetLeftTextControlId(controlName),
		                                                                          CommonAttribute.GetLeftTextClasses(itemHelper, this), 
		                                                                          this.GetLeftText()));
		            }
		            
		            htmlBuilder.Append(Artech.Genexus.Common.Helpers.WebForm.Attribute(this.GetAttributeName(), htmlAttribute, null, toPropagate));
					htmlBuilder.Append(imageDescriptionToRender );

		            if(!string.IsNullOrEmpty(this.GetRightText()))
		            {
			            htmlBuilder.Append(Artech.Genexus.Common.Helpers.WebForm.TextBlock(CommonAttribute.GetRightTextControlId(controlName),
		                                                                          CommonAttribute.GetRightTextClasses(itemHelper, this), 
		                                                                          this.GetRightText()));
		            }
		            return htmlBuilder.ToString();
		        }

		        
				// With no side texts, the output is just the attribute followed by the prompt
				// image.
				return Artech.Genexus.Common.Helpers.WebForm.Attribute(this.GetAttributeName(), htmlAttribute, null, toPropagate)+imageDescriptionToRender;
			}
			return base.HtmlValue(properties);
		}
    }
}
