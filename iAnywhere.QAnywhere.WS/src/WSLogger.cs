/*
 * Appends leveled lines to a log file. An entry is written only when its level is at most LogLevel
 * and a file is open; it is prefixed E. for level 1, W. for 2 and I. otherwise, stamped with local
 * time, and flushed at once. A default instance has level 0 and no file, so it logs nothing until
 * LogFile is set.
 */
using System;
namespace iAnywhere.QAnywhere.WS
{
	public class WSLogger
	{
		public WSLogger()
		{
			_logFile = "";
			_logLevel = 0;
			_writer = null;
		}
		public WSLogger(System.String logFile, int logLevel)
		{
			_logFile = logFile;
			_logLevel = logLevel;
			_writer = System.IO.File.CreateText(_logFile);
		}
		public System.String LogFile
		{
			// Closes any open writer, then recreates the file with File.CreateText, which
			// overwrites existing contents.
			set
			{
				if (_writer != null)
				{
					_writer.Close();
				}
				_logFile = value;
				_writer = System.IO.File.CreateText(_logFile);
			}
			
			get
			{
				return _logFile;
			}
		}
		
		public int LogLevel
		{
			set
			{
				_logLevel = value;
			}
			
			get
			{
				return _logLevel;
			}
		}
		
		public void  Log(int level, System.String msg)
		{
			if (_logLevel >= level && _writer != null)
			{
				System.String logMessage;
				if (level == 1)
					logMessage = "E.";
				else if (level == 2)
					logMessage = "W.";
				else
					logMessage = "I.";
				_writer.WriteLine("{0} {1} {2}", logMessage, System.DateTime.Now, msg);
				_writer.Flush();
			}
		}
		public void  Log(System.String msg, int level)
		{
			Log(level, msg);
		}
		/// <summary>
		/// The overloads taking objects check the level first, so ToString, OuterXml or reading a
		/// message body only runs when the entry would be kept.
		/// </summary>
		public void  Log(int level, System.String msg, System.Object obj)
		{
			if (_logLevel >= level)
				Log(level, msg + obj.ToString());
		}
		public void  Log(int level, System.String msg, System.Xml.XmlNode node)
		{
			if (_logLevel >= level)
				Log(level, msg + node.OuterXml);
		}
		/// <summary>
		/// Rewinds the message, then reads its whole body as UTF-8 text in 10 KB chunks.
		/// </summary>
		private System.String ReadMessageText(iAnywhere.QAnywhere.Client.QABinaryMessage msg)
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			int cc;
			System.String msgText = null;
			int bufSize = 1024 * 10;
			byte[] buf = new byte[bufSize];
			System.Text.UTF8Encoding decoder = new System.Text.UTF8Encoding();
			msg.Reset();
			while ((cc = msg.ReadBinary(buf, bufSize)) >= 0)
			{
				builder.Append(decoder.GetString(buf, 0, cc));
			}
			msgText = builder.ToString();
			return msgText;
		}
		public void  Log(int level, System.String msg, iAnywhere.QAnywhere.Client.QABinaryMessage qaMsg)
		{
			if (_logLevel >= level)
				Log(level, msg + ReadMessageText(qaMsg));
		}
		private System.String _logFile;
		private int _logLevel;
		private System.IO.StreamWriter _writer;
	}
}
