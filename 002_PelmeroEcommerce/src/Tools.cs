using System;

namespace Pelmero.Ecommerce {
	public class Tools {
		/// <summary>
		/// The whole number of seconds from 1970-01-01 00:00 UTC to now, as sent in x_FP_Timestamp.
		/// </summary>
		public static string GetSecondsSince1970() {
			return ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds).ToString();
		}
	}
}
