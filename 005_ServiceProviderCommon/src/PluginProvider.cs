using System.Reflection;
using System.Reflection.Emit;
using ServiceProvider.Common.Interfaces;

namespace ServiceProvider.Common;

/// <summary>
/// Stellt in einer anderen AppDomain den Service-Provider-Plugin-Service zur Verfügung.
/// </summary>
[Obsolete]
public class PluginProvider : MarshalByRefObject, IPlugin
{
		/// <summary>
		/// Wraps the single public IPlugin implementation of a loaded assembly so calls can cross
		/// the AppDomain boundary.
		/// </summary>
		private readonly IPlugin _plugin;

		public PluginProvider(string assemblyName)
		{
				// Jene Assembly laden, die die implementierung von IPlugin enthält
				var plugin = Assembly.LoadFrom(assemblyName);
				IPlugin? pluginInstance = null;

				// Alle PUBLIC Typen durchsuchen, die IPlugin implementieren.
				// Es darf nur einen einzigen derartigen Typ geben.
				foreach (var type in plugin.GetTypes())
				{
						// Matches the interface by name and ignores case, so an IPlugin interface
						// from a different assembly also counts.
						if (type.IsPublic && (type.GetInterface("IPlugin", true) != null))
						{
								if (pluginInstance is not null)
								{
										throw new Exception("Es wurden mehrere Klassen gefunden, die IPlugin implementieren.");
								}

								// Requires a public parameterless constructor; otherwise Activator
								// throws here.
								pluginInstance = (IPlugin)Activator.CreateInstance(type);
						}
				}

				_plugin = pluginInstance ?? throw new Exception("Es wurde keine Klasse gefunden die IPlugin implementiert.");
		}
		
		/// <summary>
		/// A null lease means the remoting proxy is never collected while the other domain still
		/// holds it.
		/// </summary>
		public override object? InitializeLifetimeService()
		{
			// Lifetime ewig
			return null;
		}

		#region IPlugin Members

		public Enums.State Status
		{
				get
				{
						// Im Plugin fragen, was der aktuelle Status ist.
						return _plugin.Status;
				}
		}

		public string PluginContext
		{
				get
				{
						// Im Plugin fragen, welchen ClassName der enthaltene Plugin-Service hat.
						return _plugin.PluginContext;
				}
		}

		public void Start(ServiceContext serviceContext)
		{
				// Im Plugin fragen den PluginService zu starten
				_plugin.Start(serviceContext);
		}

		public void Stop()
		{
				// Im plugin fragen den Plugin-Service zu stoppen
				_plugin.Stop();
		}

		public bool ReloadConfig()
		{
				return _plugin.ReloadConfig();
		}

		public void SetLoggingLevel(Enums.LogEntryType level)
		{
				_plugin.SetLoggingLevel(level);
		}

		#endregion
}
