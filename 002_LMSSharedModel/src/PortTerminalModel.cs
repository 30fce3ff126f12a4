/*
 * Terminal record on DatabaseEntity, linked to its port by PortId and the Port string.
 */
namespace LMSShared.Model
{
    public class PortTerminalModel : DatabaseEntity
    {
        public int PortId { get; set; }
        public string Port { get; set; }
    }
}
