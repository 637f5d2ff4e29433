/*
 * Resolves a token string into a ClaimsPrincipal, which may be null.
 */
using System.Security.Claims;

namespace x.archiv.Contract.Interfaces.Apis
{
    public interface ITokenAuthenticator
    {
       ClaimsPrincipal? GetPrincipal(string token);
    }
}
