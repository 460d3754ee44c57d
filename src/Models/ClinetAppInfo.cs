using System;

namespace ixvitor.Models
{
    //client app info
    public class ClinetAppInfo
    {
        public int Client_Code { get; set; }

        //password to call for access user apllication online
        public String CallerPassword { get; set; }

        /// <summary>
        /// Every new instance starts with this fixed caller password; Client_Code stays 0 until
        /// set.
        /// </summary>
        public ClinetAppInfo()
        {
            //password to call for access user apllication online
            CallerPassword = "CALLER_PASSWORD";
        }
    }
}
