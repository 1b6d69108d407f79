/*
 * Reads fields from the server's JSON responses: the UID, the Result code as a success flag, and
 * Result.errorCode.
 */
using PrimeFramework.Utilities;
using UnityEngine;

namespace _SQ.Scripts.Manager
{
	public static class ApiUtility
	{
		public static string Uid(string json)
		{
			JsonNode result = JsonNode.Parse(json);
			return result["UID"].ToString();
		}

		public static bool IsSuccess(string json)
		{
			try
			{
				JsonNode result = JsonNode.Parse(json);
				string status = GetStatusCode(result);
				// Error is tested before success with substring matches, so any code containing
				// "error" fails even if it also contains "success".
				if (status.Contains("error"))
				{
					// {
					//   "Result":{"code":"error", "comment":"Error", "errorCode":"User_Notfound"}
					// }
					Debug.LogError("StatusError:" + GetComment(result));
					return false;
				}

				return status.Contains("success");
			}
			catch (System.NullReferenceException e)
			{
				// Only NullReferenceException is caught; it is logged with the raw json and the
				// response counts as failed.
				Debug.LogError("ParseError:" + json + e.Message);
				return false;
			}
		}

		private static string GetStatusCode(JsonNode result)
		{
			return result["Result"]["code"].ToString();
		}

		private static string GetComment(JsonNode result)
		{
			return result["Result"]["comment"].ToString();
		}

		public static string GetErrorCode(string json)
		{
			try
			{
				JsonNode result = JsonNode.Parse(json);
				return result["Result"]["errorCode"].ToString();
			}
			catch (System.NullReferenceException e)
			{
				Debug.LogError("ParseError:" + json + e.Message);
				// The string "None" stands for an unreadable errorCode.
				return "None";
			}
		}
	}
}
