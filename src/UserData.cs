/*
 * Holds a user's profile fields. Strings default to empty rather than null, Birthdate defaults to
 * DateTime.MinValue, and the numeric fields and Gender default to zero, which for GenderEnum is
 * Unknown.
 */
using System;

public class UserData
{
    public string Id = string.Empty;
    public string FirstName = string.Empty;
    public string LastName = string.Empty;
    public string UserName = string.Empty;
    public string EMail = string.Empty;
    public DateTime Birthdate = default(DateTime);
    public GenderEnum Gender;
    public string AvatarUrl = string.Empty;
    public string Interests = string.Empty;
    public int Age;
    public ushort Relation;
    public string OccupationType = string.Empty;
    public int OccupationId;
    public string OccupationName = string.Empty;
    public ushort PersonalSmokingStatus;
    public ushort PersonalAlcoholStatus;
    public AuthType AuthType;

    public enum GenderEnum
    {
        Unknown,
        Male,
        Female
    }
}
