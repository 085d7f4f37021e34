/*
 * Result of one license check: whether the license is active, plus optional details, compared by
 * value.
 */
namespace Brilenex.Logic.InApps.Models
{
    public class LicenseStatus
    {
        public bool IsActive { get; }
        public LicenseInfo Info { get; }

        public LicenseStatus(bool isActive, LicenseInfo licenseInfo)
        {
            IsActive = isActive;
            Info = licenseInfo;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var item = obj as LicenseStatus;
            if (item == null)
            {
                return false;
            }

            // Info goes through object.Equals, so a null on both sides counts as equal.
            return IsActive == item.IsActive 
                && Equals(Info, item.Info);
        }

        protected bool Equals(LicenseStatus other)
        {
            return IsActive == other.IsActive 
                && Equals(Info, other.Info);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = IsActive.GetHashCode();
                // A null Info contributes 0 to the hash, in line with Equals treating two nulls as
                // equal.
                hashCode = (hashCode * 397) ^ (Info != null ? Info.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
