// Stand-in for the platform's Renlerio.Common.Security access levels.
namespace Renlerio.Common.Security
{
    public enum AccessLevel
    {
        ReadOnly = 0,
        Full = 1,
    }
}
