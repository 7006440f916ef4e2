/*
 * Writes the client script bodies of a page's Start and Refresh handlers. Each body opens with
 * GenerateMethodHeader, which emits page-wide functions: modal-end hooks, grid visibility toggles
 * for a model named Webpanel, an autoSkip override and optional paging-check handlers. Each body
 * closes with GenerateMethodFooter. Refresh writes either a call to the model's refresh object or
 * the grid reloads and a client event for E_NOTIFY events. The fields gridsToLoadhasAllGXLoad and
 * gridsToLoadIsEmpty are shared by these steps and reset at the end of Refresh and of Start, so
 * the grid steps must run before the reset.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	partial class WebFormNode
	{
		#region Methods generation

		/// <summary>
		/// With a refresh object, only its call is written, and the grid flags and E_NOTIFY events
		/// are left as they were. Otherwise the generated grid reload runs.
		/// </summary>
		public void Refresh()
		{
			this.GenerateMethodHeader();
			if (this.HasRefreshObject())
			{
				this.OutWriteLine(LanviRa.Resources.Messages.PELRETECGenerateCallRefreshObject);
			}
			else
			{
				// The emitted script collects control code into ajaxJsCode and runs it through
				// webWidget.ExecuteJsMethod only when that code is not empty.
				this.OutWriteLine("DynamicAjax.AddControlsJs(ajaxJsCode,true)");
				this.OutWriteLine("if (ajaxJsCode.length>0)");
				this.OutWriteLine("{");
				this.IndentedWriteLine("webWidget.ExecuteJsMethod(ajaxJsCode);");
				this.OutWriteLine("}");
				// The grid reload must come before GenerateGxEvent. Both methods read the shared
				// grid-load flags, which are reset once both have run.
				this.GenerateGridsDataChanges();
				this.GenerateGxEvent();

				// E_NOTIFY events are removed once their grids and client event have been written
				// out, so later passes do not write them again.
				if (this.HasModifiedDataidNotify)
					this.Model.Events.RemoveAll(item => item.Name == "E_NOTIFY");

				// Put back to their initial values so the next handler starts with no grids
				// marked. Start does the same reset through GenerateGridsToLoadArray.
				gridsToLoadhasAllGXLoad = false;
				gridsToLoadIsEmpty = true;
			}
			this.GenerateMethodFooter();
		}

		/// <summary>
		/// Emits a run-time call that fills gridsToLoad and gridsWithOriginalVars. It then walks
		/// the generator-side gridsWithOriginalVars collection and writes a reload call for each
		/// grid whose data-load method exists on the model root. The method name is the class name,
		/// then Sufix_Grid, then the identifier that WebPanelWebGridParser builds from the KB
		/// object named by the entry's DBName.
		/// </summary>
		private void GenerateGridsDataChanges()
		{
			this.OutWriteLine("DynamicAjax.getGridsOriginalDataToRefreshGrid(false, false, gridsToLoad, gridsWithOriginalVars);");

			// The class name comes from stripping MethodInClassChar and then EventSingleChar from
			// the end of the model name, in that order.
			string classNameMethod = Artech.Common.Helpers.StringUtil.RemoveSuffix(this.Model.Name, Constants.MethodInClassChar);
			string className = Artech.Common.Helpers.StringUtil.RemoveSuffix(classNameMethod, Constants.EventSingleChar);

			var erList = gridsWithOriginalVars.Select(eref => eref);
			// An empty collection writes nothing after the DynamicAjax call.
			if (erList != null && erList.Count() > 0)
			{
				foreach (var er in erList)
				{
					Artech.Architecture.Common.Objects.KBObject gridNameKboject = Artech.Architecture.Common.Objects.KBObject.Get(this.Model.KB,er.DBName);
					WebPanelWebGridParser webpanelGridParser = new Jalnora.SELDAZO.Common.CommonGenerationHelpers.WebPanelWebGridParser(gridNameKboject);
					string gridNameIdentifier = webpanelGridParser.GenerateGridIdentifier();

					string gridName = string.Concat(className, Constants.Sufix_Grid, gridNameIdentifier);

					var dataLoadEvent = this.Model.GetRoot().Methods.Get(gridName);

					// A grid with no matching root method is skipped without output.
					if (dataLoadEvent != null)
					{
						// On an Ajax request, every grid with a data-load method is reloaded.
						// Otherwise a grid is reloaded only when the page has modified-data
						// notifications or its lower-cased name is in gridToRefreshList, and in
						// that case the emitted script also restores gxStateRefresh from
						// gxStateList under the right-trimmed grid name.
						if (this.IsAjaxRequest)
						{
							this.OutWriteLine(Jalnora.SELDAZO.Common.Helpers.PELRETECGridHelper.GetGridCall(dataLoadEvent as Method));
						}
						else
						   if (this.HasModifiedDataidNotify || gridToRefreshList.Contains(er.Name.ToLower()))
						{
							this.OutWriteLine(Jalnora.SELDAZO.Common.Helpers.PELRETECGridHelper.GetGridCall(dataLoadEvent as Method));
							this.OutWriteLine("GridStateFilterValue.gxStateRefresh= GridStateFilterValue.gxStateList[SELDAZOUtil.RTRIM(" + Jalnora.SELDAZO.Common.CodeParseHelper.ParseHelpers.FormatLikeGx(gridName) + ")];");
						}

					}
				}
			}

		}
		/// <summary>
		/// Writes output only when the page has modified-data notifications and
		/// gridsToLoadhasAllGXLoad is true, which is why Refresh calls it before resetting that
		/// flag. The emitted script raises a Grid LoadComplete client event for this page name,
		/// then declares K2BT_OnClientEvent with one page call per E_NOTIFY event. Because
		/// JavaScript hoists function declarations, the call written first reaches the function
		/// declared after it in the same scope.
		/// </summary>
		private void GenerateGxEvent()
		{
			if (this.HasModifiedDataidNotify == true && gridsToLoadhasAllGXLoad == true)
			{
				var eventModel = this.Model.Events.Where(i => i.Name == "E_NOTIFY").ToList();
				if (eventModel != null && eventModel.Count > 0)
				{
					this.OutWriteLine("K2BT_OnClientEvent({Page:['" + this.Name + "'],Control:{ClassId:'Grid',EventName:'LoadComplete',Widget:''}})");
					this.OutWriteLine("function K2BT_OnClientEvent(parms) {");

					string classMethodName = Artech.Common.Helpers.StringUtil.RemoveSuffix(this.Model.Name, Constants.MethodInClassChar);
					string classEventName = Artech.Common.Helpers.StringUtil.RemoveSuffix(classMethodName, Constants.EventSingleChar);

					foreach (var att in eventModel)
					{
						// Each call is built from the class event name, MethodInClassChar and the
						// Name of the event's Model. That is formatted by FormatLikeGx and then
						// wrapped by the CallClassWebPanel prefix and the
						// VariableDeclarationStandardEnd suffix.
						var eventName = string.Concat(classEventName, Constants.MethodInClassChar, att.Model.Name);
						eventName = ParseHelpers.FormatLikeGx(eventName);
						eventName = string.Concat(Constants.CallClassWebPanel, eventName, Constants.VariableDeclarationStandardEnd);
						this.OutWriteLine(eventName);
					}
					this.OutWriteLine("}");
				}
			}
		}

		/// <summary>
		/// True when WebPanelHelper finds a refresh object for the model. Refresh uses it to choose
		/// between the configured call and the generated grid reload.
		/// </summary>
		private bool HasRefreshObject()
		{
			Jalnora.SELDAZO.Common.Entities.PELRETEC.RefreshObject refreshObject = Jalnora.SELDAZO.Common.Entities.PELRETEC.WebPanelHelper.GetRefreshObject(this.Model);

			return (refreshObject != null);
		}

		/// <summary>
		/// Every page first gets the event-transfer init keyed on
		/// keywordForCaptureWebPanelWebGridRef and the Ajax message fetch. A slave page then gets
		/// the master-load call, the slave actions and a full Refresh body. Any other page gets the
		/// start-object call or the default start with a single Start event, then the send-history
		/// line.
		/// </summary>
		public void Start()
		{
			this.GenerateMethodHeader();
			this.OutWriteLine(string.Concat("K2BT_EventTransfer.InitEvents('",keywordForCaptureWebPanelWebGridRef,"')" ));
			this.OutWriteLine("DynamicAjax.GetAjaxMessages();");
			if (this.IsSlave)
			{
				this.OutWriteLine("this.OnMasterPageLoad()");
				this.OutWriteLine(LanviRa.Resources.Messages.GenerateActionsWhenIsSlave);
				// Refresh writes its own header here, so a slave page's start script holds the
				// header functions twice.
				this.Refresh();
			}
			else
			{
				if (this.HasStartObject())
				{
					this.OutWriteLine(LanviRa.Resources.Messages.PELRETECGenerateCallStartObject);
					// The link generator runs only for a page that has a start object and for
					// which CheckIfTablet returns true.
					if(Jalnora.SELDAZO.Common.Entities.WebPanelHelper.CheckIfTablet(this.Model))
					{
						PELRETECGeneratorLink.LaunchLinkGenerator(this);
					}

					// The offline block is the same in both branches. It is written only when
					// GeneratePWAScripts is set, and at run time it runs only if CheckOfflineMode
					// returns true.
					if (Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.GeneratePWAScripts)
					{
						this.OutWriteLine("if (CheckOfflineMode()){");
						this.OutWriteLine("		InitChangeObserver();");
						this.OutWriteLine(string.Concat(" LoadOfflineEvents('", keywordForCaptureWebPanelWebGridRef, "');"));
						this.OutWriteLine("}");
					}

				}
				else
				{
					this.OutWriteLine(LanviRa.Resources.Messages.PELRETECGenerateStart1 + this.Model.Name + LanviRa.Resources.Messages.PELRETECGenerateStart2);
					// Registers Start as the only entry in K2BT_EventsArray for the default start
					// path.
					this.OutWriteLine("K2BT_EventsArray = Array( Array('Start', 'E'));");
					this.OutWriteLine(LanviRa.Resources.Messages.PELRETECGenerateStart);

					if (Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.GeneratePWAScripts)
					{
						this.OutWriteLine("if (CheckOfflineMode()){");
						this.OutWriteLine("		InitChangeObserver();");
						this.OutWriteLine(string.Concat(" LoadOfflineEvents('", keywordForCaptureWebPanelWebGridRef, "');"));
						this.OutWriteLine("}");
					}
				}

				// Written for every non-slave page, after whichever start branch ran.
				this.OutWriteLine(LanviRa.Resources.Messages.GenerateSendHistoryData);
			}
			// The footer writes ajaxEnd(); because the string is not empty. The no-argument footer
			// writes nothing.
			this.GenerateMethodFooter("ajaxEnd();");
			this.GenerateGridsToLoadArray();
		}

		/// <summary>
		/// Writes no output. It only puts the two grid flags back to their initial values, the same
		/// reset that Refresh performs.
		/// </summary>
		private void GenerateGridsToLoadArray()
		{
			gridsToLoadhasAllGXLoad = false;
			gridsToLoadIsEmpty = true;
		}

		/// <summary>
		/// True when WebPanelHelper finds a start object for the model. It selects Start's
		/// start-object branch.
		/// </summary>
		private bool HasStartObject()
		{
			Jalnora.SELDAZO.Common.Entities.PELRETEC.StartObject startObject = Jalnora.SELDAZO.Common.Entities.PELRETEC.WebPanelHelper.GetStartObject(this.Model);

			return (startObject != null);
		}

		/// <summary>
		/// Emits the page functions that open every handler body. HasModalEnded pushes TrnContext
		/// back into its control and removes the dim class from MAINDIV. ModalEnded switches on n,
		/// with cases written by WritePageLoaderOnModalEnded and by the data-load loops.
		/// </summary>
		private void GenerateMethodHeader()
		{
			this.OutWriteLine("this.onmessage_WEBGRID_ONPAGECHANGED=e=>{};");

			this.OutWriteLine("this.HasModalEnded = function(){");
					IndentedWriteLine("gx.fn.setControlValue('TrnContext',TrnContext.ToJavaScriptSource());");
					IndentedWriteLine("$('#MAINDIV').removeClass('dim');");
			OutWriteLine("}.bind(this);");


			this.OutWriteLine("this.ModalEnded = function(n) {");
				IndentedWriteLine("switch(n){");

						WritePageLoaderOnModalEnded();

						// Each loop is written only when its grid list has a data-load event. When
						// both lists qualify, both sets of cases go into the same switch.
						if (this.HasWebgridDataLoadEvent(gridsWithEDataLoad.valuesToSearch))
						{
							WriteWebgridDataLoadLoopForModalEnded(gridsWithEDataLoad.valuesToSearch);
						}
						if (this.HasWebgridDataLoadEvent(gridsInsideModalList.valuesToSearch))
						{
							WriteWebgridDataLoadLoopForModalEnded(gridsInsideModalList.valuesToSearch);
						}

			this.IndentedWriteLine("}");
			this.OutWriteLine("}.bind(this);");
			this.ChangeHeaderTrnModeEnded();

			// The comparison is exact and case-sensitive, so only a model named Webpanel gets the
			// foldable-grid functions.
			if (this.Model.GetName() == "Webpanel")
			{
				this.IndentedWriteLine("this.webpanelgridfoldable = {};");
				this.IndentedWriteLine("this.IsWebpanelGridVisible = function (p0,p1,p2,p3){");
					// Worked case: when keywordForCaptureWebPanelWebGridRef is UC_GridSection, the
					// emitted test compares UC_GridSection with itself, is true, and skips
					// GetGridVisibility. Any other keyword calls it.
					this.IndentedWriteLine(string.Concat("if ('",keywordForCaptureWebPanelWebGridRef, "'==='UC_GridSection')" ));
					this.IndentedWriteLine("{");
						this.IndentedWriteLine("//After the master is loaded");
					this.IndentedWriteLine("}");
					this.IndentedWriteLine("else");
					this.IndentedWriteLine("{");
						this.IndentedWriteLine("this.GetGridVisibility(p0,p1,p2,p3)");
					this.IndentedWriteLine("}");
					this.IndentedWriteLine("K2BT_EventTransfer.OnMasterPageLoad=this.OnMasterPageLoad");
					this.OutWriteLine("K2BT_EventTransfer.InitEvents(\"UC_GridSection\")");
				this.IndentedWriteLine("}");
				// On a click of objGb the handler clears the grid table's style. A grid listed in
				// webGridList is toggled through ob_showHideTable, while any other grid points its
				// highlight data at webGridCode_data. Either way it runs highlight init and
				// rebuilds the pager. The pager is built from the data-PageSize attribute, while
				// the dropdown value is what gets stored in webGridLocalPageSize.
				this.IndentedWriteLine("this.GetGridVisibility = function(objGb,optValue,isGridVisible, webGridCode){" );
					this.IndentedWriteLine("gx.dom.addevt(document.getElementById(objGb), 'onclick', function() {");
						this.IndentedWriteLine("var isVisible;");
						this.IndentedWriteLine("var newtable=document.getElementById(webGridCode);");
						this.IndentedWriteLine("var webgriddata={datacontainer:'',pglist:webGridCode};");
						this.IndentedWriteLine("if (newtable!==null){ newtable.style='';}");
						this.IndentedWriteLine("if (webGridCode in SELDAZO_Globals.webgridsMetadata.webGridList){");
							this.IndentedWriteLine("var obsWebGrid = document.getElementById('ob_'+webGridCode);");
							this.IndentedWriteLine("ob_showHideTable(obsWebGrid,null);");
						this.IndentedWriteLine("}else{");
							this.IndentedWriteLine("webgriddata.datacontainer=webGridCode+'_data';");
							this.IndentedWriteLine("K2BT_EventTransfer.onGridsHighlightInit='';");
						this.IndentedWriteLine("}");

						this.IndentedWriteLine("onGridsHighlightInit(webgriddata);");
						this.IndentedWriteLine("if (document.getElementById(webGridCode+'_pagination')){");
							this.IndentedWriteLine("var recordlength = SELDAZO_Globals.webgridsMetadata.webGridRecordLength[webGridCode];");
							this.IndentedWriteLine("var  bottomGrid = document.getElementById(webGridCode+'_pagination').getAttribute('data-showBottomGrid');");
							this.IndentedWriteLine("var  localPageSize = document.getElementById(webGridCode+'_pagination').getAttribute('data-PageSize');");
							this.IndentedWriteLine("var  pagesize = document.getElementById(webGridCode+'_pagination').getAttribute('data-PageSize');");
							this.IndentedWriteLine("var gridpager = getLocalPager(recordlength, bottomGrid, pagesize);");
							this.IndentedWriteLine("localPageSize = $('#ddlPagerSize' + webGridCode).val();");
							this.IndentedWriteLine("SELDAZO_Globals.webgridsMetadata.webGridLocalPageSize[webGridCode] = localPageSize;");
							this.IndentedWriteLine("document.getElementById(webGridCode+'_pagination').innerHTML = gridpager.value;");
						this.IndentedWriteLine("}");
					this.IndentedWriteLine("});");
				this.IndentedWriteLine("}");

				// At run time this fires only when a FOLDABLE_WEBPANELGRID element exists, and it
				// wires DIV_WBTABLEHIDE to the UC_GridSection grid.
				this.IndentedWriteLine("if (document.getElementById('FOLDABLE_WEBPANELGRID')){ var el = document.getElementById('FOLDABLE_WEBPANELGRID');");
				this.IndentedWriteLine("  this.IsWebpanelGridVisible('DIV_WBTABLEHIDE','CHANGED','COVERUC_GRIDSECTION','UC_GridSection')");
				this.IndentedWriteLine("}");

				this.IndentedWriteLine("this.OnMasterPageLoad = function(){");
				this.IndentedWriteLine("}");
			}

			// The replacement returns true only for elements that are neither readOnly nor
			// disabled.
			this.OutWriteLine("gx.evt.autoSkip = function(element){");
				this.IndentedWriteLine("return !element.readOnly && !element.disabled");
			this.OutWriteLine("};");
				// The browser-handler prefix comes from
				// GenerateParametersForBrowserHandlersInUIUserCheck(false). The true variant is
				// used only inside the string given to assignEvHnd. The message handler sends
				// ExecutionStatus 0 and passes the response to processResponse.
				if (Jalnora.SELDAZO.Common.Entities.WebPanelHelper.HasUserCheckInPagingEvent(this.Model))
				{
					this.IndentedWriteLine("gx_webpanelclientevent=gx.event.assignEvHnd("+Jalnora.SELDAZO.Common.Entities.WebPanelHelper.GenerateParametersForBrowserHandlersInUIUserCheck(false) +",'WEBGRID_ONPAGECHANGED', 'gx_webpanelclientevent="+Jalnora.SELDAZO.Common.Entities.WebPanelHelper.GenerateParametersForBrowserHandlersInUIUserCheck(true) + "');");	
					this.IndentedWriteLine(Jalnora.SELDAZO.Common.Entities.WebPanelHelper.GenerateParametersForBrowserHandlersInUIUserCheck(false) +
						".CallOnMessageHandler('WEBGRID_ONPAGECHANGED', 'type_SdtActionResult', {ExecutionStatus:'0'}, function(o,res){"
						+ Jalnora.SELDAZO.Common.Entities.WebPanelHelper.GenerateParametersForBrowserHandlersInUIUserCheck(false)+".MessageManager.processResponse(res);})");
				}

				// When the model has a user check after paging, the reply is read into
				// BsUIUserCheckPagingActionResult and shown in a balloon.
				if (Jalnora.SELDAZO.Common.Entities.WebPanelHelper.HasUserCheckOutPagingEvent(this.Model))
				{
					this.IndentedWriteLine(Jalnora.SELDAZO.Common.Entities.WebPanelHelper.GenerateParametersForBrowserHandlersInUIUserCheck(false) + ".OnMessageRead('WEBGRID_ONPAGECHANGED', 'type_SdtActionResult', function(o,msg){");
					this.IndentedWriteLine(Jalnora.SELDAZO.Common.Entities.WebPanelHelper.GenerateParametersForBrowserHandlersInUIUserCheck(false)+".MessageManager.Read_Run_Outparm_response("+Jalnora.SELDAZO.Common.Entities.WebPanelHelper.GenerateParametersForBrowserHandlersInUIUserCheck(false)+ ".MessageManager.frames[0],'type_SdtActionResult', msg, 'BsUIUserCheckPagingActionResult', false, ['BsUIUserCheckPagingActionResult']);");
						IndentedWriteLine("var UIUserCheckPagingActionResult = gx.util.balloon.getNew('UIUserCheckPagingActionResult');");
						IndentedWriteLine("var el = gx.fn.getControlValue('UIUSERCHECKPAGINGACTIONRESULT');");
						// An empty value does not match the pattern, which needs at least one
						// whitespace character, so it also enters this branch. Only a value made
						// purely of whitespace skips the balloon update, and the balloon is shown
						// with nc in every case.
						IndentedWriteLine("if( ! el.match( /^\\s+$/ )){");
						IndentedWriteLine("			var elements = document.getElementsByClassName('MessageBalloonPanel');");
						IndentedWriteLine("			balloon = elements[0].getAttribute('data-balloon');");
						IndentedWriteLine("		if (balloon != null && document.querySelector('[data-balloon='+'\"'+balloon+'\"'+']')){");
						IndentedWriteLine("			document.querySelector('[data-balloon='+'\"'+balloon+'\"'+']').setAttribute('data-balloon-length','medium');");
						IndentedWriteLine("			document.querySelector('[data-balloon='+'\"'+balloon+'\"'+']').setAttribute('data-balloon-visible','');");
						IndentedWriteLine("		}");
						IndentedWriteLine("	 UIUserCheckPagingActionResult.html(gx.fn.getControlValue('UIUSERCHECKPAGINGACTIONRESULT'));");
						IndentedWriteLine("}");
						IndentedWriteLine("UIUserCheckPagingActionResult.show('nc');");
					this.IndentedWriteLine("},'EWEBGRID_ONPAGECHANGED_t.EWEBGRID_ONPAGECHANGED_')");
				}

			this.GenerateMethodFooter();
		
			// Written after the footer, so it is the last line the header writes. It stores the
			// prefix's message manager in MainMessagesCollection.
			this.OutWriteLine("this.MainMessagesCollection = "+ Jalnora.SELDAZO.Common.Entities.WebPanelHelper.GenerateParametersForBrowserHandlersInUIUserCheck(false) + ".MessageManager");
		}


		private void GenerateMethodFooter()
		{
			this.GenerateMethodFooter(String.Empty);
		}

		/// <summary>
		/// Writes additionalLines only when it is neither null nor empty. No closing text is added
		/// otherwise.
		/// </summary>
		private void GenerateMethodFooter(string additionalLines)
		{
			if (!string.IsNullOrEmpty(additionalLines))
				this.OutWriteLine(additionalLines);
		}
		#endregion
	}
}
