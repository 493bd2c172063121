/*
 * Logging contracts: severity levels, a LogInfo sink, and a bool-returning filter over channel,
 * source, severity and message.
 */
using System;
using UnityEngine;

namespace UberLogger
{
	public enum LogSeverity
	{
		Message,
		Warning,
		Error
	}
	
	public interface ILogger
	{
		void Log(LogInfo logInfo);	
	}
	
	public interface IFilter
	{
		bool ApplyFilter (string channel, UnityEngine.Object source, LogSeverity severity, object message, params object[] par);
	}
}
