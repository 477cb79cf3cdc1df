/*
 * Runs pages of the live test site through SiteFixture and checks their HTML, their log lines and
 * the database rows that the tests seed with Sql. The ranking tests share Ranked, which puts two
 * fresh players above all others. The captcha test writes a throwaway page to read the session's
 * code and removes it afterwards. Membership in the "site" collection keeps these tests from
 * running alongside the other site tests that change the same tables.
 */
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using static Sites.Tests.SiteFixture;

namespace Sites.Tests;

/// <summary>The error page, the captcha, the reference pages and Game.FrontWeb's return pages.</summary>
[Collection("site")]
public class PagesTests(SiteFixture site)
{
    private const string Reference = User + "ReferencePage/";

    [Fact]
    public void ErrorHandlerPageLogsTheMessage()
    {
        // A fresh value, so the log match cannot come from an earlier run.
        var message = "message-" + Guid.NewGuid().ToString("N");

        Get(User + "ErrorHandlerPage.aspx?message=" + message);

        Assert.Contains("HttpErrorHandlerPage - " + message, SiteLog());
    }

    [Fact]
    public void ValidateImageDrawsTheCodeThatTheSessionKeeps()
    {
        var cookies = new CookieContainer();
        var client = new HttpClient(new HttpClientHandler { CookieContainer = cookies });
        var gif = client.GetByteArrayAsync(User + "ValidateImage.aspx").Result;
        var hex = cookies.GetCookies(new Uri(User))["uc_verifycode_key"].Value;
        // The cookie holds the code as hex, with each byte XORed with the 11-character key,
        // repeated by index mod 11.
        var code = Encoding.UTF8.GetString(Convert.FromHexString(hex).Select((b, i) => (byte)(b ^ "CWH@ObteVel"[i % 11])).ToArray());
        var probe = Path.Combine(AppDir, "VerifyCodeProbe.aspx");
        // The probe prints the code kept in the session, so the same client, and with it the same
        // session cookie, must fetch it.
        File.WriteAllText(probe, "<%@ Page Language=\"C#\" %><%= UserHandlerWeb.App_Class.WebAppCommon.GetVerifyCode() %>");
        try
        {
            Assert.Equal("GIF8", Encoding.ASCII.GetString(gif, 0, 4));
            // A GIF stores its width and height as little-endian 16-bit values at bytes 6 and 8,
            // so this image is 90 by 28 pixels.
            Assert.Equal((90, 28), (BitConverter.ToUInt16(gif, 6), BitConverter.ToUInt16(gif, 8)));
            Assert.Matches("^[0-9]{4}$", code);
            Assert.Equal(code, client.GetStringAsync(User + "VerifyCodeProbe.aspx").Result);
        }
        finally
        {
            File.Delete(probe);
        }
    }

    [Fact]
    public void NoticeListsTheNewestNotices()
    {
        Sql("DELETE FROM News");
        for (var day = 1; day <= 7; day++)
            Sql("INSERT INTO News (Title, InfoType, Platform, IssueDate) VALUES (@p0, 2, 0, @p1)", "notice" + day, "2026-03-0" + day);
        // These rows are newer but differ in type or platform, so the default list must leave them
        // out.
        Sql("INSERT INTO News (Title, InfoType, Platform, IssueDate) VALUES ('other-type', 1, 0, '2026-04-01'), ('platform1', 2, 1, '2026-04-02')");

        string Titles(string query) => string.Join(",", Regex.Matches(Get(Reference + "Notice.aspx" + query), "<b>(.*?)</b>").Select(m => m.Groups[1].Value));

        // The five newest of the seven, newest first.
        Assert.Equal("notice7,notice6,notice5,notice4,notice3", Titles(""));
        Assert.Equal("notice7,notice6", Titles("?5096=2"));
        // With 5076=1, only the platform 1 row matches, so one title comes back even with 5096=3.
        Assert.Equal("platform1", Titles("?5076=1&5096=3"));
    }

    /// <summary>Two players on top of every ranking, the second with these words, and one with nothing.</summary>
    private ((string Account, int Id) First, (string Account, int Id) Second, (string Account, int Id) Outside) Ranked()
    {
        // Caps every existing player at 1,000,000 score and 1000 win score, so the two new players
        // lead both rankings whatever rows are already there.
        Sql("UPDATE Users SET Score = MIN(Score, 1000000), WinScore = MIN(WinScore, 1000)");
        var first = site.NewPlayer(score: 9_000_000_000);
        var second = site.NewPlayer(score: 8_234_567_890);
        // Integer division makes the second player's win score 8_234_567_890 / 1000 = 8_234_567,
        // the number WinRanking shows.
        Sql("UPDATE Users SET WinScore = Score / 1000, UnderWrite = 'my words' WHERE UserID IN (@p0, @p1)", first.Id, second.Id);
        return (first, second, site.NewPlayer());
    }

    [Fact]
    public void ScoreRankingShowsEveryoneAndThePlayer()
    {
        var players = Ranked();

        var page = Get(Reference + "ScoreRanking.aspx?userid=" + players.Second.Id);

        Assert.True(page.IndexOf("data-id=\"" + players.First.Id + "\"") < page.IndexOf("data-id=\"" + players.Second.Id + "\""));
        Assert.Contains("<span id=\"spUserRanking\">第2名</span>", page);
        Assert.Contains("<span id=\"spNickName\">" + players.Second.Account + "</span>", page);
        // The digits are grouped by threes with spaces.
        Assert.Contains("<span id=\"spScore\">8 234 567 890</span>", page);
        Assert.Contains("<span id=\"spUnderWrite\">my words</span>", page);
        Assert.Contains("<span id=\"spUserRanking\">未入围</span>", Get(Reference + "ScoreRanking.aspx?userid=" + players.Outside.Id));
        // A non-numeric id gives an empty place.
        Assert.Contains("<span id=\"spUserRanking\"></span>", Get(Reference + "ScoreRanking.aspx?userid=abc"));
    }

    [Fact]
    public void WinRankingShowsThePlayersPlace()
    {
        var players = Ranked();

        var page = Get(Reference + "WinRanking.aspx?UserId=" + players.Second.Id);

        Assert.Contains("<span id=\"spUserRanking\">您的排名：第2名</span>", page);
        Assert.Contains("<span id=\"spScore\">8 234 567</span>", page);
        Assert.Contains("<span id=\"spUserRanking\">暂未上榜</span>", Get(Reference + "WinRanking.aspx?UserId=" + players.Outside.Id));
    }

    [Fact]
    public void LuckDrawRendersAndStopsWhereItsStringsAreHidden()
    {
        Assert.Contains("id=\"consumeSpan\"", Get(Reference + "LuckDraw.aspx"));
        var withPlayer = Send(Client(), Reference + "LuckDraw.aspx?4780=" + site.NewPlayer().Id);
        // Found can only be seen here because the client does not follow the redirect.
        Assert.Equal(HttpStatusCode.Found, withPlayer.StatusCode);
    }

    [Fact]
    public void ShareRenders() => Assert.Contains("邀请好友一起玩", Get(Reference + "Share.aspx"));

    [Fact]
    public void FrontWebReturnPagesAnswerTheStandInsIds()
    {
        Assert.StartsWith("4750", Get(Front + "return_yee_url.aspx?4762=3972"));
        Assert.Equal("4750", Post(Front + "return_un_url.aspx", new Dictionary<string, string> { ["data"] = "4742", ["signMsg"] = "780" }));
        // Any other pair of values leaves the body blank once it is trimmed.
        Assert.Equal("", Post(Front + "return_un_url.aspx", new Dictionary<string, string> { ["data"] = "1", ["signMsg"] = "2" }).Trim());
    }
}
