/*
 * Result of CreateJwtTokenAsync: an access token and its expires_in integer.
 */
namespace x.archiv.Contract.Dtos.xArchiv
{
    public class TokenResultDto
    {
        public string access_token { get; set; }
        public int expires_in { get; set; }
    }
}
