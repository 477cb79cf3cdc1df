/*
 * Exercises each action of the user handler by sending a GET with the action and its arguments in
 * the query string, parsing the JSON answer, checking its Code and Msg, and then confirming the
 * effect directly in the SQLite database. Each test creates its own players through the shared
 * fixture, so balances and orders from different tests don't collide. Several tests insert or
 * delete rows in News, ProxyInfo or Roulette to set up a case, and the roulette test restores its
 * table afterwards.
 */
using System.Net;
using System.Text.Json;
using Xunit;
using static Sites.Tests.SiteFixture;

namespace Sites.Tests;

/// <summary>Every action of ProxyHandler/User.ashx.</summary>
[Collection("site")]
public class UserHandlerTests(SiteFixture site)
{
    /// <summary>
    /// Everything after action= is sent as given, so callers must pass already escaped values; a
    /// non-JSON body makes Parse throw.
    /// </summary>
    private static JsonElement Call(string query) =>
        JsonDocument.Parse(Get(User + "ProxyHandler/User.ashx?action=" + query)).RootElement;

    private static int Code(JsonElement answer) => answer.GetProperty("Code").GetInt32();

    /// <summary>
    /// Msg arrives URL-encoded, so it is decoded before comparison with the expected text.
    /// </summary>
    private static string Msg(JsonElement answer) => WebUtility.UrlDecode(answer.GetProperty("Msg").GetString());

    /// <summary>
    /// Recharge with payType 201 accepts this upper-case MD5 hex of the player's password pw123 as
    /// the bank password.
    /// </summary>
    private static readonly string BankPassword = Md5("pw123");

    /// <summary>
    /// SQLite returns COUNT(*) as a long, so the cast is to long.
    /// </summary>
    private static long Orders(int userId) => (long)Sql("SELECT COUNT(*) FROM PayOrder WHERE UserID = @p0", userId);

    [Fact]
    public void RegUserCreatesAnAccountOnceOnly()
    {
        var first = Call("RegUser&Account=newcomer&pwd=pw");
        Assert.Equal((1, "请继续完善信息"), (Code(first), Msg(first)));
        Assert.Equal(1L, Sql("SELECT COUNT(*) FROM Users WHERE Accounts = 'newcomer'"));

        var again = Call("RegUser&Account=newcomer&pwd=pw");
        Assert.Equal((0, "该账号已注册"), (Code(again), Msg(again)));
    }

    [Fact]
    public void RegUserFollowsTheInvitationCode()
    {
        // An invitation code that names neither a proxy nor a player is refused with -1, and no
        // user row is written.
        Assert.Equal(-1, Code(Call("RegUser&Account=invited0&pwd=pw&Code=nosuchcode")));
        Assert.Equal(0L, Sql("SELECT COUNT(*) FROM Users WHERE Accounts = 'invited0'"));

        Sql("INSERT INTO ProxyInfo (Account) VALUES ('agent1')");
        var proxyId = Sql("SELECT ProxyID FROM ProxyInfo WHERE Account = 'agent1'");
        Assert.Equal(1, Code(Call("RegUser&Account=invited1&pwd=pw&Code=agent1")));
        // A code may also name a player; invited2 inherits invited1's agent, so both rows carry
        // agent1's ProxyID.
        Assert.Equal(1, Code(Call("RegUser&Account=invited2&pwd=pw&Code=invited1")));
        Assert.Equal(proxyId, Sql("SELECT BelongsAgent FROM Users WHERE Accounts = 'invited1'"));
        Assert.Equal(proxyId, Sql("SELECT BelongsAgent FROM Users WHERE Accounts = 'invited2'"));
    }

    [Fact]
    public void RechargeStoresTheOrderAtTheExchangeRate()
    {
        var player = site.NewPlayer();

        // payType 200 needs no bank password.
        var answer = Call($"Recharge&uid={player.Id}&amount=7&remark=r&payType=200");

        Assert.Equal((0, "充值成功"), (Code(answer), Msg(answer)));
        // Amount 7 is stored as Score 70000, a rate of 10000 per unit, with Status 0 for a pending
        // order.
        Assert.Equal(70000L, Sql("SELECT Score FROM PayOrder WHERE UserID = @p0 AND PayAmount = 7 AND Status = 0", player.Id));
        // A second order for the same player is accepted even without a remark.
        Assert.Equal(0, Code(Call($"Recharge&uid={player.Id}&amount=8&payType=200")));
    }

    [Fact]
    public void RechargeRefusesAWrongBankPasswordAndALongRemark()
    {
        var player = site.NewPlayer();

        // -6 answers a wrong bank password on payType 201, and -5 answers a 51-character remark;
        // neither writes an order, and the correct hash then succeeds.
        Assert.Equal(-6, Code(Call($"Recharge&uid={player.Id}&amount=7&remark=r&payType=201&pwd={Md5("wrong")}")));
        Assert.Equal(-5, Code(Call($"Recharge&uid={player.Id}&amount=7&remark={new string('x', 51)}&payType=200")));
        Assert.Equal(0L, Orders(player.Id));
        Assert.Equal(0, Code(Call($"Recharge&uid={player.Id}&amount=7&remark=r&payType=201&pwd={BankPassword}")));
    }

    [Fact]
    public void GetChargeListPagesTheOrdersNewestFirst()
    {
        var player = site.NewPlayer();
        // Orders for 1, 2 and 3 are placed in that order, so 3 is the newest.
        foreach (var amount in new[] { 1, 2, 3 }) Call($"Recharge&uid={player.Id}&amount={amount}&remark=r&payType=200");

        var page1 = Call($"GetChargeList&uid={player.Id}&pageindex=1&pagesize=2");
        var page2 = Call($"GetChargeList&uid={player.Id}&pageindex=2&pagesize=2");

        Assert.Equal(3, page1.GetProperty("AllCount").GetInt32());
        // With three orders and pagesize 2, page 1 holds the newest two (3, 2) and page 2 the
        // remaining one (1), while AllCount counts all three.
        Assert.Equal(new[] { 3L, 2L }, page1.GetProperty("Data").EnumerateArray().Select(o => o.GetProperty("PayAmount").GetInt64()));
        Assert.Equal(new[] { 1L }, page2.GetProperty("Data").EnumerateArray().Select(o => o.GetProperty("PayAmount").GetInt64()));
        // A non-numeric pageindex gets a validation message in place of data.
        Assert.Equal("pageindex必须为数字;", Msg(Call($"GetChargeList&uid={player.Id}&pageindex=x&pagesize=2")));
    }

    [Fact]
    public void GetSysNoticeAnswersTheNewestNotice()
    {
        // Emptying News first makes the -1 answer for "no notice" independent of other tests.
        Sql("DELETE FROM News");
        Assert.Equal(-1, Code(Call("GetSysNotice")));

        // Two InfoType 2 rows with different IssueDate values; the handler must pick the later one
        // and return its Description in Msg.
        Sql("INSERT INTO News (Title, Description, InfoType, IssueDate) VALUES ('a', 'older', 2, '2026-01-01'), ('b', 'newer', 2, '2026-02-01')");
        var answer = Call("GetSysNotice");

        Assert.Equal((0, "newer"), (Code(answer), Msg(answer)));
    }

    [Fact]
    public void RechargeCancelCancelsThePendingOrder()
    {
        var player = site.NewPlayer();
        Call($"Recharge&uid={player.Id}&amount=5&remark=r&payType=200");
        var orderId = Sql("SELECT OrderID FROM PayOrder WHERE UserID = @p0", player.Id);

        // The order id goes in bankPwd, and webPwd carries a marker unique to this order that must
        // not show up in the site log afterwards.
        Assert.Equal(0, Code(Call($"RechargeCancel&uid={player.Id}&bankPwd={orderId}&webPwd=web-pw-{orderId}")));
        Assert.Equal(2L, Sql("SELECT Status FROM PayOrder WHERE OrderID = @p0", orderId));
        Assert.DoesNotContain($"web-pw-{orderId}", SiteLog());
        // CancelRecharge is accepted as a second name for the action: the already cancelled order
        // gives -1, and an unknown order id gives -2.
        Assert.Equal(-1, Code(Call($"CancelRecharge&uid={player.Id}&bankPwd={orderId}&webPwd=note")));
        Assert.Equal(-2, Code(Call($"CancelRecharge&uid={player.Id}&bankPwd=987654&webPwd=note")));
    }

    [Fact]
    public void ResolveUidAnswersTheProxyAccount()
    {
        Sql("INSERT INTO ProxyInfo (Account) VALUES ('agent2')");
        // ProxyID is turned into text before encryption, so the uid carries the id's decimal
        // digits.
        var proxyId = Sql("SELECT ProxyID FROM ProxyInfo WHERE Account = 'agent2'").ToString();

        var answer = Call("ResolveUid&uid=" + DesEncrypt(proxyId));

        Assert.Equal((0, "agent2"), (Code(answer), answer.GetProperty("Account").GetString()));
        // A uid that does not decrypt to a known proxy is answered with -1.
        Assert.Equal(-1, Code(Call("ResolveUid&uid=garbage")));
    }

    [Fact]
    public void GetUserExchangeInfoSumsThePendingExchanges()
    {
        var player = site.NewPlayer(score: 0, insureScore: 321);
        // Two 201 orders (4 and 6) and one 200 order (50) are placed; ExchangePayAmount 10 shows
        // that only the 201 orders are summed.
        foreach (var amount in new[] { 4, 6 }) Call($"Recharge&uid={player.Id}&amount={amount}&remark=r&payType=201&pwd={BankPassword}");
        Call($"Recharge&uid={player.Id}&amount=50&remark=r&payType=200");

        var answer = Call($"GetUserExchangeInfo&uid={player.Id}");

        Assert.Equal(10, answer.GetProperty("ExchangePayAmount").GetInt64());
        Assert.Equal(321, answer.GetProperty("InsureScore").GetInt64());
        // VipLevel comes back as a JSON string, not a number.
        Assert.Equal("1", answer.GetProperty("VipLevel").GetString());
    }

    [Fact]
    public void GiftingMovesBankScoreAndGetGiftingListShowsIt()
    {
        var from = site.NewPlayer(insureScore: 1000);
        var to = site.NewPlayer(insureScore: 50);

        // Gifting checks the sender's login password pw123 in plain text, not its MD5.
        Assert.Equal(0, Code(Call($"Gifting&uid={from.Id}&amount=300&target={to.Account}&pwd=pw123")));

        // 1000 − 300 leaves 700 for the sender, and 50 + 300 gives 350 for the receiver.
        Assert.Equal((700, 350), (Score(from.Id, "InsureScore"), Score(to.Id, "InsureScore")));
        // Single requires exactly one gifting record in the receiver's list.
        var record = Call($"GetGiftingList&uid={to.Id}&pageindex=1&pagesize=10").GetProperty("Data").EnumerateArray().Single();
        Assert.Equal((from.Id, to.Id, 300), (record.GetProperty("SourceUserID").GetInt32(),
            record.GetProperty("TargetUserID").GetInt32(), record.GetProperty("SwapScore").GetInt32()));
    }

    [Fact]
    public void GiftingRefusesWrongPasswordsTargetsAndBalances()
    {
        var from = site.NewPlayer(insureScore: 100);
        var robot = site.NewPlayer();
        var disabled = site.NewPlayer();
        Sql("UPDATE Users SET IsRobot = 1 WHERE UserID = @p0", robot.Id);
        Sql("UPDATE Users SET Disabled = 1 WHERE UserID = @p0", disabled.Id);

        // Each refusal has its own code: -6 wrong password, -7 unknown target, -8 robot or
        // disabled target, 3 an amount above the 100 balance.
        Assert.Equal(-6, Code(Call($"Gifting&uid={from.Id}&amount=50&target={site.NewPlayer().Account}&pwd=wrong")));
        Assert.Equal(-7, Code(Call($"Gifting&uid={from.Id}&amount=50&target=nosuchplayer&pwd=pw123")));
        Assert.Equal(-8, Code(Call($"Gifting&uid={from.Id}&amount=50&target={robot.Account}&pwd=pw123")));
        Assert.Equal(-8, Code(Call($"Gifting&uid={from.Id}&amount=50&target={disabled.Account}&pwd=pw123")));
        Assert.Equal(3, Code(Call($"Gifting&uid={from.Id}&amount=101&target={site.NewPlayer().Account}&pwd=pw123")));
        // None of the refused gifts may change the sender's bank balance.
        Assert.Equal(100, Score(from.Id, "InsureScore"));
    }

    [Fact]
    public void GetRouletteListsThePrizes()
    {
        var prizes = Call("GetRoulette").GetProperty("Data").EnumerateArray().ToList();
        Assert.Equal(8, prizes.Count);
        // The eight Probability values add up to 100.
        Assert.Equal(100, prizes.Sum(p => p.GetProperty("Probability").GetInt32()));

        // The prize rows are copied to a scratch table, removed, and restored right after the
        // call; the assertion follows the restore, so a failure cannot leave Roulette empty for
        // other tests.
        Sql("CREATE TABLE Saved AS SELECT * FROM Roulette; DELETE FROM Roulette");
        var empty = Call("GetRoulette");
        Sql("INSERT INTO Roulette SELECT * FROM Saved; DROP TABLE Saved");
        Assert.Equal((1, "奖品维护中"), (Code(empty), Msg(empty)));
    }

    /// <summary>
    /// The answer is a plain number, not JSON: a prize position from 1 to 8, one for each of the
    /// eight prizes.
    /// </summary>
    [Fact]
    public void GetLuckDrawNumAnswersAPrizePosition() =>
        Assert.InRange(int.Parse(Get(User + "ProxyHandler/User.ashx?action=GetLuckDrawNum")), 1, 8);

    [Fact]
    public void CalculateLuckDrawChargesTheDrawAndGivesThePrize()
    {
        var player = site.NewPlayer(score: 1000);

        // mem carries the player id, and param=4 selects the draw whose results are checked below.
        var prize = Call($"CalculateLuckDraw&mem={player.Id}&param=4").GetProperty("Data")[0];

        // Starting from Score 1000, the draw leaves 900 and gives Gold 10 under PrizeId 201; the
        // answer and the database must agree.
        Assert.Equal((900, 10, 201), (prize.GetProperty("Score").GetInt64(), prize.GetProperty("Gold").GetInt64(), prize.GetProperty("PrizeId").GetInt32()));
        Assert.Equal((900, 10), (Score(player.Id), Score(player.Id, "Gold")));
        // Player id 0, which matches no player, is answered with Code 4.
        Assert.Equal(4, Code(Call($"CalculateLuckDraw&mem=0&param=4")));
    }
}
