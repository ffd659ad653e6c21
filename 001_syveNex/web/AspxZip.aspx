<%@ Page Language="C#" AutoEventWireup="false" Inherits="AspxZip.AspxZip" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>AspxZip</title>
</head>
<body>
<form id="form1" runat="server">
    <h1><asp:Label ID="lblAppName" runat="server" Text="AspxZip" /></h1>
    <p>
        <asp:LinkButton ID="btnPanelZip" runat="server" Text="Zip" CausesValidation="false" />
        <asp:LinkButton ID="btnPanelUnzip" runat="server" Text="Unzip" CausesValidation="false" />
        <asp:LinkButton ID="btnPanelAbout" runat="server" Text="About" CausesValidation="false" />
    </p>

    <asp:Panel ID="panelZip" runat="server">
        <p>Folder to zip:
            <asp:TextBox ID="txtSrcDir" runat="server" />
            <asp:RequiredFieldValidator ID="rfvPath" runat="server" ControlToValidate="txtSrcDir" ValidationGroup="zip" ErrorMessage="Enter the folder to zip." /></p>
        <p>Zip as (empty: the folder's name with .zip):
            <asp:TextBox ID="txtZippedAs" runat="server" /></p>
        <p><asp:Label ID="lblCmprsLvl" runat="server" Text="Compression level:" />
            <asp:DropDownList ID="lstCmprLevel" runat="server">
                <asp:ListItem Value="0">0 (store)</asp:ListItem>
                <asp:ListItem Value="1">1 (fastest)</asp:ListItem>
                <asp:ListItem Value="2">2</asp:ListItem>
                <asp:ListItem Value="3">3</asp:ListItem>
                <asp:ListItem Value="4">4</asp:ListItem>
                <asp:ListItem Value="5">5</asp:ListItem>
                <asp:ListItem Value="6" Selected="True">6 (default)</asp:ListItem>
                <asp:ListItem Value="7">7</asp:ListItem>
                <asp:ListItem Value="8">8</asp:ListItem>
                <asp:ListItem Value="9">9 (best)</asp:ListItem>
            </asp:DropDownList></p>
        <p>Password:
            <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" />
            <asp:CompareValidator ID="cmpValidator" runat="server" ControlToValidate="txtPassword" ControlToCompare="txtCfmPassword" ValidationGroup="zip" ErrorMessage="The passwords differ." /></p>
        <p>Confirm password:
            <asp:TextBox ID="txtCfmPassword" runat="server" TextMode="Password" />
            <asp:CompareValidator ID="cmpCrmValidator" runat="server" ControlToValidate="txtCfmPassword" ControlToCompare="txtPassword" ValidationGroup="zip" ErrorMessage="The passwords differ." /></p>
        <p><asp:CheckBox ID="chkZipOverwrite" runat="server" Text="Overwrite an existing archive" /></p>
        <p><asp:Button ID="btnZipFiles" runat="server" Text="Zip" ValidationGroup="zip" OnClick="BtnZipFiles_Click" /></p>
        <p><asp:Label ID="lblCompressStatus" runat="server" /></p>
    </asp:Panel>

    <asp:Panel ID="panelUnzip" runat="server" Visible="false">
        <p>Archive:
            <asp:TextBox ID="txtArchivePath" runat="server" />
            <asp:RequiredFieldValidator ID="rfArchivePath" runat="server" ControlToValidate="txtArchivePath" ValidationGroup="unzip" ErrorMessage="Enter the archive." /></p>
        <p>Extract to folder:
            <asp:TextBox ID="txtExtractDir" runat="server" />
            <asp:RequiredFieldValidator ID="rfExtractDir" runat="server" ControlToValidate="txtExtractDir" ValidationGroup="unzip" ErrorMessage="Enter the folder to extract to." /></p>
        <p>Password:
            <asp:TextBox ID="txtExtractPassword" runat="server" TextMode="Password" /></p>
        <p><asp:CheckBox ID="chkUnzipOverwrite" runat="server" Text="Extract into an existing folder" /></p>
        <p><asp:Button ID="btnUnzip" runat="server" Text="Unzip" ValidationGroup="unzip" /></p>
        <p><asp:Label ID="lblDecompressStatus" runat="server" /></p>
    </asp:Panel>

    <asp:Panel ID="panelAbout" runat="server" Visible="false">
        <p>Zips a folder of this site into an archive, or extracts an archive into a folder of this site.
            Paths are relative to the site's root.</p>
        <p><asp:HyperLink ID="hlSite" runat="server" /> <asp:HyperLink ID="hldotNez" runat="server" /></p>
    </asp:Panel>
</form>
</body>
</html>
