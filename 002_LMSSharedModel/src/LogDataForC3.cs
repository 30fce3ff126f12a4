/*
 * Carries one log's barcode, its optional minSed and maxSed values and a condition string;
 * ManifestedDataForC3 holds a list of these.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LMSShared.Model
{
    public class LogDataForC3
    {
        public string barcode { get; set; }
        public int? minSed { get; set; }
        public int? maxSed { get; set; }
        public string condition { get; set; }
    }


}
