/*
 * Carries the fields of a token request for CreateJwtTokenAsync: grant type, client credentials,
 * user name, password and scope.
 */
namespace x.archiv.Contract.Dtos.xArchiv
{
    public class TokenParametersDto
    {
        public string Grant_Type { get; set; }
        public string Client_Id { get; set; }
        public string Client_Secret { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Scope { get; set; }

        /// <summary>
        /// Writes only grant type, client id, user name and scope, each quoted, with no separator
        /// between them.
        /// </summary>
        public override string ToString()
        {
            return $"Grant_Type: '{Grant_Type}'" +
                $"Client_Id: '{Client_Id}'" +
                $"UserName: '{UserName}'" +
                $"Scope: '{Scope}'";
        }
    }
}
