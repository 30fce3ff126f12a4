/*
 * A help page's name and description, as two public fields.
 */
using System.Data.SqlClient;

namespace LMSShared.Model
{
    public class PreadviceHelpPage
    {
        public string pageName;
        public string description;
    }
}
