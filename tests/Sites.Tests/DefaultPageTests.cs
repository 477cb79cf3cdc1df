/*
 * Checks that the user site's start page shows its version line, and that Game.FrontWeb's
 * return_yee_url.aspx begins with its error line and HTML-encodes the value it echoes after that
 * line.
 */
using Xunit;

namespace Sites.Tests;

[Collection("site")]
public class DefaultPageTests
{
    [Fact]
    public void DefaultShowsTheVersion() =>
        Assert.Contains("<span id=\"versionSpan\">Version:10022 S</span>", SiteFixture.Get(SiteFixture.User + "Default.aspx"));

    [Fact]
    public void FrontWebAnswersReturnYeeUrlWithItsErrorLine()
    {
        Assert.StartsWith("抱歉！系统错误，请联系客服。", SiteFixture.Get(SiteFixture.Front + "return_yee_url.aspx"));
        Assert.StartsWith("抱歉！系统错误，请联系客服。1&lt;2", SiteFixture.Get(SiteFixture.Front + "return_yee_url.aspx?4762=1%3C2"));
    }
}
