/*
 * Stores one login result as a row of the LoginRoot table, keyed by SessionGuid. The row holds the
 * member's flag, party id, role, segment, status, country, name, member number and validation
 * text.
 */
using System;
using Microsoft.Maui.Graphics;
using SQLite;

namespace RENVIREL.DataModels
{
    [Table("LoginRoot")]
    public class LoginRoot
    {
        /// <summary>
        /// SessionGuid is the key, so each session has one row. It is a plain string, so no Guid
        /// format is enforced on it.
        /// </summary>
        [PrimaryKey] public string SessionGuid { get; set; } = string.Empty;
        public bool IsMember { get; set; }
        public string PartyId { get; set; } = string.Empty;
        /// <summary>
        /// Role is a nullable Guid, so a login that carries no role stores NULL.
        /// </summary>
        public Guid? Role { get; set; }
        public string Segment { get; set; } = string.Empty;
        public string SubSegment { get; set; } = string.Empty;
        public string MemberStatus { get; set; } = string.Empty;
        public string MembershipStatus { get; set; } = string.Empty;
        public string Country { get; set; } = string.Empty;
        public string Firstname { get; set; } = string.Empty;
        public string Lastname { get; set; } = string.Empty;
        public string Membernumber { get; set; } = string.Empty;
        public string ValidationDescription { get; set; } = string.Empty;

    }
}
