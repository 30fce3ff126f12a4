/*
 * Customer destination record; CustomerID is nullable, while CreateUserID is not and defaults to
 * 0.
 */
namespace LMSShared.Model
{
    public class CustDestination : DatabaseEntity
    {
        public int? CustomerID { get; set; }

        public string Name { get; set; }

        public int CreateUserID { get; set; }
    }
}
