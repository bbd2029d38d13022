/*
 * Runs another program with no visible window, waits for it to end and returns its exit code as
 * this program's own. Main first reads the leading "/" options into static flags. Unless /a is
 * given, it then hides its own console. It takes the first argument without "/" as the executable
 * and re-quotes every argument after it into one string. It returns -1 when no executable is named
 * and -2 when starting the process throws.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
namespace ExecuterSansFenetre
{
	internal class Program
	{
		#region Variables
		/// <summary>
		/// Exit codes of Main for its own failures; on success, the child's exit code is returned
		/// instead.
		/// </summary>
		private const int ConstanteAucuneErreur = 0;
		private const int ConstanteErreurNomExecutable = -1;
		private const int ConstanteErreurExecution = -2;
		private const int SW_HIDE = 0;
		private const int SW_SHOW = 5;
		/// <summary>
		/// Flags start false and are set only by AnalyserLigneCommande, which must run before Main
		/// reads them.
		/// </summary>
		private static bool _estAideDemandee;
		private static bool _estFenetreVisible;
		private static bool _estModeDebug;
		#endregion
		#region Méthodes

		#region Méthodes DLL
		[DllImport("kernel32.dll")]
		private static extern IntPtr GetConsoleWindow();
		[DllImport("user32.dll")]
		private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
		#endregion

		private static void AfficherAide()
		{
			Console.WriteLine(@"ExecuterSansFenetre.exe [/?] [/a] [/d] executable [arg1] [arg2] [args...]
Exécuter le fichier spécifié par ""executable"" en cachant sa fenêtre.

Arguments:
    /?              Afficher l'aide puis s'arrêter.
    /a              Laisser toutes les fenêtres visibles.
    /d              Afficher la ligne de commande exécutée.
    executable      Le fichier exécutable à exécuter.
    arg             Les paramètres optionnels à passer au fichier exécutable.
");
		}
		/// <summary>
		/// Reading stops at the first argument not starting with "/", so in "/d prog /a" the "/a"
		/// is passed to prog rather than read here. Unknown options such as "/x" are ignored.
		/// </summary>
		private static void AnalyserLigneCommande(string[] arguments)
		{
			if (arguments == null)
			{
				return;
			}
			foreach (string argument in arguments)
			{
				if (!argument.StartsWith("/"))
				{
					return;
				}
				if (string.CompareOrdinal("/?", argument) == 0)
				{
					_estAideDemandee = true;
				}
				if (string.CompareOrdinal("/a", argument) == 0)
				{
					_estFenetreVisible = true;
				}
				if (string.CompareOrdinal("/d", argument) == 0)
				{
					_estModeDebug = true;
				}
			}
		}
		private static string ObtenirNomExecutable(string[] arguments)
		{
			string nomExecutable = string.Empty;
			// With no arguments the name stays empty, which Main turns into exit code -1.
			if (arguments == null || !arguments.Any())
			{
				return nomExecutable;
			}
			nomExecutable = arguments.FirstOrDefault(a => !a.StartsWith("/")) ?? string.Empty;
			return nomExecutable;
		}
		private static string ConstruireArgumentRestant(string[] arguments)
		{
			string argumentsRestants = string.Empty;
			// With at most one argument, nothing can follow the executable.
			if (arguments == null || arguments.Length <= 1)
			{
				return argumentsRestants;
			}
			// Skips the leading options, then the executable name itself. For "/d prog x y" this
			// gives "\"x\" \"y\"". Each argument is wrapped in quotes; its inner quotes, and the
			// backslashes before them or at its end, are escaped.
			var argumentsTraiter =
					(
					from a
					in
						arguments.SkipWhile(a => a.StartsWith("/")).Skip(1)
					select
						string.Format(CultureInfo.InvariantCulture, "\"{0}\"", Regex.Replace(a, @"(\\*)(?=""|\z)", "$1$1").Replace("\"", "\\\""))
					);
			argumentsRestants = string.Join(" ", argumentsTraiter);
			return argumentsRestants;
		}
		private static int Main(string[] args)
		{
			int codeRetour = ConstanteAucuneErreur;
			AnalyserLigneCommande(args);
			if (_estAideDemandee)
			{
				AfficherAide();
				return codeRetour;
			}
			// Hides this program's own console window; the child's console is suppressed
			// separately by CreateNoWindow.
			if (!_estFenetreVisible)
			{
				IntPtr hWnd = GetConsoleWindow();
				ShowWindow(hWnd, SW_HIDE);
			}
			string nomExecutable = ObtenirNomExecutable(args);
			if (string.IsNullOrEmpty(nomExecutable))
			{
				return ConstanteErreurNomExecutable;
			}
			string argumentsRestants = ConstruireArgumentRestant(args);
			if (_estModeDebug)
			{
				Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1}", nomExecutable, argumentsRestants));
			}
			// CreateNoWindow is only honoured when UseShellExecute is false.
			var psi = new ProcessStartInfo
					{
						UseShellExecute = false,
						CreateNoWindow = !_estFenetreVisible,
						Arguments = argumentsRestants,
						FileName = nomExecutable
					};
			using (var process = new Process())
			{
				process.StartInfo = psi;
				try
				{
					process.Start();
					// Waiting is needed so the child's exit code can be returned.
					process.WaitForExit();
					codeRetour = process.ExitCode;
				}
				catch (Exception e)
				{
					// A start failure, such as a missing file, prints its message and yields -2.
					Console.WriteLine(e.Message);
					codeRetour = ConstanteErreurExecution;
				}
			}
			return codeRetour;
		}
		#endregion
	}
}
