/*
 * This library's version, which ProcessHost compares with the version the host reports.
 */
namespace ServiceProvider.Common;

static class ServiceProviderCommonVersion
{
	public static Version FileVersion { get; } = new("1.0.0.0");
}
