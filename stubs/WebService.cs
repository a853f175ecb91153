// Stand-in for the time tracker's web service (index.php), which can't be had here: an
// HttpListener on 127.0.0.1 answering webserver's actions from data.xml. Work is started and
// stopped in memory; uploaded pictures are written to a folder. The API key is ignored.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;

namespace stubs
{
    /// <summary>
    /// Serves requests one at a time on a background thread. Query-string and form-body fields are
    /// merged, and the action field picks a reply built from the loaded XML or from the works
    /// dictionary; unknown actions get an empty body, and other paths get a 404. Starting work
    /// numbers entries from one, and stopping or uploading finds them by pwid. An upload returns
    /// the work's picture count, or 0 when the work is missing or stopped, or the picture data is
    /// absent or not Base64.
    /// </summary>
    public class WebService
    {
        class Work
        {
            public string Uid, Pid, Type, Note, BackNote, StopNote;
            public bool Stopped;
            public int Pictures;
        }

        readonly XElement data;
        readonly string pictureFolder;
        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<int, Work> works = new Dictionary<int, Work>();

        public WebService(int port, string dataFile, string pictureFolder)
        {
            data = XElement.Load(dataFile);
            this.pictureFolder = pictureFolder;
            Directory.CreateDirectory(pictureFolder);
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            listener.Start();
            new Thread(() => { while (true) Answer(listener.GetContext()); }) { IsBackground = true }.Start();
        }

        void Answer(HttpListenerContext context)
        {
            string answer = "";
            if (context.Request.Url.AbsolutePath == "/index.php")
            {
                NameValueCollection fields = HttpUtility.ParseQueryString(context.Request.Url.Query);
                using (var body = new StreamReader(context.Request.InputStream))
                    fields.Add(HttpUtility.ParseQueryString(body.ReadToEnd()));
                answer = Act(fields);
            }
            else
                context.Response.StatusCode = 404;
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        string Act(NameValueCollection fields)
        {
            switch (fields["action"])
            {
                case "appsetting":
                    return data.Element("appsetting").ToString();
                case "login":
                    XElement user = data.Elements("userinfo").FirstOrDefault(u =>
                        (string)u.Element("user") == fields["user"] && (string)u.Element("password") == fields["password"]);
                    return user == null ? "" : Without(user, "password").ToString();
                case "project":
                    IEnumerable<XElement> projects = data.Elements("projectinfo").Where(p => (string)p.Element("user_id") == fields["uid"]);
                    if (!string.IsNullOrEmpty(fields["orderby"]))
                        projects = projects.OrderBy(p => (string)p.Element(fields["orderby"]), StringComparer.Ordinal);
                    return new XElement("projects", projects.Select(p => Without(p, "user_id"))).ToString();
                case "prowork":
                    return StartWork(fields);
                case "proworkstop":
                    return StopWork(fields["pwid"], fields["note"]);
                case "uploadSnap":
                    return UploadSnap(fields["pwid"], fields["pic_data"]).ToString();
            }
            return "";
        }

        static XElement Without(XElement element, string name)
        {
            var copy = new XElement(element);
            copy.Element(name).Remove();
            return copy;
        }

        static string WorkAnswer(int id)
        {
            return new XElement("projectwork", new XElement("projectwork_id", id)).ToString();
        }

        string StartWork(NameValueCollection fields)
        {
            bool known = data.Elements("userinfo").Any(u => (string)u.Element("user_id") == fields["uid"])
                && data.Elements("projectinfo").Any(p => (string)p.Element("project_id") == fields["pid"]);
            if (!known)
                return "";
            int id = works.Count + 1;
            works[id] = new Work { Uid = fields["uid"], Pid = fields["pid"], Type = fields["type"], Note = fields["note"], BackNote = fields["backnote"] };
            return WorkAnswer(id);
        }

        string StopWork(string pwid, string note)
        {
            Work work = Find(pwid);
            if (work == null || work.Stopped)
                return "";
            work.Stopped = true;
            work.StopNote = note;
            return WorkAnswer(int.Parse(pwid));
        }

        int UploadSnap(string pwid, string picData)
        {
            Work work = Find(pwid);
            if (work == null || work.Stopped || picData == null)
                return 0;
            byte[] picture;
            try { picture = Convert.FromBase64String(picData); }
            catch (FormatException) { return 0; }
            work.Pictures++;
            File.WriteAllBytes(Path.Combine(pictureFolder, "work" + pwid + "_" + work.Pictures + ".jpg"), picture);
            return work.Pictures;
        }

        Work Find(string pwid)
        {
            int id;
            Work work;
            return int.TryParse(pwid, out id) && works.TryGetValue(id, out work) ? work : null;
        }
    }
}
