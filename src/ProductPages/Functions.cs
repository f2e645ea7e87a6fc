/*
 * Shared helpers for the order pages: request checks, card-form validation, and PostgreSQL reads
 * and writes. All database work goes through Query, which opens a fresh connection per call and
 * binds arguments by position as @p0, @p1 and so on. Validation reads its error texts from the
 * errormessage table. The duplicate check re-encrypts a card number with EncryptionRC4 to match
 * stored entries, and the order and invoice inserts compute their amounts inside the database.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Npgsql;

public static class Functions
{
    public static bool IsTestMode(HttpRequest request)
    {
        // Both parts are needed, so a tm parameter from a non-local client does not turn on test
        // mode.
        return request.QueryString["tm"] != null && request.IsLocal;
    }

    public static void CheckReferrer(HttpRequest request, HttpResponse response)
    {
        // A missing Referer header and one from another host both redirect; the relative target
        // resolves against the page's folder.
        if (request.UrlReferrer == null || request.UrlReferrer.Host != request.Url.Host)
        {
            response.Redirect("./default.aspx");
        }
    }

    public static string GetCookieValue(HttpRequest request, string name)
    {
        HttpCookie cookie = request.Cookies[name];
        return cookie == null ? string.Empty : cookie.Value;
    }

    public static void TrackPageVisit(int visitId, int pageId, NameValueCollection queryString)
    {
        Query("insert into pagevisit (visitid, pageid, querystring) values (@p0, @p1, @p2)", visitId, pageId, queryString.ToString());
    }

    public static DataTable GetContactByVisit(int visitId)
    {
        return Query("select c.* from contact c join visit v on v.contactid = c.contactid where v.visitid = @p0", visitId);
    }

    public static DataTable GetVisitInfo(int visitId)
    {
        return Query("select pid, versionid, affid, ipaddress from visit where visitid = @p0", visitId);
    }

    public static string CallPixel(string pid, string page, string versionId, int visitId, string affId)
    {
        // A null pid binds as DBNull, which matches no row, so the result is an empty string.
        DataTable dt = Query("select pixelcode from pixel where pid = @p0 and page = @p1", pid, page);
        if (dt.Rows.Count == 0)
        {
            return string.Empty;
        }
        return dt.Rows[0]["pixelcode"].ToString().Replace("{PID}", pid).Replace("{VersionID}", versionId).Replace("{VisitID}", visitId.ToString()).Replace("{AffID}", affId);
    }

    public static bool EnableDropOffPath(string pid)
    {
        return !string.IsNullOrEmpty(pid);
    }

    public static string ValidateCCForm(Label errormsg, TextBox ccNumber, HtmlGenericControl lbCardNumber, DropDownList expirationMonth, DropDownList expirationYear,
                                        HtmlGenericControl lbExpDate, TextBox cvv2, HtmlGenericControl lbCVV2)
    {
        errormsg.Text = string.Empty;
        string number = ccNumber.Text;
        // The regex rejects spaces and dashes, and the loop below runs only if it matched.
        bool numberOk = Regex.IsMatch(number, "^[0-9]{13,16}$");
        int sum = 0;
        for (int i = 0; numberOk && i < number.Length; i++)
        {
            // This is the Luhn check, working from the rightmost digit and doubling every second
            // one. For 4111111111111111 the undoubled ones give 8, the doubled ones 14 and the
            // doubled leading 4 gives 8, so the sum is 30 and it passes; ending in 2 instead gives
            // 31, which fails.
            int digit = (number[number.Length - 1 - i] - '0') * (i % 2 + 1);
            sum += digit > 9 ? digit - 9 : digit;
        }
        int month, year;
        // Months are compared as year * 12 + month, so a card expiring in the current month still
        // passes and any earlier month fails. A non-numeric selection fails before year is read.
        bool expiryOk = int.TryParse(expirationMonth.SelectedValue, out month) && int.TryParse(expirationYear.SelectedValue, out year)
                        && year * 12 + month >= DateTime.Now.Year * 12 + DateTime.Now.Month;
        // Messages join in card, expiry, security-code order with single spaces; an empty result
        // means the form is valid.
        return (Mark(lbCardNumber, numberOk && sum % 10 == 0, "ValidationCardNumber") + Mark(lbExpDate, expiryOk, "ValidationExpDate")
                + Mark(lbCVV2, Regex.IsMatch(cvv2.Text, "^[0-9]{3,4}$"), "ValidationCVV2")).Trim();
    }

    private static string Mark(HtmlGenericControl label, bool ok, string key)
    {
        // Sets the label's class to error or clears it, and returns the message with a trailing
        // space that ValidateCCForm trims.
        label.Attributes["class"] = ok ? string.Empty : "error";
        return ok ? string.Empty : GetErrorMsg(key) + " ";
    }

    public static string GetErrorMsg(string key)
    {
        DataTable dt = Query("select message from errormessage where msgkey = @p0", key);
        // An unknown key returns the key itself instead of failing.
        return dt.Rows.Count > 0 ? dt.Rows[0]["message"].ToString() : key;
    }

    public static DataTable CreditCardTypeDB(string ccNumber)
    {
        return Query("select binid, egpcctype from cardbin where bin = left(@p0, 6)", ccNumber);
    }

    public static bool CheckDuplicatePurchase(string email, string ccNumber)
    {
        EncryptionRC4 enc = new EncryptionRC4();
        // True means no earlier good entry shares the email or the card. The card match works only
        // because RC4 output repeats under the same EncKey that the stored number was encrypted
        // with.
        return Query("select 1 from creditcardentry e join visit v on v.visitid = e.visitid join contact c on c.contactid = v.contactid"
                     + " where e.isgood = 1 and (c.email = @p0 or e.ccnumber = @p1)", email, enc.Encrypt(ccNumber, enc.EncKey)).Rows.Count == 0;
    }

    public static DataTable GetSalePriceWithSaleProcessDetail(int saleProcessDetailId, string promoCode)
    {
        // A missing or null promo code leaves discount null, which coalesce turns into 0. A price
        // of 10 with a discount of 2 gives 8.
        return Query("select d.productname, d.price - coalesce(p.discount, 0) as price from saleprocessdetail d"
                     + " left join promocode p on p.code = @p1 where d.saleprocessdetailid = @p0", saleProcessDetailId, promoCode);
    }

    public static string GetAppSettingValue(string key)
    {
        return ConfigurationManager.AppSettings[key];
    }

    public static void SendException(string page, int visitId, Exception exception, string message)
    {
        Query("insert into errorlog (page, visitid, exception, message) values (@p0, @p1, @p2, @p3)", page, visitId, exception.ToString(), message);
    }

    public static void SaveCustGUIDInfo(int visitId, string customerId)
    {
        // @p0 is the visit and @p1 the customer id, the reverse of their order in the SQL text.
        Query("update visit set customerguid = @p1 where visitid = @p0", visitId, customerId);
    }

    public static void InsertCreditCardInfoWithBIN(int visitId, int pageId, string ccNumber, string ccType, string cvv2, string nameOnCard, string bin,
                                                   string expMonth, string expYear, bool isActive, int isGood, string error, int binId)
    {
        // The security code is taken but not kept: it may not be stored.
        Query("insert into creditcardentry (visitid, pageid, ccnumber, cctype, nameoncard, bin, expmonth, expyear, isactive, isgood, error, binid)"
              + " values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11)",
              visitId, pageId, ccNumber, ccType, nameOnCard, bin, expMonth, expYear, isActive, isGood, error, binId);
    }

    public static DataTable InsertOrderUsingSaleProcessDetailWithPromo(int visitId, int saleProcessDetailId, string promoCode, string productNames, string ordersReferenceId)
    {
        // Returns one row holding the new orderid, or no rows when the detail id is unknown, since
        // the select then inserts nothing. The amount follows the same discount rule as
        // GetSalePriceWithSaleProcessDetail.
        return Query("insert into orders (visitid, saleprocessdetailid, promocode, productnames, ordersreferenceid, amount)"
                     + " select @p0, d.saleprocessdetailid, @p2, @p3, @p4, d.price - coalesce(p.discount, 0) from saleprocessdetail d"
                     + " left join promocode p on p.code = @p2 where d.saleprocessdetailid = @p1 returning orderid",
                     visitId, saleProcessDetailId, promoCode, productNames, ordersReferenceId);
    }

    public static long InsertNewInvoiceDetail(int orderId, int saleProcessDetailId, string description, string ordersReferenceId)
    {
        // Returns the number of rows inserted, 1 or 0; the invoice amount is the undiscounted
        // price.
        return Query("insert into invoicedetail (orderid, saleprocessdetailid, description, ordersreferenceid, amount)"
                     + " select @p0, saleprocessdetailid, @p2, @p3, price from saleprocessdetail where saleprocessdetailid = @p1 returning 1",
                     orderId, saleProcessDetailId, description, ordersReferenceId).Rows.Count;
    }

    private static DataTable Query(string sql, params object[] values)
    {
        using (NpgsqlConnection connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["ProductPages"].ConnectionString))
        using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
        {
            for (int i = 0; i < values.Length; i++)
            {
                // Parameter names follow argument position from p0 upward, and null becomes DBNull
                // for the driver.
                command.Parameters.AddWithValue("p" + i, values[i] ?? DBNull.Value);
            }
            DataTable dt = new DataTable();
            // Fill opens and closes the connection itself. Statements without a result set, like
            // plain inserts, give an empty table.
            new NpgsqlDataAdapter(command).Fill(dt);
            return dt;
        }
    }
}
