/*
 * Sets up and tears down what the billing tests need, and gives them two kinds of helper. Query
 * and AddVisit work on the test database, and Browser is an HTTP client that keeps the visit
 * cookie and the last response. The constructor clears card entries, seeds the pixel row, opens
 * the OrderPro host, starts FastCGI and nginx, then waits for the page to answer; Dispose stops
 * them in reverse order. Browser.Submit reuses the address and hidden fields of the last response,
 * so calls go Open first, then any number of Submits.
 */
extern alias Stub;

using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading;
using Npgsql;
using Stub::OrderPro;

namespace ProductPages.Tests
{
    // Serves the built site with fastcgi-mono-server4 and nginx as ./start does, and hosts the OrderPro stand-in in this process.
    public class SiteFixture : IDisposable
    {
        public const string Url = "http://127.0.0.1:8080/billing_info3.aspx";
        /// <summary>
        /// Goes five levels up from the test output folder to the repository root, where src and
        /// nginx.conf are found.
        /// </summary>
        private static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
        private readonly ServiceHost orderPro;
        private readonly Process fastCgi;

        public SiteFixture()
        {
            // Deleting card entries keeps the duplicate and BIN checks to this run, and on
            // conflict do nothing lets the pixel insert run again.
            Query("delete from creditcardentry; insert into pixel values ('P7', 'Billing', '<img src=\"https://pixel.example/{AffID}/{VisitID}\" />') on conflict do nothing");
            orderPro = OrderService.Open("http://127.0.0.1:8081/OrderPro");
            fastCgi = Run("fastcgi-mono-server4", "/applications=/:" + Root + "/src/ProductPages /socket=tcp:127.0.0.1:9000");
            Run("nginx", "-p /tmp -c " + Root + "/nginx.conf").WaitForExit();
            Browser browser = new Browser(null);
            // Polls every 500 ms for up to 120 tries, about a minute, until the page redirects a
            // request with no visit. Status starts at 0, so the first pass always runs, and if the
            // site never comes up the loop just ends and the tests fail.
            for (int i = 0; i < 120 && browser.Status != HttpStatusCode.Found; i++)
            {
                Thread.Sleep(500);
                browser.Open("?tm=1");
            }
        }

        public void Dispose()
        {
            // Stops nginx through the same prefix and config it was started with.
            Run("nginx", "-p /tmp -c " + Root + "/nginx.conf -s stop").WaitForExit();
            fastCgi.Kill();
            orderPro.Close();
        }

        public static DataTable Query(string sql, params object[] values)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection("Host=localhost;Database=productpages;Username=productpages;Password=productpages"))
            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    // Unlike Functions.Query, nulls are not turned into DBNull here.
                    command.Parameters.AddWithValue("p" + i, values[i]);
                }
                DataTable dt = new DataTable();
                new NpgsqlDataAdapter(command).Fill(dt);
                return dt;
            }
        }

        public static int AddVisit(string email)
        {
            // One statement inserts the contact and a visit for it and returns the visit id; pid
            // P7 matches the seeded pixel row.
            return Convert.ToInt32(Query("with c as (insert into contact (fname, lname, email, billingaddress1, phone, city, county, zip)"
                                         + " values ('Ada', 'Lovelace', @p0, '1 Main St', '555-0100', 'London', 'Greater London', 'N1') returning contactid)"
                                         + " insert into visit (contactid, pid, versionid, affid, ipaddress) select contactid, 'P7', 'V1', 'A42', '127.0.0.1' from c returning visitid",
                                         email).Rows[0][0]);
        }

        private static Process Run(string fileName, string arguments)
        {
            return Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false });
        }
    }

    public class Browser
    {
        private readonly HttpClient client;
        private string address;
        public HttpStatusCode Status;
        public string Location;
        public string Page;

        public Browser(object visitId)
        {
            CookieContainer cookies = new CookieContainer();
            if (visitId != null)
            {
                // Any non-null value is sent as text in the visit cookie, which lets a test send a
                // non-numeric one.
                cookies.Add(new Cookie("rplp_c_v_ID", visitId.ToString(), "/", "127.0.0.1"));
            }
            // Redirects are not followed, so Status and Location show the 302 itself.
            client = new HttpClient(new HttpClientHandler { CookieContainer = cookies, AllowAutoRedirect = false });
        }

        /// <summary>
        /// The default Referer is this site, which passes CheckReferrer; null sends none.
        /// </summary>
        public void Open(string query, string referrer = "http://127.0.0.1:8080/default.aspx")
        {
            address = SiteFixture.Url + query;
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, address);
            if (referrer != null)
            {
                request.Headers.Referrer = new Uri(referrer);
            }
            Send(request);
        }

        public void Submit(string ccNumber, string cvv2, string month, string year)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, address);
            // Field names must match the page's control names, and the hidden values come from the
            // last Page.
            request.Content = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "__VIEWSTATE", Hidden("__VIEWSTATE") }, { "__EVENTVALIDATION", Hidden("__EVENTVALIDATION") }, { "NameOnCard", "Ada Lovelace" },
                { "CCNumber", ccNumber }, { "CVV2", cvv2 }, { "ExpirationMonth", month }, { "ExpirationYear", year }, { "btnSubmit", "Complete order" }
            });
            Send(request);
        }

        private void Send(HttpRequestMessage request)
        {
            HttpResponseMessage response = client.SendAsync(request).Result;
            Status = response.StatusCode;
            Location = Uri.UnescapeDataString(response.Headers.Location == null ? "" : response.Headers.Location.ToString());
            Page = response.Content.ReadAsStringAsync().Result;
        }

        private string Hidden(string name)
        {
            // No match gives an empty string.
            return Regex.Match(Page, "id=\"" + name + "\" value=\"([^\"]*)\"").Groups[1].Value;
        }
    }
}
