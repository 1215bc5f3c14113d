// Stand-in for the maker's licence verification, which cannot be had here. It refuses every
// licence file, so the program runs in demo mode (5 hosts). It makes no key and nothing passes it.
namespace DrateZa
{
    public class License
    {
        public bool ReadLicenseFile(string licenseFilePath, out License license, bool verify)
        {
            license = this;
            return false;
        }
    }
}
