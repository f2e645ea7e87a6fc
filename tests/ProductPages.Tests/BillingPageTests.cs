/*
 * Drives the billing page end to end over HTTP through Browser and checks both the HTML it returns
 * and the rows it writes, using the site and OrderPro host that SiteFixture starts once. Tests
 * that place a live order first set OrderService's static Status and ErrorMessage, which the
 * in-process host reads when the page calls it. Each Submit posts back using hidden fields from
 * the last page, so it must follow an Open. xUnit runs one class's tests one at a time, so another
 * test cannot change the static answer mid-test.
 */
extern alias Stub;

using System;
using System.Data;
using System.Globalization;
using System.Net;
using Stub::api.orderpro.com.services._2011._04.types;
using Stub::OrderPro;
using Xunit;

namespace ProductPages.Tests
{
    public class BillingPageTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// Expected vid and oid values are built with Encryption64 under this key, so it has to be
        /// the one the site uses.
        /// </summary>
        private const string Key = "ENCRYPTION_KEY_PLACEHOLDER";
        /// <summary>
        /// An expiry in next year always passes the year * 12 + month check.
        /// </summary>
        private static readonly string NextYear = (DateTime.Now.Year + 1).ToString();

        private static string Message(string key)
        {
            // A missing key throws on Rows[0], unlike GetErrorMsg, which falls back to the key.
            return SiteFixture.Query("select message from errormessage where msgkey = @p0", key).Rows[0][0].ToString();
        }

        private static Browser OpenLive(string email, OrderRequestStatusEnum status, string errorMessage)
        {
            OrderService.Status = status;
            OrderService.ErrorMessage = errorMessage;
            Browser browser = new Browser(SiteFixture.AddVisit(email));
            // Opened without tm, so IsTestMode is false for the page.
            browser.Open("");
            return browser;
        }

        [Fact]
        public void OpenShowsTheVisitFromTheQueryStringAndRecordsThePageVisit()
        {
            int visitId = SiteFixture.AddVisit("open@example.com");
            Browser browser = new Browser(null);
            // The vid is escaped because Base64 may contain +, / and =.
            browser.Open("?tm=1&vid=" + Uri.EscapeDataString(new Encryption64().Encrypt(visitId.ToString(), Key)));
            Assert.Contains("value=\"Ada Lovelace\"", browser.Page);
            Assert.Contains("Hello Ada!", browser.Page);
            Assert.Contains(DateTime.Now.Date.AddDays(5).ToString("dd MMMM yyyy", CultureInfo.InvariantCulture), browser.Page);
            Assert.Contains("name=\"hVisitID\" value=\"" + visitId + "\"", browser.Page);
            Assert.Contains("name=\"hPageID\" value=\"197\"", browser.Page);
            Assert.Matches("name=\"hSessionID\" value=\"\\w+\"", browser.Page);
            // count(*) is bigint in PostgreSQL, which is why the expected value is the long 1.
            Assert.Equal(1L, SiteFixture.Query("select count(*) from pagevisit where visitid = @p0", visitId).Rows[0][0]);
        }

        [Fact]
        public void OpenRedirectsToDefaultWithoutAVisitOrWithoutAReferrerFromThisSite()
        {
            int visitId = SiteFixture.AddVisit("redirect@example.com");
            // Four refusals: no visit cookie, a non-numeric cookie value, no Referer header, and a
            // Referer from another host.
            Browser[] browsers = { new Browser(null), new Browser("Ada"), new Browser(visitId), new Browser(visitId) };
            browsers[0].Open("?tm=1");
            browsers[1].Open("?tm=1");
            browsers[2].Open("", null);
            browsers[3].Open("", "http://elsewhere.example/");
            foreach (Browser browser in browsers)
            {
                Assert.Equal(HttpStatusCode.Found, browser.Status);
                Assert.Equal("/default.aspx", browser.Location);
            }
        }

        [Fact]
        public void PixelIsWrittenOutsideTestModeAndInTestModeOnlyWithTmPixel()
        {
            int visitId = SiteFixture.AddVisit("pixel@example.com");
            // Built from the fixture's pixel template with AddVisit's affid A42.
            string pixel = "https://pixel.example/A42/" + visitId;
            Browser browser = new Browser(visitId);
            browser.Open("");
            Assert.Contains(pixel, browser.Page);
            browser = new Browser(visitId);
            browser.Open("?tm=1");
            Assert.DoesNotContain(pixel, browser.Page);
            browser = new Browser(visitId);
            // tm=pixel still sets test mode but lets the pixel through.
            browser.Open("?tm=pixel");
            Assert.Contains(pixel, browser.Page);
        }

        [Fact]
        public void DropOffPathIsShownOnlyWithAPid()
        {
            Browser browser = new Browser(SiteFixture.AddVisit("drop@example.com"));
            browser.Open("?tm=1");
            Assert.DoesNotContain("Back to the offer", browser.Page);
            // The same browser reopens, so pid is the only difference.
            browser.Open("?tm=1&pid=5");
            Assert.Contains("Back to the offer", browser.Page);
        }

        [Fact]
        public void BadCardFormGivesTheMessagesAndTheAlertAndRecordsNothing()
        {
            int visitId = SiteFixture.AddVisit("bad@example.com");
            Browser browser = new Browser(visitId);
            browser.Open("?tm=1");
            // Every field fails: the number fails the Luhn check with sum 31, 12 is too short for
            // a security code, and January of this year has passed from February on.
            browser.Submit("4111111111111112", "12", "01", DateTime.Now.Year.ToString());
            // The list of years starts at this one, so January offers no past expiry to pick.
            string messages = Message("ValidationCardNumber") + (DateTime.Now.Month > 1 ? " " + Message("ValidationExpDate") : "") + " " + Message("ValidationCVV2");
            Assert.Contains("<span id=\"errormsg\">" + messages + "</span>", browser.Page);
            Assert.Contains("backEndAlerts('" + messages + "')", browser.Page);
            Assert.Equal(0L, SiteFixture.Query("select count(*) from creditcardentry where visitid = @p0", visitId).Rows[0][0]);
        }

        [Fact]
        public void TestModeOrderRecordsTheCardOrderAndTrialAndRedirectsToUpsale()
        {
            int visitId = SiteFixture.AddVisit("testmode@example.com");
            Browser browser = new Browser(visitId);
            browser.Open("?tm=1&aff=9");
            browser.Submit("4111111111111111", "123", "12", NextYear);
            DataRow card = SiteFixture.Query("select * from creditcardentry where visitid = @p0", visitId).Rows[0];
            Assert.Equal(1, card["isgood"]);
            // A 16-digit number encrypted by EncryptionRC4 gives 32 hex characters.
            Assert.Matches("^[0-9A-F]{32}$", card["ccnumber"].ToString());
            Assert.False(card.Table.Columns.Contains("cvv2"));
            DataRow order = SiteFixture.Query("select o.orderid, o.amount, i.saleprocessdetailid from orders o join invoicedetail i on i.orderid = o.orderid where o.visitid = @p0", visitId).Rows[0];
            Assert.Equal(4.95m, order["amount"]);
            Assert.Equal(2, order["saleprocessdetailid"]);
            Assert.Equal(HttpStatusCode.Found, browser.Status);
            // Browser unescapes Location, so raw Base64 can be compared. The empty eoid encrypts
            // to one padding block, which is 24 Base64 characters.
            Assert.Equal("/upsale.aspx?fpid=197&vid=&spid=1&oid=" + new Encryption64().Encrypt(order["orderid"].ToString(), Key)
                         + "&eoid=" + new Encryption64().Encrypt("", Key) + "&tm=1&aff=9", browser.Location);
        }

        [Fact]
        public void OrderProDeclineShowsItsMessageAndRecordsTheFailedCardEntry()
        {
            Browser browser = OpenLive("decline@example.com", OrderRequestStatusEnum.Decline, "Your card was declined.");
            // A 15-digit number with a 4-digit code passes validation, so the decline comes from
            // the host.
            browser.Submit("378282246310005", "1234", "12", NextYear);
            Assert.Contains("<span id=\"errormsg\">Your card was declined.</span>", browser.Page);
            // Not filtered by visit: SiteFixture clears creditcardentry at start, so this BIN row
            // can only come from this run.
            Assert.Equal("Your card was declined.", SiteFixture.Query("select error from creditcardentry where isgood = 0 and bin = '378282'").Rows[0][0]);
        }

        [Fact]
        public void OrderProApprovalSavesTheCustomerRecordsTheOrderAndRedirectsThenADuplicateIsRefused()
        {
            Browser browser = OpenLive("approve@example.com", OrderRequestStatusEnum.Approved, null);
            browser.Submit("5555555555554444", "123", "12", NextYear);
            DataRow order = SiteFixture.Query("select o.ordersreferenceid, v.customerguid from orders o join visit v on v.visitid = o.visitid"
                                              + " join contact c on c.contactid = v.contactid where c.email = 'approve@example.com' order by o.orderid desc").Rows[0];
            Assert.NotEqual("", order["customerguid"].ToString());
            Assert.StartsWith("/upsale.aspx?fpid=197&vid=&spid=1&oid=", browser.Location);
            Assert.EndsWith("&eoid=" + new Encryption64().Encrypt(order["ordersreferenceid"].ToString(), Key), browser.Location);

            browser = OpenLive("approve@example.com", OrderRequestStatusEnum.Approved, null);
            // A different card with the same email, so CheckDuplicatePurchase refuses it.
            browser.Submit("4012888888881881", "123", "12", NextYear);
            Assert.Contains("<span id=\"errormsg\">" + Message("ValidationDuplicate") + "</span>", browser.Page);
        }

        [Fact]
        public void TheThirdTryAgainEndsTheTries()
        {
            // The host answers Error with the try-again text on every call, yet the third reply
            // differs.
            Browser browser = OpenLive("tries@example.com", OrderRequestStatusEnum.Error, Message("ValidationTryAgain"));
            for (int i = 1; i <= 3; i++)
            {
                browser.Submit("4012888888881881", "123", "12", NextYear);
                Assert.Contains("<span id=\"errormsg\">" + Message(i < 3 ? "ValidationTryAgain" : "ValidationNoTries") + "</span>", browser.Page);
            }
        }
    }
}
