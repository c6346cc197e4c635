/*
 * Turns failed Debug/Trace assertions into a visible alert. Fail breaks into an attached debugger
 * and collects the message, the detail and the source file:line of each stack frame that has
 * source. It shows them on the given page, runs the default handling, then throws AssertException
 * with the same text. All other trace output is discarded.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xamarin.Forms;

namespace BoardGames.UI
{
	class AssertException : Exception
	{
		public AssertException(string msg) : base(msg)
		{
		}
	}

	public class DebugTraceListener : DefaultTraceListener
	{
		Page mainPage = null;

		public DebugTraceListener(Page mainPage)
		{
			this.mainPage = mainPage;
		}

		public async override void Fail(string message, string detailMessage)
		{
			Debugger.Break();

			var lines = new[] { message, detailMessage, "at:" }.ToList();

			var sf = new StackTrace(true);
			for (int i = 0; i < sf.FrameCount; i++)
			{
				if (sf.GetFrame(i).HasSource())
					lines.Add(Path.GetFileName(sf.GetFrame(i).GetFileName()) + ":" + sf.GetFrame(i).GetFileLineNumber());
			}
			// Blank parts, such as an empty detailMessage, are dropped before joining.
			var msg = string.Join("\n", lines.Where(m => !string.IsNullOrWhiteSpace(m)));
			await mainPage.DisplayAlert("Assertion Failed", msg, "OK");
			base.Fail(message, detailMessage);
			throw new AssertException(msg);
		}

		public override void WriteLine(string message)
		{
		}

		public override void Write(string message)
		{
		}

		public override void Write(string message, string category)
		{
		}
	}
}
