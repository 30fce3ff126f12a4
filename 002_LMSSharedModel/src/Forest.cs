/*
 * Holds a forest record on DatabaseEntity with an owner ID and names, a location, a contract flag
 * and rc. Only Fsc and CurrentLocation have hand-written setters, which raise OnPropertyChanged
 * only when the value differs; the rest are plain auto-properties.
 */
namespace LMSShared.Model
{
  public class Forest : DatabaseEntity
  {
    public int ForestOwnerId { get; set; }
    private bool? _Fsc;
    public bool? Fsc
    {
      get
      {
        return _Fsc;
      }
      set
      {
        if (_Fsc != value)
        {
          _Fsc = value;
          OnPropertyChanged("Fsc");
        }
      }
    }
    public int rc { get; set; }
    public string Ownerfull { get; set; }
    public string Ownershort { get; set; }
    public int? LocationID { get; set; }
    private bool _CurrentLocation;
    public bool CurrentLocation
    {
      get
      {
        return _CurrentLocation;
      }
      set
      {
        if (_CurrentLocation != value)
        {
          _CurrentLocation = value;
          OnPropertyChanged("CurrentLocation");
        }
      }
    }
    public bool ForestContract { get; set; }


  }
}
