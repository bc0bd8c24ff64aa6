/*
 * Holds the outcome of an authentication attempt: a status and an auth type, with string constants
 * for the known statuses and types, plus the user's id and credentials.
 */
namespace com.raldaRex.dv8.net
{
	public class AuthResult
	{
		//public results
		public string status;
		public string type;

		public string userId;
		public string login;
		public string pass;
		public string username;


		//authstatus
		public static string STATUS_NOT_LOGGED_IN		= "notloggedin";
		public static string STATUS_NO_AUTH_DATA		= "noauthdata";
		public static string STATUS_AUTH_OK				= "authok";
		
		//authType
		public static string AUTH_TYPE_GOOGLE			= "google";
		public static string AUTH_TYPE_HARDWARE			= "hw";

		/// <summary>
		/// The short form leaves user id, login, pass and username as empty strings rather than
		/// null.
		/// </summary>
		public AuthResult (string status, string type) : this(status, type, string.Empty, string.Empty, string.Empty, string.Empty)
		{
		}

		public AuthResult(string status, string type, string userId, string login, string pass, string username)
		{
			this.status = status;
			this.type = type;
			this.userId = userId;
			this.login = login;
			this.pass = pass;
			this.username = username;
		}
	}
}
