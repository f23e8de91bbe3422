/*
 * Defines an IPC message with type code 28 whose two string properties are read from and written
 * to the message's JSON data under keys named like the properties.
 */
using System;
using Syroza.Selbevio;

namespace Syroza.Selbevio.Ipc.Messages
{
	public class AdxMessage:Message
	{
		public AdxMessage(string sender):base(sender)
		{
		}

		public override int Type
		{
			get
			{
				return 28;
			}
		}

		public string AdxMessageType {
			get {
				return GetJsonData<string> ("AdxMessageType");
			} set {
				SetJsonData ("AdxMessageType", value);
			}
		}

		public string AdxMessageData {
			get {
				return GetJsonData<string> ("AdxMessageData");
			} set {
				SetJsonData ("AdxMessageData", value);
			}
		}
	}
}
