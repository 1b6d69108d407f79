/*
 * Supplies the HTTP Basic authorization header. The credential pair is chosen once, when the type
 * is initialized, according to AppSettings.IsDebugBuild.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using JALRERA.Manager;
using JALRERA.Utility;

namespace _SQ.Scripts.Api.Http
{
    static class BasicAuthorize
    {
        private static readonly string UserName = AppSettings.IsDebugBuild ? string.Empty : "YOUR_BASIC_AUTH_USER";
        private static readonly string Password = AppSettings.IsDebugBuild ? string.Empty : "YOUR_BASIC_AUTH_PASSWORD";

        internal static Dictionary<string, string> Headers 
        {
            get 
            { 
                // A new dictionary is built on every read, so one caller's changes do not affect
                // another's. For example, user a and password b give "a:b" and the header "Basic
                // YTpi"; ASCII encoding turns any non-ASCII character into '?'.
                var headers = new Dictionary<string, string>();
                headers.Add("Authorization", "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(UserName + ":" + Password)));
                return headers;
            }
        }
    }
}
