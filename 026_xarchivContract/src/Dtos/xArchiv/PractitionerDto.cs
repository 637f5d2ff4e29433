/*
 * Describes a practitioner by id, name, shorthand symbol and validity, with an optional separation
 * id.
 */
namespace x.archiv.Contract.Dtos.xArchiv
{
    public class PractitionerDto
    {
        public string id { get; set; }
        public string name { get; set; }
        public string shorthandSymbol { get; set; }
        public bool isValid { get; set; }
        public string? separationId { get; set; }
    }
}
