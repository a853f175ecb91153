/*
 * Wraps a single project-work identifier with an error text, a success flag defaulting to false
 * and a read-only timestamp.
 */
using System;

namespace web
{
	public class projectwork
	{
        private string projectworkid;
        public string ProjectWorkId
        {
            get { return projectworkid; }
            set { projectworkid = value; }
        }

        private string error;
        public string Error
        {
            get { return error; }
            set { error = value; }
        }

        private bool success;
        public bool Success
        {
            get { return success; }
            set { success = value; }
        }

        /// <summary>
        /// Fixed at construction by the initializer; reading it later returns the same value.
        /// </summary>
        private DateTime cur_tim = DateTime.Now;
        public DateTime Current_Time
        {
            get { return cur_tim; }
        }
	}
}
