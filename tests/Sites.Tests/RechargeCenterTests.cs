/*
 * Drives the recharge centre pages of the test site and checks their HTML, the database rows and
 * the player scores that follow. Orders go through PayConfirm first: NewOrder takes the order id
 * from the bill text it answers, and Notify or return_ali_url then credits that order. Card fills
 * insert a LivCard row with NewCard. That card is reached either through an encrypted token on
 * PayCardFill or by serial and password on paycardfillbypc. Settings are read from and written to
 * SystemSet directly.
 */
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using static Sites.Tests.SiteFixture;

namespace Sites.Tests;

/// <summary>The recharge centre, card fills, payment confirmation and its callbacks.</summary>
[Collection("site")]
public class RechargeCenterTests(SiteFixture site)
{
    private const string Center = User + "MobileRechargeCenter/";

    private static string Setting(string name) => (string)Sql("SELECT SetValue FROM SystemSet WHERE SetName = @p0", name);

    /// <summary>Asks PayConfirm for an order; answers its response.</summary>
    private static HttpResponseMessage Confirm(string channel, string account, string amount) =>
        Send(Client(), Center + "PayConfirm.aspx",
            new Dictionary<string, string> { ["__board"] = channel, ["__uid"] = account, ["__txtAmounts"] = amount });

    /// <summary>
    /// The bill text names the order as "账单 &lt;id&gt;：", and no match gives an empty string.
    /// </summary>
    private static string NewOrder(string account, int amount) =>
        Regex.Match(Confirm("ALIPAY", account, amount.ToString()).Content.ReadAsStringAsync().Result, "账单 (\\w+)：").Groups[1].Value;

    /// <summary>A card of 5000 score with that serial; answers its password's 16-character MD5.</summary>
    private static string NewCard(string serial, string password)
    {
        // Characters 8 to 23 of the 32-character hex digest are the 16-character form stored as
        // the card password.
        var md5 = Md5(password).Substring(8, 16);
        Sql("INSERT INTO LivCard (SerialID, Password, CardPrice, Score) VALUES (@p0, @p1, 50, 5000)", serial, md5);
        return md5;
    }

    private static string Notify(string orderId, string signature = null)
    {
        var timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
        // Signs the app id, app secret and timestamp with MD5 in lower-case hex, the same form
        // BCUtil.GetSign produces; a signature that is passed in is sent unchanged.
        signature ??= Md5(Setting("BeeCloudAppId") + Setting("BeeCloudAppSecret") + timestamp).ToLower();
        // The JSON is built by hand, so the order id and the signature must hold no quote or
        // backslash.
        var body = "{\"signature\":\"" + signature + "\",\"timestamp\":" + timestamp + ",\"channel_type\":\"ALI\",\"transaction_id\":\""
            + orderId + "\",\"uat\":\"u\",\"transaction_fee\":{\"total_fee\":2000,\"result_details\":\"TRADE_SUCCESS\"}}";
        return Client().PostAsync(Center + "notify.aspx", new StringContent(body, Encoding.UTF8, "application/json"))
            .Result.Content.ReadAsStringAsync().Result;
    }

    [Fact]
    public void RechargeCenterShowsThePlayerMinimumsPayTypeAndTabs()
    {
        var player = site.NewPlayer();
        // The assertions below expect data-tabs of 2,3, so tab 9 from this list is dropped by the
        // page.
        Sql("UPDATE SystemSet SET SetValue = '2,3,9' WHERE SetName = 'RechargeCenterEnabledTabs'");
        var page = Get(Center + "Mobile_Recharge_Center.aspx?sid=" + player.Id);
        // Restored before any assertion, so a failure cannot leave the changed list for other
        // tests, which expect 1,2,3.
        Sql("UPDATE SystemSet SET SetValue = '1,2,3' WHERE SetName = 'RechargeCenterEnabledTabs'");

        Assert.Contains("<span id=\"userName\">" + player.Account + "</span>", page);
        Assert.Contains("<span id=\"minAmountSpan\">10</span>", page);
        Assert.Contains("<span id=\"minAmountSpan2\">100</span>", page);
        Assert.Contains("<span id=\"minAmountSpan3\">1000</span>", page);
        Assert.Matches("id=\"alipay\"[^>]*checked", page);
        Assert.DoesNotMatch("id=\"(upop|shengpay|YBPay)\"[^>]*checked", page);
        Assert.Contains("data-tabs=\"2,3\"", page);
        Assert.Contains("<span id=\"userName\"></span>", Get(Center + "Mobile_Recharge_Center.aspx?sid=abc"));
    }

    [Fact]
    public void RechargeCenterGivesVisitorsAtTheSameTimeTheSameTabs()
    {
        // Thirty requests, fifteen at a time, must all get the same list, so loads running at once
        // must not change a visitor's tabs.
        var pages = Enumerable.Range(0, 30).AsParallel().WithDegreeOfParallelism(15)
            .Select(_ => Get(Center + "Mobile_Recharge_Center.aspx?sid=1")).ToList();

        Assert.All(pages, page => Assert.Contains("data-tabs=\"1,2,3\"", page));
    }

    /// <summary>
    /// Loads the page first for its __VIEWSTATE and __EVENTVALIDATION fields, which the postback
    /// needs, then posts with btnPay on the same client. It answers both pages joined, so the price
    /// from the first and the result from the second can be checked together.
    /// </summary>
    private static string FillCard(HttpClient client, string token, string account)
    {
        var page = Send(client, Center + "PayCardFill.aspx?tk=" + token).Content.ReadAsStringAsync().Result;
        string Hidden(string name) => Regex.Match(page, "id=\"" + name + "\" value=\"([^\"]*)\"").Groups[1].Value;
        var form = new Dictionary<string, string>
        {
            ["__VIEWSTATE"] = Hidden("__VIEWSTATE"), ["__EVENTVALIDATION"] = Hidden("__EVENTVALIDATION"),
            ["tokenHidden"] = token, ["txtAccounts"] = account, ["btnPay"] = "充值"
        };
        return page + Send(client, Center + "PayCardFill.aspx?tk=" + token, form).Content.ReadAsStringAsync().Result;
    }

    private static string CardToken(string serial, string md5)
    {
        var key = Setting("QQYouXiCenterKey");
        // The token is the copy code followed by the DES of serial, card MD5 and price 50, with
        // all of it encrypted again under the same key setting.
        return DesEncrypt(Setting("CardFillCopyCode") + DesEncrypt(serial + md5 + "50", key), key);
    }

    [Fact]
    public void PayCardFillShowsThePriceAndFillsTheCard()
    {
        var player = site.NewPlayer(score: 100);
        var token = CardToken("CARD00000000001", NewCard("CARD00000000001", "secret1"));

        var answer = FillCard(Client(), token, player.Account);

        Assert.Contains("<span id=\"txtCardPrice\">50</span>", answer);
        Assert.Contains("充值充值已成功提交,请稍等后查看您的充值结果", answer);
        // 100 to start with, plus the card's 5000.
        Assert.Equal(5100, Score(player.Id));
        Assert.Contains("SocketUserUpDownScore 127.0.0.1:8600 userId=" + player.Id + " score=5000", SiteLog());
    }

    [Fact]
    public void PayCardFillRefusesAUsedCardAndAnEmptyAccount()
    {
        var player = site.NewPlayer();
        var token = CardToken("CARD00000000002", NewCard("CARD00000000002", "secret2"));

        Assert.Contains("请先登录后再填入卡密进行充值", FillCard(Client(), token, ""));
        FillCard(Client(), token, player.Account);
        // The same token is refused the second time, because the fill before has already used the
        // card.
        Assert.Contains("您充值的卡号或密保卡不正确", FillCard(Client(), token, player.Account));
        // Credited once: the new player's 0 plus 5000.
        Assert.Equal(5000, Score(player.Id));
    }

    private static string FillByPc(string account, string serial, string password) =>
        Post(Center + "paycardfillbypc.aspx",
            new Dictionary<string, string> { ["1549gf"] = account, ["task3__1301"] = serial, ["task3__T1299"] = password });

    [Fact]
    public void PayCardFillByPcFillsTheCard()
    {
        var player = site.NewPlayer();
        NewCard("CARD00000000003", "secret3");

        Assert.Contains("alert('卡牌提交成功！面额可能由于不同游戏特点分批到帐，请以分批到帐的面额为准！')",
            FillByPc(player.Account, "CARD00000000003", "secret3"));
        // SQLite answers integers as Int64, so the id is widened to long for the comparison.
        Assert.Equal((long)player.Id, Sql("SELECT UserID FROM LivCard WHERE SerialID = 'CARD00000000003'"));
        Assert.Equal(5000, Score(player.Id));
    }

    [Fact]
    public void PayCardFillByPcWithoutAnAccountUsesNoCard()
    {
        NewCard("CARD00000000004", "secret4");

        var answer = FillByPc("", "CARD00000000004", "secret4");

        Assert.Contains("alert('暂时无法查询您的信息，请登陆后再操作！')", answer);
        Assert.DoesNotContain("卡牌提交成功", answer);
        // The card's UserID stays NULL, which Sql answers as DBNull.Value.
        Assert.Equal(DBNull.Value, Sql("SELECT UserID FROM LivCard WHERE SerialID = 'CARD00000000004'"));
    }

    [Fact]
    public void PayConfirmRecordsTheOrderAndAsksThePaymentService()
    {
        var player = site.NewPlayer();

        var alipay = Confirm("ALIPAY", player.Account, "20").Content.ReadAsStringAsync().Result;
        // An amount of 20 is billed as 2000 分 (20 × 100), while the order row keeps 20.
        var orderId = Regex.Match(alipay, "账单 (\\w+)：2000 分").Groups[1].Value;
        Assert.Equal((long)player.Id, Sql("SELECT UserID FROM OnLineOrder WHERE OrderID = @p0 AND OrderAmount = 20", orderId));

        var weixin = Confirm("WEIXIN", player.Account, "20").Content.ReadAsStringAsync().Result;
        var image = Regex.Match(weixin, "<img src=\"(/images/" + DateTime.Now.ToString("yyyyMMdd") + "/\\w+\\.png)\"").Groups[1].Value;
        // The image path starts with a slash, so the trailing slash is trimmed off User.
        var png = Client().GetAsync(User.TrimEnd('/') + image).Result;
        Assert.Equal("image/png", png.Content.Headers.ContentType.MediaType);

        var yee = Confirm("YEE", player.Account, "20");
        Assert.Equal(HttpStatusCode.Found, yee.StatusCode);
        Assert.Contains("channel=BC_YEE_WEB", yee.Headers.Location.ToString());
    }

    [Fact]
    public void PayConfirmRefusesNoChannelAndAnAmountUnderTheMinimum()
    {
        var player = site.NewPlayer();

        Assert.Contains("alert('未选择支付方式')", Confirm("", player.Account, "20").Content.ReadAsStringAsync().Result);
        Assert.Contains("alert('充值金额不得小于系统设置最小值10')", Confirm("ALIPAY", player.Account, "9").Content.ReadAsStringAsync().Result);
        // Neither refused request writes an order row.
        Assert.Equal(0L, Sql("SELECT COUNT(*) FROM OnLineOrder WHERE Accounts = @p0", player.Account));
    }

    [Fact]
    public void NotifyCreditsTheOrderOnce()
    {
        var player = site.NewPlayer();
        var orderId = NewOrder(player.Account, 20);

        Assert.Equal("SUCCESS", Notify(orderId));
        // A repeated notice for the same order must not credit it again.
        Notify(orderId);

        // 20 is credited as 2000 score once, not as 4000.
        Assert.Equal(2000, Score(player.Id));
    }

    [Fact]
    public void NotifyWithAWrongSignatureCreditsNothing()
    {
        var player = site.NewPlayer();
        var orderId = NewOrder(player.Account, 20);

        // A bad signature gets an empty answer and no credit.
        Assert.Equal("", Notify(orderId, "0123456789abcdef0123456789abcdef"));
        Assert.Equal(0, Score(player.Id));
    }

    [Fact]
    public void ReturnAliUrlCreditsAndShowsTheOrder()
    {
        var player = site.NewPlayer();
        var orderId = NewOrder(player.Account, 30);

        var page = Get(Center + "return_ali_url.aspx?trade_status=TRADE_SUCCESS&subject=" + orderId);

        Assert.Contains("<span id=\"lblOrderID\">" + orderId + "</span>", page);
        Assert.Contains("<span id=\"lblAccounts\">" + player.Account + "</span>", page);
        Assert.Contains("<span id=\"lblUserID\">" + player.Id + "</span>", page);
        Assert.Contains("<span id=\"lblOrderAmount\">30</span>", page);
        Assert.Contains("id=\"resultSuccess\"", page);
        Assert.DoesNotContain("id=\"resultError\"", page);
        // An order of 30 becomes 3000 score.
        Assert.Equal(3000, Score(player.Id));
    }

    [Fact]
    public void ReturnAliUrlWithAnotherStatusShowsTheErrorLine()
    {
        var player = site.NewPlayer();
        var orderId = NewOrder(player.Account, 30);

        var page = Get(Center + "return_ali_url.aspx?trade_status=WAIT_BUYER_PAY&subject=" + orderId);

        Assert.StartsWith("抱歉！系统错误，请联系客服。WAIT_BUYER_PAY", page);
        Assert.Contains("id=\"resultError\"", page);
        Assert.Equal(0, Score(player.Id));
        // The echoed status is HTML-encoded, so 1<2 shows as 1&lt;2.
        Assert.StartsWith("抱歉！系统错误，请联系客服。1&lt;2", Get(Center + "return_ali_url.aspx?trade_status=1%3C2&subject=" + orderId));
    }
}
