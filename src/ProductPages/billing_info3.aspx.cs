/*
 * Runs the card-entry step of a checkout. On first load it finds the visit ID from the session, an
 * encrypted "vid" query value or a cookie, records the page visit, pre-fills the cardholder name
 * and writes a tracking pixel. On submit it validates the card form, checks the visit and contact,
 * blocks duplicate purchases and confirms a price exists. Outside test mode it then places the
 * order through the OMS service and records the card attempt and order rows. One error string,
 * iError, threads through every step: each step runs only while it is empty, and at the end an
 * empty string means redirect and anything else is shown to the user. The visit ID is carried from
 * Page_Load to the submit handler in ViewState, so a submit depends on the first load having
 * stored it.
 */
using System;
using System.Data;
using Microsoft.VisualBasic;
using api.orderpro.com.services._2011._04.types;
using OMS;

public class BillingInfo3 : System.Web.UI.Page
{
    /// <summary>
    /// Identifier of this page. It is sent to visit tracking, the hidden field and the card record,
    /// and becomes the fpid value of the redirect URL.
    /// </summary>
    public int iPageID = 197;
    /// <summary>
    /// Set on first load to the contact's first name followed by "!" when a contact row exists;
    /// otherwise it stays empty.
    /// </summary>
    public string strUName = string.Empty;

    protected void Page_Load(object sender, EventArgs e)
    {
        // All setup runs only on the first request; postbacks reuse the values placed in ViewState
        // and the hidden fields here.
        if (!Page.IsPostBack)
        {
            // The referrer check is skipped in test mode.
            if (!Functions.IsTestMode(Request))
            {
                Functions.CheckReferrer(Request, Response);
            }
            ViewState["SessionID"] = Session.SessionID;
            hSessionID.Value = ViewState["SessionID"].ToString();

            // A visit already held in the session wins, and the query string and cookie are not
            // consulted. A session that earlier stored 0 also takes this branch, reaches the later
            // steps with "0" and skips the redirect below.
            if (Session["VisitID"] != null)
            {
                ViewState["VisitID"] = Session["VisitID"];
                hVisitID.Value = Session["VisitID"].ToString();
            }
            else
            {
                // 0 marks the visit as not yet resolved; each later source may replace it, and "0"
                // comparisons below test for that state.
                Session["VisitID"] = 0;
                ViewState["VisitID"] = 0;
                hVisitID.Value = "0";
                string vidcrypt = "";
                string vid = "";
                if (Request.QueryString["vid"] != null && Request.QueryString["vid"].Length > 0)
                {
                    vidcrypt = Request.QueryString["vid"];
                }
                if (vidcrypt.Length > 0)
                {
                    Encryption64 deCode = new Encryption64();
                    vid = deCode.Decrypt(vidcrypt, "ENCRYPTION_KEY_PLACEHOLDER");
                    int vidnum = 0;

                    // The decrypted value is accepted only if it parses as an integer, and it is
                    // stored as a string. For example, a "vid" that decrypts to "1234" sets the
                    // session, ViewState and hidden field to "1234". The ToString() == "0" tests
                    // below work for both the string and the int 0.
                    if (int.TryParse(vid, out vidnum))
                    {
                        Session["VisitID"] = vid;
                        ViewState["VisitID"] = vid;
                        hVisitID.Value = vid;
                    }
                }
                // The cookie is read only when the query string gave no usable visit. A cookie
                // holding "0" parses but leaves the visit unresolved.
                if (ViewState["VisitID"].ToString() == "0")
                {
                    string vidCookieValue = Functions.GetCookieValue(Request, "rplp_c_v_ID");
                    int vidCookieNum = 0;
                    if (int.TryParse(vidCookieValue, out vidCookieNum))
                    {
                        Session["VisitID"] = vidCookieValue;
                        ViewState["VisitID"] = vidCookieValue;
                        hVisitID.Value = vidCookieValue;
                    }
                }
                if (ViewState["VisitID"].ToString() == "0")
                {
                    // With no visit from any source the user is sent to the start page.
                    // Response.Redirect(url) ends the response here, so none of the steps below
                    // run.
                    Response.Redirect("./default.aspx");
                }
            }
            hPageID.Value = iPageID.ToString();

            // The ViewState value may be an int or a numeric string; Convert.ToInt32 handles both.
            Functions.TrackPageVisit(Convert.ToInt32(ViewState["VisitID"]), iPageID, Request.QueryString);

            DateTime CurDate = System.DateTime.Now.Date;
            // Shows the server's local date plus five days as a two-digit day, the full month name
            // and a four-digit year.
            spnShipDate.InnerHtml = string.Format("{0:dd MMMM yyyy}", CurDate.AddDays(5));


            //preload cardholder name based on visit information              
            DataTable dtVisitorInfo = Functions.GetContactByVisit(Convert.ToInt32(ViewState["VisitID"]));
            // Only the first contact row is used. With no row the name box stays empty and
            // strUName stays empty.
            if (dtVisitorInfo.Rows.Count > 0)
            {
                NameOnCard.Text = dtVisitorInfo.Rows[0]["Fname"].ToString() + " " + dtVisitorInfo.Rows[0]["Lname"].ToString();
                strUName = dtVisitorInfo.Rows[0]["Fname"].ToString() + "!";
            }
            //load pixel
            DataTable dtVInfo = new DataTable();

            // This guard matters only for the session-held 0 case above; that case skips the visit
            // lookup and the pixel.
            if (ViewState["VisitID"].ToString() != "0")
            {
                dtVInfo = Functions.GetVisitInfo(Convert.ToInt32(ViewState["VisitID"]));
                if (dtVInfo.Rows.Count > 0)
                {
                    if (!string.IsNullOrEmpty(dtVInfo.Rows[0]["PID"].ToString()))
                    {

                        // In test mode the pixel is written only when the "tm" query value is
                        // "pixel"; otherwise it is written whenever the visit has a PID.
                        if (Functions.IsTestMode(Request))
                        {   //TESTMODE OVERRIDE: PIXEL
                            if (Request.QueryString["tm"].ToLower() == "pixel")
                            {

                                // The pixel markup is built from the visit's PID, version and
                                // affiliate values plus the fixed step label "Billing".
                                ltrPixel.Text = Functions.CallPixel(dtVInfo.Rows[0]["PID"].ToString(), "Billing", dtVInfo.Rows[0]["VersionID"].ToString(), Convert.ToInt32(ViewState["VisitID"]), dtVInfo.Rows[0]["AffID"].ToString());
                            }
                        }
                        else
                        {

                            ltrPixel.Text = Functions.CallPixel(dtVInfo.Rows[0]["PID"].ToString(), "Billing", dtVInfo.Rows[0]["VersionID"].ToString(), Convert.ToInt32(ViewState["VisitID"]), dtVInfo.Rows[0]["AffID"].ToString());
                        }
                    }
                }
            }

            //Enable Drop Off when in the query string there's a product.
            ltrDrop.Visible = Functions.EnableDropOffPath(Request.QueryString["pid"]);
        }

    }

    /// <summary>
    /// Every step checks iError before acting, so the first message set usually decides the
    /// outcome. The message is either shown on the page or, when empty, leads to a redirect to
    /// upsale.aspx.
    /// </summary>
    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        string iError = "";
        // Built before any step runs, with this page as fpid, the re-encoded incoming vid and the
        // hidden sale process detail as spid. On success oid and eoid are added, and the loop
        // after the try block appends the remaining query values.
        string redirectURL = "upsale.aspx?fpid=" + iPageID + "&vid=" + System.Web.HttpUtility.UrlEncode(Request.QueryString["vid"]) + "&spid=" + saleprocessdetailid.Value;

        // Returns the error text, which is empty when the form is valid. The labels are passed so
        // the function can mark the failing fields.
        iError = Functions.ValidateCCForm(errormsg,
                                    CCNumber,
                                    lbCardNumber,
                                    ExpirationMonth,
                                    ExpirationYear,
                                    lbExpDate,
                                    CVV2,
                                    lbCVV2);


        DataTable dtVInfo = Functions.GetVisitInfo(Convert.ToInt32(ViewState["VisitID"]));
        // The visit lookup runs even after a validation failure, and a missing visit replaces any
        // earlier message with the session time-out message.
        if (dtVInfo.Rows.Count == 0)
        {
            iError = Functions.GetErrorMsg("ValidationSessionTimeOut");
        }
        const string ProductNames = "Raspberry Ketone";

        try
        {
            int BinID = 0;
            string CCType = "";

            DataTable dtCCType = new DataTable();
            if (iError.Length == 0)
            {
                // The card-type lookup runs only when no error has been set so far.
                dtCCType = Functions.CreditCardTypeDB(CCNumber.Text);

            }
            // Without a lookup row, the first digit decides the type: "5…" gives "MC", and
            // anything else, including an empty number, gives "VC". In that case BinID stays 0.
            if (dtCCType.Rows.Count > 0)
            {
                BinID = Convert.ToInt32(dtCCType.Rows[0]["BinID"]);
                CCType = dtCCType.Rows[0]["EGPCCType"].ToString();
            }
            else
            {
                if (Strings.Left(CCNumber.Text, 1) == "5")
                {
                    CCType = "MC";
                }
                else
                {
                    CCType = "VC";
                }
            }
            DataTable dtVisitor = new DataTable();
            if (iError.Length == 0)
            {
                // The contact row supplies the e-mail for the duplicate check and every name and
                // address field of the order.
                dtVisitor = Functions.GetContactByVisit(Convert.ToInt32(ViewState["VisitID"]));
                if (dtVisitor.Rows.Count == 0)
                {
                    iError = Functions.GetErrorMsg("ValidationSessionTimeOut");
                }
            }
            
            //  DUP PURCHASE CHECK
            if (!Functions.IsTestMode(Request) && iError.Length == 0)
            {
                if (!Functions.CheckDuplicatePurchase(dtVisitor.Rows[0]["Email"].ToString(), CCNumber.Text))
                {
                    iError = Functions.GetErrorMsg("ValidationDuplicate");
                }
            }

            // Errors set before this point (validation, time-out, duplicate) skip all database
            // recording of the card attempt. Errors set from here on are recorded in the branches
            // below.
            if (iError.Length == 0)
            {
                //get proper price from DB
                DataTable dtProduct = Functions.GetSalePriceWithSaleProcessDetail(int.Parse(saleprocessdetailid.Value), hPromoCode.Value);   //get DB price from domain DB
                // Only the presence of a price row is checked. A non-numeric saleprocessdetailid
                // makes int.Parse throw, and the catch below turns that into the general error.
                if ((dtProduct.Rows.Count <= 0))
                {
                    iError = Functions.GetErrorMsg("ValidationGenaralError");
                }

                string OrdersReferenceID = string.Empty;
                // In test mode no order is placed, and OrdersReferenceID stays empty for the local
                // inserts and the eoid value.
                if (!Functions.IsTestMode(Request))
                {
                    // Once a lockout message is stored in ViewState, every later submit of this
                    // page instance stops here with that message.
                    if (iError.Length == 0 && ViewState["TriesOverLimit"] != null)
                    {
                        iError = ViewState["TriesOverLimit"].ToString();
                    }
                    // A missing NormalSPID setting and a value that does not parse or parses to 0
                    // both end in the general error and an exception report. They differ only in
                    // the report text.
                    string strSpId = Functions.GetAppSettingValue("NormalSPID");
                    int normalSpId = 0;
                    if (iError.Length == 0)
                    {
                        if (!string.IsNullOrEmpty(strSpId))
                        {
                            int.TryParse(strSpId, out normalSpId);
                        }
                        else
                        {
                            iError = Functions.GetErrorMsg("ValidationGenaralError");
                            Functions.SendException(System.IO.Path.GetFileName(System.Web.HttpContext.Current.Request.Url.AbsolutePath), 0, new Exception(),
                                       "Wrong Sale Process ID from config file!");
                        }
                        if (iError.Length == 0 && normalSpId == 0)
                        {
                            iError = Functions.GetErrorMsg("ValidationGenaralError");
                            Functions.SendException(System.IO.Path.GetFileName(System.Web.HttpContext.Current.Request.Url.AbsolutePath), 0, new Exception(),
                                       "Cannot parse Sale Process ID value");
                        }
                    }

                    if (iError.Length == 0)
                    {                      
                        // Both address blocks come from the same contact row, so the billing and
                        // shipping values are identical. The expiry is parsed from the drop-down
                        // values, and the call ends with the configured sale process ID and a
                        // constant 1.
                        OrderResponse response = OMS.WCFExtensions.CreateNewOrder(Convert.ToInt32(ViewState["VisitID"]), dtVInfo.Rows[0]["PID"].ToString(),
                                                                    dtVInfo.Rows[0]["IPAddress"].ToString(),
                                                                    dtVisitor.Rows[0]["BillingAddress1"].ToString(), dtVisitor.Rows[0]["Phone"].ToString(), dtVisitor.Rows[0]["City"].ToString(), dtVisitor.Rows[0]["Email"].ToString(),
                                                                    dtVisitor.Rows[0]["Fname"].ToString(),
                                                                    dtVisitor.Rows[0]["Lname"].ToString(), dtVisitor.Rows[0]["County"].ToString(),
                                                                    dtVisitor.Rows[0]["Zip"].ToString(), dtVisitor.Rows[0]["BillingAddress1"].ToString(), dtVisitor.Rows[0]["Phone"].ToString(), dtVisitor.Rows[0]["City"].ToString(), dtVisitor.Rows[0]["Email"].ToString()
                                                                    , dtVisitor.Rows[0]["Fname"].ToString(), dtVisitor.Rows[0]["Lname"].ToString(), dtVisitor.Rows[0]["County"].ToString(), dtVisitor.Rows[0]["Zip"].ToString()
                                                                    , CCNumber.Text, CVV2.Text, NameOnCard.Text, int.Parse(ExpirationMonth.SelectedValue), int.Parse(ExpirationYear.SelectedValue), normalSpId, 1);

                        if (response.Status != OrderRequestStatusEnum.Approved)
                        {
                            // A decline passes the service's message straight to the user. Other
                            // non-approved statuses are compared with configured messages to drive
                            // the retry count.
                            if (response.Status == OrderRequestStatusEnum.Decline)
                            {
                                iError = response.ErrorMessage;
                            }
                            else
                            {
                                // The no-tries message locks this page instance at once, and the
                                // try-again message counts one more attempt.
                                if (response.ErrorMessage == Functions.GetErrorMsg("ValidationNoTries")) { ViewState["TriesOverLimit"] = response.ErrorMessage; }
                                else if (response.ErrorMessage == Functions.GetErrorMsg("ValidationTryAgain"))
                                {
                                    //increment number of tries
                                    byte tries = 0;
                                    // The counter lives in ViewState and starts at 0. On the third
                                    // try-again response, tries becomes 3, the message is replaced
                                    // by the no-tries text and stored as the lockout, so the next
                                    // submit stops at the TriesOverLimit check.
                                    if (ViewState["NumOfTries"] != null) { tries = Convert.ToByte(ViewState["NumOfTries"]); }

                                    tries++;
                                    ViewState["NumOfTries"] = tries;
                                    if (tries >= 3)
                                    {
                                        response.ErrorMessage = Functions.GetErrorMsg("ValidationNoTries");
                                        ViewState["TriesOverLimit"] = response.ErrorMessage;
                                    }
                                }

                                iError = response.ErrorMessage;
                            }
                            // An empty message on a failed order would otherwise look like
                            // success, so it is replaced by the general error.
                            if (String.IsNullOrEmpty(iError))
                            {
                                iError = Functions.GetErrorMsg("ValidationGenaralError");
                            }

                        }
                        else
                        {
                            // On approval, the customer's external ID is saved against the visit,
                            // and the service's order ID is kept for the local order insert and
                            // the eoid value.
                            Functions.SaveCustGUIDInfo(Convert.ToInt32(ViewState["VisitID"]), response.CustomerExternalId.ToString());
                            OrdersReferenceID = response.OrderId;     //order reference id  
                        }
                    }

                }

                // On this success path the card is recorded with the flag 1 and no error text. The
                // failure records further down pass 0 and the error text.
                if (iError.Length == 0)
                {
                    string CCNumberEnc = "";

                    if (Strings.Len(CCNumber.Text) > 0)
                    {
                        EncryptionRC4 enc1 = new EncryptionRC4();
                        // The number and CVV are encrypted with each EncryptionRC4 instance's own
                        // EncKey. Empty fields are stored as empty strings.
                        CCNumberEnc = enc1.Encrypt(CCNumber.Text, enc1.EncKey);
                    }

                    string CVV2Enc = "";

                    if (Strings.Len(CVV2.Text) > 0)
                    {
                        EncryptionRC4 enc2 = new EncryptionRC4();
                        CVV2Enc = enc2.Encrypt(CVV2.Text, enc2.EncKey);
                    }

                    //Save Credit Card entry
                    Functions.InsertCreditCardInfoWithBIN(Convert.ToInt32(ViewState["VisitID"]), iPageID, CCNumberEnc, CCType, CVV2Enc, NameOnCard.Text, Strings.Left(CCNumber.Text, 6), ExpirationMonth.SelectedValue, ExpirationYear.SelectedValue, true, 1, "", BinID);
                


                    //insert detail
                    DataTable dtCount = Functions.InsertOrderUsingSaleProcessDetailWithPromo(Convert.ToInt32(ViewState["VisitID"]), Int32.Parse(saleprocessdetailid.Value), hPromoCode.Value, ProductNames, OrdersReferenceID);
                    // The insert returns the new local OrderID, which is added to the redirect URL
                    // encrypted and URL-encoded as oid.
                    if (dtCount.Rows.Count > 0)
                    {
                        Encryption64 enCode = new Encryption64();
                        redirectURL = redirectURL + "&oid=" + System.Web.HttpUtility.UrlEncode(enCode.Encrypt(dtCount.Rows[0]["OrderID"].ToString(), "ENCRYPTION_KEY_PLACEHOLDER"));
                    }
                    else
                    {
                        // iError is empty here, so appending sets it to the general error.
                        iError += Functions.GetErrorMsg("ValidationGenaralError");
                    }

                    // Insert into invoice detail table for the trial product
                    string optionalSaleProcessDetailId = Functions.GetAppSettingValue("OptionalSaleProcessDetail");
                    // The setting is parsed before it is compared with "0", so it must always be
                    // numeric. The value "0" skips the extra invoice line.
                    int spdid = int.Parse(optionalSaleProcessDetailId);
                    if ((optionalSaleProcessDetailId != "0") && iError.Length == 0)
                    {
                        // dtCount has a row here, because an empty result would already have set
                        // iError.
                        Int32 orderId = Int32.Parse(dtCount.Rows[0]["OrderID"].ToString());

                        long nRows = Functions.InsertNewInvoiceDetail(orderId, spdid, "with free TropiCleanse trial", OrdersReferenceID);
                        // A failed invoice-detail insert only sets the label text and sends a
                        // report. iError stays empty, so the submit still redirects.
                        if (nRows <= 0)
                        {
                            errormsg.Text = "An error occurred while trying to process your order. Please try again.";
                            Functions.SendException(System.IO.Path.GetFileName(System.Web.HttpContext.Current.Request.Url.AbsolutePath), 0, new Exception(),
                                       "Insert invoice detail not success!");
                        }
                    }

                    if (iError.Length == 0)
                    {
                        Encryption64 enCode = new Encryption64();
                        // eoid carries the encrypted order reference; in test mode the empty
                        // reference is encrypted.
                        redirectURL = redirectURL + "&eoid=" + System.Web.HttpUtility.UrlEncode(enCode.Encrypt(OrdersReferenceID, "ENCRYPTION_KEY_PLACEHOLDER"));
                    }

                    // An error after the successful card record adds a second card record with
                    // status 0 and the error, so both entries exist for this attempt.
                    if (iError.Length > 0)
                    {
                        CCNumberEnc = "";

                        if (Strings.Len(CCNumber.Text) > 0)
                        {
                            EncryptionRC4 enc1 = new EncryptionRC4();
                            CCNumberEnc = enc1.Encrypt(CCNumber.Text, enc1.EncKey);
                        }

                        CVV2Enc = "";

                        if (Strings.Len(CVV2.Text) > 0)
                        {
                            EncryptionRC4 enc2 = new EncryptionRC4();
                            CVV2Enc = enc2.Encrypt(CVV2.Text, enc2.EncKey);
                        }

                        //Save Credit Card entry
                        Functions.InsertCreditCardInfoWithBIN(Convert.ToInt32(ViewState["VisitID"]), iPageID, CCNumberEnc, CCType, CVV2Enc, NameOnCard.Text, Strings.Left(CCNumber.Text, 6), ExpirationMonth.SelectedValue, ExpirationYear.SelectedValue, true, 0, iError, BinID);

                    }
                }
                else
                {
                    // Errors from the price, configuration or order-service steps still record the
                    // card attempt, with status 0 and the error text.
                    string CCNumberEnc = "";

                    if (Strings.Len(CCNumber.Text) > 0)
                    {
                        EncryptionRC4 enc1 = new EncryptionRC4();
                        CCNumberEnc = enc1.Encrypt(CCNumber.Text, enc1.EncKey);
                    }

                    string CVV2Enc = "";

                    if (Strings.Len(CVV2.Text) > 0)
                    {
                        EncryptionRC4 enc2 = new EncryptionRC4();
                        CVV2Enc = enc2.Encrypt(CVV2.Text, enc2.EncKey);
                    }

                    //Save Credit Card entry
                    Functions.InsertCreditCardInfoWithBIN(Convert.ToInt32(ViewState["VisitID"]), iPageID, CCNumberEnc, CCType, CVV2Enc, NameOnCard.Text, Strings.Left(CCNumber.Text, 6), ExpirationMonth.SelectedValue, ExpirationYear.SelectedValue, true, 0, iError, BinID);
                }

            }


        }
        catch (Exception ex)
        {
            // Any exception replaces the message with the general error and is reported under this
            // page's file name, so the user never sees the exception text.
            iError = Functions.GetErrorMsg("ValidationGenaralError");
            Functions.SendException(System.IO.Path.GetFileName(System.Web.HttpContext.Current.Request.Url.AbsolutePath), 0, ex, "Sub : btnSubmit_Click");
        }

        // Copies every incoming query value except vid and fpid, which the URL already carries in
        // its own form.
        for (int i = 0; i <= Request.QueryString.Count - 1; i++)
        {
            if ((Request.QueryString.GetKey(i) != "vid") && (Request.QueryString.GetKey(i) != "fpid"))
            {
                redirectURL = redirectURL + "&" + Request.QueryString.GetKey(i) + "=" + System.Web.HttpUtility.UrlEncode(Request.QueryString.Get(i));

            }
        }

        if (iError.Length == 0)
        {
            // RefPage is set only on success, and the redirect passes false so the rest of the
            // page lifecycle still runs.
            Session["RefPage"] = 1;
            Response.Redirect(redirectURL, false);

        }
        else
        {
            if (iError.Length > 0)
            {
                // The message is JavaScript-encoded before it is placed in the startup call to
                // backEndAlerts, and it is also shown in errormsg.
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "ale", "backEndAlerts('" + System.Web.HttpUtility.JavaScriptStringEncode(iError) + "')", true);
            }
            errormsg.Text = iError;

        }
    }
    /// <summary>
    /// Exposes the request's profile as DefaultProfile; the cast fails if the configured profile is
    /// of another type.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }

    protected global::System.Web.UI.WebControls.Literal ltrDrop;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl spnShipDate;

    protected global::System.Web.UI.WebControls.HiddenField hVisitID;

    protected global::System.Web.UI.WebControls.HiddenField hSessionID;

    protected global::System.Web.UI.WebControls.HiddenField hPageID;

    protected global::System.Web.UI.WebControls.HiddenField hCCType;

    protected global::System.Web.UI.WebControls.HiddenField hNameOnCard;

    protected global::System.Web.UI.WebControls.HiddenField hCCNumber;

    protected global::System.Web.UI.WebControls.HiddenField hCVV2;

    protected global::System.Web.UI.WebControls.HiddenField hExpMonth;

    protected global::System.Web.UI.WebControls.HiddenField hExpYear;

    protected global::System.Web.UI.WebControls.HiddenField bNewBillingAddress;

    /// <summary>
    /// Must hold an integer: it is parsed for the price lookup and the order insert and sent on as
    /// spid.
    /// </summary>
    protected global::System.Web.UI.WebControls.HiddenField saleprocessdetailid;

    protected global::System.Web.UI.WebControls.HiddenField OptionalSaleProcessDetail;

    /// <summary>
    /// The promo code goes unchanged to both the price lookup and the local order insert.
    /// </summary>
    protected global::System.Web.UI.WebControls.HiddenField hPromoCode;

    protected global::System.Web.UI.WebControls.HiddenField hPromoDiscount;

    protected global::System.Web.UI.WebControls.Label errormsg;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lbCardNumber;

    /// <summary>
    /// The raw card number is read here for the BIN lookup, the duplicate check, the order, the
    /// type fallback and the first six digits stored with the record.
    /// </summary>
    protected global::System.Web.UI.WebControls.TextBox CCNumber;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lbNameOnCard;

    protected global::System.Web.UI.WebControls.TextBox NameOnCard;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl dvHolderName;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lbExpDate;

    protected global::System.Web.UI.WebControls.DropDownList ExpirationMonth;

    protected global::System.Web.UI.WebControls.DropDownList ExpirationYear;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lbCVV2;

    protected global::System.Web.UI.WebControls.TextBox CVV2;

    protected global::System.Web.UI.WebControls.Button btnSubmit;

    protected global::System.Web.UI.HtmlControls.HtmlForm frmBilling;

    /// <summary>
    /// Receives the pixel markup written on first load; it stays empty when the visit has no PID or
    /// test mode does not ask for the pixel.
    /// </summary>
    protected global::System.Web.UI.WebControls.Literal ltrPixel;
}
