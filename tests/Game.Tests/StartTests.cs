/*
 * Runs Host.dll twice, each time in its own dotnet process pointed at this test's data path, and
 * checks from the captured console output that the first run writes the save file and the second
 * one reads it back.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Game.Tests
{
	/// The start (host/), run as its README says, in a process of its own each time.
	public class StartTests : World
	{
		private string szRunStart()
		{
			ProcessStartInfo oStart = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"));
			oStart.RedirectStandardOutput = true;
			oStart.Environment["GAME_DATA_PATH"] = m_DataPath;
			using (Process oProcess = Process.Start(oStart))
			{
				// All output is read before WaitForExit, so a full output pipe cannot leave the
				// child blocked while the test waits on it.
				string szLog = oProcess.StandardOutput.ReadToEnd();
				oProcess.WaitForExit();
				Assert.True(oProcess.ExitCode == 0, szLog);
				return szLog;
			}
		}

		[Fact]
		public void SecondRunReadsBackWhatTheFirstSaved()
		{
			string szFirst = szRunStart();
			Assert.Contains("BatsInit asked for IntroCinema", szFirst);
			Assert.True(File.Exists(Path.Combine(m_DataPath, "levamp.pd2")), szFirst);

			string szSecond = szRunStart();
			Assert.Contains("Save file is valid.", szSecond);
			Assert.Contains("BatsInit asked for Frontend", szSecond);
			Assert.Contains("intro seen: True, coins: 0", szSecond);
		}
	}
}
