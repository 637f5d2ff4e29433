/*
 * Declares the hub method that receives a client's session context as a ClientInstancesDto.
 */
using System.Threading.Tasks;
using x.archiv.Contract.Dtos.xArchiv;

namespace x.archiv.Contract.Interfaces.Hubs
{
	public interface ISessionHub
	{
		Task AddSessionContext(ClientInstancesDto ctx);
	}
}
