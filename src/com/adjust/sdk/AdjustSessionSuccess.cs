/*
 * Holds a successful session reported as a JSON string, reading Adid, the message and the
 * timestamp with the shared AdjustUtils helpers. If the string does not parse, every property
 * keeps its default. JsonResponse stays unset unless the nested response key holds an object.
 */
using System.Collections.Generic;

namespace com.adjust.sdk {
	public class AdjustSessionSuccess
	{
		public string Adid { get; set; }
		public string Message { get; set; }
		public string Timestamp { get; set; }
		public Dictionary<string, object> JsonResponse { get; set; }

		public AdjustSessionSuccess() { }

		public AdjustSessionSuccess(string jsonString) {
			var jsonNode = JSON.Parse(jsonString);
			if (jsonNode == null) {
				return;
			}

			Adid = AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyAdid);
			Message = AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyMessage);
			Timestamp = AdjustUtils.GetJsonString(jsonNode, AdjustUtils.KeyTimestamp);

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
			// Replaces any earlier response dictionary with one built from the given JSON.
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
