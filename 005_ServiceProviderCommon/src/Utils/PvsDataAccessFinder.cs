/*
 * Loads every file in path that matches searchPattern as an assembly and instantiates the public
 * type implementing InterfaceType. It returns true with that instance. A second implementation,
 * whether in the same file or a later one, throws AmbiguousMatchException, while other load errors
 * skip just the current file.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using ServiceProvider.Common.Interfaces;

namespace ServiceProvider.Common.Utils;

public static class PvsDataAccessFinder
{
		public static bool TryFind<InterfaceType>(string path, string searchPattern, [NotNullWhen(true)] out InterfaceType? datenbankInterface, ILogger? logger = null) where InterfaceType: class, IPvsDataAccess
		{
				datenbankInterface = null;
				foreach (var dll in Directory.GetFiles(path, searchPattern))
				{
						try
						{
								var assembly = Assembly.LoadFrom(dll);
								foreach (var type in assembly.GetTypes())
								{
										// The interface is matched by its short name, ignoring
										// case, so the namespace is not checked.
										if (type.IsPublic && type.GetInterface(typeof(InterfaceType).Name, true) != null)
										{
												logger?.LogInfo(typeof(InterfaceType).Name + " Implementierung in " + dll + " gefunden.");
												if (datenbankInterface is not null)
												{
														datenbankInterface = null;
														var exceptionMessage = "Weitere Implementierung von " + typeof(InterfaceType).Name + " in " + dll + " gefunden. Mehrere Implementierungen sind nicht zulässig";
														logger?.LogError(exceptionMessage);
														throw new AmbiguousMatchException(exceptionMessage);
												}

												// The type needs a public parameterless constructor.
												// If creating it fails, the catch below skips the
												// remaining types in this file.
												datenbankInterface = (InterfaceType)Activator.CreateInstance(type);
										}
								}
						}
						catch(AmbiguousMatchException)
						{
								throw;
						}
						catch
						{
								// ignored
						}
				}
				return datenbankInterface is not null;
		}
}
