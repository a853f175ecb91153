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
        private String serurl = "";
        private String API_KEY = "YOUR_API_KEY";
        public delegate void OwnerChangedEventHandler(object s, string newOwner);
        private OwnerChangedEventHandler FooEventHandler;

        public webserver(string url)
        {
            serurl = url;
        }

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
        private AppSettingEventHandler AppSettingEventHandler_hanlder;
        public event AppSettingEventHandler AppSettingEvent
        {
            add { AppSettingEventHandler_hanlder += value; }
            remove { AppSettingEventHandler_hanlder -= value; }
        }


        private void AppSettingComplited(IAsyncResult result)
        {
            appsetting rusult = new appsetting();


            int procountid = -1;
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
                                    case "appsetting":
                                        break;
                                    case "about":
                                        rusult.AboutUrl = reader.ReadString();
                                        break;
                                    case "forgot":
                                        rusult.ForgotUrl = reader.ReadString();
                                        break;
                                    case "help":
                                        rusult.HelpUrl = reader.ReadString();
                                        break;
                                    case "newaccount":
                                        rusult.NewAccoutUrl = reader.ReadString();
                                        break;
                                    case "watermark":
                                        rusult.WaterMark = reader.ReadString();
                                        break;
                                }
                            }
                        }
                    }
                    rusult.Success = true;
                }
                else
                {
                    rusult.Success = false;
                    rusult.Error = "Invalid User/Password !";
                }
            }
            catch (Exception e)
            {
                rusult.Error =  "Connection Error !";
                rusult.Success = false;
            }



            if (AppSettingEventHandler_hanlder != null)
            {
                AppSettingEventHandler_hanlder(new object(), rusult);
            }
        }

        public void AppSettingAsync()
        {
            string datas = "";
            string url = serurl + "index.php?key=" + API_KEY + "&action=appsetting&";
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
            request.ContentType = "application/x-www-form-urlencoded";
            request.Method = "POST";
            request.ContentLength = 0;
            request.ContentType = "application/xml";
            request.BeginGetResponse(new AsyncCallback(AppSettingComplited), request);
        }

        //--------------------------------------------------------
        public delegate void user_loginEventHandler(object s, userinfo e);
        private user_loginEventHandler user_loginEventHandler_hanlder;
        public event user_loginEventHandler user_loginEvent
        {
            add { user_loginEventHandler_hanlder += value; }
            remove { user_loginEventHandler_hanlder -= value; }
        }


        private void user_loginComplited(IAsyncResult result, byte[] postBytes)
        {
            userinfo rusult = new userinfo();


            try
            {
                HttpWebRequest request = result.AsyncState as HttpWebRequest;
                Stream postStream = request.EndGetRequestStream(result);
                postStream.Write(postBytes, 0, postBytes.Length);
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
                                        rusult.User_Id = reader.ReadString();
                                        break;
                                    case "user":
                                        rusult.User = reader.ReadString();
                                        break;
                                    case "username":
                                        rusult.UserName = reader.ReadString();
                                        break;
                                    case "eamil":
                                        rusult.Eamil = reader.ReadString();
                                        break;
                                    case "report":
                                        rusult.ReportUrl = reader.ReadString();
                                        break;
                                    case "profile":
                                        rusult.ProfileUrl = reader.ReadString();
                                        break;
                                }
                            }
                        }
                    }
                    rusult.Success = true;
                }
                else
                {
                    rusult.Success = false;
                    rusult.Error = "Invalid User/Password !";
                }
            }
            catch (Exception e)
            {
                rusult.Error = "Connection Error !";
                rusult.Success = false;
            }



            if (user_loginEventHandler_hanlder != null)
            {
                user_loginEventHandler_hanlder(new object(), rusult);
            }
        }

        public void user_loginAsync(string user, string password)
        {
            string datas = "";
            datas = datas + "user=" + WebUtility.UrlEncode(user) + "&";
            datas = datas + "password=" + WebUtility.UrlEncode(password);
            datas = "key=" + API_KEY + "&action=login&" + datas;
            string url = serurl + "index.php";
            byte[] postBytes = Encoding.ASCII.GetBytes(datas);
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.Method = "POST";
            request.ContentLength = postBytes.Length;
            request.BeginGetRequestStream(result => user_loginComplited(result, postBytes), request);
        }
        // ---------------- end -------------------

        // ---------------- project_info -------------------
        public delegate void project_infoEventHandler(object s, projectinfo []e);
        private project_infoEventHandler project_infoEventHandler_handler;
        public event project_infoEventHandler project_infoEvent
        {
            add { project_infoEventHandler_handler += value; }
            remove { project_infoEventHandler_handler -= value; }
        }

        private void project_infoComplited(IAsyncResult result)
        {
            List<projectinfo> rusult = new List<projectinfo>();
            int procountid = -1;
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
                                        rusult.Add(new projectinfo());
                                        procountid++;
                                        break;
                                    case "project_id":
                                        rusult[procountid].ProjectId = reader.ReadString();
                                        break;
                                    case "project_title":
                                        rusult[procountid].ProjectTitle = reader.ReadString();
                                        break;
                                    case "project_by":
                                        rusult[procountid].ProjectBy = reader.ReadString();
                                        break;
                                    case "project_desc":
                                        rusult[procountid].ProjectDesc = reader.ReadString();
                                        break;

                                    case "project_capt":
                                        rusult[procountid].ProjectCapTime = reader.ReadString();
                                        break;
                                    case "project_caph":
                                        rusult[procountid].ProjectCapHight = reader.ReadString();
                                        break;
                                    case "project_capw":
                                        rusult[procountid].ProjectCapWidth = reader.ReadString();
                                        break;
                                }
                            }
                        }
                    }
                    if (rusult.Count > 0)
                        rusult[0].Success = true;
                }
                else
                {
                    if (rusult.Count > 0)
                        rusult[0].Success = false;
                }
            }
            catch (Exception e)
            {
                if (procountid < 0)
                {
                    rusult.Add(new projectinfo());
                }
                rusult[0].Error = "Connection Error !";
                rusult[0].Success = false;
            }

          

            if (project_infoEventHandler_handler != null)
            {
                project_infoEventHandler_handler(new object(), rusult.ToArray());
            }
        }

        public void project_infoAsync(string UserId)
        {
            project_infoAsync(UserId, "");
        }

        public void project_infoAsync(string UserId, string ShortBy)
        {
            string datas = "";
            datas = datas + "uid=" + WebUtility.UrlEncode(UserId);
            if (ShortBy != "")
            {
                datas = datas + "&orderby=" + WebUtility.UrlEncode(ShortBy);
            }
            string url = serurl + "index.php?key=" + API_KEY + "&action=project&" + datas;
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
            request.ContentType = "application/x-www-form-urlencoded";
            request.Method = "POST";
            request.ContentLength = 0;
            request.ContentType = "application/xml";
            request.BeginGetResponse(new AsyncCallback(project_infoComplited), request);
        }
        // ---------------- end -------------------

        // ---------------- projectwork_start  -------------------
        public delegate void projectworkEventHandler(object s, projectwork e);
        private projectworkEventHandler projectworkEventHandler_hanlder;
        public event projectworkEventHandler projectworkEvent
        {
            add { projectworkEventHandler_hanlder += value; }
            remove { projectworkEventHandler_hanlder -= value; }
        }
        private void projectworkComplited(IAsyncResult result, byte[] postBytes)
        {
            projectwork rusult = new projectwork();
            try
            {
                HttpWebRequest request = result.AsyncState as HttpWebRequest;
                Stream postStream = (result.AsyncState as HttpWebRequest).EndGetRequestStream(result);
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
                                        rusult.ProjectWorkId = reader.ReadString();
                                        break;
                                }
                            }
                        }
                    }
                    rusult.Success = true;
                }
                else
                {
                    rusult.Success = false;
                    rusult.Error = "Connection Error !";
                }
            }
            catch (Exception e)
            {
                rusult.Error = "Connection Error !";
                rusult.Success = false;
            }



            if (projectworkEventHandler_hanlder != null)
            {
                projectworkEventHandler_hanlder(new object(), rusult);
            }
        }

        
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
            string url = serurl + "index.php";
            byte[] postBytes = Encoding.ASCII.GetBytes(datas);

            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.KeepAlive = false;
            request.ProtocolVersion = HttpVersion.Version10;
            request.ContentLength = postBytes.Length;
            request.BeginGetRequestStream(result => projectworkComplited(result, postBytes), request);
        }
        public void projectwork_startAsync(string user_id, string project_id, string work_type, string note)
        {
            projectwork_startAsync(user_id, project_id,work_type, note, "", "");
        }
        public void projectwork_startAsync(string user_id, string project_id, string work_type)
        {
            projectwork_startAsync(user_id, project_id, work_type,"","","");
        }
        // ---------------- end -------------------


        // ---------------- projectwork_stop  -------------------
        public delegate void projectworkstopEventHandler(object s, projectwork e);
        private projectworkstopEventHandler projectworkstopEventHandler_hanlder;
        public event projectworkstopEventHandler projectworstopkEvent
        {
            add { projectworkstopEventHandler_hanlder += value; }
            remove { projectworkstopEventHandler_hanlder -= value; }
        }

        private void projectworkstopComplited(IAsyncResult result)
        {
            projectwork rusult = new projectwork();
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
                                        rusult.ProjectWorkId = reader.ReadString();
                                        break;
                                }
                            }
                        }
                    }
                    rusult.Success = true;
                }
                else
                {
                    rusult.Success = false;
                    rusult.Error = "Connection Error !";
                }
            }
            catch (Exception e)
            {
                rusult.Error = "Connection Error !";
                rusult.Success = false;
            }



            if (projectworkstopEventHandler_hanlder != null)
            {
                projectworkstopEventHandler_hanlder(new object(), rusult);
            }
        }


        public void projectwork_stopAsync(string project_work_id, string notes)
        {
            string datas = "";
            datas = datas + "pwid=" + WebUtility.UrlEncode(project_work_id) + "&";
            datas = datas + "note=" + WebUtility.UrlEncode(notes);
            datas = "key=" + API_KEY + "&action=proworkstop&" + datas;
            string url = serurl + "index.php?" + datas;
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.Method = "POST";
            request.ContentLength = 0;
            request.ContentType = "application/xml";
            request.BeginGetResponse(new AsyncCallback(projectworkstopComplited), request);
        }

        // ---------------- end -------------------


        // ---------------- uploadSnapShot  -------------------
        public delegate void uploadSnapShotEventHandler(object s, int e);
        private uploadSnapShotEventHandler uploadSnapShotEventHandler_hanlder;
        public event uploadSnapShotEventHandler uploadSnapShotEvent
        {
            add { uploadSnapShotEventHandler_hanlder += value; }
            remove { uploadSnapShotEventHandler_hanlder -= value; }
        }

        private void uploadSnapShotComplited(IAsyncResult result, byte[] postBytes)
        {
            string sresult = "0";
            try
            {
                HttpWebRequest request = result.AsyncState as HttpWebRequest;
                Stream postStream = (result.AsyncState as HttpWebRequest).EndGetRequestStream(result);
                postStream.Write(postBytes, 0, postBytes.Length);
                postStream.Close();
                WebResponse response = request.GetResponse();
                Stream streamResponse = response.GetResponseStream();
                StreamReader streamRead = new StreamReader(streamResponse);
                sresult = RemoveTags(streamRead.ReadToEnd());
                response.Close();
            }
            catch (Exception e)
            {
                string strerror = Convert.ToString(e.InnerException);
            }



            short snapshots;
            Int16.TryParse(sresult, out snapshots);
            if (uploadSnapShotEventHandler_hanlder != null)
            {
                uploadSnapShotEventHandler_hanlder(new object(), snapshots);
            }
        }

        public void uploadSnapShotAsync(string project_work_id, string pic_data)
        {
            string datas = "";
            datas = datas + "pwid=" + WebUtility.UrlEncode(project_work_id) + "&";
            datas = datas + "pic_data=" + WebUtility.UrlEncode(pic_data);
            datas = "key=" + API_KEY + "&action=uploadSnap&" + datas;
            string url = serurl + "index.php";

            byte[] postBytes = Encoding.ASCII.GetBytes(datas);
            HttpWebRequest request = (HttpWebRequest) HttpWebRequest.Create(url);
            request.KeepAlive = false;
            request.ProtocolVersion = HttpVersion.Version10;
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.Method = "POST";
            request.ContentLength = postBytes.Length;
            request.BeginGetRequestStream(result => uploadSnapShotComplited(result, postBytes), request);
        }

        // ---------------- end -------------------

	}
}
