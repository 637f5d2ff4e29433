/*
 * Describes a user by names, login, validity and an optional practitioner set, and converts it to
 * a MediDokUserDto.
 */
using System.Collections.Generic;
using x.archiv.Contract.Dtos.MediDok;

namespace x.archiv.Contract.Dtos.xArchiv
{
    public class UserDto
    {
        public string id { get; set; }
        public string surname { get; set; }
        public string givenName { get; set; }
        public string loginName { get; set; }
        public bool isValid { get; set; }
        public IEnumerable<PractitionerDto>? practitionerSet { get; set; }
        /// <summary>
        /// Inverts isValid into IsBlocked and moves loginName to Account; practitionerSet is not
        /// carried over and Clients stays null.
        /// </summary>
        public MediDokUserDto ToMediDokUserDto()
        {
            return new MediDokUserDto
            {
                Account = loginName,
                GivenName = givenName,
                Id = id,
                IsBlocked = !isValid,
                Name = surname
            };            
        }
    }
}
