/*
 * Renders an ASP.NET web part as raw HTML, stylesheet and script tags, plus a client script that
 * builds an IndustrialGrid widget filled from a stored procedure. The procedure runs through a
 * service endpoint under a configured root url. Personalizable properties, edited in the web part
 * editor, keep the root url, the procedure name, a picker choice, a dropdown procedure with its
 * filter list, and a color scheme in private backing fields. RenderControl reads those fields and
 * writes them into JavaScript variables. If the url or procedure is missing, it emits only a red
 * message. Otherwise, once the DOM is ready, the script creates the grid and either loads it at
 * once or wires a DropDownPicker or CalendarPicker whose events reload it.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.ComponentModel;

namespace FilteredIndustrialGrid
{
    /// <summary>
    /// All configuration lives in the backing fields below, and RenderControl is the only code that
    /// reads them, so every setting takes effect the next time the part renders.
    /// </summary>
    public class FilteredIndustrialGrid : WebPart
    {

        #region Web Part Properties

        /// <summary>
        /// Stored procedure that feeds the grid; in calendar mode the same procedure is also handed
        /// to the CalendarPicker.
        /// </summary>
        private string _storeProcedure;
        /// <summary>
        /// Root url of the dashboard install; each script, stylesheet and service path is appended
        /// to it starting with a slash.
        /// </summary>
        private string _url;
        /// <summary>
        /// Procedure for the DropDownPicker, used only when the picker choice is DropDownPicker.
        /// </summary>
        private string _ddpSp;
        /// <summary>
        /// Comma-separated names that the client script splits into the wish list passed to the
        /// dropdown's getResults.
        /// </summary>
        private string _ddpFilter;
 
        /// <summary>
        /// None by default, so a freshly added part renders the grid with empty query parameters
        /// and no picker.
        /// </summary>
        protected pickerEnum _pickerChoice = pickerEnum.None;

        /// <summary>
        /// The member names are written verbatim into the script and matched as strings by its
        /// switch ("None", "DropDownPicker", "CalendarPicker"), so renaming a member silently drops
        /// that case.
        /// </summary>
        public enum pickerEnum
        {
            None,
            CalendarPicker,
            DropDownPicker
        }

        /// <summary>
        /// Required: if this or url is null or empty, RenderControl writes only the error message.
        /// </summary>
        [
        WebBrowsable(true),
        Personalizable(true),
        Category("Data Source"),
        WebDisplayName("Store Procedure name"),
        WebDescription("Type store procedure name here"),
        DefaultValue("")
        ]
        public string storeProcedure
        {
            get
            {
                return _storeProcedure;
            }

            set
            {
                _storeProcedure = value;
            }
        }

        /// <summary>
        /// A value ending in a slash yields a double slash in every generated path, such as
        /// "root//Scripts/IndustrialDashboard.js".
        /// </summary>
        [
        Category("Data Source"),
        Personalizable(true),
        WebDisplayName("IndustrialDashboard root url"),
        WebDescription("Type the url where IndustrialDashboard is installed"),
        WebBrowsable(true),
        DefaultValue("")
        ]
        public string url
        {
            get
            {
                return _url;
            }

            set
            {
                _url = value;
            }
        }

        /// <summary>
        /// The enum's name, not its number, reaches the script, because concatenating it into a
        /// string calls ToString.
        /// </summary>
        [
        WebBrowsable(true),
        WebDisplayName("Picker to use"),
        DefaultValue(pickerEnum.None),
        Description("Select a value from the dropdown list"),
        Category("Data Source"),
        Personalizable(true)
        ]
        public pickerEnum pickerChoice
        {
            get
            {
                return _pickerChoice;
            }
            set
            {
                _pickerChoice = value;
            }
        }

        /// <summary>
        /// If this or ddpFilter is empty, the check happens in the browser: the grid is created but
        /// never loaded, and a red message is appended under mainDiv.
        /// </summary>
        [
        WebBrowsable(true),
        DefaultValue(""),
        Personalizable(true),
        Category("Data Source"),
        WebDisplayName("(only for DropDown Picker) Dropdown picker Store Procedure Name"),
        WebDescription("Type the Dropdown picker Store Procedure name"),
        ]
        public string ddpSp
        {
            get
            {
                return _ddpSp;
            }

            set
            {
                _ddpSp = value;
            }
        }

        /// <summary>
        /// Splitting is on "," alone with no trimming, so "Plant, Line" yields "Plant" and "
        /// Plant"'s neighbour " Line" with its leading space kept.
        /// </summary>
        [
        WebBrowsable(true),
        WebDisplayName("(only for DropDown Picker) Dropdown picker filter"),
        DefaultValue(""),
        WebDescription("Type the items to filter separated by commas"),
        Personalizable(true),
        Category("Data Source")
        ]
        public string ddpFilter
        {
            get
            {
                return _ddpFilter;
            }

            set
            {
                _ddpFilter = value;
            }
        }

        /// <summary>
        /// Blue keeps the default IndustrialGrid.css linked through colorLink. Orange and Green
        /// make the script swap that link's href to their own stylesheet before the grid is built.
        /// </summary>
        protected colorScheme _colorScheme = colorScheme.Blue;
        /// <summary>
        /// As with pickerEnum, the member names are compared as strings in the generated script,
        /// where only "Orange" and "Green" are tested.
        /// </summary>
        public enum colorScheme
        {
            Blue,
            Orange,
            Green
        }

        [
        WebBrowsable(true),
        Personalizable(true),
        WebDisplayName("Grid color scheme"),
        DefaultValue(colorScheme.Blue),
        Description("Select a color for the grid."),
        Category("Data Source")
        ]
        public colorScheme colorPickerChoice
        {
            get
            {
                return _colorScheme;
            }
            set
            {
                _colorScheme = value;
            }
        }
        #endregion

        /// <summary>
        /// Adds no controls of its own, so the RenderChildren call at the end of RenderControl only
        /// writes what the base class or the page added.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
        }

        /// <summary>
        /// Overrides RenderControl rather than Render, so all output, including the chosen branch,
        /// is produced here on each request.
        /// </summary>
        public override void RenderControl(HtmlTextWriter writer)
        {
           
            // Only null and empty count as missing; a value of spaces passes and produces broken
            // paths instead of the message.
            if (_url == "" || _url == null || _storeProcedure == "" || _storeProcedure == null) {
                writer.Write(
                    "<p id=\"salida\"></p> " +
                    "<center><script language=\"javascript\" type=\"text/javascript\"> " +
                    "   var salida = document.getElementById('salida'); salida.style.color = 'Red'; " +
                    "   salida.style.fontFamily = 'Tahoma'; salida.style.fontSize = '12'; " +
                    "   salida.innerHTML = 'Please enter a valid url and store procedure name in Data Source properties of the web part.'; " +
                    "</script></center>"
                    );
            } else {

            // Two encodings of the same url: the attribute form goes inside href and src quotes,
            // and the JavaScript form goes inside single-quoted script literals. Mixing them up
            // would let a quote in the url end the string early.
            string urlAttr = HttpUtility.HtmlAttributeEncode(_url);
            string urlJs = HttpUtility.JavaScriptStringEncode(_url);
            
            // Order matters: the shared dashboard script and the widget scripts load before the
            // inline script that calls attachDomReadyEventHandler, QueryParameters and the widget
            // constructors. The style block pins the calendar picker to 178px with absolute
            // positioning, which is why calendar mode pushes the grid down 35px, while dropdown
            // mode uses 10px. In dropdown mode the picker's onComplete and onChange both call
            // refreshIndustrialGrid, so the grid first loads once the dropdown has its data, not
            // at startup. Calendar mode builds its picker without calling refreshData on it.
            // Errors in either picker branch are swallowed by empty catch blocks, leaving an empty
            // grid.
            writer.Write(

                "<link type=\"text/css\" href=\"" + urlAttr + "/Styles/IndustrialDashboard.css\" rel=\"stylesheet\" />\n" +
                "<link id=\"colorLink\" type=\"text/css\" href=\"" + urlAttr + "/Widgets/IndustrialGrid/Styles/IndustrialGrid.css\" rel=\"stylesheet\"  />    \n" +

                "<link type=\"text/css\" href=\"" + urlAttr + "/Widgets/DropDownPicker/Styles/DropDownPicker.css\" rel=\"stylesheet\" />\n" +
                "<link type=\"text/css\" href=\"" + urlAttr + "/Widgets/CalendarPicker/Styles/CalendarPicker.css\" rel=\"stylesheet\" />    \n" +


                    "<script src=\"" + urlAttr + "/Scripts/IndustrialDashboard.js\" type=\"text/javascript\"></script>\n" +
                    "<script src=\"" + urlAttr + "/Widgets/DropDownPicker/Scripts/DropDownPicker.js\" type=\"text/javascript\"></script>        \n" +
                    "<script src=\"" + urlAttr + "/Widgets/CalendarPicker/Scripts/CalendarPicker.js\" type=\"text/javascript\"></script>        \n" +
                     "<script src=\"" + urlAttr + "/Widgets/IndustrialGrid/Scripts/IndustrialGrid.js\" type=\"text/javascript\"></script>        \n" +


                    "<style type=\"text/css\">\n" +
                        ".calendarPickerMasterClass {width:178px;position:absolute;float:left;}\n" +
                        " .calendarPickersContainers .inputscalendarPickers {height:20px;width:178px;padding:0px;margin:0px;left:0px;}        \n" +
                        " .calendarPickersContainers .inputscalendarPickersFocus {height:20px;width:178px;padding:0px;margin:0px;left:0px;}\n" +
                        " .calendarPickersContainers .dpCal{margin:0px;padding:0px;top:2px;left:-89px;}    \n" +
                    " </style>\n" +

                 "<center>\n" +
                "    <div id=\"mainDiv\" style=\"margin:0px;padding:5px;border:0px;\"> \n" +
                "            <div id=\"pReportContainer\" class=\"igrc\"> \n" +
                "                <div id=\"pIG\" style=\"width:100%;margin-right:15px;\"></div> \n" +
                "            </div>\n" +
                "    </div>\n" +
                "</center>   \n" +

                "<script language=\"javascript\" type=\"text/javascript\">    \n" +

                "var url = '" + urlJs + "';\n" +
                "var sProcedure = '" + HttpUtility.JavaScriptStringEncode(_storeProcedure) + "';\n" +
                "var pickerChoice = '" + _pickerChoice + "';\n" +
                "var ddpSp = '" + HttpUtility.JavaScriptStringEncode(_ddpSp) + "';\n" +
                "var ddpFilter = '" + HttpUtility.JavaScriptStringEncode(_ddpFilter) + "';\n" +
                "var svcUrl = url + '/DALService.svc/CallProcedure';   \n" +
                "var colorSchemeChoice = '" + _colorScheme + "';\n" +
                "if(colorSchemeChoice == 'Orange') {\n" +
                "var link = document.getElementById('colorLink'); \n" +
                "link.href = '" + urlJs + "/Widgets/IndustrialGrid/Styles/IndustrialGridOrange.css'; \n" +
                "} \n" +
                "if(colorSchemeChoice == 'Green') {\n" +
                "var link = document.getElementById('colorLink'); \n" +
                "link.href = '" + urlJs + "/Widgets/IndustrialGrid/Styles/IndustrialGridGreen.css'; \n" +
                "} \n" +
                "attachDomReadyEventHandler(function () {                                             \n" +
                "   var ig = new IndustrialGrid(document.getElementById('pIG'), \n" +
                "                        { 'URL': svcUrl, 'DatabaseParameters': { 'Procedure': sProcedure }});           \n" +

                "   switch(pickerChoice) { \n" +
                "        case \"None\" : { \n" +
                "           var SQLParams = new QueryParameters(); \n" +
                "            ig.refreshData(SQLParams);    \n" +
                "            break; \n" +
                "        }                \n" +
                "        case \"DropDownPicker\" : { \n" +
                "            if(ddpSp == null || ddpFilter == null || ddpSp == \"\" || ddpFilter == \"\") {       \n" +
                "                var salida = document.createElement('p'); salida.style.color = \"Red\"; salida.style.fontFamily = \"Tahoma\"; salida.style.fontSize = \"12\"; \n" +
                "                salida.innerHTML = \"Please enter a valid store procedure and filter for the DropDown Picker.\"; \n" +
                "                document.getElementById('mainDiv').appendChild(salida);                             \n" +
                "            } else { \n" +
                "               try { \n" +
                "                    document.getElementById('pIG').style.marginTop = '10px'; " +
                "                    var ddpCont = document.createElement('div'); \n" +
                "                    ddpCont.id = 'pickerContainer'; \n" +
                "                    document.getElementById('mainDiv').insertBefore(ddpCont, document.getElementById('pReportContainer')); \n" +

                "                    if(ddpFilter != \"\" && ddpFilter != null) { \n" +
                "                        var ddpFilterArray = ddpFilter.split(\",\"); \n" +
                "                    } \n" +

                "                    var SQLParams = new QueryParameters(); \n" +
                "                    var ddp = new DropDownPicker(ddpCont, \n" +
                "                                                { 'URL': svcUrl, 'DatabaseParameters': { 'Procedure': ddpSp } \n" +
                "                                                    , 'events': { 'onComplete': refreshIndustrialGrid \n" +
                "                                                                , 'onChange': refreshIndustrialGrid \n" +
                "                                                    } \n" +
                "                                                });     \n" +

                "                    ddp.refreshData(SQLParams);                    \n" +
                "                        function refreshIndustrialGrid() { \n" +
                "                            try {                               \n" +
                "                                ig.refreshData(ddp.getResults( {paramsWishList:ddpFilterArray} )); \n" +
                "                            } \n" +
                "                            catch (Error) { } \n" +
                "                       }                       \n" +
                "                 } catch(Error) {}       \n" +

                "            } \n" +
                "            break; \n" +
                "        }     \n" +
                "        case \"CalendarPicker\" : { \n" +
                "            try { \n" +
                "                document.getElementById('pIG').style.marginTop = '35px'; \n" +
                "                var d1 = document.createElement('div'); \n" +
                "                d1.id = \"pCalendarPicker\"; \n" +
                "                d1.className = \"calendarPickerMasterClass\";" +
                "                document.getElementById('mainDiv').insertBefore(d1, document.getElementById('pReportContainer')); \n" +

                "                var cp = new CalendarPicker(d1, { 'URL': svcUrl, 'DatabaseParameters': { 'Procedure': sProcedure }  \n" +
                "                                                    , 'events': { 'onComplete': refreshCalendarPicker \n" +
                "                                                                , 'onChange': refreshCalendarPicker \n" +
                "                                                    } \n" +
                "                                                });   \n" +

                "                    function refreshCalendarPicker() { \n" +
                "                        try {                        \n" +
                "                            ig.refreshData(cp.getResults()); \n" +
                "                        } \n" +
                "                        catch (Error) { } \n" +
                "                    } \n" +
                "            } catch(Error) {} \n" +

                "            break; \n" +
                "        }       \n" +
                "     }               \n" +
                "});                               \n" +
            "</script>");
            }


            // Writes child controls after the generated markup, so anything added to Controls
            // appears below the grid.
            RenderChildren(writer);

       }

    }
}
