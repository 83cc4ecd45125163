/*
 * Wraps a scanner failure with its category, and the category name becomes the message, for
 * example "CannotConnect".
 */
using System;

namespace FTM.Media.Views.ScanMedia
{
	public class DeviceException : Exception
	{
		public enum ErrorType
		{
			Unknown,
			NotInstalled,
			CannotConnect,
			ActionFailed
		}

		public ErrorType Error { get; private set; }

		public DeviceException(Exception exception, ErrorType type)
			: base(Enum.GetName(typeof(ErrorType), type), exception)
		{
			Error = type;
		}
	}
}
