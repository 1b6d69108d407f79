/*
 * Shared helpers for building API request parameters, plus a serializable shape for a response's
 * result and error fields. Query-parameter dictionaries and POST forms both store the uid under
 * the same key, so GET and POST calls identify the user the same way.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace _SQ.Scripts.Api
{
    public static class ApiParam
    {
        private const string UidName = "uid";

        public enum CustomerRankingType
        {
            Daily,
            Weekly,
            Monthly
        }

        /// <summary>
        /// Maps each ranking period to the lowercase string used as its request value; a value
        /// outside the three members falls through to string.Empty.
        /// </summary>
        internal static string DisplayName(this CustomerRankingType type)
        {
            switch (type)
            {
                case CustomerRankingType.Daily:
                    return "daily";
                case CustomerRankingType.Weekly:
                    return "weekly";
                case CustomerRankingType.Monthly:
                    return "monthly";
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds a new dictionary on every access, so a caller can add entries without affecting
        /// any other caller.
        /// </summary>
        internal static Dictionary<string, object> Empty => new Dictionary<string, object>();

        internal static Dictionary<string, object> SetUid(this JALRERA.Manager.IAuthenticationToken token)
        {
            var dic = new Dictionary<string, object>();
            dic.Add(UidName, token.GetUid());
            return dic;
        }

        public static void AddUid(this WWWForm self, JALRERA.Manager.IAuthenticationToken token)
        {
            self.AddField(UidName, token.GetUid());
        }
    }

    [Serializable]
    public class ApiResponse
    {
        public string result;
        public string error;

        internal bool IsSuccess => result.Equals("success");

        internal bool IsError => result == null && error != null;

        internal bool IsResultError => result != null && result.Equals("error");
    }
}
