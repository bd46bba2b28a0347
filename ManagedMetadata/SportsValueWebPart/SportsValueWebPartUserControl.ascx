<%@ Control Language="C#" Inherits="ManagedMetadata.SportsValueWebPart.SportsValueWebPartUserControl" %>
<%@ Register TagPrefix="Taxonomy" Namespace="Microsoft.SharePoint.Taxonomy" Assembly="Microsoft.SharePoint" %>
<div>
    <asp:Label ID="ErrorMessage" runat="server" ForeColor="Red" />
</div>
<div>
    <asp:Label ID="AthletesLabel" runat="server" Text="Default value for the Athletes column:" />
    <Taxonomy:TaxonomyWebTaggingControl ID="WebTaggingControl" runat="server" />
</div>
<div>
    <asp:Button ID="SaveButton" runat="server" Text="Save" OnClick="BtnSiteColumnSaveClick" />
</div>
