/*
 * Checks DBManager's server calls against the local server in Kit.Server. With no network, every
 * call answers "no_internet" at once and sends nothing. A refused connection, a 404, an empty
 * reply and an encrypted "null" reply each answer a failure. Requests carry the device fields, and
 * a validate link is resolved against SITE_ROOT unless it is already absolute. Ask turns a
 * callback call into its result, and Paths lists the request paths the server has recorded so far.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ServerTests : GameTest
{
    /// <summary>
    /// Runs the engine with a limit of 20 until the callback has stored a result. If none arrives
    /// the assertion fails the test, so Ask never returns null.
    /// </summary>
    static ServerResult Ask(Action<DBManager.ResultAction> call)
    {
        ServerResult r = null;
        call(x => r = x);
        Assert.True(Engine.RunUntil(() => r != null, 20));
        return r;
    }

    /// <summary>
    /// Copies the paths while holding the list's lock, the same lock StoreTests takes, so a request
    /// recorded meanwhile can't change the list mid-copy.
    /// </summary>
    static List<string> Paths() { lock (Kit.Server.Requests) return Kit.Server.Requests.ConvertAll(r => r.path); }

    [Fact]
    public void WithoutNetworkTheStartGoesOnAndEveryCallAnswersNoInternetAtOnce()
    {
        Application.internetReachability = NetworkReachability.NotReachable;
        // -1 is a marker: it still being -1 after the launch shows that no login reply set
        // sentButce, yet the start still reached SelectMode.
        Common.sentButce = -1;
        Assert.Equal("SelectMode", StartTests.Launch());
        Assert.Equal(-1, Common.sentButce);

        var got = new List<ServerResult>();
        DBManager.ResultAction keep = got.Add;
        DBManager.login(keep);
        DBManager.startGame(keep);
        DBManager.sendScore(100, 0.5f, keep);
        DBManager.leaderboard(0, 0, keep);
        DBManager.offers(keep);
        DBManager.validateOffer("v.php", keep);
        DBManager.checkServer(keep);
        DBManager.validatePurchase(new JSONObject(JSONObject.Type.OBJECT), keep);
        // The count is taken before the engine runs at all, so each of the eight callbacks must
        // have fired synchronously inside its call.
        Assert.Equal(8, got.Count);
        Assert.All(got, r => { Assert.False(r.state); Assert.Equal("no_internet", r.info); });
        // Running the engine afterwards and still finding no request paths shows that nothing was
        // sent later either.
        Engine.Run(1);
        Assert.Empty(Paths());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ServerErrorsAndEmptyRepliesAnswerFailures()
    {
        // Nothing listens on port 1, so the connection fails. The info must be a real error text,
        // not the "{}" of an empty reply.
        Common.SITE_ROOT = "http://127.0.0.1:1/";
        ServerResult closed = Ask(a => DBManager.login(a));
        Assert.False(closed.state);
        Assert.False(string.IsNullOrEmpty(closed.info));
        Assert.NotEqual("{}", closed.info);

        Common.SITE_ROOT = Kit.Server.Url;
        ServerResult missing = Ask(a => DBManager.validateOffer("missing.php", a));
        Assert.False(missing.state);
        Assert.Contains("404", missing.info);

        ServerResult empty = Ask(a => DBManager.validateOffer("yetiAnalytics.php", a));
        Assert.False(empty.state);
        Assert.Equal("{}", empty.info);

        // Writes an encrypted "null" and serves it from a file URI. The "{}" result shows the
        // reply is decrypted, and that a JSON null counts as a failure.
        string nullReply = Path.Combine(Application.temporaryCachePath, "null.txt");
        File.WriteAllText(nullReply, Encryption.Encrypt("null"));
        ServerResult nul = Ask(a => DBManager.validateOffer(new Uri(nullReply).AbsoluteUri, a));
        Assert.False(nul.state);
        Assert.Equal("{}", nul.info);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RequestsCarryTheDeviceFieldsAndValidateLinksResolve()
    {
        Kit.Server.SetOffers("[{\"validate_link\":\"v.php?o=1\",\"valid\":true},{\"validate_link\":\"http://h/full.php?o=2\",\"valid\":true}]");
        Application.platform = RuntimePlatform.IPhonePlayer;
        ServerResult login = Ask(a => DBManager.login(a));
        Assert.True(login.state);
        Assert.Equal(0, login.json["send_butce"].i);
        // The login body is the first recorded request. Its fields are checked against the values
        // the device and the app report.
        JSONObject sent = new JSONObject(Kit.Server.Requests[0].json);
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, sent["deviceId"].str);
        Assert.Equal("IPhonePlayer", sent["platform"].str);
        Assert.Equal(Application.version, sent["appVersion"].str);
        Assert.Equal(SystemInfo.deviceName, sent["deviceName"].str);
        Assert.Equal(Data.json["debugMode"].b ? 1 : 0, sent["debugState"].i);

        var extra = new JSONObject(JSONObject.Type.OBJECT);
        extra.AddField("productId", "p1");
        Assert.Equal("false", Ask(a => DBManager.validatePurchase(extra, a)).json["validated"].str);
        JSONObject purchase = new JSONObject(Kit.Server.Requests[1].json);
        Assert.Equal("p1", purchase["productId"].str);
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, purchase["deviceId"].str);

        Assert.Equal("true", Ask(a => DBManager.validateOffer("v.php?o=1", a)).json["validated"].str);
        // With SITE_ROOT pointing at a closed port, the absolute link still reaches the server, so
        // absolute links don't use SITE_ROOT. The recorded path drops the host.
        Common.SITE_ROOT = "http://127.0.0.1:1/";
        Assert.Equal("true", Ask(a => DBManager.validateOffer(Kit.Server.Url + "full.php?o=2", a)).json["validated"].str);
        Assert.Equal(new[] { "login.php", "validatePurchase.php", "v.php?o=1", "full.php?o=2" }, Paths());
        Assert.Empty(Engine.Exceptions);
    }
}
