namespace DalnoRa
{
    /// <summary>
    /// One country or language line of NorbeviaLinkInstall.ini.
    /// </summary>
    public class CountryInfo
    {
        public string CountryName { get; set; }
        public string LCIDHex { get; set; }
        public int LCID { get; set; }
        public string LanguageFile { get; set; }
    }
}
