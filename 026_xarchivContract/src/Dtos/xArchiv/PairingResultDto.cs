/*
 * Result of ExchangePairingInfoAsync: a client id and a client secret.
 */
namespace x.archiv.Contract.Dtos.xArchiv
{
    public class PairingResultDto
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
    }
}
