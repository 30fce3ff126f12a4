/*
 * Holds a message with a parent message ID, an optional display window, an expired flag, and flags
 * for desktop, online and preadvice targets.
 */
namespace LMSShared.Model
{
  using System;

  public class FlashMessage : DatabaseEntity
  {
    public int ParentMsgID { get; set; }
    public DateTime? DisplayStartDate { get; set; }
    public DateTime? DisplayEndDate { get; set; }
    public bool Expired { get; set; }
    public string Message { get; set; }
    public bool ForDesktop { get; set; }
    public bool ForOnline { get; set; }
    public bool ForPreadvice { get; set; }
  }
}
