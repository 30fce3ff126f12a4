/*
 * Plain entity pairing two Logspec IDs with an OrdersOnly flag.
 */
namespace LMSShared.Model
{
    public class LinkedLogspecs : DatabaseEntity
    {
        public int LogspecId1 { get; set; }

        public int LogspecId2 { get; set; }

        public bool OrdersOnly { get; set; }
    }
}
