/*
 * Describes one port weighing: scaling time, truck plate and code, forest manager, transport and
 * exporter codes, and an array of docket lines. Each line carries a destination, grade, length,
 * weight, piece count and an optional volume. The dockets array is null until assigned.
 */
using System;

namespace LMSShared.Model
{
    public class ZensatecPortDocket
    {
        public DateTime scalingDateTime { get; set; }
        public string licensePlate { get; set; }
        public string truckCode { get; set; }
        public string forestManagerCode { get; set; }
        public string transportCompanyCode { get; set; }
        public string exporterCode { get; set; }
        public DocketData[] dockets { get; set; }
       
    }

    public class DocketData
    {
        public string docketNumber { get; set; }
        public string destinationCode { get; set; }
        public string grade { get; set; }
        public decimal length { get; set; }
        public decimal? volume { get; set; }
        public decimal weight { get; set; }
        public int pieces { get; set; }
    }
}
