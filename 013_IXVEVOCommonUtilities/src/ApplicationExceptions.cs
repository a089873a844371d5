/*
 * Routes process-wide exception events to Trace output under a TraceSwitch: Init subscribes once
 * to the AppDomain's unhandled and first-chance events, which log at error and warning level.
 */
using System;
using System.Diagnostics;
using System.Runtime.ExceptionServices;

namespace IXVEVO.Common.Utilities
{
	public class ApplicationExceptions
	{
		private static bool Initialized = false;

		private static readonly TraceSwitch TraceSwitch = new TraceSwitch(nameof(ApplicationExceptions), nameof(ApplicationExceptions));
		public static void Init()
		{
			// Without this guard a second Init would subscribe both handlers again and log each
			// exception twice.
			if (Initialized) return;
			Initialized = true;
			AppDomain.CurrentDomain.UnhandledException += Unhandled;
			AppDomain.CurrentDomain.FirstChanceException += FirstChance;
		}

		public static void Unhandled(object sender, UnhandledExceptionEventArgs args)
		{
			var exception = (Exception)args.ExceptionObject;
			Trace.WriteLineIf(TraceSwitch.TraceError, exception);
		}

		public static void FirstChance(object source, FirstChanceExceptionEventArgs e)
		{
			Trace.WriteLineIf(TraceSwitch.TraceWarning, e.Exception);
		}
	}
}
