using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using x.common.Net.Extensions;
using x.common.WPF.Dialogs;

namespace x.common.WPF.Debugging
{
	/// <summary>
	/// Diese Klasse stellt Methoden zum Laden und Starten des Debuggers bereit.
	/// </summary>
	public static class Debugging
	{
		/// <summary>
		/// Lädt den Debugger. Der Debugger ist eine Assembly, die sich <b>neben der aktuellen Assembly</b> befinden muss.
		/// Der Debugger-Assembly-Name im Deployment muss exakt <c>InProcessDebugger.dll</c> sein.
		/// Die Assembly muss eine öffentliche Klasse <c>Debugger</c> mit einer öffentlichen statischen Methode <c>Debug</c> enthalten,
		/// die das Fenster als einzigen Parameter erhält.
		/// <br />
		/// Existiert die Datei <c>InProcessDebugger.txt</c>, wird stattdessen aus ihr der Debugger-Name gelesen.
		/// Dabei werden alle Pfadtrenner (<c>\</c> und <c>/</c>) sowie die Pfadtrennung (<c>:</c>) zwischen Laufwerk und Ordner
		/// in Unterstriche (<c>_</c>) umgesetzt.
		/// </summary>
		/// <param name="forWindow">Das Fenster, auf dem Ereignisse versandt werden sollen.</param>
		public static void StartDebugger(Window forWindow)
		{
			// Any failure is shown to the user as a message instead of being thrown, so a missing
			// or broken debugger never stops the host window.
			try
			{
				var debuggerPath = GetDebuggerAssemblyPath();
				if (!File.Exists(debuggerPath))
				{
					// No debugger file.
					return;
				}

				try
				{
					var debuggerClass = GetDebuggerClass(debuggerPath);

					if (debuggerClass == null)
					{
						var error = MessageDialog.CreateError("Keine Debugger-Klasse gefunden", "In Assembly \"" + debuggerPath + "\" wurde keine Klasse \"Debugger\" gefunden.", "Debugger");
						error.Show(forWindow);
						return;
					}

					// A missing public static Debug method leaves showMethod null; the resulting
					// exception lands in the inner catch and is shown as a debugger error.
					var showMethod = debuggerClass.GetMethod("Debug", BindingFlags.Static | BindingFlags.Public);
					showMethod.Invoke(null, [forWindow]);
				}
				catch(Exception e)
				{
					var error = MessageDialog.CreateError("Fehler im Debugger", e.ToString(), "Debugger");
					error.Show(forWindow);
				}
			}
			catch(Exception e)
			{
				var error = MessageDialog.CreateError("Der Debugger konnte nicht geladen werden", e.ToString(), "Debugger");
				error.Show(forWindow);
			}
		}

		private static Type? GetDebuggerClass(string assemblyPath)
		{
			// Each assembly is loaded at most once per path and kept for the process lifetime;
			// later calls reuse it.
			if(_debuggerAssembly.GetOrFallback(assemblyPath, null) == null)
			{
				_debuggerAssembly[assemblyPath] = Assembly.LoadFrom(assemblyPath);
			}
			var exportedTypes = _debuggerAssembly[assemblyPath].GetExportedTypes();
			Type? debuggerClass = null;
			foreach(var type in exportedTypes)
			{
				// The first exported type named Debugger wins, whatever its namespace.
				if(type.Name == "Debugger")
				{
					debuggerClass = type;
					break;
				}
			}
			return debuggerClass;
		}

		private static string GetDebuggerAssemblyPath()
		{
			var directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)!;
			var assemblyName = "InProcessDebugger.dll";
			var infoPath = Path.Combine(directory, "InProcessDebugger.txt");
			if(File.Exists(infoPath))
			{
				// Development mode: The name of the debugger is given in the file.
				assemblyName = File.ReadAllText(infoPath).Trim('\r', '\n', ' ', '\t').Replace('\\', '_').Replace('/', '_').Replace(':', '_');
			}
			var debuggerPath = Path.Combine(directory, assemblyName);
			return debuggerPath;
		}

		private static readonly Dictionary<string, Assembly> _debuggerAssembly = new Dictionary<string, Assembly>();
	}
}
