namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    using System;
    using SELDAZOOutput=LanviRa.Utils.SELDAZOOutput;
    using System.CodeDom.Compiler;
    using Jalnora.SELDAZO.Packages.Common.UI;
    using LanviRa.Utils.UI.Controls;
    using LanviRa.Utils.DesignSystemCfg;
    using LanviRa.Utils;

    [GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    public class SpacingPageHtml : SpacingPageHtmlBase
    {
        public SpacingPage Page { get; }
        public static class Events
        {
            public const string ColorChanged = "colorChanged";
        }
        public const string SizeItemsChangedEventName = "SpacingItemsChanged";

        private static class PropertyTypes
        {
            public const string Size = "size";
            public const string Combo = "combo";
            public const string Font = "font";
            public const string Edit = "edit";
            public const string Color = "color";
        }

        public const string TypePty = "type";
        public const string IdentifierPty = "id";
        public const string ClassPty = "class";
        public const string PropertyPty = "property";
        public const string ValuePty = "value";
        public const string FontPty = "font";
        public const string FamilyPty = "family";
        public const string SizePty = "size";
        public const string StylePty = "style";
        public const string WeightPty = "weight";
        public const string TextTransformPty = "textTransform";

        public SpacingPageHtml(SpacingPage spacingPage)
        {
            this.Page = spacingPage;
        }

        public string Html
        {
            get
            {
                this.GenerationEnvironment = null;
                return this.TransformText();
            }
        }

        public static string GetPropertyType(CfgProperty cfgProperty)
        {
            if (cfgProperty is SizeCfgProperty )
            {
                return PropertyTypes.Size;
            }
            else if (cfgProperty is ComboCfgProperty)
            {
                return PropertyTypes.Combo;
            }
            else if (cfgProperty is FontCfgProperty)
            {
                return PropertyTypes.Font;
            }
            else if (cfgProperty is ColorCfgProperty)
            {
                return PropertyTypes.Color;
            }
            else
            {
                return PropertyTypes.Edit;
            }
        }

        public string GetSizePtyValue(string identifier)
        {
            if (Page.GetSizeCfgProperty(identifier, out _, out var prop))
            {
                return prop.Value ?? String.Empty;
            }
            return String.Empty;
        }
        public string GetFontSizePtyValue(string identifier)
        {
            if (Page.GetFontCfgProperty(identifier, out _, out var prop))
            {
                return prop.Size.Value ?? String.Empty;
            }
            return String.Empty;
        }
        public string GetFontFamilyPtyValue(string identifier)
        {
            if (Page.GetFontCfgProperty(identifier, out _, out var prop))
            {
                return prop?.Family?.Value ?? String.Empty;
            }
            return String.Empty;
        }
        public string GetFontStylePtyValue(string identifier)
        {
            if (Page.GetFontCfgProperty(identifier, out _, out var prop))
            {
                return prop?.Style?.Value ?? String.Empty;
            }
            return String.Empty;
        }
        public string GetFontWeightPtyValue(string identifier)
        {
            if (Page.GetFontCfgProperty(identifier, out _, out var prop))
            {
                return prop?.Weight?.Value ?? String.Empty;
            }
            return String.Empty;
        }
        public string GetFontTextTransformPtyValue(string identifier)
        {
            if (Page.GetFontCfgProperty(identifier, out _, out var prop))
            {
                return prop?.TextTransform?.Value ?? String.Empty;
            }
            return String.Empty;
        }

        public string GetComboPtyValue(string identifier)
        {
            SizableItem currentValue;
            SizableItem.IsInList(this.Page.Result.ItemsSizes, identifier, out currentValue);
            return currentValue?.CfgProperty.GetOptionValue(this.Page.Result.ActiveDesignSystemOptionsValues).Value ?? String.Empty;
        }

        private void WriteValue(object value)
        {
            this.Write(ToStringHelper.ToStringWithCulture(value));
        }

        public virtual string TransformText()
        {
            Write("<!DOCTYPE html>\r\n<html");
            WriteValue(this.Page.HtmlHeadClass);
            Write(">\r\n<head>\r\n\t");
            WriteValue(this.Page.PageHeadHtml);
            Write(@"
    <script type=""text/javascript"">
		const FORM_NAME = ""changeFontForm"";
		const FAMILY_SUFFIX = ""Family"";
		const SIZE_SUFFIX = ""Size"";
		const STYLE_SUFFIX = ""Style"";
		const WEIGHT_SUFFIX = ""Weight"";
		const TT_SUFFIX = ""TextTransform"";
		
		function ");
            WriteValue(Events.ColorChanged);
            Write(@"(colorId, htmlValue) {
			var field = document.getElementById(colorId);
			field.value = htmlValue;
			var sampleElem = document.getElementById(colorId+""Dot"");
			sampleElem.style.backgroundColor = htmlValue;
			sampleElem.title = htmlValue;
			var defaultValue = document.getElementById(colorId+""Default"");
			var resetElem = document.getElementById(colorId+""Reset"");
			if (defaultValue.value.toLowerCase() === field.value.toLowerCase())
				resetElem.style.visibility = ""hidden"";
			else
				resetElem.style.visibility = ""visible"";
		}

		function ");
            WriteValue(SizeItemsChangedEventName);
            Write(@"(elementsString){
			var elements=JSON.parse(elementsString);
			for (element of elements) {
				var item = document.getElementById(element.");
            WriteValue(IdentifierPty);
            Write(");\r\n\t\t\t    if (element.");
            WriteValue(PropertyPty);
            Write(" != null) {\r\n\t\t\t\t\tcsharp.javascriptErrorMessage('Standard property '+element.");
            WriteValue(PropertyPty);
            Write(");\r\n\t\t\t\t\tsetPropertyValue(item, element.");
            WriteValue(PropertyPty);
            Write(");\r\n\t\t\t\t} else if (element.");
            WriteValue(FontPty);
            Write(" != null) {\r\n\t\t\t\t\tdocument.getElementById(element.");
            WriteValue(IdentifierPty);
            Write(" + FAMILY_SUFFIX).value = element.");
            WriteValue(FontPty);
            Write(".");
            WriteValue(FamilyPty);
            Write(".");
            WriteValue(ValuePty);
            Write(";\r\n\t\t\t\t\tdocument.getElementById(element.");
            WriteValue(IdentifierPty);
            Write(" + STYLE_SUFFIX).value = element.");
            WriteValue(FontPty);
            Write(".");
            WriteValue(StylePty);
            Write(".");
            WriteValue(ValuePty);
            Write(";\r\n\t\t\t\t\tdocument.getElementById(element.");
            WriteValue(IdentifierPty);
            Write(" + WEIGHT_SUFFIX).value = element.");
            WriteValue(FontPty);
            Write(".");
            WriteValue(WeightPty);
            Write(".");
            WriteValue(ValuePty);
            Write(";\r\n\t\t\t\t\tdocument.getElementById(element.");
            WriteValue(IdentifierPty);
            Write(" + TT_SUFFIX).value = element.");
            WriteValue(FontPty);
            Write(".");
            WriteValue(TextTransformPty);
            Write(".");
            WriteValue(ValuePty);
            Write(";\r\n\t\t\t\t\tcsharp.javascriptErrorMessage('Font property '+element.");
            WriteValue(FontPty);
            Write(".");
            WriteValue(SizePty);
            Write(");\r\n\t\t\t\t\tsetPropertyValue(item, element.");
            WriteValue(FontPty);
            Write(".");
            WriteValue(SizePty);
            Write(@");
				}
			}
		}
		function setPropertyValue(item, property) {
			if (property.type == '");
            WriteValue(SizePty);
            Write("') {\r\n\t\t\t\titem.value = property.");
            WriteValue(ValuePty);
            Write(";\r\n\t\t\t}\r\n\t\t\telse if (property.type == '");
            WriteValue(PropertyTypes.Combo);
            Write("') {\r\n\t\t\t\titem.value = property.");
            WriteValue(ValuePty);
            Write(";\r\n\t\t\t}\r\n\t\t\telse if (property.type == '");
            WriteValue(FontPty);
            Write("') {\r\n\t\t\t\titem.value = property.");
            WriteValue(ValuePty);
            Write(";\r\n\t\t\t}\r\n\t\t\telse if (property.type == '");
            WriteValue(PropertyTypes.Color);
            Write("') {\r\n\t\t\t\titem.value = property.");
            WriteValue(ValuePty);
            Write(";\r\n\t\t\t}\r\n\t\t\telse {\r\n\t\t\t\titem.value = property.");
            WriteValue(ValuePty);
            Write(@";
			}
		}
		function openChangeFontDialog( id) {
			var wnd = document.getElementById(FORM_NAME);
			var okBtn = document.getElementById(FORM_NAME+""OkBtn"");

			var size = document.getElementById( id);
			var family = document.getElementById( id + FAMILY_SUFFIX);
			var style = document.getElementById( id + STYLE_SUFFIX);
			var weight = document.getElementById( id + WEIGHT_SUFFIX);
			var textTransform = document.getElementById( id + TT_SUFFIX);

			var cffSize = document.getElementById( FORM_NAME + SIZE_SUFFIX);
			var cffFamily = document.getElementById( FORM_NAME + FAMILY_SUFFIX);
			var cffStyle = document.getElementById( FORM_NAME + STYLE_SUFFIX);
			var cffWeight = document.getElementById( FORM_NAME + WEIGHT_SUFFIX);
			var cffTextTransform = document.getElementById( FORM_NAME + TT_SUFFIX);

			okBtn.onclick = function()
				{
					size.value = cffSize.value;
					family.value = cffFamily.value;
					style.value = cffStyle.value;
					weight.value = cffWeight.value;
					textTransform.value = cffTextTransform.value;
					wnd.visible = false;
					");
            WriteValue(this.Page.JavascriptMethodsClass.JsNamespace);
            Write(@".fontPropertiesChanged(id, family.value, size.value, style.value, weight.value, textTransform.value);
				}

			cffSize.value = size.value;
			cffFamily.value = family.value;
			cffStyle.value = style.value;
			cffWeight.value = weight.value;
			cffTextTransform.value = textTransform.value;
			wnd.visible = true;
		}
		function openSelectCustomColorDialog(colorId) {
			var wnd = document.getElementById('customColorDialog');
			wnd.visible = true;
			var okBtn = document.getElementById('customColorDialog'+""OkBtn"");

			var color = document.getElementById( colorId);
			var ccPicker = document.getElementById('customColorPicker');

			ccPicker.onChange = function()
				{
					document.getElementById(colorId).style.backgroundColor = ccPicker.value;
				}
			okBtn.onclick = function()
				{
					");
            WriteValue(Events.ColorChanged);
            Write(@"(colorId, ccPicker.value);
					wnd.visible = false;
					");
            WriteValue(this.Page.JavascriptMethodsClass.JsNamespace);
            Write(@".colorItemChanged(color.id, color.value);
				}
			// Este delay es para que el editor tome realmente el color
			setTimeout(function(){
				ccPicker.value = color.value;
            },50)
		}
    </script>
    <style>
        .column1 {
            width: 250px;
			border-right: 1px solid lightgray;
			overflow-y: auto;
			padding: 15px;
			box-shadow: 6px 0px 25px 7px rgb(0 0 0 / 30%);
			z-index: 1;
        }
        .column2 {
			width: calc(100% - 250px);
			padding: 30px 60px;
			background: #606060;
        }
		.itemsGroup {
			margin-left: 0.5vw;
			margin-right: 0.5vw;
		}
        iframe#preview {
            width: 100%;
			height:100%;
            border: none;
        }
		.fontContainer {
			display: flex;
			padding: 0px;
			align-items: flex-end;
		}
		.step-title {display: block;font-family: Arial;font-size: 20px;margin-top: 15px;margin-bottom: 15px;color: #273941;}
    </style>
</head>
<body>
	<div class=""column1"">
		<span class=""step-title"">");
            WriteValue(this.Page.Description);
            Write("</span>\r\n");
            foreach (var itemsGroup in this.Page.ItemsGroups)
            {
                Write("\t\t<div class=\"itemsGroup\">\r\n\t\t\t<!-- The following tag should be a gxg-title but the tag got buggy in GeneXus 18 U8 -->\r\n\t\t\t<h1>");
                WriteValue(itemsGroup.Title);
                Write("</h1>\r\n");
                foreach (var item in itemsGroup.SizableItems)
                {
                    if (item.CfgProperty is SizeCfgProperty)
                    {
                        Write("\t\t\t<gxg-text>");
                        WriteValue(item.Title);
                        Write(" </gxg-text>\r\n\t\t\t<gxg-columns space=\"xs\" align-y=\"bottom\" padding=\"none\">\r\n\t\t\t\t<gxg-column width=\"fluid\">\r\n\t\t\t\t\t<gxg-form-text id=\"");
                        WriteValue(item.Identifier);
                        Write("\" value=\"");
                        WriteValue(GetSizePtyValue(item.Identifier));
                        Write("\" onchange=\"");
                        WriteValue(this.Page.JavascriptMethodsClass.JsNamespace);
                        Write(".sizePtyChanged('");
                        WriteValue(item.Identifier);
                        Write("', this.value);\"></gxg-form-text>\r\n\t\t\t\t</gxg-column>\r\n\t\t\t</gxg-columns>\r\n");
                    }
                    else if (item.CfgProperty is ComboCfgProperty combo)
                    {
                        string currentValue = GetComboPtyValue(item.Identifier);
                        Write("\t\t\t<gxg-select id=\"");
                        WriteValue(item.Identifier);
                        Write("\" label=\"");
                        WriteValue(item.Title);
                        Write("\" onchange=\"");
                        WriteValue(this.Page.JavascriptMethodsClass.JsNamespace);
                        Write(".comboPtyChanged('");
                        WriteValue(item.Identifier);
                        Write("', this.value);\"\" >\r\n");
                        foreach (var value in combo.Values)
                        {
                            Write("\t\t\t\t<gxg-option value=\"");
                            WriteValue(value.Value);
                            Write("\" ");
                            WriteValue(JavascriptHelpers.SelectedItem(value.Value, currentValue));
                            Write(">");
                            WriteValue(value.Description);
                            Write("</gxg-option>\r\n");
                        }
                        Write("\t\t\t</gxg-select>\r\n");
                    }
                    else if (item.CfgProperty is FontCfgProperty)
                    {
                        Write("\t\t\t<gxg-text>");
                        WriteValue(item.Title);
                        Write(" </gxg-text>\r\n\t\t\t<gxg-columns space=\"xs\" align-y=\"bottom\" padding=\"none\">\r\n\t\t\t\t<gxg-column width=\"fluid\">\r\n\t\t\t\t\t<gxg-form-text id=\"");
                        WriteValue(item.Identifier);
                        Write("\" value=\"");
                        WriteValue(GetFontSizePtyValue(item.Identifier));
                        Write("\" onchange=\"");
                        WriteValue(this.Page.JavascriptMethodsClass.JsNamespace);
                        Write(".fontSizePtyChanged('");
                        WriteValue(item.Identifier);
                        Write("', this.value);\"></gxg-form-text>\r\n\t\t\t\t</gxg-column>\r\n\t\t\t\t<gxg-column width=\"content\">\r\n\t\t\t\t\t<gxg-button type=\"outlined\" onClick=\"openChangeFontDialog( '");
                        WriteValue(item.Identifier);
                        Write("');\">Select</gxg-button>\r\n\t\t\t\t</gxg-column>\r\n\t\t\t\t<input type=\"hidden\" id=\"");
                        WriteValue(item.Identifier);
                        Write("Family\" value=\"");
                        WriteValue(GetFontFamilyPtyValue(item.Identifier));
                        Write("\" />\r\n\t\t\t\t<input type=\"hidden\" id=\"");
                        WriteValue(item.Identifier);
                        Write("Style\" value=\"");
                        WriteValue(GetFontStylePtyValue(item.Identifier));
                        Write("\" />\r\n\t\t\t\t<input type=\"hidden\" id=\"");
                        WriteValue(item.Identifier);
                        Write("Weight\" value=\"");
                        WriteValue(GetFontWeightPtyValue(item.Identifier));
                        Write("\" />\r\n\t\t\t\t<input type=\"hidden\" id=\"");
                        WriteValue(item.Identifier);
                        Write("TextTransform\" value=\"");
                        WriteValue(GetFontTextTransformPtyValue(item.Identifier));
                        Write("\" />\r\n\t\t\t</gxg-columns>\r\n");
                    }
                    else if (item.CfgProperty is ColorCfgProperty color)
                    {
                        Write("\t\t\t<input type=\"hidden\" id=\"");
                        WriteValue(item.Identifier);
                        Write("\" value=\"");
                        WriteValue(color.GetHtmlColor(this.Page.Result.ActiveDesignSystemOptionsValues));
                        Write("\"/>\r\n\t\t\t<input type=\"hidden\" id=\"");
                        WriteValue(item.Identifier);
                        Write("Default\" value=\"");
                        WriteValue(color.GetOptionValue(this.Page.Result.ActiveDesignSystemOptionsValues).DefaultValue ?? String.Empty);
                        Write("\"/>\r\n\t\t\t<gxg-columns space=\"xs\" align-y=\"center\" padding=\"none\">\r\n\t\t\t\t<gxg-column width=\"fluid\">\r\n\t\t\t\t\t<gxg-text>");
                        WriteValue(item.Title);
                        Write("</gxg-text>\r\n\t\t\t\t</gxg-column>\r\n\t\t\t\t<gxg-column width=\"content\">\r\n\t\t\t\t\t<gxg-icon type=\"menus/undo\" size=\"regular\" color=\"auto\" id=\"");
                        WriteValue(item.Identifier);
                        Write("Reset\" onclick=\"");
                        WriteValue(this.Page.JavascriptMethodsClass.JsNamespace);
                        Write(".resetColorItem('");
                        WriteValue(item.Identifier);
                        Write("');\" style=\"visibility: ");
                        WriteValue(color.GetOptionValue(this.Page.Result.ActiveDesignSystemOptionsValues).IsDefault ? "hidden" : "visible");
                        Write("; cursor:pointer;\"></gxg-icon>\r\n\t\t\t\t</gxg-column>\r\n\t\t\t\t<gxg-column width=\"content\">\r\n\t\t\t\t\t<div id=\"");
                        WriteValue(item.Identifier);
                        Write("Dot\" onclick=\"openSelectCustomColorDialog('");
                        WriteValue(item.Identifier);
                        Write("');\" style=\"background-color:");
                        WriteValue(color.GetHtmlColor(this.Page.Result.ActiveDesignSystemOptionsValues));
                        Write("; display: block; height: 18px; width: 36px; border: 1px solid; border-radius: 10%; cursor:pointer;\" title=\"");
                        WriteValue(color.GetHtmlColor(this.Page.Result.ActiveDesignSystemOptionsValues));
                        Write("\"></div>\r\n\t\t\t\t</gxg-column>\r\n\t\t\t</gxg-columns>\r\n");
                    }
                    else
                    {
                        SELDAZOOutput.Warning($"Item {item} has an unknown property type '{item.CfgProperty.Type}'.");
                    }
                    Write("\t\t\t<div style=\"height: 5px;\"></div>\r\n");
                }
                Write("\t\t</div>\r\n\t\t<gxg-separator margin=\"s\"></gxg-separator>\r\n");
            }
            Write("\t</div>\r\n\t<div class=\"column2\">\r\n\t\t<iframe name=\"preview\" id=\"preview\" src=\"");
            WriteValue(LanviRa.Utils.UI.Controls.WebPage.StaticPages.Processing);
            Write(@"""></iframe>
	</div>

	<gxg-modal id=""changeFontForm"" visible=""false"" modal-title=""Change item font"" silent=""true"">
		<gxg-select id=""changeFontFormFamily"" label=""Family"" >
			<gxg-option value=""""></gxg-option>
");
            foreach (var item in this.Page.Result.AvailableFonts)
            {
                Write("\t\t\t<gxg-option value=\"");
                WriteValue(item);
                Write("\">");
                WriteValue(item);
                Write("</gxg-option>\r\n");
            }
            Write(@"		</gxg-select>
		<gxg-spacer-one space=""s""></gxg-spacer-one>
		<gxg-text>Size</gxg-text>
		<gxg-columns space=""xs"" align-y=""bottom"" padding=""none"">
			<gxg-column width=""fluid"">
				<gxg-form-text id=""changeFontFormSize""></gxg-form-text>
			</gxg-column>			
		</gxg-columns>
		<gxg-spacer-one space=""s""></gxg-spacer-one>

		<gxg-select id=""changeFontFormStyle"" label=""Style"">
			<gxg-option value=""""> </gxg-option>
");
            foreach (var item in FontStyleCfgProperty.Values)
            {
                Write("\t\t\t<gxg-option value=\"");
                WriteValue(item);
                Write("\">");
                WriteValue(item);
                Write("</gxg-option>\r\n");
            }
            Write(@"		</gxg-select>
		<gxg-spacer-one space=""s""></gxg-spacer-one>

		<gxg-select id=""changeFontFormWeight"" label=""Weight"">
			<gxg-option value=""""></gxg-option>
");
            foreach (var item in FontWeightCfgProperty.Values)
            {
                Write("\t\t\t<gxg-option value=\"");
                WriteValue(item);
                Write("\">");
                WriteValue(item);
                Write("</gxg-option>\r\n");
            }
            Write(@"		</gxg-select>
		<gxg-spacer-one space=""s""></gxg-spacer-one>

		<gxg-select id=""changeFontFormTextTransform"" label=""Text transform"">
			<gxg-option value=""""></gxg-option>
");
            foreach (var item in TextTransformCfgProperty.Values)
            {
                Write("\t\t\t<gxg-option value=\"");
                WriteValue(item);
                Write("\">");
                WriteValue(item);
                Write("</gxg-option>\r\n");
            }
            Write(@"		</gxg-select>
		<gxg-spacer-one space=""s""></gxg-spacer-one>

		<gxg-columns style=""float:right;"" space=""xs"" padding=""none"">
			<gxg-column width=""content"">
				<gxg-button type=""secondary-text-only"" onclick=""document.getElementById('changeFontForm').visible=false;"" >Cancel</gxg-button>
			</gxg-column>
			<gxg-column width=""content"">
				<gxg-button id=""changeFontFormOkBtn"" type=""primary-text-only"">Ok</gxg-button>
			</gxg-column>
		</gxg-columns>

	</gxg-modal>

	<gxg-modal id=""customColorDialog"" visible=""false"" modal-title=""Select custom color"" width=""auto"" silent=""true"">
		<gxg-color-picker id=""customColorPicker"" value=""#000000""></gxg-color-picker>
		<gxg-spacer-one space=""s"" class=""s hydrated""></gxg-spacer-one>

		<gxg-columns style=""float:right;"" space=""xs"" padding=""none"">
			<gxg-column width=""content"">
				<gxg-button type=""secondary-text-only"" onclick=""document.getElementById('customColorDialog').visible=false;"" >Cancel</gxg-button>
			</gxg-column>
			<gxg-column width=""content"">
				<gxg-button id=""customColorDialogOkBtn"" type=""primary-text-only"">Ok</gxg-button>
			</gxg-column>
		</gxg-columns>
	</gxg-modal>
</body>
</html>");
            return this.GenerationEnvironment.ToString();
        }
    }
}
