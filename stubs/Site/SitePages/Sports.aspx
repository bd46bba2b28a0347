<%@ Page Language="C#" Inherits="Microsoft.SharePoint.WebPartPages.WebPartPage" %>
<%@ Register TagPrefix="WebPartPages" Namespace="Microsoft.SharePoint.WebPartPages" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="ManagedMetadata" Namespace="ManagedMetadata.SportsValueWebPart" Assembly="ManagedMetadata" %>
<%-- Stand-in SharePoint page holding the Sports web part in its zone. --%>
<!DOCTYPE html>
<html>
<head><title>Sports</title></head>
<body>
    <form id="form1" runat="server">
        <WebPartPages:WebPartZone ID="MainZone" runat="server">
            <ManagedMetadata:SportsValueWebPart ID="SportsValueWebPart" runat="server" />
        </WebPartPages:WebPartZone>
    </form>
</body>
</html>
