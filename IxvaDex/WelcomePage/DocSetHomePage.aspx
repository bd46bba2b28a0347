<%@ Page Language="C#" Inherits="IxvaDex.WelcomePage.DocSetHomePage" %>
<!DOCTYPE html>
<html>
<head><title>Document Set</title></head>
<body>
    <form id="form1" runat="server">
        <h1><asp:Label ID="TagLine" runat="server" /></h1>
    </form>
</body>
</html>
