using System.Runtime.Serialization;

namespace TypeFlow
{
    /// <summary>
    /// Single-letter JSON names match the fields in the token body. Renaming them breaks parsing of
    /// that body.
    /// </summary>
    [DataContract]
    class LicensePayload
    {
        [DataMember(Name = "k")] public string Key;
        [DataMember(Name = "p")] public string Plan;
        [DataMember(Name = "m")] public string Machine;
        [DataMember(Name = "iat")] public long IssuedAt;
        [DataMember(Name = "exp")] public long Expires;
    }

    /// <summary>
    /// One shape covers every server reply. Fields a reply omits are left null, so callers check
    /// for null before use.
    /// </summary>
    [DataContract]
    class ApiResponse
    {
        [DataMember(Name = "token")] public string Token;
        [DataMember(Name = "plan")] public string Plan;
        /// <summary>
        /// Nullable, so a missing value can be told apart from a real zero or false.
        /// </summary>
        [DataMember(Name = "expires")] public long? Expires;
        [DataMember(Name = "periodEnd")] public long? PeriodEnd;
        [DataMember(Name = "cancelAtPeriodEnd")] public bool? CancelAtPeriodEnd;
        [DataMember(Name = "url")] public string Url;
        [DataMember(Name = "error")] public string Error;
        [DataMember(Name = "reason")] public string Reason;
        [DataMember(Name = "max")] public int? Max;
        [DataMember(Name = "dailyWords")] public int? DailyWords;
        [DataMember(Name = "limit")] public int? Limit;
        [DataMember(Name = "remaining")] public int? Remaining;
        [DataMember(Name = "granted")] public int? Granted;
        [DataMember(Name = "id")] public string Id;
    }

    // Result of a words/grant call. Error is null on success.
    class WordGrant
    {
        public string Error;
        public int Granted;
        public int Remaining;
        public int Limit;
        // Server usage-event id for this grant, or null when none was given.
        public string Id;
    }

    // Persisted license state. Token is the server's compact signed payload;
    // CheckedAt records when it was last refreshed. Distinct from
    // LicensePayload, which the token body deserializes into.
    [DataContract]
    class StoredLicense
    {
        /// <summary>
        /// No explicit names, so stored JSON uses the field names. Renaming a field drops that
        /// value from existing saved state.
        /// </summary>
        [DataMember] public string Key;
        [DataMember] public string Token;
        [DataMember] public long PeriodEnd;
        [DataMember] public bool CancelAtPeriodEnd;
        [DataMember] public long CheckedAt;
        [DataMember] public long LastSeen;
        [DataMember] public int DailyWords;
    }
}
