/*
 * Carries link addresses, an error message, a watermark text and a success flag as plain settable
 * values, with no validation; strings start as null and Success as false until assigned.
 */
using System;

namespace web
{
	public class appsetting
	{
        private string forgot;
        public string ForgotUrl
        {
            get { return forgot; }
            set { forgot = value; }
        }

        private string newaccount;
        public string NewAccoutUrl
        {
            get { return newaccount; }
            set { newaccount = value; }
        }

        private string help;
        public string HelpUrl
        {
            get { return help; }
            set { help = value; }
        }

        private string about;
        public string AboutUrl
        {
            get { return about; }
            set { about = value; }
        }

        private string error;
        public string Error
        {
            get { return error; }
            set { error = value; }
        }

        private string watermark;
        public string WaterMark
        {
            get { return watermark; }
            set { watermark = value; }
        }

        private bool success;
        public bool Success
        {
            get { return success; }
            set { success = value; }
        }

        /// <summary>
        /// The field initializer runs once at construction, so Current_Time reports when this
        /// object was created, not when it is read, and no setter can change it.
        /// </summary>
        private DateTime cur_tim = DateTime.Now;
        public DateTime Current_Time
        {
            get { return cur_tim; }
        }
	}
}
