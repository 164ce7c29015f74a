namespace DalnoRa
{
    /// <summary>
    /// One installed Revit product, as a row of the version grid.
    /// </summary>
    public class InstallMap
    {
        public bool IsSelected { get; set; }
        public string ProductName { get; set; }
        public string Location { get; set; }
    }
}
