/*
 * Launches both web sites through a shell script against a freshly deleted SQLite database, waits
 * until the user site answers, and gives tests static helpers to send HTTP requests, read and
 * change that database, and build the hashed or encrypted values the sites expect. The constructor
 * must finish polling before any test runs, because xUnit builds one shared instance for every
 * class in the "site" collection; Dispose then kills the whole process tree. Each helper call
 * opens its own HttpClient and SQLite connection, so requests share only the database file, and
 * players share only the counter.
 */
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Sites.Tests;

/// <summary>
/// Starts both sites with host/start.sh, as the README does, on a fresh database, and talks HTTP to them.
/// </summary>
public sealed class SiteFixture : IDisposable
{
    /// <summary>
    /// These ports must match USER_PORT and FRONT_PORT passed to the script below; tests build
    /// every request URL by appending a path to these bases.
    /// </summary>
    public const string User = "http://127.0.0.1:18080/", Front = "http://127.0.0.1:18081/";
    /// <summary>
    /// Resolved once during static initialization, before any fixture instance exists, so AppDir
    /// can be built from it.
    /// </summary>
    public static readonly string Root = FindRoot();
    public static readonly string AppDir = Path.Combine(Root, "src", "UserHandlerWeb");
    private readonly Process _site;
    private readonly StringBuilder _output = new();
    /// <summary>
    /// Incremented with Interlocked so concurrent NewPlayer calls each get a distinct account such
    /// as player1, player2.
    /// </summary>
    private int _players;

    public SiteFixture()
    {
        // Removing the database file makes every run start from an empty store; File.Delete does
        // nothing when the file is absent.
        File.Delete(Path.Combine(AppDir, "App_Data", "ObteVel.db"));
        var start = new ProcessStartInfo("bash", Path.Combine(Root, "host", "start.sh"))
        {
            RedirectStandardOutput = true, RedirectStandardError = true
        };
        start.Environment["USER_PORT"] = "18080";
        start.Environment["FRONT_PORT"] = "18081";
        start.Environment["FASTCGI_PORT"] = "19000";
        _site = Process.Start(start);
        // Both streams feed one buffer under a lock because the two handlers can fire on different
        // threads; the text is only read for the startup failure message.
        _site.OutputDataReceived += (_, e) => { lock (_output) _output.AppendLine(e.Data); };
        _site.ErrorDataReceived += (_, e) => { lock (_output) _output.AppendLine(e.Data); };
        _site.BeginOutputReadLine();
        _site.BeginErrorReadLine();
        // Polls once a second for up to five minutes; startup counts as done only when
        // Default.aspx on the user site returns a body containing Version, while refused
        // connections during boot are swallowed.
        for (var until = DateTime.Now.AddMinutes(5); ; Thread.Sleep(1000))
        {
            // An exited script or an expired deadline fails the whole collection, with the
            // captured console output attached for diagnosis.
            if (_site.HasExited || DateTime.Now > until) throw new Exception("the sites did not start:\n" + _output);
            try { if (Get(User + "Default.aspx").Contains("Version")) break; } catch (HttpRequestException) { }
        }
    }

    /// <summary>
    /// Redirects are not followed, so tests see 3xx answers themselves; the two-minute timeout
    /// allows for slow first requests.
    /// </summary>
    public static HttpClient Client() =>
        new(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromMinutes(2) };

    /// <summary>
    /// A null form means GET, otherwise the pairs go as a url-encoded POST; blocking on the task
    /// keeps the tests synchronous.
    /// </summary>
    public static HttpResponseMessage Send(HttpClient client, string url, IDictionary<string, string> form = null) =>
        (form == null ? client.GetAsync(url) : client.PostAsync(url, new FormUrlEncodedContent(form))).GetAwaiter().GetResult();

    public static string Get(string url) => Send(Client(), url).Content.ReadAsStringAsync().GetAwaiter().GetResult();

    public static string Post(string url, IDictionary<string, string> form) =>
        Send(Client(), url, form).Content.ReadAsStringAsync().GetAwaiter().GetResult();

    /// <summary>Runs SQL on the site's database (@p0, @p1 … are the values) and answers the first column of the first row.</summary>
    public static object Sql(string sql, params object[] values)
    {
        // Default Timeout=30 lets a command wait up to 30 seconds while the running site may hold
        // a lock on the same file.
        using var connection = new SqliteConnection("Data Source=" + Path.Combine(AppDir, "App_Data", "ObteVel.db") + ";Default Timeout=30");
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        // Parameters are named by position, so Sql("... @p0 ... @p1", a, b) binds a to @p0 and b
        // to @p1.
        for (var i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i]);
        // Statements that return no rows, such as UPDATE or DELETE, yield null here, which callers
        // ignore.
        return command.ExecuteScalar();
    }

    /// <summary>Registers a new player through User.ashx (password "pw123") and answers its account and id.</summary>
    public (string Account, int Id) NewPlayer(long score = 0, long insureScore = 0)
    {
        // Accounts come from the shared counter, so the first call registers player1, the next
        // player2, and so on.
        var account = "player" + Interlocked.Increment(ref _players);
        Get(User + "ProxyHandler/User.ashx?action=RegUser&pwd=pw123&Account=" + account);
        // The id is read back from Users rather than parsed from the handler's answer.
        var id = Convert.ToInt32(Sql("SELECT UserID FROM Users WHERE Accounts = @p0", account));
        // Balances are written straight into the database after registration, so a test can start
        // a player with any Score and InsureScore.
        Sql("UPDATE Users SET Score = @p1, InsureScore = @p2 WHERE UserID = @p0", id, score, insureScore);
        return (account, id);
    }

    /// <summary>The site's log4net file, as written so far.</summary>
    public static string SiteLog() => File.ReadAllText(Path.Combine(AppDir, "App_Data", "logs", "site.log"));

    /// <summary>
    /// column picks which Users column is read, for example Score(id, "InsureScore"); the value is
    /// converted to long.
    /// </summary>
    public static long Score(int userId, string column = "Score") =>
        Convert.ToInt64(Sql("SELECT " + column + " FROM Users WHERE UserID = @p0", userId));

    /// <summary>
    /// Convert.ToHexString yields upper-case hex, which is the form the tests send as bank
    /// passwords.
    /// </summary>
    public static string Md5(string text) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text)));

    /// <summary>DES as the library decrypts it: key and IV are the first 8 characters of the key's MD5.</summary>
    public static string DesEncrypt(string text, string key = "ObteVel")
    {
        using var des = DES.Create();
        // Eight ASCII characters give exactly the 8 bytes DES needs; the result is hex so it can
        // travel in a query string.
        var k = Encoding.ASCII.GetBytes(Md5(key)[..8]);
        var bytes = Encoding.UTF8.GetBytes(text);
        return Convert.ToHexString(des.CreateEncryptor(k, k).TransformFinalBlock(bytes, 0, bytes.Length));
    }

    /// <summary>
    /// Kill(true) ends the script and every child server it started, freeing the ports for the next
    /// run.
    /// </summary>
    public void Dispose() => _site.Kill(true);

    /// <summary>
    /// Walks up parent directories from the test binaries until one holds Sites.sln; if none does,
    /// GetDirectoryName eventually returns null and Path.Combine throws.
    /// </summary>
    private static string FindRoot()
    {
        var dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Sites.sln"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }
}

/// <summary>
/// The name ties every class marked [Collection("site")] to one shared SiteFixture, so the sites
/// start once for all of them.
/// </summary>
[CollectionDefinition("site")]
public class SiteCollection : ICollectionFixture<SiteFixture> { }
