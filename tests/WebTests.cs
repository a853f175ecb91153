/*
 * Checks the web client webserver against the service at Stubs.WebUrl and, where what goes over
 * the wire matters, against a one-shot HttpListener. Every helper follows one pattern: subscribe
 * to the matching event, start the Async call, and let Stubs.Answer give back what the event's
 * handler passed to done. The expected values are the service's own data: users 1 and 2, projects
 * 10, 11 and 20, and a user 9 without projects.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using web;
using Xunit;

public class WebTests
{
    /// <summary>
    /// xUnit builds a new test-class instance per test, so each test gets a fresh client and the
    /// handlers its helpers subscribe do not carry over to other tests.
    /// </summary>
    readonly webserver server;

    public WebTests()
    {
        server = new webserver(Stubs.WebUrl);
    }

    userinfo Login(webserver client, string user, string password)
    {
        // Takes the client as a parameter so the same helper can log in against an unreachable
        // address.
        return Stubs.Answer<userinfo>(done => { client.user_loginEvent += (s, e) => done(e); client.user_loginAsync(user, password); });
    }

    projectinfo[] Projects(params string[] args)
    {
        return Stubs.Answer<projectinfo[]>(done =>
        {
            server.project_infoEvent += (s, e) => done(e);
            // One argument asks for a user's projects; a second names the field to order them by.
            if (args.Length == 1) server.project_infoAsync(args[0]); else server.project_infoAsync(args[0], args[1]);
        });
    }

    string StartWork(string uid, string pid)
    {
        projectwork work = Stubs.Answer<projectwork>(done => { server.projectworkEvent += (s, e) => done(e); server.projectwork_startAsync(uid, pid, "1", "begin"); });
        // Asserting Success here means callers only ever get a work id the service accepted.
        Assert.True(work.Success);
        return work.ProjectWorkId;
    }

    projectwork StopWork(string pwid)
    {
        return Stubs.Answer<projectwork>(done => { server.projectworstopkEvent += (s, e) => done(e); server.projectwork_stopAsync(pwid, "done"); });
    }

    int Upload(string pwid, string picData)
    {
        return Stubs.Answer<int>(done => { server.uploadSnapShotEvent += (s, e) => done(e); server.uploadSnapShotAsync(pwid, picData); });
    }

    // Answers one call on a port of its own with the given text, from another thread, as the call may
    // wait for its answer on the caller's; gives back the URL and body sent.
    static string[] ServeOnce(string answer, Action<webserver> call)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:18089/");
        listener.Start();
        try
        {
            // The continuation runs once the single request arrives: it reads the body, writes the
            // answer and returns the raw URL and the body.
            Task<string[]> served = listener.GetContextAsync().ContinueWith(context =>
            {
                string body = new StreamReader(context.Result.Request.InputStream).ReadToEnd();
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Result.Response.ContentLength64 = bytes.Length;
                context.Result.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Result.Response.Close();
                return new[] { context.Result.Request.RawUrl, body };
            });
            call(new webserver("http://127.0.0.1:18089/"));
            // Result blocks until that request has been answered; the port is fixed, so only one
            // ServeOnce can run at a time, and Stop in finally frees it even when the call throws.
            return served.Result;
        }
        finally { listener.Stop(); }
    }

    [Fact]
    public void SettingsAnswerTheServiceSettings()
    {
        appsetting settings = Stubs.Answer<appsetting>(done => { server.AppSettingEvent += (s, e) => done(e); server.AppSettingAsync(); });
        Assert.True(settings.Success);
        Assert.Equal("http://tracker.test/about", settings.AboutUrl);
        Assert.Equal("http://tracker.test/forgot", settings.ForgotUrl);
        Assert.Equal("http://tracker.test/help", settings.HelpUrl);
        Assert.Equal("http://tracker.test/signup", settings.NewAccoutUrl);
        Assert.Equal("Time Tracker", settings.WaterMark);
    }

    [Fact]
    public void LoginAnswersTheUser()
    {
        userinfo user = Login(server, "anna", "secret");
        Assert.True(user.Success);
        Assert.Equal("1", user.User_Id);
        Assert.Equal("anna", user.User);
        Assert.Equal("Anna Berg", user.UserName);
        Assert.Equal("anna@tracker.test", user.Eamil);
        Assert.Equal("http://tracker.test/report/1", user.ReportUrl);
        Assert.Equal("http://tracker.test/profile/1", user.ProfileUrl);
    }

    [Fact]
    public void LoginSendsThePasswordInTheBodyNotTheUrl()
    {
        string[] sent = null;
        // The empty answer only gives the login event something to deliver; the test looks at what
        // was sent, not at the result.
        Stubs.Answer<userinfo>(done => sent = ServeOnce("", client => { client.user_loginEvent += (s, e) => done(e); client.user_loginAsync("anna", "secret"); }));
        Assert.DoesNotContain("secret", sent[0]);
        Assert.Contains("password=secret", sent[1]);
    }

    [Fact]
    public void LoginErrorsTellAWrongPasswordFromNoServer()
    {
        userinfo wrong = Login(server, "anna", "wrong");
        Assert.False(wrong.Success);
        Assert.Equal("Invalid User/Password !", wrong.Error);
        // Nothing listens on port 1, so the client must report a connection error, worded unlike
        // the wrong password's.
        userinfo unreachable = Login(new webserver("http://127.0.0.1:1/"), "anna", "secret");
        Assert.False(unreachable.Success);
        Assert.Equal("Connection Error !", unreachable.Error);
    }

    [Fact]
    public void ProjectsAnswerTheUsersProjects()
    {
        projectinfo[] projects = Projects("1");
        Assert.True(projects[0].Success);
        Assert.Equal(new[] { "10", "11" }, projects.Select(p => p.ProjectId));
        projectinfo shop = projects[0];
        Assert.Equal("Web shop", shop.ProjectTitle);
        Assert.Equal("Nordic Goods", shop.ProjectBy);
        Assert.Equal("Shop front andcheckout.", shop.ProjectDesc);   // line breaks are dropped
        Assert.Equal("10", shop.ProjectCapTime);
        Assert.Equal("600", shop.ProjectCapHight);
        Assert.Equal("800", shop.ProjectCapWidth);
    }

    [Fact]
    public void AUserWithoutProjectsGetsAnEmptyList()
    {
        // A user without projects gets an empty array, not one element with Success false.
        Assert.Empty(Projects("9"));
    }

    [Fact]
    public void ProjectsFollowTheOrderAsked()
    {
        // Ordering by project_title puts project 11 before 10, the reverse of the unordered
        // answer.
        Assert.Equal(new[] { "11", "10" }, Projects("1", "project_title").Select(p => p.ProjectId));
    }

    [Fact]
    public void StartWorkAnswersANewWork()
    {
        string first = StartWork("1", "10");
        string second = StartWork("1", "11");
        Assert.NotEqual(first, second);
        Assert.True(int.Parse(first) > 0);
    }

    [Fact]
    public void StopWorkAnswersThatWorkOnlyOnce()
    {
        string pwid = StartWork("2", "20");
        projectwork stopped = StopWork(pwid);
        Assert.True(stopped.Success);
        Assert.Equal(pwid, stopped.ProjectWorkId);
        // A second stop of the same work fails, as does a stop of an id never started.
        Assert.False(StopWork(pwid).Success);
        Assert.False(StopWork("9999").Success);
    }

    [Fact]
    public void UploadStoresThePictureOfAStartedWork()
    {
        string pwid = StartWork("1", "10");
        byte[] picture = { 0xFF, 0xD8, 0xFF, 0xE0, 0x00, 0x10, 0x4A, 0x46, 0x49, 0x46, 0xFB, 0xEF };
        Assert.Equal(1, Upload(pwid, Convert.ToBase64String(picture)));
        Assert.Equal(2, Upload(pwid, Convert.ToBase64String(picture)));
        // The count is kept per work: the second upload answers 2 and is stored as
        // work<pwid>_2.jpg in Stubs.Pictures; an unknown work answers 0.
        Assert.Equal(picture, File.ReadAllBytes(Path.Combine(Stubs.Pictures, "work" + pwid + "_2.jpg")));
        Assert.Equal(0, Upload("9999", Convert.ToBase64String(picture)));
    }

    [Fact]
    public void StartAndUploadAtOnceEachSendTheirOwnFields()
    {
        string pwid = StartWork("1", "10");
        int pictures = 0;
        ServicePoint service = ServicePointManager.FindServicePoint(new Uri(Stubs.WebUrl));
        int limit = service.ConnectionLimit;
        service.ConnectionLimit = 1;   // the start waits for the settings' connection, the upload for the start's
        try
        {
            projectwork started = Stubs.Answer<projectwork>(done =>
            {
                server.projectworkEvent += (s, e) => done(e);
                server.AppSettingAsync();
                server.projectwork_startAsync("1", "11", "1", "begin");
                // Upload waits for its own answer; the test checks that the start's and the
                // upload's fields stay apart: the start succeeds for project 11 and the fresh
                // work's first picture counts 1.
                pictures = Upload(pwid, Convert.ToBase64String(new byte[] { 1, 2, 3 }));
            });
            Assert.True(started.Success);
            Assert.Equal(1, pictures);
        }
        finally { service.ConnectionLimit = limit; }
    }

    [Fact]
    public void UploadAnswersZeroWhenTheServiceAnswersNoNumber()
    {
        // An HTML body that is no number is answered as 0, the same value the service gives for an
        // unknown work.
        Assert.Equal(0, Stubs.Answer<int>(done => ServeOnce("<html>Server error</html>", client => { client.uploadSnapShotEvent += (s, e) => done(e); client.uploadSnapShotAsync("1", "AAAA"); })));
    }
}
