/*
 * Reads the service provider's settings from an IConfiguration by fixed keys, one extension method
 * per setting. Some getters return null or a fallback when the key is missing, and others throw
 * InvalidOperationException. The HTTP.SYS prefix list is stored as one semicolon-separated value.
 * GetNancyHostBaseUris and GetHttpSysUri both split it with GetHttpSysPrefixes and turn each
 * prefix into a Uri with ToNancyUri, which replaces the wildcards with localhost.
 */
using ServiceProvider.Common.Enums;

namespace ServiceProvider.Common;

public static class ConfigurationExtensions
{ 
		public static PVS GetPvs(this IConfiguration configuration)
		{
				var pvsString = configuration["PVS"];

				// A missing key or a string that TryParsePvsString rejects both give PVS.None, so
				// callers cannot tell the two cases apart.
				return pvsString != null && PVSExtensions.TryParsePvsString(pvsString, out var pvs) ? pvs : PVS.None;
		}

		public static string? GetPvsDataPath(this IConfiguration configuration)
		{
				return configuration["PvsDataPath"];
		}

		public static string Kundennummer(this IConfiguration configuration)
		{
				return configuration["Kundennummer"];
		}

		public static string GetInstanceIdentifier(this IConfiguration configuration)
		{
				return configuration["InstanceIdentifier"] ?? throw new InvalidOperationException("Kein gültiger InstanceIdentifier vorhanden.");
		}

		public static Uri GetServiceProviderUrl(this IConfiguration configuration)
		{
				var serviceProviderUrlString = configuration["ServiceProviderUrl"] ?? throw new InvalidOperationException("Keine gültige Service-Provider URL vorhanden.");
				// Only absolute URLs are accepted, so a relative value such as "api/sp" throws
				// here as well.
				if (!Uri.TryCreate(serviceProviderUrlString, UriKind.Absolute, out var serviceProviderURL))
				{
						throw new InvalidOperationException($"Ungültige Service-Provider URL vorhanden: \"{serviceProviderUrlString}\"");
				}

				return serviceProviderURL;
		}

		/// <summary>
		/// Diese Methode sollte nicht mehr benutzt, sondern GetNancyHostBaseUris verwendet werden.
		/// </summary>
		[Obsolete("GetNancyHostBaseUris benutzen.")]
		public static Uri? GetHttpSysUri(this IConfiguration configuration)
		{
				// Only the first prefix is used, so if that one cannot be parsed the result is
				// null even when later prefixes would parse.
				var firstPrefix = configuration.GetHttpSysPrefixes().FirstOrDefault();
				if (firstPrefix is null)
				{
						return null;
				}

				return ToNancyUri(firstPrefix);
		}

		private static Uri? ToNancyUri(string prefix)
		{
				// Nancy interpretiert '+' und '*' falsch und braucht als Input Valide Hosts / IP basierende Prefixes, anstatt Wildcards.
				// http_sys wiederum interpretiert z.B. "localhost" nicht richtig und braucht stattdessen '+'
				// Kompromiss für SSP: Übersetze die wildcards in localhost. Für beides funktioniert.

				if (prefix.Contains('+'))
				{
						prefix = prefix.Replace("+", "localhost");
				}
				if (prefix.Contains('*'))
				{
						prefix = prefix.Replace("*", "localhost");
				}
				// A prefix that is still not an absolute URI after replacement yields null instead
				// of throwing.
				if (Uri.TryCreate(prefix, UriKind.Absolute, out var uri))
				{
						return uri;
				}
				return null;
		}

		public static string[] GetHttpSysPrefixes(this IConfiguration configuration)
		{
				// A missing key gives an empty array. "a;b;" gives three entries, the last one
				// empty.
				return configuration["HttpSysPrefixes"]
						?.Split(';') ?? [];
		}

		/// <summary>
		/// Extrahiere die gewünschten BaseUris für NancyHost aus der HTTP.SYS-Prefix-Liste.
		/// </summary>
		public static Uri[] GetNancyHostBaseUris(this IConfiguration configuration)
		{
				// Prefixes that ToNancyUri cannot turn into a URI, including empty segments, are
				// dropped, so the array may be shorter than the prefix list.
				return configuration.GetHttpSysPrefixes()
						.Select(ToNancyUri)
						.Where(u => u != null)
						.ToArray()!;
		}

		public static string GetPluginDataPath(this IConfiguration configuration)
		{
				return configuration["PluginDataPath"] ?? throw new InvalidOperationException("Kein gültiger PluginDataPath vorhanden");
		}
		
		public static string GetLogPath(this IConfiguration configuration)
		{
				return configuration["Logging:LogPath"] ?? throw new InvalidOperationException("Kein gültiger LogPath vorhanden");
		}

		public static string GetConfigPath(this IConfiguration configuration)
		{
				return configuration["ConfigPath"];
		}

		public static string? GetConnectionString(this IConfiguration configuration, string name)
		{
				return configuration["ConnectionStrings:" + name];
		}
}
