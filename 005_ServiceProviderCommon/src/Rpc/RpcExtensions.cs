/*
 * Sends and receives enum values as notification payloads. The sender encodes the value's name as
 * UTF-8 text. The receiving wrapper decodes the text and parses it back into the enum, and it logs
 * an error instead of calling the action when parsing fails.
 */
using ServiceProvider.Common.Interfaces;
using System;
using System.Text;

namespace ServiceProvider.Common.Rpc {
	internal static class RpcExtensions {
		private readonly static Encoding _encoding = new UTF8Encoding(false, false);

		public static void Notify<TRpc, TEnum>(this TRpc connection, String method, TEnum parameter)
			where TEnum : Enum
			where TRpc : IRpc {
			connection.Notify(method, _encoding.GetBytes(parameter.ToString()));
		}

		public static Action<Byte[]> ToNotificationHandler<TEnum>(this Action<TEnum> action, ILogger logger) where TEnum : struct, Enum {
			return (Byte[] bytes) => {

				var methodName = _encoding.GetString(bytes);
				if (Enum.TryParse<TEnum>(methodName, out var value)) {
					action(value);
				} else {
					logger.LogError($"Ungültigen Wert \"" + methodName + $"\" für {typeof(TEnum).Name} erhalten");
				}
			};
		}
	}
}
