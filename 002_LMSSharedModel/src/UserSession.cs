/*
 * Records a user's ID, session ID and last logged-in location, which may be null.
 */
namespace LMSShared.Model
{
    public class UserSession
    {
        public int UserID { get; set; }
        public int? LastLoggedInLocationId { get; set; }
        public string SessionId { get; set; }
    }
}
