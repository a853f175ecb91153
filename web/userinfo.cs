/*
 * Bundles a user's contact address, display name, two link addresses and identifiers with an
 * outcome flag, error text and creation timestamp; all values are stored unchecked and strings
 * stay null until set.
 */
using System;

namespace web
{
	public class userinfo
	{
        private string email;
        public string Eamil
        {
            get { return email; }
            set { email = value; }
        }

        private string username;
        public string UserName
        {
            get { return username; }
            set { username = value; }
        }

        private string report;
        public string ReportUrl
        {
            get { return report; }
            set { report = value; }
        }

        private string profile;
        public string ProfileUrl
        {
            get { return profile; }
            set { profile = value; }
        }

        /// <summary>
        /// User and User_Id are separate fields that nothing keeps in sync, so updating one leaves
        /// the other unchanged.
        /// </summary>
        private string user;
        public string User
        {
            get { return user; }
            set { user = value; }
        }

        private string user_id;
        public string User_Id
        {
            get { return user_id; }
            set { user_id = value; }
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
        /// Set from the clock only when the object is created, so it does not advance afterwards.
        /// </summary>
        private DateTime cur_tim = DateTime.Now;
        public DateTime Current_Time
        {
            get { return cur_tim; }
        }
    }
}
