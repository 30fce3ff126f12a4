/*
 * Holds the signed-in user's session data and preferences, derived from DatabaseEntity. It mixes
 * auto-properties with public fields such as SessionID, Initials, PrincipalID and Result, and no
 * member sets Changed or raises notifications.
 */
using System;
using System.Collections.Generic;

namespace LMSShared.Model
{
    public class LocalUser : DatabaseEntity
    {
        public string UserName { get; set; }
        public DateTime? LastLoginDate { get; set; }
        public string LocShortName { get; set; }
        public string LocationFullName { get; set; }

        /// <summary>
        /// UserLocations and UserCompanyList are List rather than ObservableCollection, so adding
        /// or removing items raises no collection change events.
        /// </summary>
        public List<UserLocation> UserLocations { get; set; }
        public List<UserCompany> UserCompanyList { get; set; }
        
        public string SessionID;
        public string Initials;
        public int? PrincipalID;
        /// <summary>
        /// UserEmployerID is not nullable and reads 0 when unset, while the type ID beside it can
        /// be null.
        /// </summary>
        public int UserEmployerID;
        public int? UserEmployerTypeID;
        public int? Result;
        public bool? stosEnabled { get; set; }
        public string Password { get; set; }
        public bool RememberMe { get; set; }
        public int? LastMasterLocationId { get; set; }
        public int? LastLocationId { get; set; }
        public string Truck{ get; set; }
        /// <summary>
        /// LastCarrierId is also a plain int, while LastMasterLocationId and LastLocationId can be
        /// null.
        /// </summary>
        public int LastCarrierId { get; set; }
        public string Trailer { get; set; }
        public int UserCountry { get; set; }
        public string carrier { get; set; }
        public string UserEmployer { get; set; }
        public int Metric { get; set; }
        public string Group { get; set; }
        public bool AllowLMSOnline { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool OnlyTruckInDocket { get; set; }
        public bool OnlyTruckOutDocket { get; set; }
        public bool OnlyRailInDocket { get; set; }
        public bool OnlyRailOutDocket { get; set; }
        public string EmailAddress { get; set; }
        public int? ticketLength { get; set; }
        public bool? QRCodeDocket { get; set; }
    }
}
