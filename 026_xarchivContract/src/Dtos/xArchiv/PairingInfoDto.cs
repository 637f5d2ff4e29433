/*
 * Input to ExchangePairingInfoAsync: an API key and a server base URI.
 */
namespace x.archiv.Contract.Dtos.xArchiv
{
    public class PairingInfoDto
    {
        public string ApiKey { get; set; }
        public string ServerBaseUri { get; set; }
    }
}
