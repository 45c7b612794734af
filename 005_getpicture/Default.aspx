<%@ Page Language="C#" AutoEventWireup="true" Inherits="getpicture._Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>getpicture</title>
</head>
<body>
    <form id="form1" runat="server">
    <div>getpicture</div>
    </form>
</body>
</html>
