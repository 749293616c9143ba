<%@ Page Language="C#" %>
<%@ Register TagPrefix="ig" Namespace="FilteredIndustrialGrid" Assembly="FilteredIndustrialGrid" %>
<%-- The namespace and the class share a name: this alias keeps the generated code's FilteredIndustrialGrid.FilteredIndustrialGrid.pickerEnum on the namespace. --%>
<%@ Import Namespace="FilteredIndustrialGrid = global::FilteredIndustrialGrid" %>
<!DOCTYPE html>
<html>
<head>
    <title>FilteredIndustrialGrid</title>
</head>
<body>
    <%-- The page holds the web part directly: Mono's System.Web has no WebPartManager or zones. --%>
    <ig:FilteredIndustrialGrid ID="grid" runat="server"
        url="/IndustrialDashboard"
        storeProcedure="dbo.spGetLineProduction"
        pickerChoice="DropDownPicker"
        ddpSp="dbo.spGetLines"
        ddpFilter="Line,Shift"
        colorPickerChoice="Orange" />
</body>
</html>
