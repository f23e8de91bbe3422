/*
 * Returns JSON as an array, either the input itself or the items field of an object whose type is
 * "list". Any other input, including null, gives null; if reading the object throws, the error is
 * logged and null is returned.
 */
using System;

using Hyena.Json;

namespace Syroza.Selbevio.Data.Models
{
	internal class ListModelHelper
	{
		internal static JsonArray GetArrayFromJson(IJsonCollection json)
		{
			JsonArray array = json as JsonArray;
			if(array == null && json is JsonObject) {
				// Deal with API responses that contain object 'list'
				try {
					JsonObject json_obj = json as JsonObject;

					if (json_obj != null && json_obj["type"] as string == "list") {
						array = json_obj ["items"] as JsonArray;
					} 
				} catch(Exception e) {
					Hyena.Log.Error("ListModel", e, 
                        "Unable to convert APIList json object into a json array");   
				}
			}
			return array;
		}

    }
}
