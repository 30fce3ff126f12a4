/*
 * Flat record for one delivery docket: carrier, truck and docket numbers, exporter and product
 * fields, a felling date held as a long, and the list of LogDataForC3 entries for the docket's
 * logs.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LMSShared.Model
{
    public class ManifestedDataForC3
    {
        public int DeliveryDocketID { get; set; }
        public string carrier { get; set; }
        public string truckNumber { get; set; }
        public string docketNumber { get; set; }
        public string exporter { get; set; }
        public string species { get; set; }
        public string grade { get; set; }
        public string type { get; set; }
        public string treatment { get; set; }
        public string length { get; set; }
        /// <summary>
        /// The list is not created here, so it stays null until a caller assigns one.
        /// </summary>
        public List<LogDataForC3> logs { get; set; }
        public long fellingDate { get; set; }
    }
}
