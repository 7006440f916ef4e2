using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils.UI.Controls;
using Newtonsoft.Json;

namespace SELDAZO.Packages.Editors.UI.Editor
{
    // The page template of ConditionalThemeClassesWebPage. A table of condition / class rows; OK
    // sends the rows back as the JSON the property stores, Cancel closes the dialog.
    public class ConditionalThemeClassesHTMLContent
    {
        public WebPage Page { get; set; }

        public ConditionalThemeClasses Value { get; set; }

        public string[] AvailableClasses { get; set; }

        public string TransformText()
        {
            string ns = Page?.JavascriptMethodsClass?.JsNamespace ?? "editor";
            List<ConditionalThemeClass> rows = Value?.ConditionalClasses ?? new List<ConditionalThemeClass>();

            // Class names already used by rows but missing from the offered list go first, as in
            // ConditionalThemeClassesEditorControl, so each row's value can be shown.
            string[] available = AvailableClasses ?? new string[0];
            List<string> classes = rows.Select(r => r.ClassName).Where(c => c != null && !available.Contains(c)).Distinct().Concat(available).ToList();

            var sb = new StringBuilder();
            sb.Append("<!DOCTYPE html>\r\n<html>\r\n<head>\r\n");
            if (Page?.Browser != null)
                sb.Append(Page.PageHeadHtml);
            sb.Append("\r\n<style>\r\n table { width: 100%; border-collapse: collapse; }\r\n td input, td select { width: 100%; box-sizing: border-box; }\r\n .buttons { margin-top: 8px; text-align: right; }\r\n</style>\r\n");
            sb.Append("<script type=\"text/javascript\">\r\n");
            sb.Append("var rows = ").Append(Json(rows)).Append(";\r\n");
            sb.Append("var classes = ").Append(Json(classes)).Append(";\r\n");
            sb.Append(@"function render() {
  var body = document.getElementById('rows');
  body.innerHTML = '';
  rows.forEach(function (row, i) {
    var tr = document.createElement('tr');
    var cond = document.createElement('input');
    cond.value = row.condition || '';
    cond.oninput = function () { rows[i].condition = cond.value; };
    var sel = document.createElement('select');
    classes.forEach(function (c) { var o = document.createElement('option'); o.value = c; o.textContent = c; sel.appendChild(o); });
    sel.value = row.className || '';
    sel.onchange = function () { rows[i].className = sel.value; };
    var del = document.createElement('button');
    del.textContent = 'Delete';
    del.onclick = function () { rows.splice(i, 1); render(); };
    [cond, sel, del].forEach(function (el) { var td = document.createElement('td'); td.appendChild(el); tr.appendChild(td); });
    body.appendChild(tr);
  });
}
function addRow() { rows.push({ condition: '', className: classes.length > 0 ? classes[0] : '' }); render(); }
function confirmRows() {
  if (rows.some(function (r) { return !r.condition; })) { alert('Conditions cannot be empty'); return; }
  ").Append(ns).Append(@".confirmDialog(JSON.stringify(rows));
}
function cancelRows() { ").Append(ns).Append(@".cancelDialog(); }
</script>
</head>
<body onload=""render()"">
<table>
<thead><tr><th>Condition</th><th>Class</th><th></th></tr></thead>
<tbody id=""rows""></tbody>
</table>
<div class=""buttons"">
<button onclick=""addRow()"">Add</button>
<button onclick=""confirmRows()"">OK</button>
<button onclick=""cancelRows()"">Cancel</button>
</div>
</body>
</html>");
            return sb.ToString();
        }

        static string Json(object value)
        {
            // "</" would end the script element early.
            return JsonConvert.SerializeObject(value).Replace("</", "<\\/");
        }
    }
}
