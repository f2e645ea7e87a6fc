<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="billing_info3.aspx.cs" Inherits="BillingInfo3" %>
<script runat="server">
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        if (!IsPostBack)
        {
            for (int i = 1; i <= 12; i++)
            {
                ExpirationMonth.Items.Add(i.ToString("00"));
                ExpirationYear.Items.Add((DateTime.Now.Year + i - 1).ToString());
            }
        }
    }
</script>
<!DOCTYPE html>
<html>
<head>
    <title>Billing</title>
    <script type="text/javascript">
        function backEndAlerts(message) { alert(message); }
    </script>
</head>
<body>
    <form id="frmBilling" runat="server">
        <p>Hello <%= strUName %></p>
        <p>Your order ships by <span id="spnShipDate" runat="server"></span>.</p>
        <asp:HiddenField ID="hVisitID" runat="server" />
        <asp:HiddenField ID="hSessionID" runat="server" />
        <asp:HiddenField ID="hPageID" runat="server" />
        <asp:HiddenField ID="hPromoCode" runat="server" />
        <asp:HiddenField ID="saleprocessdetailid" runat="server" Value="1" />
        <asp:Label ID="errormsg" runat="server" />
        <p><label id="lbNameOnCard" runat="server">Name on card</label> <asp:TextBox ID="NameOnCard" runat="server" /></p>
        <p><label id="lbCardNumber" runat="server">Card number</label> <asp:TextBox ID="CCNumber" runat="server" /></p>
        <p><label id="lbExpDate" runat="server">Expires</label> <asp:DropDownList ID="ExpirationMonth" runat="server" /> <asp:DropDownList ID="ExpirationYear" runat="server" /></p>
        <p><label id="lbCVV2" runat="server">CVV2</label> <asp:TextBox ID="CVV2" runat="server" /></p>
        <asp:Button ID="btnSubmit" runat="server" Text="Complete order" OnClick="btnSubmit_Click" />
        <asp:Literal ID="ltrDrop" runat="server"><p>Not ready yet? <a href="default.aspx">Back to the offer</a></p></asp:Literal>
        <asp:Literal ID="ltrPixel" runat="server" />
    </form>
</body>
</html>
