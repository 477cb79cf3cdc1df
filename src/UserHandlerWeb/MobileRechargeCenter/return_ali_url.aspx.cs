/*
 * Shows the outcome of a payment return. A query string with any entries loads the order named by
 * its subject into the labels. A WAIT_SELLER_SEND_GOODS or TRADE_SUCCESS status asks the shared
 * OnLinePayOrder to record the recharge, and its reply picks the panel. Other statuses show the
 * error panel, and an empty query string hides both panels.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Collections.Specialized;
using ObteVel.BLL;
using ObteVel.Common;
namespace UserHandlerWeb.MobileRechargeCenter
{
    public class return_ali_url : System.Web.UI.Page
    {
        /// <summary>
        /// Created in the constructor, so InitData and Page_Load can use it without a null check.
        /// </summary>
        OnLinePayOrder onLinePayOrder;
        protected System.Web.UI.HtmlControls.HtmlGenericControl titleH2;
        protected System.Web.UI.HtmlControls.HtmlGenericControl resultSuccess;
        protected System.Web.UI.HtmlControls.HtmlGenericControl resultError;
        protected System.Web.UI.WebControls.Label lblAccounts;
        protected System.Web.UI.WebControls.Label lblUserID;
        protected System.Web.UI.WebControls.Label lblOrderAmount;
        protected System.Web.UI.WebControls.Label lblOrderID;

        protected void Page_Load(object sender, EventArgs e)
        {
            SortedDictionary<string, string> requestGet = GetRequestGet();
            if (requestGet.Count > 0)
            {
                string strPayID = Request.QueryString["subject"];
                string totalFee = Request.QueryString["total_fee"];
                string tradeStatus = Request.QueryString["trade_status"];

                // This runs before the status check, so the labels show the stored order for any
                // nonempty query string, whether or not the recharge is recorded.
                InitData(strPayID);
                if ((tradeStatus == "WAIT_SELLER_SEND_GOODS") || (tradeStatus == "TRADE_SUCCESS"))
                {
                    // A null or empty reply means the recharge was handled. Any text counts as a
                    // failure reason and only switches to the error panel.
                    string failReason = onLinePayOrder.HandleRechargeSuccess(strPayID, GameRequest.GetUserIP());
                    if (string.IsNullOrEmpty(failReason))
                    {
                        resultSuccess.Visible = true;
                        resultError.Visible = false;
                    }
                    else
                    {
                        resultSuccess.Visible = false;
                        resultError.Visible = true;
                    }

                    return;
                }
                // Written straight to the response, so it appears ahead of the rendered page.
                // HtmlEncode stops markup in the status from being interpreted.
                Response.Write("抱歉！系统错误，请联系客服。" + Server.HtmlEncode(tradeStatus));
                resultSuccess.Visible = false;
                resultError.Visible = true;
                return;
            }

            resultSuccess.Visible = false;
            resultError.Visible = false;
        }

        /// <summary>
        /// Copies each query string key into a dictionary sorted by key. A repeated name such as
        /// a=1&amp;a=2 appears once with value 1,2, since NameValueCollection joins the values.
        /// </summary>
        public SortedDictionary<string, string> GetRequestGet()
        {

            int i = 0;
            SortedDictionary<string, string> sArray = new SortedDictionary<string, string>();

            NameValueCollection coll = Request.QueryString;

            string[] requestItem = coll.AllKeys;

            for (i = 0; i < requestItem.Length; i++)
            {
                sArray.Add(requestItem[i], Request.QueryString[requestItem[i]]);
            }

            return sArray;
        }
        private void InitData(string strPayID)
        {
            DataSet dataSet;
            DataRow dataRow;

            dataSet = onLinePayOrder.GetOnLinePayOrder(strPayID);
            // Zero or several matching rows leave the labels at their markup defaults instead of
            // picking one row.
            if (dataSet.Tables[0].Rows.Count != 1)
            {
                return;
            }

            dataRow = dataSet.Tables[0].Rows[0];

            lblOrderID.Text = dataRow["PayOrderID"].ToString();
            lblAccounts.Text = dataRow["Accounts"].ToString();

            lblUserID.Text = dataRow["UserID"].ToString();

            lblOrderAmount.Text = dataRow["MoneyAmount"].ToString();
        }

        public return_ali_url()
        {
            onLinePayOrder = new OnLinePayOrder();
        }
    }
}
