/*
 * Runs the built program end to end: a helper starts it with the given arguments and collects its
 * exit code and standard output, and each test passes a shell command to check help, exit-code
 * passthrough, debug echo, quoting and error codes.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;
namespace ExecuterSansFenetre.Tests
{
	public class ProgramTests
	{
		// Runs the built program as a user does and gives its exit code and standard output.
		private static (int, string) Executer(params string[] arguments)
		{
			var psi = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "ExecuterSansFenetre"))
					{
						RedirectStandardOutput = true
					};
			foreach (string argument in arguments)
			{
				psi.ArgumentList.Add(argument);
			}
			using (var process = Process.Start(psi))
			{
				// Output is read to the end before waiting, so a full pipe cannot block the child.
				string sortie = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return (process.ExitCode, sortie);
			}
		}
		[Fact]
		public void AideAfficheeSansExecuter()
		{
			// Exit code 0 rather than 3 shows that the command after /? is not run.
			var (codeRetour, sortie) = Executer("/?", "sh", "-c", "exit 3");
			Assert.Equal(0, codeRetour);
			Assert.StartsWith("ExecuterSansFenetre.exe [/?] [/a] [/d] executable", sortie);
		}
		[Fact]
		public void FenetreVisibleRenvoieCodeRetour()
		{
			Assert.Equal(7, Executer("/a", "sh", "-c", "exit 7").Item1);
		}
		[Fact]
		public void FenetreCacheeRenvoieCodeRetour()
		{
			Assert.Equal(7, Executer("sh", "-c", "exit 7").Item1);
		}
		[Fact]
		public void DebugAfficheLigneCommandeAvantSortie()
		{
			// The final "/a" comes after the executable name, so it reaches sh as $0 instead of
			// acting as an option.
			Assert.Equal((0, "sh \"-c\" \"echo $0\" \"/a\"\n/a\n"), Executer("/a", "/d", "sh", "-c", "echo $0", "/a"));
			// A directory path ending in a backslash and an inner quote reach the executable unchanged.
			Assert.Equal((0, "dir\\|a\"b"), Executer("/a", "sh", "-c", "printf '%s|%s' \"$0\" \"$1\"", "dir\\", "a\"b"));
		}
		[Fact]
		public void ErreursNomExecutableEtExecution()
		{
			// A missing executable name gives 255, and one that cannot be started gives 254.
			Assert.Equal((255, string.Empty), Executer("/a"));
			var (codeRetour, sortie) = Executer("/a", "nosuchprogram");
			Assert.Equal(254, codeRetour);
			Assert.Contains("nosuchprogram", sortie);
		}
	}
}
