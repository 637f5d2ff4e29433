/*
 * Pairs a profile name with a Version and converts to and from the text form "profile|version".
 */
using System;

namespace Prilaria.Eau
{
    public class VersionedProfile
    {
        public string Profil { get; set; }
        public Version Version { get; set; }

        /// <summary>
        /// Builds and returns a new instance and leaves this one unchanged. A string without "|"
        /// makes Substring throw. The part after the first "|" must parse as a Version. For
        /// example, "abc|1.0.2" gives Profil "abc" and Version 1.0.2.
        /// </summary>
        public VersionedProfile Parse(string profilString)
        {
            VersionedProfile kp = new VersionedProfile();
            int postrenner = profilString.IndexOf("|");
            kp.Profil = profilString.Substring(0, postrenner);
            kp.Version = new Version(profilString.Substring(postrenner + 1));
            return kp;
        }

        public override string ToString()
        {
            return string.Format("{0}|{1}", Profil, Version);
        }
    }
}
