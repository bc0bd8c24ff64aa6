/*
 * Holds a failed session reported as a JSON string, parsing Adid, the message, the timestamp, the
 * retry flag and a nested response object into properties. If the string does not parse, every
 * property keeps its default. JsonResponse is filled only when the nested value is an object.
 */
using System;
using System.Collections.Generic;

namespace com.adjust.sdk {
	public class AdjustSessionFailure
	{
		public string Adid { get; set; }
		public string Message { get; set; }
		public string Timestamp { get; set; }
		public bool WillRetry { get; set; }
		public Dictionary<string, object> JsonResponse { get; set; }

		public AdjustSessionFailure() { }

		public AdjustSessionFailure(string jsonString) {
			var jsonNode = JSON.Parse(jsonString);
			if (jsonNode == null) {
				return;
			}

			Adid = AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyAdid);
			Message = AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyMessage);
			Timestamp = AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyTimestamp);
			// Convert.ToBoolean accepts true or false in any letter case and returns false for a
			// null string; any other text throws.
			WillRetry = Convert.ToBoolean(AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyWillRetry));

			var innerJsonNode = jsonNode[AdjustUtils.KeyJsonResponse];
			if (innerJsonNode == null) {
				return;
			}

			var innerJsonObject = innerJsonNode.AsObject;
			if (innerJsonObject == null) {
				return;
			}

			JsonResponse = new Dictionary<string, object>();
			AdjustUtils.WriteJsonResponseDictionary(innerJsonObject, JsonResponse);
		}
		public void BuildJsonResponseFromString(string jsonResponseString) {
			var jsonResponseNode = JSON.Parse(jsonResponseString);
			if (jsonResponseNode == null) {
				return;
			}
			// Replaces any earlier response dictionary with a newly built one.
			JsonResponse = new Dictionary<string, object>();
			AdjustUtils.WriteJsonResponseDictionary(jsonResponseNode.AsObject, JsonResponse);
		}

		/// <summary>
		/// AdjustUtils turns JsonResponse back into a string.
		/// </summary>
		public string GetJsonResponse() {
			return AdjustUtils.GetJsonResponseCompact(JsonResponse);
		}
	}
}
