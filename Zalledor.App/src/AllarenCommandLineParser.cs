using System;
using Zalledor.App;

namespace Zalledor.App
{
	/// <summary>
	/// Klasa analizująca parametry startowe programu.
	/// </summary>
	static class AllarenCommandLineParser
	{
		#region Methods

		/// <summary>
		/// Przetwarza dane startowe.
		/// </summary>
		public static AllarenAppStartConfig CreateStartArguments(string[] args)
		{
			// Both password flags start true and only "-pass_not_enc" clears them, so passwords
			// are treated as encrypted unless the switch is given.
			var config = new AllarenAppStartConfig { DbUserPassEnc = true, AllarenUserPassEnc = true };

			for (var i = 0; i < args.Length; i++)
			{
				var arg = args[i];
				// Number of leading positional arguments depends on the start command parsed so
				// far, e.g. commands above CreateReader up to UpdateDatabase take 10 slots (no
				// Allaren login), later ones take 5, and CreateReader, ReadImg and lower take all
				// 12.
				var offset = config.StartCommand > AllarenStartCommand.CreateReader && config.StartCommand != AllarenStartCommand.ReadImg
					? (config.StartCommand <= AllarenStartCommand.UpdateDatabase ? 10 : 5)
					: 12;

				// Wszystkie uruchomienia

				if (i < offset)
				{
					// Positions 0-11 are fixed by order; a missing argument leaves its field
					// unset, and an index below the offset with no case is skipped.
					switch (i)
					{
						case 0:
							config.LauncherName = arg;
							continue;
						case 1:
							config.LauncherVersion = arg;
							continue;
						case 2:
							config.LauncherPid = arg;
							continue;
						case 3:
							config.StartCommandName = arg;
							continue;

						case 4:
							config.ConfigFileName = arg;
							continue;

						case 5:
							config.AllarenProfile = arg;
							continue;

						case 6:
							// "host:port" splits on the first colon; an unparsable port falls back
							// to 5432.
							var p = arg.IndexOf(':');
							if (p < 0)
								config.DbAddress = arg;
							else
							{
								config.DbAddress = arg.Substring(0, p);
								config.DbPort = arg.Substring(p + 1).TryParseDefault<ushort>(5432);
							}
							continue;

						case 7:
							// Wymuszenie używania bazy dl testów bieżącej wersji.
							if (arg == "@branch")
								arg = "v20220303".Replace("/", "_");
							config.DbName = arg;
							continue;

						case 8:
							config.DbUser = arg;
							continue;

						case 9:
							config.DbUserPass = arg;
							continue;

						case 10:
							config.AllarenUserLogin = arg;
							continue;

						case 11:
							config.AllarenUserPass = arg;
							continue;
					}

					// Positional slots are never checked against the switches, so a switch placed
					// before the offset is consumed as a value.
					continue;
				}

				// Pozostałe parametry

				if (arg == "-pass_not_enc")
				{
					config.DbUserPassEnc = false;
					config.AllarenUserPassEnc = false;
				}
				else if (arg == "-safemode") // Bez uruchamiania wtyczek i ustawień niestandardowych
					config.SafeMode = true;

				else if (arg == "-debug") // Otwarcie wtyczki debugera
					config.DebugMode = true;

				else if (arg == "-appcheck")
					config.AppCheck = true;

				else if (arg == "-loadonly")
					config.LoadOnly = true;

				else if (arg == "-consolemode")
					config.ConsoleMode = true;

				else if (arg == "-ignorepatchcheck")
					config.IgnorePatchCheck = true;

				else if (arg == "-service")
					config.IsWindowsServiceMode = true;

				else if (arg == "-nologs")
					config.NoLogs = true;

				else if (arg == "-firstexceptions")
					config.FirstChanceExceptionHandler = true;

				else if (arg == "-logs")
					config.Logs = true;
			}

			// A leading dash on the profile is stripped once, e.g. "-main" becomes "main".
			if (config.AllarenProfile != null && config.AllarenProfile.StartsWith("-"))
				config.AllarenProfile = config.AllarenProfile.Substring(1);

			return config;
		}

		#endregion
	}
}
