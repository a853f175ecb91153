/*
 * Holds one project's identifier, title, description, author and three caption values, plus an
 * outcome flag, an error text and a creation timestamp; each property only stores and returns what
 * was last assigned.
 */
using System;

namespace web
{
	public class projectinfo
	{
        private string projectid;
        public string ProjectId
        {
            get { return projectid; }
            set { projectid = value; }
        }

        private string projecttitle;
        public string ProjectTitle
        {
            get { return projecttitle; }
            set { projecttitle = value; }
        }

        private string projectdesc;
        public string ProjectDesc
        {
            get { return projectdesc; }
            set { projectdesc = value; }
        }

        private string projectby;
        public string ProjectBy
        {
            get { return projectby; }
            set { projectby = value; }
        }

        /// <summary>
        /// The three caption values are kept as strings with no parsing or range checks, so callers
        /// must convert and validate any numbers themselves.
        /// </summary>
        private string projectcapt;
        public string ProjectCapTime
        {
            get { return projectcapt; }
            set { projectcapt = value; }
        }

        private string projectcaph;
        public string ProjectCapHight
        {
            get { return projectcaph; }
            set { projectcaph = value; }
        }

        private string projectcapw;
        public string ProjectCapWidth
        {
            get { return projectcapw; }
            set { projectcapw = value; }
        }

        private string error;
        public string Error
        {
            get { return error; }
            set { error = value; }
        }

        /// <summary>
        /// Success defaults to false, and nothing ties it to Error, so a caller must set both
        /// consistently.
        /// </summary>
        private bool success;
        public bool Success
        {
            get { return success; }
            set { success = value; }
        }

        /// <summary>
        /// Captured once when the object is constructed and read-only afterwards, so it stamps
        /// creation time rather than access time.
        /// </summary>
        private DateTime cur_tim = DateTime.Now;
        public DateTime Current_Time
        {
            get { return cur_tim; }
        }
	}
}
