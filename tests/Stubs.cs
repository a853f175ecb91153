using System;
using System.IO;
using System.Threading;
using Xunit;

// Starts the stand-ins once for all tests, on ports of their own.
static class Stubs
{
    public static readonly string WebUrl = "http://127.0.0.1:18088/";
    public static readonly string SqlConnection = "Data Source=127.0.0.1,11433;User ID=test;Password=test;";
    public static readonly string Pictures = Path.Combine(Path.GetTempPath(), "stub-pictures-" + Guid.NewGuid().ToString("N"));

    static Stubs()
    {
        new stubs.WebService(18088, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.xml"), Pictures).Start();
        new stubs.SqlServer(11433).Start();
    }

    // Makes one call and waits for the event that answers it.
    public static T Answer<T>(Action<Action<T>> call)
    {
        T answer = default(T);
        var done = new ManualResetEvent(false);
        call(e => { answer = e; done.Set(); });
        Assert.True(done.WaitOne(20000), "no answer");
        return answer;
    }
}
