<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="FrmSignProxy.aspx.cs" Inherits="UI.Sign.Web.FrmSignProxy" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title></title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
