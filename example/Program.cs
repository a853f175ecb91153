// The start: settings, login, projects, start of work, a capture of the screen, its upload and the
// stop of work through web.webserver and MaxTool.Desktop, then SQLDB on a table of its own.
// Arguments: [web service URL] [user] [password] [SQL Server connection string]
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using MaxTool;
using MaxTool.Data;
using web;

/// <summary>
/// Runs the client flow once: read the service settings, log in, list the user's projects, start
/// work on the first, capture the primary screen with the settings' watermark, upload the picture,
/// stop the work, then try SQLDB's commands on a table of its own. Each webserver call answers
/// through an event whose handler stores the result in a local and sets the one shared
/// AutoResetEvent, and every call is followed by WaitOne, so the calls run strictly one after
/// another. The order is also a chain of data: the login gives the user id, the first project the
/// capture size, and the start the work id for upload and stop.
/// </summary>
static class Program
{
    static int Main(string[] args)
    {
        // Each argument falls back on its own default, so giving only a URL keeps the default
        // user, password and connection string.
        string url = args.Length > 0 ? args[0] : "http://127.0.0.1:8088/";
        string user = args.Length > 1 ? args[1] : "anna";
        string password = args.Length > 2 ? args[2] : "secret";
        string connection = args.Length > 3 ? args[3] : "Data Source=127.0.0.1,14330;User ID=sa;Password=any;";

        // An AutoResetEvent lets exactly one WaitOne through per Set, so one event can serve all
        // calls only because no call is started before the previous answer has been waited for.
        var answered = new AutoResetEvent(false);
        appsetting settings = null;
        userinfo login = null;
        projectinfo[] projects = null;
        projectwork work = null, stopped = null;
        int pictures = 0;
        var server = new webserver(url);
        server.AppSettingEvent += (s, e) => { settings = e; answered.Set(); };
        server.user_loginEvent += (s, e) => { login = e; answered.Set(); };
        server.project_infoEvent += (s, e) => { projects = e; answered.Set(); };
        server.projectworkEvent += (s, e) => { work = e; answered.Set(); };
        server.uploadSnapShotEvent += (s, e) => { pictures = e; answered.Set(); };
        server.projectworstopkEvent += (s, e) => { stopped = e; answered.Set(); };

        server.AppSettingAsync();
        answered.WaitOne();
        Console.WriteLine("settings: watermark '" + settings.WaterMark + "', help " + settings.HelpUrl);

        server.user_loginAsync(user, password);
        answered.WaitOne();
        if (!login.Success)
        {
            Console.WriteLine("login: " + login.Error);
            return 1;
        }
        Console.WriteLine("login: " + login.UserName + " (id " + login.User_Id + ", " + login.Eamil + ")");

        server.project_infoAsync(login.User_Id);
        answered.WaitOne();
        // Length is tested first so that projects[0] is never read from an empty array; a failed
        // answer comes as a first element with Success false, and both cases end with exit code 1.
        if (projects.Length == 0 || !projects[0].Success)
        {
            Console.WriteLine("projects: " + (projects.Length == 0 ? "none" : projects[0].Error));
            return 1;
        }
        foreach (projectinfo p in projects)
            Console.WriteLine("project " + p.ProjectId + ": " + p.ProjectTitle + " by " + p.ProjectBy + ", capture " + p.ProjectCapWidth + "x" + p.ProjectCapHight);
        projectinfo project = projects[0];

        server.projectwork_startAsync(login.User_Id, project.ProjectId, "1");
        answered.WaitOne();
        Console.WriteLine("work started: " + work.ProjectWorkId);

        // The project gives its capture size as strings, e.g. width "800" and height "600" become
        // Size(800, 600); int.Parse throws on anything that is not a number.
        var size = new Size(int.Parse(project.ProjectCapWidth), int.Parse(project.ProjectCapHight));
        Bitmap picture = new Desktop().CaptureImage(Screen.PrimaryScreen.Bounds, size, settings.WaterMark);
        Console.WriteLine("captured: " + picture.Width + "x" + picture.Height);
        // The picture is encoded as JPEG in memory and then sent to the service as Base64 text.
        var jpeg = new MemoryStream();
        picture.Save(jpeg, ImageFormat.Jpeg);

        server.uploadSnapShotAsync(work.ProjectWorkId, Convert.ToBase64String(jpeg.ToArray()));
        answered.WaitOne();
        Console.WriteLine("uploaded: the work has " + pictures + " picture(s)");

        server.projectwork_stopAsync(work.ProjectWorkId, "done");
        answered.WaitOne();
        Console.WriteLine("work stopped: " + (stopped.Success ? stopped.ProjectWorkId : stopped.Error));

        var db = new SQLDB(connection);
        // InsertCommand also runs the DDL; dropping the table first lets the program run again on
        // the same database.
        db.InsertCommand("DROP TABLE IF EXISTS example");
        db.InsertCommand("CREATE TABLE example (id INT, name NVARCHAR(20))");
        Console.WriteLine("insert: " + db.InsertCommand("INSERT INTO example (id, name) VALUES (1, 'first')"));
        Console.WriteLine("insert: " + db.InsertCommand("INSERT INTO example (id, name) VALUES (2, 'second')"));
        Console.WriteLine("update: " + db.UpdateCommand("UPDATE example SET name = 'changed' WHERE id = 2"));
        Console.WriteLine("single value: " + db.SelectSingleValue("SELECT name FROM example WHERE id = 2"));
        foreach (DataRow row in db.GetDataTable("SELECT id, name FROM example ORDER BY id").Rows)
            Console.WriteLine("row: " + row["id"] + " " + row["name"]);
        Console.WriteLine("delete: " + db.DeleteCommand("DELETE FROM example WHERE id = 1"));
        // The table ends with one row: 2, 'changed'.
        return 0;
    }
}
