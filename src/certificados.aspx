<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="certificados.aspx.cs" Inherits="FenteNix.certificados" %>

<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>Certificados</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:RadioButtonList ID="rbList" runat="server">
            <asp:ListItem Value="certificado">Certificado de participação</asp:ListItem>
        </asp:RadioButtonList>
        <asp:Button ID="btnOffice" runat="server" Text="Gerar certificado" OnClick="btnOffice_Click" />
    </form>
</body>
</html>
