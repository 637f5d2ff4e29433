/*
 * Declares the client callback, which takes no arguments, that asks a client to update its session
 * context.
 */
namespace x.archiv.Contract.Interfaces.Hubs
{
	using System.Threading.Tasks;
	public interface ISessionHubClient
	{
		Task UpdateSessionContext();
	}
}
