<%@ Page Language="C#" AutoEventWireup="true" Inherits="QuavaTor.Layouts.QuavaTor.ConvertMeToPDF" %>
<!DOCTYPE html>
<html>
<head><title>Convert to PDF</title></head>
<body>
    <form id="form1" runat="server">
        <p>Converting the document to PDF.</p>
    </form>
</body>
</html>
