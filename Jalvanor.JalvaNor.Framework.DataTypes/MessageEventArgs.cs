/*
 * Carries a text message, and optionally the exception it came from, to event handlers.
 */
using System;

namespace Jalvanor.JalvaNor.Framework.DataTypes
{
	/// <summary>
	/// Event argument class for message sending purpose
	/// </summary>
	public class MessageEventArgs : EventArgs
	{
		string m_Message = String.Empty;
		Exception m_Error = null;

		public MessageEventArgs()
		{
		}

		public MessageEventArgs(string Message)
		{
			this.m_Message = Message;
			this.m_Error = null;
		}
		public MessageEventArgs(Exception Error)
		{
			// Error must not be null, because its Message is read at once.
			this.m_Message = Error.Message;
			this.m_Error = Error;
		}

		public string Message
		{
			get{return this.m_Message;}
		}

		public Exception Error
		{
			get{return this.m_Error;}
		}
	}
}
