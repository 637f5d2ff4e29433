/*
 * Carries an IP address and a port as a plain mutable data holder.
 */
namespace x.archiv.Contract.Dtos
{
    public class ConnectionDto
    {
        public string IpAddress { get; set; }
        public int Port { get; set; }
    }
}
