/*
 * Identifies a client session by machine, Windows session, process, user and practitioner, and
 * turns these into one colon-separated string and back through ToString and FromString.
 */
namespace x.archiv.Contract.Dtos
{
    public class XarchivContext
    {
        public string MachineName { get; set; } = null!;
        public string WindowsSessionId { get; set; } = null!;
        public string ProcessId { get; set; } = null!;
        public string UserId { get; set; } = null!;
        public string PractitionerId { get; set; } = null!;

        /// <summary>
        /// Needs at least five colon-separated parts: "PC:1:42:u:p" gives MachineName PC and
        /// PractitionerId p, and extra parts are ignored.
        /// </summary>
        public static XarchivContext FromString(string values)
        {
            var parts = values.Split(':');

            return new XarchivContext
            {
                MachineName = parts[0],
                WindowsSessionId = parts[1],
                ProcessId = parts[2],
                UserId = parts[3],
                PractitionerId = parts[4]
            };
        }

        /// <summary>
        /// A field that contains a colon adds a part, so FromString would shift every later field.
        /// </summary>
        public override string ToString()
        {
            return $"{MachineName}:{WindowsSessionId}:{ProcessId}:{UserId}:{PractitionerId}";
        }
    }
}
