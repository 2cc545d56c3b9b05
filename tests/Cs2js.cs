using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Converter.Tests
{
	/// <summary>
	/// Runs the built cs2js.dll in a process, as a user starts it, and the output in node.
	/// </summary>
	static class Cs2js
	{
		static (int ExitCode, string Output) Start(string program, params string[] args)
		{
			var info = new ProcessStartInfo(program) { RedirectStandardOutput = true, RedirectStandardError = true };
			foreach (var arg in args)
			{
				info.ArgumentList.Add(arg);
			}
			using (var process = Process.Start(info))
			{
				string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
				process.WaitForExit();
				return (process.ExitCode, output);
			}
		}

		public static (int ExitCode, string Output) Run(params string[] args)
		{
			var all = new string[args.Length + 1];
			all[0] = Path.Combine(AppContext.BaseDirectory, "cs2js.dll");
			args.CopyTo(all, 1);
			return Start("dotnet", all);
		}

		/// <summary>
		/// Converts the sources, each written to a file of its own, into one output; returns
		/// the JavaScript and what cs2js printed.
		/// </summary>
		public static (string Js, string Output) Convert(params string[] sources)
		{
			string folder = Directory.CreateTempSubdirectory("cs2js").FullName;
			var args = new string[sources.Length + 1];
			for (int i = 0; i < sources.Length; i++)
			{
				args[i] = Path.Combine(folder, "in" + i + ".cs");
				File.WriteAllText(args[i], sources[i]);
			}
			args[sources.Length] = Path.Combine(folder, "out.js");
			var run = Run(args);
			Assert.True(run.ExitCode == 0, run.Output);
			return (File.ReadAllText(args[sources.Length]), run.Output);
		}

		/// <summary>
		/// Converts the sources, runs the output in node and returns what the JavaScript
		/// expression gives after Main ran.
		/// </summary>
		public static string Eval(string expression, params string[] sources)
		{
			string js = Path.Combine(Directory.CreateTempSubdirectory("cs2js").FullName, "run.js");
			File.WriteAllText(js, Convert(sources).Js + "\nconsole.log(String(" + expression + "));\n");
			var run = Start("node", js);
			Assert.True(run.ExitCode == 0, run.Output);
			return run.Output.Trim();
		}

		/// <summary>
		/// The JavaScript expression of the first elements of the array N.P.r, comma separated.
		/// </summary>
		public static string Elements(int count)
		{
			return "Array.from({ length: " + count + " }, function(_, i) { return N.__static__P.r.__array_get(i); }).join()";
		}

		/// <summary>
		/// Converts the sources and returns the elements of the array N.P.r after Main ran.
		/// </summary>
		public static string Results(int count, params string[] sources)
		{
			return Eval(Elements(count), sources);
		}
	}
}
