/*
 * A rake of a train, with an active flag, a name, an order number and its wagons; Wagons is null
 * until assigned.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

namespace LMSShared.Model
{
    public class Rake
    {
        public int ID { get; set; }
        public int TrainID { get; set; }
        public bool Active { get; set; }
        public string RakeName { get; set; }
        public int Sequence { get; set; }
        public List<Wagon> Wagons { get; set; }
        
    }

}
