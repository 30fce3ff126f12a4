/*
 * A condition text, an optional customer id, the creating user id and a change flag.
 */
namespace LMSShared.Model
{
    public class QCCondition: DatabaseEntity
    {
        public int? CustomerID { get; set; }
        public int CreateUserID { get; set; }
        public string Condition { get; set; }
        public bool Changed { get; set; }

    }
}
