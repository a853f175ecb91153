/*
 * Client for an HTTP endpoint at the base URL given to the constructor. Each public ...Async
 * method builds a request carrying the API key and an action name, starts it with the
 * HttpWebRequest Begin methods, and returns at once. The matching ...Completed callback reads the
 * whole reply, cleans it with RemoveTags, and walks it with XmlTextReader, copying element text
 * into a result object. It then raises the matching event with that object. Failures never reach
 * the caller as exceptions; they become Success = false with an Error text, or a zero count for
 * uploads. Requests share only serverUrl and API_KEY, and each carries its own HttpWebRequest
 * through AsyncState, so several can be in flight at once.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using System.Threading;


namespace web
{
    public class webserver
    {
        /// <summary>
        /// Base address that every request puts directly in front of "index.php", with no separator
        /// added, so a value ending in '/' gives '.../index.php'.
        /// </summary>
        private String serverUrl = "";
        /// <summary>
        /// Sent as key= in every request: in the query string for app settings, project list and
        /// stop, and in the form body for login, start and upload.
        /// </summary>
        private String API_KEY = "YOUR_API_KEY";
        public delegate void OwnerChangedEventHandler(object s, string newOwner);
        private OwnerChangedEventHandler FooEventHandler;

        public webserver(string url)
        {
            serverUrl = url;
        }

        /// <summary>
        /// The explicit add/remove accessors keep subscribers in a private delegate field.
        /// Completion callbacks can then null-check and invoke that field directly. The same
        /// pattern repeats for every event below.
        /// </summary>
        public event OwnerChangedEventHandler FooEvent
        {
            add { FooEventHandler += value; }
            remove { FooEventHandler -= value; }
        }

        // The web request we'll be making
        HttpWebRequest webRequest;


        private void StartWebRequest()
        {
            webRequest.BeginGetResponse(new AsyncCallback(FinishWebRequest), webRequest);
        }

        private void FinishWebRequest(IAsyncResult result)
        {
        }

        /// <summary>
        /// Despite its name, this removes no markup. It deletes carriage returns, line feeds and
        /// tabs, and turns double quotes into single quotes. For example, a\r\n\t"b" becomes a'b'.
        /// Every reply passes through here before XML parsing, so line breaks inside element text
        /// are lost ("x\ny" reads as "xy"). Double-quoted attributes still parse, because XML
        /// accepts single quotes.
        /// </summary>
        private string RemoveTags(string Value)
        {
            string newValue = Value;
        
            newValue = newValue.Replace("\r", "");
            newValue = newValue.Replace("\n", "");
            newValue = newValue.Replace("\r\n","");
            
            newValue = newValue.Replace("\t", "");
            newValue = newValue.Replace("\"", "'");
            return newValue;
        }

        private static ManualResetEvent allDone =
            new ManualResetEvent(false);

        public delegate void AppSettingEventHandler(object s, appsetting e);
        private AppSettingEventHandler AppSettingEventHandler_handler;
        /// <summary>
        /// Raised once per AppSettingAsync call with the parsed appsetting, whether the call
        /// succeeded or failed.
        /// </summary>
        public event AppSettingEventHandler AppSettingEvent
        {
            add { AppSettingEventHandler_handler += value; }
            remove { AppSettingEventHandler_handler -= value; }
        }


        /// <summary>
        /// Completion callback for BeginGetResponse; the request comes back through AsyncState.
        /// EndGetResponse throws WebException on network failure or a non-success HTTP status, and
        /// that lands in the catch below. The same catch handles malformed XML.
        /// </summary>
        private void AppSettingCompleted(IAsyncResult result)
        {
            appsetting settings = new appsetting();

            try
            {
                HttpWebResponse response = ((HttpWebRequest)result.AsyncState).EndGetResponse(result) as HttpWebResponse;
                Stream streamResponse = response.GetResponseStream();
                StreamReader streamRead = new StreamReader(streamResponse);
                String Response = RemoveTags(streamRead.ReadToEnd());
                // The body has already been read into memory, so the response can be closed before
                // parsing.
                response.Close();
                if (Response != "")
                {
                    StringReader stream = new StringReader(Response);
                    using (XmlTextReader reader = new XmlTextReader(stream))
                    {
                        // IsStartElement skips whitespace and end tags. For a known element,
                        // ReadString returns its text content. Unknown elements are ignored, and
                        // if an element repeats, the last value wins.
                        while (reader.Read())
                        {
                            if (reader.IsStartElement())
                            {
                                switch (reader.Name)
                                {
                                    // The root element is matched only so it falls through without
                                    // assigning anything.
                                    case "appsetting":
                                        break;
                                    case "about":
                                        settings.AboutUrl = reader.ReadString();
                                        break;
                                    case "forgot":
                                        settings.ForgotUrl = reader.ReadString();
                                        break;
                                    case "help":
                                        settings.HelpUrl = reader.ReadString();
                                        break;
                                    case "newaccount":
                                        settings.NewAccoutUrl = reader.ReadString();
                                        break;
                                    case "watermark":
                                        settings.WaterMark = reader.ReadString();
                                        break;
                                }
                            }
                        }
                    }
                    // Set even if no known element appeared; any field not in the reply keeps
                    // whatever value appsetting starts with.
                    settings.Success = true;
                }
                else
                {
                    settings.Success = false;
                    settings.Error = "Invalid User/Password !";
                }
            }
            catch (Exception)
            {
                // Fields assigned before the failure stay on settings; only Success and Error are
                // overwritten.
                settings.Error =  "Connection Error !";
                settings.Success = false;
            }



            if (AppSettingEventHandler_handler != null)
            {
                // The sender is a fresh object rather than this webserver, so subscribers cannot
                // use s to tell which instance replied.
                AppSettingEventHandler_handler(new object(), settings);
            }
        }

        /// <summary>
        /// All parameters travel in the query string, and the URL ends in '&amp;' after
        /// action=appsetting. ContentLength 0 declares an empty POST body, so the response is
        /// requested directly without opening a request stream.
        /// </summary>
        public void AppSettingAsync()
        {
            string url = serverUrl + "index.php?key=" + API_KEY + "&action=appsetting&";
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
            request.Method = "POST";
            request.ContentLength = 0;
            request.ContentType = "application/xml";
            request.BeginGetResponse(new AsyncCallback(AppSettingCompleted), request);
        }

        //--------------------------------------------------------
        public delegate void user_loginEventHandler(object s, userinfo e);
        private user_loginEventHandler user_loginEventHandler_handler;
        /// <summary>
        /// Raised once per user_loginAsync call with the parsed userinfo; Success tells subscribers
        /// whether login data arrived.
        /// </summary>
        public event user_loginEventHandler user_loginEvent
        {
            add { user_loginEventHandler_handler += value; }
            remove { user_loginEventHandler_handler -= value; }
        }


        /// <summary>
        /// Callback for BeginGetRequestStream, not for a response. It writes the form body, then
        /// calls the synchronous GetResponse, which blocks this callback's thread until the reply
        /// arrives. postBytes comes from the lambda closure because AsyncState already holds the
        /// request. An empty reply body is reported as "Invalid User/Password !".
        /// </summary>
        private void user_loginCompleted(IAsyncResult result, byte[] postBytes)
        {
            userinfo user = new userinfo();


            try
            {
                HttpWebRequest request = result.AsyncState as HttpWebRequest;
                Stream postStream = request.EndGetRequestStream(result);
                // The byte count written must match the ContentLength set in user_loginAsync, or
                // HttpWebRequest rejects the write or the close.
                postStream.Write(postBytes, 0, postBytes.Length);
                // Closing the stream finishes the body, and it must happen before GetResponse is
                // called.
                postStream.Close();
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                Stream streamResponse = response.GetResponseStream();
                StreamReader streamRead = new StreamReader(streamResponse);
                String Response = RemoveTags(streamRead.ReadToEnd());
                response.Close();
                if (Response != "")
                {
                    StringReader stream = new StringReader(Response);
                    using (XmlTextReader reader = new XmlTextReader(stream))
                    {
                        while (reader.Read())
                        {
                            if (reader.IsStartElement())
                            {
                                switch (reader.Name)
                                {
                                    case "userinfo":
                                        break;
                                    case "user_id":
                                        user.User_Id = reader.ReadString();
                                        break;
                                    case "user":
                                        user.User = reader.ReadString();
                                        break;
                                    case "username":
                                        user.UserName = reader.ReadString();
                                        break;
                                    // Matched exactly as the element name eamil; an element
                                    // spelled otherwise is ignored.
                                    case "eamil":
                                        user.Eamil = reader.ReadString();
                                        break;
                                    case "report":
                                        user.ReportUrl = reader.ReadString();
                                        break;
                                    case "profile":
                                        user.ProfileUrl = reader.ReadString();
                                        break;
                                }
                            }
                        }
                    }
                    user.Success = true;
                }
                else
                {
                    user.Success = false;
                    user.Error = "Invalid User/Password !";
                }
            }
            catch (Exception)
            {
                user.Error = "Connection Error !";
                user.Success = false;
            }



            if (user_loginEventHandler_handler != null)
            {
                user_loginEventHandler_handler(new object(), user);
            }
        }

        /// <summary>
        /// Builds key=...&amp;action=login&amp;user=...&amp;password=... as a form body. UrlEncode
        /// escapes '&amp;', '=' and spaces in the credentials, so a password such as a&amp;b b is
        /// sent as a%26b+b and cannot split into extra fields.
        /// </summary>
        public void user_loginAsync(string user, string password)
        {
            string datas = "";
            datas = datas + "user=" + WebUtility.UrlEncode(user) + "&";
            datas = datas + "password=" + WebUtility.UrlEncode(password);
            datas = "key=" + API_KEY + "&action=login&" + datas;
            string url = serverUrl + "index.php";
            // After UrlEncode the credential parts are all ASCII, so ASCII bytes carry them
            // unchanged; this array's length becomes ContentLength.
            byte[] postBytes = Encoding.ASCII.GetBytes(datas);
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = postBytes.Length;
            // The lambda captures postBytes so the callback can write it once the request stream
            // is ready.
            request.BeginGetRequestStream(result => user_loginCompleted(result, postBytes), request);
        }
        // ---------------- end -------------------

        // ---------------- project_info -------------------
        public delegate void project_infoEventHandler(object s, projectinfo []e);
        private project_infoEventHandler project_infoEventHandler_handler;
        /// <summary>
        /// Raised once per project_infoAsync call with every project parsed. Success and Error are
        /// only ever set on element 0.
        /// </summary>
        public event project_infoEventHandler project_infoEvent
        {
            add { project_infoEventHandler_handler += value; }
            remove { project_infoEventHandler_handler -= value; }
        }

        /// <summary>
        /// Each &lt;projectinfo&gt; start tag appends a new entry and advances projectIndex. Later
        /// field elements write into projects[projectIndex], the most recent entry. With two
        /// projectinfo blocks, the index goes 0 then 1, and a project_title inside the second block
        /// lands in projects[1].
        /// </summary>
        private void project_infoCompleted(IAsyncResult result)
        {
            List<projectinfo> projects = new List<projectinfo>();
            // -1 means no entry exists yet. The catch uses it to decide whether projects[0] must
            // be created.
            int projectIndex = -1;
            try
            {
                HttpWebResponse response = ((HttpWebRequest)result.AsyncState).EndGetResponse(result) as HttpWebResponse;
                Stream streamResponse = response.GetResponseStream();
                StreamReader streamRead = new StreamReader(streamResponse);
                String Response = RemoveTags(streamRead.ReadToEnd());
                response.Close();
                if (Response != "")
                {
                    StringReader stream = new StringReader(Response);
                    using (XmlTextReader reader = new XmlTextReader(stream))
                    {
                        while (reader.Read())
                        {
                            if (reader.IsStartElement())
                            {
                                switch (reader.Name)
                                {
                                    case "projectinfo":
                                        projects.Add(new projectinfo());
                                        projectIndex++;
                                        break;
                                    case "project_id":
                                        // If a field element comes before any projectinfo, the
                                        // index is -1 and the indexer throws
                                        // ArgumentOutOfRangeException. The catch then reports it
                                        // as "Connection Error !".
                                        projects[projectIndex].ProjectId = reader.ReadString();
                                        break;
                                    case "project_title":
                                        projects[projectIndex].ProjectTitle = reader.ReadString();
                                        break;
                                    case "project_by":
                                        projects[projectIndex].ProjectBy = reader.ReadString();
                                        break;
                                    case "project_desc":
                                        projects[projectIndex].ProjectDesc = reader.ReadString();
                                        break;

                                    case "project_capt":
                                        projects[projectIndex].ProjectCapTime = reader.ReadString();
                                        break;
                                    case "project_caph":
                                        projects[projectIndex].ProjectCapHight = reader.ReadString();
                                        break;
                                    case "project_capw":
                                        projects[projectIndex].ProjectCapWidth = reader.ReadString();
                                        break;
                                }
                            }
                        }
                    }
                    // A reply without any projectinfo element yields an empty list. Subscribers
                    // then get a zero-length array with no Success flag to read.
                    if (projects.Count > 0)
                        projects[0].Success = true;
                }
                else
                {
                    // With an empty reply nothing was added, so subscribers receive a zero-length
                    // array.
                    if (projects.Count > 0)
                        projects[0].Success = false;
                }
            }
            catch (Exception)
            {
                // Every Add also increments projectIndex, so a negative index means the list is
                // empty and element 0 has to exist before Error is set.
                if (projectIndex < 0)
                {
                    projects.Add(new projectinfo());
                }
                projects[0].Error = "Connection Error !";
                projects[0].Success = false;
            }

          

            if (project_infoEventHandler_handler != null)
            {
                project_infoEventHandler_handler(new object(), projects.ToArray());
            }
        }

        /// <summary>
        /// Passes an empty sort value, which leaves orderby out of the query.
        /// </summary>
        public void project_infoAsync(string UserId)
        {
            project_infoAsync(UserId, "");
        }

        /// <summary>
        /// uid is always sent, and orderby only when SortBy is not empty. For UserId "7" and SortBy
        /// "title" the query ends in action=project&amp;uid=7&amp;orderby=title.
        /// </summary>
        public void project_infoAsync(string UserId, string SortBy)
        {
            string datas = "";
            datas = datas + "uid=" + WebUtility.UrlEncode(UserId);
            if (SortBy != "")
            {
                datas = datas + "&orderby=" + WebUtility.UrlEncode(SortBy);
            }
            string url = serverUrl + "index.php?key=" + API_KEY + "&action=project&" + datas;
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
            request.Method = "POST";
            request.ContentLength = 0;
            request.ContentType = "application/xml";
            // Like AppSettingAsync, this sends a POST with an empty body and every parameter in
            // the URL.
            request.BeginGetResponse(new AsyncCallback(project_infoCompleted), request);
        }
        // ---------------- end -------------------

        // ---------------- projectwork_start  -------------------
        public delegate void projectworkEventHandler(object s, projectwork e);
        private projectworkEventHandler projectworkEventHandler_handler;
        /// <summary>
        /// Raised by projectworkCompleted after projectwork_startAsync, carrying the projectwork_id
        /// the server returned.
        /// </summary>
        public event projectworkEventHandler projectworkEvent
        {
            add { projectworkEventHandler_handler += value; }
            remove { projectworkEventHandler_handler -= value; }
        }
        /// <summary>
        /// Uses the same write-then-block flow as user_loginCompleted. Only projectwork_id is read
        /// from the reply. An empty body is reported as "Connection Error !" rather than a
        /// credentials message.
        /// </summary>
        private void projectworkCompleted(IAsyncResult result, byte[] postBytes)
        {
            projectwork work = new projectwork();
            try
            {
                HttpWebRequest request = result.AsyncState as HttpWebRequest;
                Stream postStream = request.EndGetRequestStream(result);
                postStream.Write(postBytes, 0, postBytes.Length);
                postStream.Close();
                WebResponse response = request.GetResponse();
                Stream streamResponse = response.GetResponseStream();
                StreamReader streamRead = new StreamReader(streamResponse);
                String Response = RemoveTags(streamRead.ReadToEnd());
                response.Close();
                
                if (Response != "")
                {
                    StringReader stream = new StringReader(Response);
                    using (XmlTextReader reader = new XmlTextReader(stream))
                    {
                        while (reader.Read())
                        {
                            if (reader.IsStartElement())
                            {
                                switch (reader.Name)
                                {
                                    case "projectwork":
                                        break;
                                    case "projectwork_id":
                                        work.ProjectWorkId = reader.ReadString();
                                        break;
                                }
                            }
                        }
                    }
                    work.Success = true;
                }
                else
                {
                    work.Success = false;
                    work.Error = "Connection Error !";
                }
            }
            catch (Exception)
            {
                work.Error = "Connection Error !";
                work.Success = false;
            }



            if (projectworkEventHandler_handler != null)
            {
                projectworkEventHandler_handler(new object(), work);
            }
        }

        
        /// <summary>
        /// Sends uid, type, pid, pwid, note and backnote as a form body behind key and
        /// action=prowork. The shorter overloads pass empty strings for the missing values, which
        /// sends pwid=0 and blank notes.
        /// </summary>
        public void projectwork_startAsync(string user_id, string project_id, string work_type, string note, string back_note, string project_work_id)
        {
            string datas = "";
            datas = datas + "uid=" + WebUtility.UrlEncode(user_id) + "&";
            datas = datas + "type=" + WebUtility.UrlEncode(work_type) + "&";
            datas = datas + "pid=" + WebUtility.UrlEncode(project_id) + "&";
            datas = datas + "pwid=0" + WebUtility.UrlEncode(project_work_id) + "&";
            datas = datas + "note= " + WebUtility.UrlEncode(note) + "&";
            datas = datas + "backnote= " + WebUtility.UrlEncode(back_note);
            datas = "key=" + API_KEY + "&action=prowork&" + datas;
            string url = serverUrl + "index.php";
            byte[] postBytes = Encoding.ASCII.GetBytes(datas);

            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            // KeepAlive false together with HTTP/1.0 makes each call open its own connection and
            // close it after the reply. Because chunked encoding is not available under 1.0,
            // ContentLength below must be exact.
            request.KeepAlive = false;
            request.ProtocolVersion = HttpVersion.Version10;
            request.ContentLength = postBytes.Length;
            request.BeginGetRequestStream(result => projectworkCompleted(result, postBytes), request);
        }
        /// <summary>
        /// Same request as the full overload, with empty back_note and project_work_id.
        /// </summary>
        public void projectwork_startAsync(string user_id, string project_id, string work_type, string note)
        {
            projectwork_startAsync(user_id, project_id,work_type, note, "", "");
        }
        /// <summary>
        /// Same request with empty note, back_note and project_work_id.
        /// </summary>
        public void projectwork_startAsync(string user_id, string project_id, string work_type)
        {
            projectwork_startAsync(user_id, project_id, work_type,"","","");
        }
        // ---------------- end -------------------


        // ---------------- projectwork_stop  -------------------
        public delegate void projectworkstopEventHandler(object s, projectwork e);
        private projectworkstopEventHandler projectworkstopEventHandler_handler;
        /// <summary>
        /// Delivers the same projectwork type as projectworkEvent, but only for replies to
        /// projectwork_stopAsync.
        /// </summary>
        public event projectworkstopEventHandler projectworstopkEvent
        {
            add { projectworkstopEventHandler_handler += value; }
            remove { projectworkstopEventHandler_handler -= value; }
        }

        /// <summary>
        /// Parsing matches projectworkCompleted. The response comes from EndGetResponse because
        /// this request has no body to write.
        /// </summary>
        private void projectworkstopCompleted(IAsyncResult result)
        {
            projectwork work = new projectwork();
            try
            {
                HttpWebResponse response = ((HttpWebRequest)result.AsyncState).EndGetResponse(result) as HttpWebResponse;
                Stream streamResponse = response.GetResponseStream();
                StreamReader streamRead = new StreamReader(streamResponse);
                String Response = RemoveTags(streamRead.ReadToEnd());
                response.Close();
                if (Response != "")
                {
                    StringReader stream = new StringReader(Response);
                    using (XmlTextReader reader = new XmlTextReader(stream))
                    {
                        while (reader.Read())
                        {
                            if (reader.IsStartElement())
                            {
                                switch (reader.Name)
                                {
                                    case "projectwork":
                                        break;
                                    case "projectwork_id":
                                        work.ProjectWorkId = reader.ReadString();
                                        break;
                                }
                            }
                        }
                    }
                    work.Success = true;
                }
                else
                {
                    work.Success = false;
                    work.Error = "Connection Error !";
                }
            }
            catch (Exception)
            {
                work.Error = "Connection Error !";
                work.Success = false;
            }



            if (projectworkstopEventHandler_handler != null)
            {
                projectworkstopEventHandler_handler(new object(), work);
            }
        }


        /// <summary>
        /// Both fields go in the query string, and the POST body is empty. For pwid "15" and notes
        /// "done early" the URL ends in action=proworkstop&amp;pwid=15&amp;note=done+early, since
        /// UrlEncode turns spaces into '+'.
        /// </summary>
        public void projectwork_stopAsync(string project_work_id, string notes)
        {
            string datas = "";
            datas = datas + "pwid=" + WebUtility.UrlEncode(project_work_id) + "&";
            datas = datas + "note=" + WebUtility.UrlEncode(notes);
            datas = "key=" + API_KEY + "&action=proworkstop&" + datas;
            string url = serverUrl + "index.php?" + datas;
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
            request.Method = "POST";
            request.ContentLength = 0;
            request.ContentType = "application/xml";
            request.BeginGetResponse(new AsyncCallback(projectworkstopCompleted), request);
        }

        // ---------------- end -------------------


        // ---------------- uploadSnapShot  -------------------
        public delegate void uploadSnapShotEventHandler(object s, int e);
        private uploadSnapShotEventHandler uploadSnapShotEventHandler_handler;
        /// <summary>
        /// Passes the number the server returns for the upload, or 0 when there is no readable
        /// number.
        /// </summary>
        public event uploadSnapShotEventHandler uploadSnapShotEvent
        {
            add { uploadSnapShotEventHandler_handler += value; }
            remove { uploadSnapShotEventHandler_handler -= value; }
        }

        /// <summary>
        /// The reply is taken as plain text, not XML. Every exception is swallowed without an error
        /// message. If the failure happens before the read, sresult keeps its starting "0", so a
        /// failed upload looks the same to subscribers as a reply of 0.
        /// </summary>
        private void uploadSnapShotCompleted(IAsyncResult result, byte[] postBytes)
        {
            string sresult = "0";
            try
            {
                HttpWebRequest request = result.AsyncState as HttpWebRequest;
                Stream postStream = request.EndGetRequestStream(result);
                postStream.Write(postBytes, 0, postBytes.Length);
                postStream.Close();
                WebResponse response = request.GetResponse();
                Stream streamResponse = response.GetResponseStream();
                StreamReader streamRead = new StreamReader(streamResponse);
                sresult = RemoveTags(streamRead.ReadToEnd());
                response.Close();
            }
            catch (Exception)
            {
            }



            short snapshots;
            // TryParse sets snapshots to 0 when the text is not an Int16. For example, "12" gives
            // 12, while "abc" or "40000" (beyond 32767) gives 0. The short then widens to the int
            // the event expects.
            Int16.TryParse(sresult, out snapshots);
            if (uploadSnapShotEventHandler_handler != null)
            {
                uploadSnapShotEventHandler_handler(new object(), snapshots);
            }
        }

        /// <summary>
        /// pic_data is URL-encoded into the form body, so the body length and ContentLength grow
        /// with the encoded size, not the raw size.
        /// </summary>
        public void uploadSnapShotAsync(string project_work_id, string pic_data)
        {
            string datas = "";
            datas = datas + "pwid=" + WebUtility.UrlEncode(project_work_id) + "&";
            datas = datas + "pic_data=" + WebUtility.UrlEncode(pic_data);
            datas = "key=" + API_KEY + "&action=uploadSnap&" + datas;
            string url = serverUrl + "index.php";

            byte[] postBytes = Encoding.ASCII.GetBytes(datas);
            HttpWebRequest request = (HttpWebRequest) HttpWebRequest.Create(url);
            // As in projectwork_startAsync, the upload goes out over HTTP/1.0 on a connection that
            // is not kept for reuse.
            request.KeepAlive = false;
            request.ProtocolVersion = HttpVersion.Version10;
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = postBytes.Length;
            // The lambda carries postBytes to uploadSnapShotCompleted, which writes it once the
            // request stream opens.
            request.BeginGetRequestStream(result => uploadSnapShotCompleted(result, postBytes), request);
        }

        // ---------------- end -------------------

	}
}
